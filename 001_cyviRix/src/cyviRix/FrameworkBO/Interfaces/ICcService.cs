/*
 * Declares conversion of four source entity types into a PrmCC, three of which accept an optional
 * readonlyContext that defaults to null.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICcService
    {
        PrmCC ConvertToPrmCC(CppCC cppCC, ObjectContext readonlyContext = null);
        PrmCC ConvertToPrmCC(ViewFindCCSymptom ccSymptom);
        PrmCC ConvertToPrmCC(VisitCC visitCC, ObjectContext readonlyContext = null);
        PrmCC ConvertToPrmCC(VisitHpi visitHpi, ObjectContext readonlyContext = null);
    }
}
