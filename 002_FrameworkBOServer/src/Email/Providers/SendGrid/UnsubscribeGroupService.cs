/*
 * Each public method maps one unsubscribe-group operation to its own request type and passes it to
 * ISendGridNorsaviaService.Process. The type argument selects the shape of the returned response:
 * a single group for Get, Create and Edit, and a group list for GetList and Delete. Apart from the
 * injected service the class keeps no state, so calls are independent of each other.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    /// <summary>
    /// This is a thin wrapper that builds one provider request per call and sends it through the
    /// norsavia service, returning that service's typed response as is.
    /// </summary>
    public class UnsubscribeGroupService : IUnsubscribeGroupService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;

        public UnsubscribeGroupService(ISendGridNorsaviaService sendGridNorsaviaService)
        {
            this._sendGridNorsaviaService = sendGridNorsaviaService;
        }


        public UnsubscribeGroupResponse_UnsubscribeGroupList GetList(WorkflowLog workflowLog = null)
        {
            // GetList is the only method that opens a workflow log, named
            // UnsubscribeGroupService.GetList through nameof and built from the caller's log,
            // which may be null; the other methods call Process without one.
            var workflog = WorkflowLog.Create(nameof(UnsubscribeGroupService) + "." + nameof(GetList), workflowLog);

            var request = new UnsubscribeGroupGetListRequest();
            var response = this._sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroupList>(request, workflog);
            return response;  
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Get(int unsubscribeGroupId)
        {
            // The id goes straight into the request; there is no range check here.
            var request = new UnsubscribeGroupGetRequest(unsubscribeGroupId);
            var response = this._sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
            return response;
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Create(string name, string description)
        {
            var request = new UnsubscribeGroupCreateRequest(name, description);
            var response = this._sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
            return response;
        }

        public UnsubscribeGroupResponse_UnsubscribeGroup Edit(int unsubscribeGroupId, string name, string description)
        {
            var request = new UnsubscribeGroupEditRequest(unsubscribeGroupId, name, description);
            var response = this._sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroup>(request);
            return response;
        }

        public UnsubscribeGroupResponse_UnsubscribeGroupList Delete(int unsubscribeGroupId)
        {
            // Delete is typed to return the list response shape, not a single group, so callers
            // read its result as a list.
            var request = new UnsubscribeGroupDeleteRequest(unsubscribeGroupId);
            var response = this._sendGridNorsaviaService.Process<UnsubscribeGroupResponse_UnsubscribeGroupList>(request);
            return response;
        }
    }
}
