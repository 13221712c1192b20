/*
 * Exposes SMS licensing and configuration and activates an integration partner by creating its
 * mailboxes. Activation always runs with TestMode false. Each step is recorded in a workflow log,
 * and any exception is caught into that log and reported as false. The log is then written as an
 * audit record through the injected database context, whether creation succeeded or not. The
 * database-context parameters on the licensing and configuration methods are never read.
 */
using System;
using cyviRix.Framework.CustomAttributes;
using System.IO;
using System.Xml.Serialization;
using System.ServiceModel;
using cyviRix.FrameworkBO.Util.SMSServices;
using cyviRix.FrameworkBO.Repositories.Models;
using System.IO.Ports;
using FrameworkBO.MobileNeo;
using System.IO.Pipes;
using System.Dynamic;
using cyviRix.FrameworkBO.Services.IntegrationPartner;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.ClientEndpoints
{
    [CustomInstanceCreator(typeof(Util.DependencyResolver.DependencyInjectionCreator))]
    public class SmsClientEndpoint : Interfaces.ClientEndpoints.ISmsClientEndpoint
    {
        private readonly ISMSConfigurationService smsConfigurationService;
        private readonly IIntegrationPartnerService integrationPartnerService;
        private readonly IDBContextProvider dbContextProvider;

        public SmsClientEndpoint(ISMSConfigurationService smsConfigurationService,
            IIntegrationPartnerService integrationPartnerService, IDBContextProvider dbContextProvider)
        {
            this.smsConfigurationService = smsConfigurationService;
            this.integrationPartnerService = integrationPartnerService;
            this.dbContextProvider = dbContextProvider;
        }

        //This is the dynamically created mailbox and UID for shorted URL redirect
        public bool Activate(Guid integrationPartnerUid)
        {
            // True only when mailbox creation completed without an exception; failures come back
            // as false, never as thrown errors.
            return this.CreateMailboxes(integrationPartnerUid);
        }

        public ISMSConfigurationService GetSMSConfigurationService(cyviRix.Framework.Interfaces.IDBContext dbContext)
        {
            // The dbContext argument is ignored, and the same injected service is returned for any
            // context, including null.
            return smsConfigurationService;
        }

        public bool IsSMSServiceLicensed(cyviRix.Framework.Interfaces.IDBContext dbContext)
        {
            // The licence answer comes from the injected service; the dbContext argument plays no
            // part.
            return smsConfigurationService.IsSMSServiceLicensed();
        }

        public bool IsSMSServiceLicensed()
        {
            // Passes null as the context, which the other overload never reads.
            return IsSMSServiceLicensed(null);
        }

        private bool CreateMailboxes(Guid integrationPartnerUid)
        {
            // Stays false unless the try block runs to its end.
            bool results = false;

            // Both the log and the audit entry carry the name
            // IntegrationPartnerClientEndpoint.CreateMailboxes rather than this class's name, so
            // audit searches need that name.
            WorkflowLog workflowLog = WorkflowLog.Create("IntegrationPartnerClientEndpoint.CreateMailboxes", 2);
            workflowLog.Add($"IntegrationPartnerUid: {integrationPartnerUid}");
            // Records the same false value that is hard-coded into the arguments below.
            workflowLog.Add("TestMode: False");

            try
            {

                var createMailboxArgs = new CreateMailboxArgs()
                {
                    IntegrationPartnerUid = integrationPartnerUid,
                    TestMode = false,
                    WorkflowLog = workflowLog
                };

                // "Completed" and the true result are reached only if this call returns normally.
                integrationPartnerService.CreateMailboxes(createMailboxArgs);

                workflowLog.Add("Completed");
                results = true;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the stack trace is dropped and nothing is
                // rethrown.
                workflowLog.Add("Exception: " + ex.Message);
            }

            // Runs after both success and failure, without runtime information or extra details.
            // An exception from this call is not caught here.
            AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(dbContextProvider.DBContext, "IntegrationPartnerClientEndpoint.CreateMailboxes", workflowLog, includeRuntimeInformation: false, additionalInformation: null);

            return results;
        }
    }
}
