using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// An add-in (a ListAddIn row names its class) that checks whether a visit's note may be completed: a failed
    /// result's message stops the completion, a canceled one lets it go on.
    /// </summary>
    public interface IAddInFncCompleteNoteValidator
    {
        ActionResult CanCompletNote(ObjectContext objectContext, Visit visit, Patient patient, Person person, Guid addInUid);
    }
}
