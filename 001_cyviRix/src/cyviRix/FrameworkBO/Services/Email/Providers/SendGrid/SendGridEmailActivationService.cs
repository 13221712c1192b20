/*
 * Reports SendGrid activation state by querying two provider services. The event service is used
 * both for connectivity and for whether a webhook URL is registered. The unsubscribe group service
 * supplies the group ids. Each method calls its service afresh; nothing is cached between calls.
 * The internal SendGridActivationService class is empty and holds no state.
 */
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using System;
using System.Collections.Generic;


namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid {
  internal class SendGridActivationService {
    public SendGridActivationService() {

    }

  }
  public class SendGridEmailActivationService : IIEmailProviderActivationService {

    private readonly IUnsubscribeGroupService _unsubscribeGroupService;
    private readonly IEventService _sendGridEventService;

    public SendGridEmailActivationService(IEventService sendGridEventService
      , IUnsubscribeGroupService unsubscribeGroupService) {
      _sendGridEventService = sendGridEventService;
      _unsubscribeGroupService = unsubscribeGroupService;
    }

    public bool GetIsConnectionAvailable() {
      EventResponse response = _sendGridEventService.Get();
      // Availability depends only on the request's success flag. The response content is not
      // inspected.
      return response.Result.IsSuccess;
    }

    public Dictionary<String, String> Metadata {
      get {
        Dictionary<String, String> md = new Dictionary<String, String>() {
          { "Provider", "SendGrid" }
        };
        return md;
      }
    }

    /// <summary>
    /// Returns the group ids as strings; for example, key 12 becomes "12". A failed list request
    /// yields an empty sequence rather than an error.
    /// </summary>
    public IEnumerable<String> GetUnsubscribeGroupReferences() {
      List<String> references = new List<String>();

      UnsubscribeGroupResponse_UnsubscribeGroupList response = _unsubscribeGroupService.GetList();
      if (!response.Result.IsSuccess) {
        return references;
      }
      foreach (KeyValuePair<Int32, UnsubscribeGroupResponseContent_UnsubscribeGroup> kvp in response.Content.GetMapById()) {
        references.Add(kvp.Key.ToString());
      }
      return references;
    }

    public bool GetIsResponseSystemActivated() {
      EventResponse response = _sendGridEventService.Get();
      // Success alone is not enough here: the event settings must also carry a non-empty Url to
      // count as activated.
      if (!response.Result.IsSuccess || response.Content == null) {
        return false;
      }
      return !String.IsNullOrEmpty(response.Content.Url);
    }
  }
}
