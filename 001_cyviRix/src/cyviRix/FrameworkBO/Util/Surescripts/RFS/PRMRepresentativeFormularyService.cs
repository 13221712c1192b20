/*
 * Runs a representative formulary check for one visit medication on a background task and reports
 * progress through Started and Completed events. The constructor reads the feature setting and
 * parses its XML field list. Fetch runs FetchAsync on a worker task, which validates the
 * medication, asks SurescriptsCommonRFS.CheckChanges whether anything relevant changed, and only
 * then calls RepresentativeFormularyService, keeping its Response, PreviousParameters and any
 * metric. A lock-guarded in-process flag folds overlapping Fetch calls into a single replay after
 * the running one finishes. Metrics pile up until Flush hands a snapshot to FlushAudit on another
 * task.
 */
using System;
using System.Collections.Generic;

using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.RFS;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Features;

using Neo.Core;
using Neo.Framework;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    public class PRMRepresentativeFormularyService : IDisposable
    {
        #region Privates
        private ClientRuntimeContext _clientRuntimeContext;
        private PRMServerContext _serverContext;
        private RelVisitMedication _relVisitMedication;
        /// <summary>
        /// True only when the feature exists, is enabled and has non-empty XML; while false, every
        /// fetch ends with status denied.
        /// </summary>
        private bool _isFeatureEnabled;
        private string _customerNumber = string.Empty;
        /// <summary>
        /// Parsed once in the constructor and passed to CheckChanges together with the "//Field"
        /// path.
        /// </summary>
        private XDocument _listProductParameterXML;
        private DateTime? _insuranceExpirationDate;
        /// <summary>
        /// Passed by ref to CheckChanges on each fetch and cleared whenever a fetch ends denied or
        /// insufficient.
        /// </summary>
        private Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters> _fields = new Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters>();
        /// <summary>
        /// Metrics from service calls that wait for Flush; guarded by _fetchLock because FetchAsync
        /// adds to it from a worker task.
        /// </summary>
        private List<MetricDto> reportMetrics = new List<MetricDto>();

        public event EventHandler<RepresentativeFormularyServiceEventArgs> RepresentativeFormularyServiceStarted;

        public event EventHandler<RepresentativeFormularyServiceEventArgs> RepresentativeFormularyServiceCompleted;

        /// <summary>
        /// Raised from FetchAsync on the worker task just before the remote call, so subscribers
        /// run off the calling thread.
        /// </summary>
        private void OnRepresentativeFormularyServiceStarted(StatusEnum status)
        {
            if (this.RepresentativeFormularyServiceStarted != null)
            {
                this.RepresentativeFormularyServiceStarted(this, new RepresentativeFormularyServiceEventArgs(status));
            }
        }

        /// <summary>
        /// Raised from Fetch's continuation with the final status, or with error if FetchAsync
        /// threw.
        /// </summary>
        private void OnRepresentativeFormularyServiceCompleted(StatusEnum status)
        {
            if (this.RepresentativeFormularyServiceCompleted != null)
            {
                this.RepresentativeFormularyServiceCompleted(this, new RepresentativeFormularyServiceEventArgs(status));
            }
        }
        #endregion

        #region Behaviors

        /// <summary>
        /// Initializes a new instance of the PRMRepresentativeFormularyService class.
        /// </summary>
        /// <param name="clientRuntimeContext"></param>
        /// <param name="customerNumber"></param>
        /// <param name="relVisitMedication"></param>
        /// <param name="insuranceExpirationDate"></param>
        public PRMRepresentativeFormularyService(
            ClientRuntimeContext clientRuntimeContext,
            string customerNumber,
            RelVisitMedication relVisitMedication, 
            DateTime? insuranceExpirationDate)
        {
            // relVisitMedication and clientRuntimeContext must not be null, since both are
            // dereferenced here.
            _clientRuntimeContext = clientRuntimeContext;
            _serverContext = clientRuntimeContext.Server;
            _relVisitMedication = relVisitMedication;
            _insuranceExpirationDate = insuranceExpirationDate;
            _customerNumber = customerNumber;

            Surescripts_RepresentativeFormularyService feature = Surescripts_RepresentativeFormularyService.Get(_relVisitMedication.Context);
            // The XML is parsed right away, so malformed XML in an enabled feature makes the
            // constructor throw.
            _isFeatureEnabled = ((feature != null) && feature.IsEnabled && (!string.IsNullOrEmpty(feature.XMLValue))) ? true : false;
            if (_isFeatureEnabled == true)
            {
                _listProductParameterXML = XDocument.Parse(feature.XMLValue);
            }
        }

        /// <summary>
        /// Clears references rather than releasing resources; when the feature is enabled, a later
        /// fetch then ends with status disposed.
        /// </summary>
        public void Dispose()
        {
            _serverContext = null;
            _relVisitMedication = null;
            _listProductParameterXML = null;
            _fields = null;

            Response = null;
        }

        /// <summary>
        /// Gets RelVisitMedication
        /// </summary>
        public RelVisitMedication RelVisitMedication
        {
            get
            {
                return _relVisitMedication;
            }
        }
        #endregion

        /// <summary>
        /// Holds the last fetch result: a status-only response for denied, insufficient or disposed
        /// outcomes, otherwise the service's response.
        /// </summary>
        public ResponseDto Response;
        /// <summary>
        /// Taken from the previous service response and sent back on the next call as
        /// OptionsDto.PreviousParameters.
        /// </summary>
        public string PreviousParameters;
        /// <summary>
        /// Copied from the SIG's FDB_MEDID at the start of each Fetch when a SIG is set.
        /// </summary>
        public int medid;
        /// <summary>
        /// inProcess and hadFetchWhileInProcess are read and written only under _fetchLock;
        /// together they allow one running fetch and at most one pending replay.
        /// </summary>
        private bool inProcess = false;
        private bool hadFetchWhileInProcess = false;
        private readonly object _fetchLock = new object();

        public void Fetch(bool resetRFS, bool delegatePermission)
        {
            // While a fetch is running, a new call only sets the replay flag; any number of calls
            // during one run still lead to a single replay.
            lock (_fetchLock)
            {
                if (inProcess == true)
                {
                    hadFetchWhileInProcess = true;
                    return;
                }
                inProcess = true;
            }

            if (_relVisitMedication != null)
            {
                if (_relVisitMedication.MedicationSIGUid != Guid.Empty)
                {
                    if (_relVisitMedication.MedicationSIG.FDB_MEDID != medid)
                    {
                        medid = _relVisitMedication.MedicationSIG.FDB_MEDID;
                    }
                }
            }

            // FetchAsync runs synchronously on a thread-pool task. The continuation clears
            // inProcess before raising Completed, so a Fetch made from a Completed handler starts
            // a new run rather than being folded into a replay.
            Task.Run(() => { return FetchAsync(delegatePermission); }
            ).ContinueWith(t =>
                {
                    try {
                        lock (_fetchLock)
                        {
                            inProcess = false;
                        }
                        // When FetchAsync faulted, error is reported and the method returns
                        // without consuming the replay flag, which stays set for the next run.
                        if( t.Exception != null )
                        {
                            try{
                                OnRepresentativeFormularyServiceCompleted(StatusEnum.error);
                            }
                            catch{
                            }
                            return;
                        }
                        // t.Result returns without throwing here, because faulted tasks already
                        // returned above.
                        OnRepresentativeFormularyServiceCompleted((t.Result));
                        bool replay;
                        lock (_fetchLock)
                        {
                            // The flag is read and reset under the lock, so one replay stands for
                            // every Fetch that arrived during the run.
                            replay = hadFetchWhileInProcess;
                            hadFetchWhileInProcess = false;
                        }
                        if( replay == true )
                        {
                            // The replay passes resetRFS false and this run's delegatePermission;
                            // the arguments of the deferred calls are not kept.
                            Fetch(false, delegatePermission);
                        }
                    }
                    catch(AggregateException){
                        OnRepresentativeFormularyServiceCompleted(StatusEnum.error);
                    }
                }
            );
        }

        /// <summary>
        /// Runs synchronously on the worker thread, and every exit sets Response and returns its
        /// status. Checks run in this order: feature disabled gives denied; missing context,
        /// parameters or medication, a deleted medication or a disposed context give disposed; a
        /// missing SIG, directory, provider or delegate permission gives denied; an administered or
        /// sample SIG gives denied; a missing NDC, missing eligibility, or not exactly one SIG
        /// detail gives insufficient.
        /// </summary>
        private StatusEnum FetchAsync(bool delegatePermission)
        {
            string denyStatus = string.Empty;

            // JOB 
            if (_isFeatureEnabled == false)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);
                return Response.Status;
            }

            // VALIDATE
            if ((_serverContext == null) || (_listProductParameterXML == null) || (_relVisitMedication == null) || (_relVisitMedication.IsDeleted == true) || (_relVisitMedication.Context.IsDisposed == true))
            {
                // Drops references here, so later fetches also take this path.
                Dispose();
                Response = SetResponseStatus(StatusEnum.disposed, string.Empty);
                return Response.Status;
            }
            // MedicationSIGUid is tested before MedicationSIG is dereferenced, relying on the
            // short-circuit of ||.
            if ((_relVisitMedication.MedicationSIGUid == Guid.Empty) || (_relVisitMedication.MedicationSIG.ProviderDirectoryUid == Guid.Empty) || (_relVisitMedication.MedicationSIG.ProviderUid == Guid.Empty) || (delegatePermission == false))
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);
                return Response.Status;
            }
            if ((_relVisitMedication.MedicationSIG.IsAdministered == true) || (_relVisitMedication.MedicationSIG.IsSampleGiven == true))
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);
                return Response.Status;
            }
            if (string.IsNullOrEmpty(_relVisitMedication.MedicationSIG.NDC) == true)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Drug does not have an NDC code; ");
                return Response.Status;
            }
            if (_relVisitMedication.MedicationSIG.PatienteRxEligibilityUid == Guid.Empty)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Rx Benefits / Patient eligibility not set; ");
                return Response.Status;
            }
            // Example: a SIG with two detail rows fails even when FirstSIGDetail is set, giving
            // insufficient with the ePrescribing message.
            if ((_relVisitMedication.MedicationSIG.FirstSIGDetail == null) || (_relVisitMedication.MedicationSIG.SIGDetailMedicationSIG.Count != 1))
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Medication not valid for ePrescribing; ");
                return Response.Status;
            }

            // ANALYSE 
            Dictionary<Tuple<string, string>, string> list = new Dictionary<Tuple<string, string>, string>();
            // The medication and the XML field list go to CheckChanges, which may update _fields
            // by ref. Only insufficient or unchanged stop here; any other status goes on to the
            // remote call.
            StatusEnum status = SurescriptsCommonRFS.CheckChanges(_relVisitMedication, _listProductParameterXML, "//Field", list, ref _fields);
            if (status == StatusEnum.insufficient)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, string.Empty);
                return Response.Status;
            }
            else if (status == StatusEnum.unchanged)
            {
                // Unchanged keeps the previous Response and its payload and only resets Status; a
                // fresh response is made only when none exists yet.
                if (this.Response == null)
                {
                    Response = SetResponseStatus(StatusEnum.unchanged, string.Empty);
                }
                this.Response.Status = StatusEnum.unchanged;
                return Response.Status;
            }

            // NEW 
            if (this.Response == null)
            {
                this.Response = new ResponseDto();
            }

            // Status is set to processing on the existing Response before Started fires, so a
            // handler reading Response sees processing with the previous payload.
            this.Response.Status = StatusEnum.processing;
            this.OnRepresentativeFormularyServiceStarted(this.Response.Status);

            // SERVICE
            RepresentativeFormularyService.OptionsDto options = new RepresentativeFormularyService.OptionsDto()
            {
                PharmacyUid = _relVisitMedication.Pharmacy != null ? _relVisitMedication.Pharmacy.PharmacyUid : Guid.Empty,
                PatienteRxEligibilityUid = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.PatienteRxEligibilityUid : Guid.Empty,
                ProviderDirectoryUid = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.ProviderDirectoryUid : Guid.Empty,
                Proposed_RelVisitMedicationUid = _relVisitMedication.RelVisitMedicationUid,
                InsuranceExpirationDate = _insuranceExpirationDate,
                VisitDate = _relVisitMedication.Visit.VisitDate,
                MedicationSIG_Name = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.Name : string.Empty,
                MedicationSIG_DispenseAsWritten = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.DispenseAsWritten : true,
                MedicationSIG_RefillQuantity = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.RefillQuantity : 0,
                MedicationSIG_FDB_MEDID = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.FDB_MEDID : 0,
                MedicationSIG_NDC = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.NDC : string.Empty,
                MedicationSIG_Strength = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.Strength : string.Empty,
                MedicationSIG_ControlledScheduleTag = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.ControlledScheduleTag : string.Empty,
                MedicationSIG_PotencyUnitCode = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.PotencyUnitCode : string.Empty,
                MedicationSIG_CreatedDateTime = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.CreatedDateTime : DateTime.Now,
                MedicationSIG_WritenDate = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.WrittenDate : string.Empty,
                MedicationSIG_EarliestFillDate = _relVisitMedication.MedicationSIGUid != Guid.Empty ? _relVisitMedication.MedicationSIG.EarliestFillDate : string.Empty,
                PreviousParameters = PreviousParameters
            };

            // The SIG guards in the options always take the SIG branch, because an empty
            // MedicationSIGUid already returned denied above.
            RepresentativeFormularyService.OptionsDto dto = options;
            // The service's Response is read straight after construction, with no separate request
            // call.
            RepresentativeFormularyService s = new RepresentativeFormularyService(_clientRuntimeContext, _serverContext, _relVisitMedication.Context, dto, null);
            Response = s.Response;
            // Kept so the next service call receives these parameters.
            PreviousParameters = s.Response.Parameters;
            if (s.Response.Metric != null)
            {
                // Locked because Flush may copy and clear reportMetrics from another thread.
                lock (_fetchLock)
                {
                    reportMetrics.Add(s.Response.Metric);
                }
            }
            // UPDATE INDICATOR
            if (string.IsNullOrEmpty(s.Response.ResponseID) == false)
            {
                // Stores the service response id on the medication's formulary XML.
                _relVisitMedication.FormularyXML.PMBCMessageID = s.Response.ResponseID;
            }

            // Returned to Fetch's continuation, which passes it to Completed.
            return s.Response.Status;
        }

        /// <summary>
        /// Marks only the newest pending metric and does nothing when none are pending, for example
        /// right after Flush.
        /// </summary>
        public void SetDisplayed()
        {
            if( reportMetrics == null )
            {
                return;
            }
            if( reportMetrics.Count == 0 )
            {
                return;
            }
            reportMetrics[reportMetrics.Count-1].Displayed = true;
        }

        public void Flush()
        {
            // The context and customer number are copied into locals, so the background task is
            // unaffected if Dispose later nulls _serverContext.
            PRMServerContext serverContext = _serverContext;
            string customerNumber = _customerNumber;
            List<MetricDto> metrics;
            lock (_fetchLock)
            {
                // Snapshot and clear under the lock: metrics added afterwards go to the next
                // Flush, and no metric is sent twice.
                metrics = new List<MetricDto>(reportMetrics);
                reportMetrics.Clear();
            }
            // Flush returns without waiting for FlushAudit to finish.
            Task.Run(() => {
                RepresentativeFormularyService.FlushAudit(serverContext, customerNumber, metrics, null);
            });
        }

        /// <summary>
        /// Sets response status and deny status if applicable
        /// </summary>
        /// <param name="status"></param>
        /// <param name="denyStatus"></param>
        /// <returns></returns>
        private static ResponseDto SetResponseStatus(StatusEnum status, string denyStatus)
        {
            // TransmitStatus.Status carries the enum name as text, so StatusEnum.insufficient
            // becomes "insufficient"; denyStatus carries the reason message and is empty for most
            // outcomes.
            ResponseDto dto = new ResponseDto()
            {
                Status = status,
                TransmitStatus = new TransmitStatusDto()
                {
                    Status = status.ToString(),
                    DenyStatus = denyStatus
                }
            };

            return dto;
        }	

    }
}
