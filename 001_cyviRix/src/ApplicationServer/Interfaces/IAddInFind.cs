using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// An add-in that narrows the list a find returns: it may replace selectedList with the entries it keeps.
    /// parms are the objects the find was made for (e.g. the appointment).
    /// </summary>
    public interface IAddInFind
    {
        void GetList(ref IEntityObjectList selectedList, ListAddIn addIn, ObjectContext objectContext, FetchSpecification fs, params object[] parms);
    }
}
