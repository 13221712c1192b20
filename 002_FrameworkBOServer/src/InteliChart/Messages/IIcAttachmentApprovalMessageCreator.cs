/*
 * Creates a Message from an AttachmentApprovalMessageCreationDto, using the supplied
 * ObjectContext, and returns it.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Messages
{
    public interface IIcAttachmentApprovalMessageCreator
    {
        Message Create(ObjectContext objectContext, AttachmentApprovalMessageCreationDto aaCreationDto);
    }
}
