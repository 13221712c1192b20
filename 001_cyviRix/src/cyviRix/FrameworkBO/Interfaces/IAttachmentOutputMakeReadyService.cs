/*
 * Declares two MakeReady overloads that turn a patient's document bytes into an
 * IDisclosableAttachmentOutput. One takes the source Attachment and the other takes only a NeoDate
 * visit date.
 */
using System;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IAttachmentOutputMakeReadyService
    {
        IDisclosableAttachmentOutput MakeReady(ObjectContext objectContext, Guid patientUid, string origFileNameWithExtension, byte[] documentBytes, 
            string printedByName, Prm.BusinessObject.Attachment attachment);

        IDisclosableAttachmentOutput MakeReady(ObjectContext objectContext, Guid patientUid, string origFileNameWithExtension, 
            byte[] documentBytes, string printedByName, NeoDate visitDate);
    }
}
