/*
 * Top-level entry point for routing a message. It loads the routing config, asks the factory for
 * the service matching the configured routing type, and lets that service produce the recipients.
 * The config is fetched again on every call. When the chosen service returns no recipients, the
 * gap is logged as an error and the message goes to the clinical administrators group instead, so
 * this method never hands back an empty recipient list.
 */
using Neo.Core;
using System.Collections.Generic;
using System.Collections.Concurrent;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;

using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    public class IcMessageRoutingService : IIcMessageRoutingService
    {
        private readonly IIcMessageRoutingByTypeServiceFactory _icMessageRoutingByTypeServiceFactory;
        private readonly IIcMessageRoutingConfigService _icMessageRoutingConfigService;
        private readonly InteliChartLogger _logger;
        /// <summary>
        /// The format slots, in order, are patient id, message sub type, routing id, provider and
        /// service site; the last two are formatted through their own ToString.
        /// </summary>
        private const string RouteNotFoundText = "Unable to find a route for Premium Portal Message, Routing to Clinical Administrators PatientId {0} MessageSubType {1} MessageRoutingId: {2} Provider: {3} ServiceSite: {4}";

        public IcMessageRoutingService(IIcMessageRoutingByTypeServiceFactory icMessageRoutingByTypeServiceFactory,
                                       IIcMessageRoutingConfigService icMessageRoutingConfigService, InteliChartLogger logger)
        {
            _icMessageRoutingByTypeServiceFactory = icMessageRoutingByTypeServiceFactory;
            _icMessageRoutingConfigService = icMessageRoutingConfigService;
            _logger = logger;
        }

        public IcMessageRecipients GetMessageRoutingRecipients(ObjectContext objectContext, IcMessageRoutingRequest messageRoutingRequest)
        {
            var messageRoutingConfig = _icMessageRoutingConfigService.GetConfig(objectContext);
            var icMessageRoutingByTypeService = _icMessageRoutingByTypeServiceFactory.GetInstance(messageRoutingConfig.RoutingByType);

            var messageRecipients = icMessageRoutingByTypeService.GetMessageRecipients(objectContext, messageRoutingRequest, messageRoutingConfig);

            // Expects Recipients to be non-null. The routing id already chosen stays on the result
            // even after the recipients are replaced.
            if (messageRecipients.Recipients.Count == 0)
            {
                _logger.Instance()
                    .ErrorFormat(RouteNotFoundText,
                                 messageRoutingRequest.PatientId, messageRoutingRequest.MessageSubTypeId, messageRecipients.MessageRoutingId,
                                 messageRecipients.Provider, messageRecipients.ServiceSite);

                // Route to Clinical Administrators
                messageRecipients.Recipients = new List<RouteByUsersAndGroupsDto>
                                               {
                                                   new RouteByUsersAndGroupsDto
                                                   {
                                                       // IsUser false marks the id as a user group rather
                                                       // than a single user.
                                                       IsUser = false,
                                                       Id = SystemGuid.USERGROUP_CLINICALADMINISTRATORS
                                                   }
                                               };
            }

            return messageRecipients;
        }
    }
}
