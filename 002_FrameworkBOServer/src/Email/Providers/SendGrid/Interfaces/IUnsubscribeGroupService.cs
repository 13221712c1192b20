/*
 * Manages SendGrid unsubscribe groups: it can list them all, create one from a name and
 * description, and fetch or edit one by its integer reference id. Delete returns the whole group
 * list, and only GetList accepts a WorkflowLog.
 */
using cyviRix.Framework.Reporting;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Interfaces
{
    public interface IUnsubscribeGroupService
    {
        UnsubscribeGroupResponse_UnsubscribeGroupList GetList(WorkflowLog workflowLog = null);
        UnsubscribeGroupResponse_UnsubscribeGroup Create(string name, string description);
        UnsubscribeGroupResponse_UnsubscribeGroup Get(int referenceId);
        UnsubscribeGroupResponse_UnsubscribeGroup Edit(int referenceId, string name, string description);
        UnsubscribeGroupResponse_UnsubscribeGroupList Delete(int unsubscribeGroupId);
    }

}
