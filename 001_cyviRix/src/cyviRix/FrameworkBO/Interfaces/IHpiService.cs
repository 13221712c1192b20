/*
 * Declares conversions into PrmHpi from CppHpi, a ViewFindCCSymptomHpi row and VisitHpi. The
 * CppHpi and VisitHpi overloads accept an optional read-only ObjectContext, and one CppHpi
 * overload also takes a ccSystemUid.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IHpiService
    {
        PrmHpi ConvertToPrmHpi(CppHpi cppHpi, ObjectContext readonlyContext = null);
        PrmHpi ConvertToPrmHpi(CppHpi cppHpi, Guid ccSystemUid, ObjectContext readonlyContext = null);
        PrmHpi ConvertToPrmHpi(ViewFindCCSymptomHpi hpi);

        PrmHpi ConvertToPrmHpi(VisitHpi visitHpi, ObjectContext readonlyContext = null);
    }
}
