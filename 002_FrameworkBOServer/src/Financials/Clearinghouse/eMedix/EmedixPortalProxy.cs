/*
 * Passes each transaction-portal operation on to an IEmedixTransactionPortalService that is
 * resolved again for every call. Each method creates a new AppServerCompositionRoot and an
 * ObjectContext from the stored database context. It hands both, with that context, to the stored
 * factory delegate and calls the matching service method with the connection mode fixed at
 * construction. Both objects are disposed when the call ends. Instances come only from the two
 * GetInstance overloads, because the constructor is private. The three fields are set once and
 * then only read, so they are shared by every call.
 */
using System.Threading.Tasks;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using Neo.Core;
using System;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix {
    public class EmedixPortalProxy : IEmedixPortalProxy {
        private IDBContext _dbContext;
        /// <summary>
        /// Factory called once per operation with the database context, the new composition root
        /// and the new object context. Whatever it returns is used for that single call and not
        /// kept.
        /// </summary>
        private Func<IDBContext, AppServerCompositionRoot, ObjectContext, IEmedixTransactionPortalService> _getService;

        /// <summary>
        /// Passed as the first argument to every mode-aware service call, so one proxy instance
        /// always works in the one mode it was built with.
        /// </summary>
        private EmedixTransactionPortalConnectionMode _connectionMode;

        /// <summary>
        /// Uses the class's own GetService as the factory, so the service comes from a freshly
        /// initialized composition root on each call.
        /// </summary>
        public static IEmedixPortalProxy GetInstance(IDBContext dbContext, EmedixTransactionPortalConnectionMode connectionMode) {
            return new EmedixPortalProxy(dbContext, GetService, connectionMode);
        }

        /// <summary>
        /// Lets the caller supply the factory, so a different IEmedixTransactionPortalService can
        /// be returned without a composition root being used for resolution.
        /// </summary>
        public static IEmedixPortalProxy GetInstance(IDBContext dbContext, Func<IDBContext, AppServerCompositionRoot, ObjectContext, IEmedixTransactionPortalService> getService, EmedixTransactionPortalConnectionMode connectionMode) {
            return new EmedixPortalProxy(dbContext, getService, connectionMode);
        }

        private EmedixPortalProxy(IDBContext dbContext, Func<IDBContext, AppServerCompositionRoot, ObjectContext, IEmedixTransactionPortalService> getService, EmedixTransactionPortalConnectionMode connectionMode) {
            _dbContext = dbContext;
            _getService = getService;
            _connectionMode = connectionMode;
        }

        /// <summary>
        /// Initializes the composition root with the database context before asking it for the
        /// service. The objectContext argument is not used here; it is accepted only to match the
        /// delegate signature. The caller owns compositionRoot and disposes it after the call.
        /// </summary>
        public static IEmedixTransactionPortalService GetService(IDBContext dbContext, AppServerCompositionRoot compositionRoot, ObjectContext objectContext) {
            compositionRoot.Initialize(dbContext);
            return compositionRoot.GetService<IEmedixTransactionPortalService>();
        }
       

        /// <summary>
        /// Uses await inside the using blocks, so the composition root and object context stay
        /// alive until the service's task completes. Returning the task without awaiting it would
        /// dispose both while the request may still be running. Every async method below follows
        /// the same pattern.
        /// </summary>
        public async Task<RequestDirectoryListResponse> RequestDirectoryListAsync(RequestDirectoryListRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).RequestDirectoryListAsync(_connectionMode, request);
            }
        }

        /// <summary>
        /// Same per-call pattern; the response comes straight from the service's
        /// RequestResponsesAsync with no changes.
        /// </summary>
        public async Task<RequestResponseResponse> RequestResponsesAsync(RequestResponseRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).RequestResponsesAsync(_connectionMode, request);
            }
        }

        /// <summary>
        /// Same per-call pattern; the request is passed through unchanged with the stored
        /// connection mode.
        /// </summary>
        public async Task<SendFileResponse> SendFileAsync(SendFileRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).SendFileAsync(_connectionMode, request);
            }
        }

        public async Task<SendFileStatementResponse> SendFileStatementAsync(SendFileStatementRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).SendFileStatementAsync(_connectionMode, request);
            }
        }

        /// <summary>
        /// Same per-call pattern, forwarding the claim-status request to the service method of the
        /// same name.
        /// </summary>
        public async Task<EmedixSendClaimStatusResponse> SendClaimStatusRequestANSIAsync(EmedixSendClaimStatusRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).SendClaimStatusRequestANSIAsync(_connectionMode, request);
            }
        }


        public async Task<EmedixGetCsiReportResponse> GetCsiReportANSIAsync(EmedixGetCsiReportRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).GetCsiReportANSIAsync(_connectionMode, request);
            }
        }

        /// <summary>
        /// Same per-call pattern; the service's archive result is returned as is.
        /// </summary>
        public async Task<ArchiveFileResponse> ArchiveFileAsync(ArchiveFileRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).ArchiveFileAsync(_connectionMode, request);
            }
        }

        public async Task<EmedixArchiveResponseResponse> ArchiveResponseAsync(EmedixArchiveResponseRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).ArchiveResponseAsync(_connectionMode, request);
            }
        }

        public async Task<RequestFileResponse> RequestFileAsync(RequestFileRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).RequestFileAsync(_connectionMode, request);
            }
        }
        /// <summary>
        /// Synchronous, so the service call finishes before the using blocks dispose the
        /// composition root and object context. Only the connection mode is passed, no request.
        /// </summary>
        public SubmissionModeEnum GetSubmissionMode () {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot ()) 
            using (ObjectContext objectContext = _dbContext.GetObjectContext ("EmedixPortalProxy", true)) {
                return _getService(_dbContext, compositionRoot, objectContext).GetSubmissionMode(_connectionMode);
            }
        }
        /// <summary>
        /// Passes null as the second argument to the service's GetSettings, next to the connection
        /// mode.
        /// </summary>
        public EmedixTransactionPortalSettings GetSettings()
        {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot ()) 
            using (ObjectContext objectContext = _dbContext.GetObjectContext ("EmedixPortalProxy", true)) {
                return _getService(_dbContext, compositionRoot, objectContext).GetSettings(_connectionMode, null);
            }
        }

        /// <summary>
        /// Needs no request object; only the stored connection mode reaches the service.
        /// </summary>
        public async Task<IsConnectedResponse> IsConnectedAsync () {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot ())
            using (ObjectContext objectContext = _dbContext.GetObjectContext ("EmedixPortalProxy", true)) {
                return await _getService (_dbContext, compositionRoot, objectContext).IsConnectedAsync (_connectionMode);
            }
        }

        /// <summary>
        /// Async form of the compliance send; it shares the request type and response type with
        /// SendCompliance below.
        /// </summary>
        public async Task<SendComplianceResponse> SendComplianceAsync(RequestComplianceRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot ())
            using (ObjectContext objectContext = _dbContext.GetObjectContext ("EmedixPortalProxy", true)) {
                return await _getService(_dbContext, compositionRoot, objectContext).SendComplianceAsync(_connectionMode, request);
            }
        }
        /// <summary>
        /// Blocking form of the compliance send. The service call returns before disposal, so no
        /// await is needed to keep the context alive.
        /// </summary>
        public SendComplianceResponse SendCompliance(RequestComplianceRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot()) 
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return _getService(_dbContext, compositionRoot, objectContext).SendCompliance(_connectionMode, request);
            }
        }
        /// <summary>
        /// Takes the same request as SendCompliance but returns ComplianceResponseEMEDIX instead of
        /// SendComplianceResponse, whatever the service's SendEmedixCompliance produces.
        /// </summary>
        public cyviRix.FrameworkBO.TransactionPortal.ComplianceResponseEMEDIX SendEmedixCompliance (RequestComplianceRequest request) {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot()) 
            using (ObjectContext objectContext = _dbContext.GetObjectContext("EmedixPortalProxy", true)) {
                return _getService(_dbContext, compositionRoot, objectContext).SendEmedixCompliance(_connectionMode, request);
            }
        }
    }
}
