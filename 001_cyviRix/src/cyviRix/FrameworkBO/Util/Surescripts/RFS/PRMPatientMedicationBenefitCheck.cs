/*
 * Runs a patient medication benefit check for one visit medication on a background task and
 * reports the outcome through started and completed events. Fetch guards against overlap with a
 * lock: a call made while a check runs only sets a flag, and the continuation replays one Fetch
 * once the check ends. FetchAsync validates the order, compares coverage fields against the last
 * ones seen, waits out any open debounce window, compares again, then sends an options snapshot to
 * PatientMedicationBenefitCheck. Metrics from each response pile up until Flush hands them to an
 * audit task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.PMBC;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Features;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    /// <summary>
    /// Event data carrying the StatusEnum of one check; only code in this assembly can create it.
    /// </summary>
    public class PatientMedicationBenefitCheckEventArgs : System.EventArgs
    {
        private StatusEnum _status;
        internal PatientMedicationBenefitCheckEventArgs(StatusEnum status)
        {
            _status = status;
        
        }
        public StatusEnum Status { get { return _status; } }
    }
    /// <summary>
    /// Dispose here only drops references; FetchAsync also calls it on itself when the medication
    /// or its context is gone.
    /// </summary>
    public class PRMPatientMedicationBenefitCheck : IDisposable
    {
        /// <summary>
        /// The PatientMedicationBenefitCheckStarted event.
        /// </summary>
        public event EventHandler<PatientMedicationBenefitCheckEventArgs> PatientMedicationBenefitCheckStarted;
        /// <summary>
        /// The PatientMedicationBenefitCheckCompleted event.
        /// </summary>
        public event EventHandler<PatientMedicationBenefitCheckEventArgs> PatientMedicationBenefitCheckCompleted;
        /// <summary>
        /// Invokes the PatientMedicationBenefitCheckStarted event.
        /// </summary>
        private void OnPatientMedicationBenefitCheckStarted(StatusEnum status)
        {
            if (PatientMedicationBenefitCheckStarted == null)
                return;
            PatientMedicationBenefitCheckStarted(this, new PatientMedicationBenefitCheckEventArgs(status));
        }
        /// <summary>
        /// Invokes the PatientMedicationBenefitCheckCompleted event.
        /// </summary>
        private void OnPatientMedicationBenefitCheckCompleted(StatusEnum status)
        {
            if (PatientMedicationBenefitCheckCompleted == null)
                return;
            PatientMedicationBenefitCheckCompleted(this, new PatientMedicationBenefitCheckEventArgs(status));
        }

        private PRMServerContext _serverContext;
        private RelVisitMedication _relVisitMedication;
        private string _customerNumber = string.Empty;

        /// <summary>
        /// Is enabled for practice provider.
        /// </summary>
        private bool _isFeatureEnabled = false;

        /// <summary>
        /// The integer value in SYSTokenIDs determines the interval in seconds between queuing a PMBC (last PMBC timestamp plus this value)
        /// </summary>
        private int _debounceDelay = 30; //default value

        /// <summary>
        /// The xml value in SYSTokenIDs holds the list of products.
        /// </summary>
        private XDocument _listProductParameterXML;

        /// <summary>
        /// Medication fields that affect coverage.
        /// </summary>
        private Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters> _fields = new Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters>();

        /// <summary>
        /// The response.
        /// </summary>
        public ResponseDto Response;

        /// <summary>
        /// The metrics for every surescripts check
        /// </summary>
        private List<MetricDto> reportMetrics = new List<MetricDto>();

        /// <summary>
        /// The feature counts as enabled only when the token exists, is enabled and has XML. Only
        /// then is the debounce interval taken from the token's integer value and the product XML
        /// parsed; XDocument.Parse throws on malformed XML, so construction fails in that case.
        /// When disabled, every FetchAsync returns denied.
        /// </summary>
        public PRMPatientMedicationBenefitCheck(PRMServerContext serverContext, string customerNumber, RelVisitMedication relVisitMedication)
        {
            _serverContext = serverContext;
            _relVisitMedication = relVisitMedication;
            _customerNumber = customerNumber;

            Surescripts_PatientMedicationBenefitCheck fpmbc = Surescripts_PatientMedicationBenefitCheck.Get(_relVisitMedication.Context);
            _isFeatureEnabled = fpmbc != null && fpmbc.IsEnabled && !string.IsNullOrEmpty(fpmbc.XMLValue);

            if (_isFeatureEnabled)
            {
                if (fpmbc.IntegerValue.HasValue)
                    _debounceDelay = fpmbc.IntegerValue.Value;                

                _listProductParameterXML = XDocument.Parse(fpmbc.XMLValue);
            }
        }

        /// <summary>
        /// Nothing is closed here. After this call FetchAsync's null checks take the disposed path,
        /// while reportMetrics is kept, so metrics gathered earlier remain for Flush.
        /// </summary>
        public void Dispose()
        {
            _serverContext = null;
            _relVisitMedication = null;
            _listProductParameterXML = null;
            _fields = null;
            Response = null;
        }

        public RelVisitMedication RelVisitMedication
        {
            get { return _relVisitMedication; }
        }

        /// <summary>
        /// Parameters string from the last response; it goes into the next check's options and is
        /// replaced after each check.
        /// </summary>
        public string PreviousParameters;
        /// <summary>
        /// FDB_MEDID seen by the last Fetch; a change of drug clears the debounce window so the new
        /// drug is checked without waiting.
        /// </summary>
        public int medid = 0;
        /// <summary>
        /// inProcess and hadFetchWhileInProcess are read and written only under _fetchLock, since
        /// Fetch and the task continuation run on different threads.
        /// </summary>
        private bool inProcess = false;
        private bool hadFetchWhileInProcess = false;
        private readonly object _fetchLock = new object();
        /// <summary>
        /// Start of the debounce window; null means no wait. FetchAsync sleeps until this time plus
        /// _debounceDelay seconds before transmitting.
        /// </summary>
        private DateTime? debounceTime;
        public void Fetch(bool resetTimer, bool resetPMBC, bool delegatePermission)
        {
            // Runs before the lock, so it can also end the wait of a check that is already
            // sleeping.
            if (resetTimer)
            {
                debounceTime = null;
            }
            lock (_fetchLock)
            {
                // Calls during a running check are coalesced: however many arrive, only the flag
                // is set, so at most one replay follows the current check.
                if (inProcess)
                {
                    hadFetchWhileInProcess = true;
                    return;
                }
                inProcess = true;
            }
            if (_relVisitMedication != null && _relVisitMedication.MedicationSIGUid != Guid.Empty && _relVisitMedication.MedicationSIG.FDB_MEDID != medid)
            {
                debounceTime = null;
                medid = _relVisitMedication.MedicationSIG.FDB_MEDID;
            }
            // An open window restarts at now. Example: with the default 30 seconds, a Fetch made
            // 20 seconds after the last transmit waits until 50 seconds after it.
            if (debounceTime != null)
            {
                debounceTime = DateTime.Now;
            }

            // inProcess is cleared before the completed event is raised, so a Fetch made from a
            // handler or by the replay below starts a new check instead of being swallowed.
            // Handlers run on a thread-pool thread.
            Task.Run(() => FetchAsync(delegatePermission)).ContinueWith(t =>
            {
                try
                {
                    lock (_fetchLock)
                    {
                        inProcess = false;
                    }
                    // A faulted check reports error and returns before the replay flag is read, so
                    // that flag stays set until a later check completes.
                    if (t.Exception != null)
                    {
                        try
                        {
                            this.OnPatientMedicationBenefitCheckCompleted(StatusEnum.error);
                        }
                        catch { }
                        return;
                    }
                    // t.Result is read only after the fault check above, so it does not rethrow
                    // here.
                    OnPatientMedicationBenefitCheckCompleted(t.Result);
                    bool replay;
                    lock (_fetchLock)
                    {
                        replay = hadFetchWhileInProcess;
                        hadFetchWhileInProcess = false;
                    }
                    if (replay)
                    {
                        // The replay passes false for resetTimer, so the debounce window still
                        // applies to it.
                        Fetch(false, false, delegatePermission);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (AggregateException)
                {
                    // A giant ugly aggregation of exceptions 
                    this.OnPatientMedicationBenefitCheckCompleted(StatusEnum.error);
                }
            });
        }
        
        /// <summary>
        /// Fetches the benefit estimate based on Patient Eligibility information and
        /// Prescription data. The results of which are returned in the
        /// PatientMedicationBenefitCheckCompleted event.
        /// </summary>
        private StatusEnum FetchAsync(bool delegatePermission)
        {
            //but the feature may have been disabled while waiting for the request to complete.  this will interrupt the check.
            if (!_isFeatureEnabled)
            {
                // Clearing _fields forgets the last-seen values, so the next check counts as
                // changed; every early exit below that ends the check does the same.
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);
                return Response.Status;
            }

            // This may happen while the thread of is waiting to process.
            if (_serverContext == null || _listProductParameterXML == null || _relVisitMedication == null || _relVisitMedication.IsDeleted || _relVisitMedication.Context.IsDisposed)
            {
                // Cleanup resources.  
                Dispose();
                // Dispose sets Response to null, so the disposed status has to be assigned after
                // it.
                Response = SetResponseStatus(StatusEnum.disposed, string.Empty);
                return Response.Status;
            }

            // Ignore the order when delegation permissions are denied.
            if (_relVisitMedication.MedicationSIGUid == Guid.Empty || _relVisitMedication.MedicationSIG.ProviderDirectoryUid == Guid.Empty || _relVisitMedication.MedicationSIG.ProviderUid == Guid.Empty || !delegatePermission)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);                
                return Response.Status;
            }

            // Administered / SampleGiven orders are ignored.
            if (_relVisitMedication.MedicationSIG.IsAdministered || _relVisitMedication.MedicationSIG.IsSampleGiven)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.denied, string.Empty);
                return Response.Status;
            }

            if (string.IsNullOrEmpty(_relVisitMedication.MedicationSIG.NDC))
            {
                _fields.Clear();
                // Each insufficient exit puts its reason, ending in "; ", into
                // TransmitStatus.DenyStatus.
                Response = SetResponseStatus(StatusEnum.insufficient, "Drug does not have an NDC code; ");
                return Response.Status;
            }
            if (_relVisitMedication.MedicationSIG.PharmacyUid == Guid.Empty)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Pharmacy not set; ");
                return Response.Status;
            }
            if (_relVisitMedication.MedicationSIG.PatienteRxEligibilityUid == Guid.Empty)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Rx Benefits / Patient eligibility not set; ");
                return Response.Status;
            }
            // Exactly one SIG detail is required; a null first detail or a count other than one
            // fails.
            if (_relVisitMedication.MedicationSIG.FirstSIGDetail == null || _relVisitMedication.MedicationSIG.SIGDetailMedicationSIG.Count != 1)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Medication not valid for ePrescribing; ");
                return Response.Status;
            }
            // An empty quantity passes; only a non-empty quantity that is not numeric fails.
            if (!string.IsNullOrEmpty(_relVisitMedication.MedicationSIG.FirstSIGDetail.QuantityTrim) && 
                !RelVisitMedication.isQuantityNumeric(_relVisitMedication.MedicationSIG.FirstSIGDetail.QuantityTrim, false))
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "Prescription quantity not valid for ePrescribing; ");
                return Response.Status;
            }
            // The short-circuit reads SIGQuantityUnitOfMeasure only when its Uid is set.
            if (_relVisitMedication.MedicationSIG.SIGQuantityUnitOfMeasureUid == Guid.Empty || string.IsNullOrEmpty(_relVisitMedication.MedicationSIG.SIGQuantityUnitOfMeasure.NCItCode))
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, "UOM not set; ");
                return Response.Status;
            }

            // Status:  determine if any changes have been made that determine drug coverage.
            Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters> currentFields = new Dictionary<string, SurescriptsCommonRFS.CheckChangeParameters>();
            // The first comparison works on a copy, so the stored _fields stays as it was until
            // the second comparison after the wait, which receives _fields itself.
            foreach (KeyValuePair<string, SurescriptsCommonRFS.CheckChangeParameters> pair in _fields)
            {
                currentFields.Add(pair.Key, pair.Value);
            }
            

            Dictionary<Tuple<string,string>, string> validParameters;
            validParameters = new Dictionary<Tuple<string, string>, string>();
            var ret = SurescriptsCommonRFS.CheckChanges(_relVisitMedication, 
                        _listProductParameterXML, "//Field", validParameters, ref currentFields);
            if (ret == StatusEnum.insufficient)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, string.Empty);
                return Response.Status;
            }
            // An unchanged check keeps the previous response and its results, changing only the
            // status.
            if (ret == StatusEnum.unchanged)
            {
                if (Response == null)
                {
                    Response = SetResponseStatus(StatusEnum.unchanged, string.Empty);
                }
                Response.Status = StatusEnum.unchanged;
                return Response.Status;
            }

            if (Response == null)
            {
                Response = SetResponseStatus(StatusEnum.processing, string.Empty);
            }
            Response.Status = StatusEnum.processing;

            // Raised from the background task, so subscribers must not assume the caller's thread.
            OnPatientMedicationBenefitCheckStarted(Response.Status);

            // Debounce Rule.  If a request is in queue wait to fire the single request.
            if (debounceTime != null)
            {
                // Polls once a second. Example: with a 30-second delay and a window opened 10
                // seconds ago, about 20 sleeps pass. The loop also ends early if Fetch with
                // resetTimer set clears debounceTime.
                while (debounceTime != null && DateTime.Now < ((DateTime)debounceTime).AddSeconds(_debounceDelay))
                {
                    Thread.Sleep(1000);
                }

                // This may happen while waiting. Cleanup resources. 
                // In some scenarios ServerContext may have a memory address, but memory may have been deallocated.
                if (_serverContext == null || _relVisitMedication == null || _listProductParameterXML == null || _relVisitMedication.IsDeleted || _relVisitMedication.Context.IsDisposed)
                {
                    // Cleanup resources.
                    Dispose();
                    // Same cleanup as before the wait, since the medication or context may have
                    // gone while sleeping.
                    Response = SetResponseStatus(StatusEnum.disposed, string.Empty);
                    return Response.Status;
                }
            }

            // Perform another check and return if unchanged already.
            validParameters = new Dictionary<Tuple<string, string>, string>();
            // This comparison runs on _fields by ref, so the values seen here become the baseline
            // for the next check.
            ret = SurescriptsCommonRFS.CheckChanges(_relVisitMedication, _listProductParameterXML, "//Field", validParameters, ref _fields);
            if (ret == StatusEnum.insufficient)
            {
                _fields.Clear();
                Response = SetResponseStatus(StatusEnum.insufficient, string.Empty);
                return Response.Status;
            }
            // If the fields match the stored ones after the wait, nothing is transmitted.
            if (ret == StatusEnum.unchanged)
            {
                return StatusEnum.unchanged;
            }

            // Transmit Timer interval start.
            debounceTime = DateTime.Now;

            if (Response == null)
            {
                Response = new ResponseDto();
            }
            Response.Status = StatusEnum.processing;

            // A snapshot of the order, pharmacy, eligibility and first SIG detail taken now, so
            // the request carries the values that passed the checks above.
            var copyOfParameters = new PatientMedicationBenefitCheck.OptionsDto()
            {
                PharmacyUid = _relVisitMedication.Pharmacy == null ? Guid.Empty : _relVisitMedication.Pharmacy.PharmacyUid,
                PatienteRxEligibilityUid = _relVisitMedication.MedicationSIGUid == Guid.Empty ? Guid.Empty : _relVisitMedication.MedicationSIG.PatienteRxEligibilityUid,
                ProviderDirectoryUid = _relVisitMedication.MedicationSIGUid == Guid.Empty ? Guid.Empty : _relVisitMedication.MedicationSIG.ProviderDirectoryUid,
                Proposed_RelVisitMedicationUid = _relVisitMedication.RelVisitMedicationUid,
                VisitDate = _relVisitMedication.Visit.VisitDate,

                MedicationSIG_AuthorCode = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.AuthorCode,
                MedicationSIG_Name = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.Name,
                MedicationSIG_DispenseAsWritten = _relVisitMedication.MedicationSIGUid == Guid.Empty ? true : _relVisitMedication.MedicationSIG.DispenseAsWritten,
                MedicationSIG_RefillQuantity = _relVisitMedication.MedicationSIGUid == Guid.Empty ? 0 : _relVisitMedication.MedicationSIG.RefillQuantity,
                MedicationSIG_FDB_MEDID = _relVisitMedication.MedicationSIGUid == Guid.Empty ? 0 : _relVisitMedication.MedicationSIG.FDB_MEDID,
                MedicationSIG_NDC = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.NDC,
                MedicationSIG_Strength = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.Strength,
                MedicationSIG_ControlledScheduleTag = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.ControlledScheduleTag,
                MedicationSIG_PotencyUnitCode = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.PotencyUnitCode,
                MedicationSIG_CreatedDateTime = _relVisitMedication.MedicationSIGUid == Guid.Empty ? DateTime.Now : _relVisitMedication.MedicationSIG.CreatedDateTime,
                MedicationSIG_WritenDate = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.WrittenDate,
                MedicationSIG_EarliestFillDate = _relVisitMedication.MedicationSIGUid == Guid.Empty ? string.Empty : _relVisitMedication.MedicationSIG.EarliestFillDate,
                SIGDetail_DirectionEPrescribe = _relVisitMedication.MedicationSIGUid == Guid.Empty || _relVisitMedication.MedicationSIG.FirstSIGDetail == null ? string.Empty : _relVisitMedication.MedicationSIG.FirstSIGDetail.DirectionEPrescribe,
                SIGDetail_QuantityTrim = _relVisitMedication.MedicationSIGUid == Guid.Empty || _relVisitMedication.MedicationSIG.FirstSIGDetail == null ? string.Empty : _relVisitMedication.MedicationSIG.FirstSIGDetail.QuantityTrim,
                SIGDetail_CommentEPrescribe = _relVisitMedication.MedicationSIGUid == Guid.Empty || _relVisitMedication.MedicationSIG.FirstSIGDetail == null ? string.Empty : _relVisitMedication.MedicationSIG.FirstSIGDetail.CommentEPrescribe,
                SIGDetail_DurationNull = _relVisitMedication.MedicationSIGUid == Guid.Empty || _relVisitMedication.MedicationSIG.FirstSIGDetail == null ? (short?)null : (short?)_relVisitMedication.MedicationSIG.FirstSIGDetail.DurationNull,

                PreviousParameters = PreviousParameters
            };

            // Response is read straight after construction, so the check's result is ready once
            // the constructor returns.
            var i = new PatientMedicationBenefitCheck(_serverContext, _relVisitMedication.Context, copyOfParameters, null);

            //processing...
            Response = i.Response;
            //update parameter data associated with the response
            PreviousParameters = i.Response.Parameters;

            //update our metrics in a collection for reporting statistics to the server.
            if (i.Response.Metric != null) 
                lock (_fetchLock)
                {
                    reportMetrics.Add(i.Response.Metric);
                }

            // The response ID is stored on the medication's FormularyXML only when one came back.
            if(!string.IsNullOrEmpty(i.Response.ResponseID))
                _relVisitMedication.FormularyXML.PMBCMessageID = i.Response.ResponseID;

            return i.Response.Status;
        }

        /// <summary>
        /// Marks the latest metric as displayed.
        /// </summary>
        public void SetDisplayed()
        {
            // Only the most recently added metric is marked; with none, nothing happens.
            if (reportMetrics == null)
                return;
            if(reportMetrics.Count == 0)
                return;
            reportMetrics[reportMetrics.Count -1].Displayed = true;
        }

        public void Flush(string reportFormularyStatus, bool reportPriorAuthorization, string reportCoverageAlerts, bool reportePA, string reportePAID)
        {
            // Runs without waiting, on the server context and metrics taken here, so a Dispose
            // before the task runs does not change what it sees.
            PRMServerContext serverContext = _serverContext;
            // The list is copied and cleared under the lock, so each metric is handed to at most
            // one audit task.
            string customerNumber = _customerNumber;
            List<MetricDto> metrics;
            lock (_fetchLock)
            {
                metrics = new List<MetricDto>(reportMetrics);
                reportMetrics.Clear();
            }
            // Not awaited; the caller gets no result or error from the audit.
            Task.Run(() => PatientMedicationBenefitCheck.FlushAudit(serverContext, customerNumber, metrics, reportFormularyStatus, reportPriorAuthorization, reportCoverageAlerts, reportePA, reportePAID, null));
        }

        private static ResponseDto SetResponseStatus(StatusEnum status, string denyStatus)
        {
            // Builds a fresh response whose transmit status text is the enum name, e.g.
            // StatusEnum.denied gives "denied".
            return new ResponseDto {Status = status, TransmitStatus = new TransmitStatusDto{Status = status.ToString(), DenyStatus = denyStatus}};
        }
    }
}
