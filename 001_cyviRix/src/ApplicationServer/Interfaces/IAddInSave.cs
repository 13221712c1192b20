using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// An add-in that saves in a process of its own (ObjectContextSave.RemoteSave): it edits the context for the
    /// object with the given key; false cancels the save.
    /// </summary>
    public interface IAddInSave
    {
        bool Save(ListAddIn addIn, ObjectContext objectContext, ObjectId objectId);
    }
}
