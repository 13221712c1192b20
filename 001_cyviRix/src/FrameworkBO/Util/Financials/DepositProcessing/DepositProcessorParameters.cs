using System;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Financials.DepositProcessing
{
    /// <summary>
    /// Parameter object to create a new deposit for the DepositProcessorServiceTask
    /// </summary>
    public class DepositProcessorParameters
    {
        private Guid _accountResponsiblePartyUid;
        private Guid _financialCenterUid;
        private Guid _depositMacroUid;
        private Guid _corporationUid;
        private Guid _paymentTypeUid;
        private Guid _suggestedArBatchUid;
        private Guid _creditCardDefaultBatchUserUid;
        private decimal _amount;
        private string _referenceNumber;
        private Guid _appointmentUid;
        private string _notes;
        private bool _testMode;

        public DepositProcessorParameters() { }

        /// <summary>
        /// UID for the patient
        /// </summary>
        public Guid AccountResponsiblePartyUid
        {
            get { return _accountResponsiblePartyUid; }
            set { _accountResponsiblePartyUid = value; }
        }

        /// <summary>
        /// UID for the financial center
        /// </summary>
        public Guid FinancialCenterUid
        {
            get { return _financialCenterUid; }
            set { _financialCenterUid = value; }
        }

        /// <summary>
        /// UID for the deposit macro linked to the facility
        /// </summary>
        public Guid DepositMacroUid
        {
            get { return _depositMacroUid; }
            set { _depositMacroUid = value; }
        }

        /// <summary>
        /// If the transaction was played from insurance, we will get the payers name
        /// </summary>
        public Guid CorporationUid
        {
            get { return _corporationUid; }
            set { _corporationUid = value; }
        }

        /// <summary>
        /// Uid for the payment type
        /// </summary>
        public Guid PaymentTypeUid
        {
            get { return _paymentTypeUid; }
            set { _paymentTypeUid = value; }
        }

        /// <summary>
        /// UID for the suggested deposit batch
        /// </summary>
        public Guid SuggestedArBatchUid
        {
            get { return _suggestedArBatchUid; }
            set { _suggestedArBatchUid = value; }
        }

        /// <summary>
        /// Uid for the user used as the credit card default batch uid
        /// Messages and service sites that don't explictly tie to a user use this parameter.
        /// Setting this to Guid.Empty will look up the system level user 
        /// </summary>
        public Guid CreditCardDefaultBatchUserUid
        {
            get { return _creditCardDefaultBatchUserUid; }
            set { _creditCardDefaultBatchUserUid = value; }
        }

        /// <summary>
        /// Amount deposited
        /// </summary>
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        /// <summary>
        /// Reference number for created deposit
        /// </summary>
        public string ReferenceNumber
        {
            get { return _referenceNumber; }
            set { _referenceNumber = value; }
        }

        /// <summary>
        /// Sets the Appointment Uid on the Deposit
        /// </summary>
        public Guid AppointmentUid
        {
            get { return _appointmentUid; }
            set { _appointmentUid = value; }
        }

        /// <summary>
        /// Comment For the Deposit
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }

        /// <summary>
        /// Only Processes Test Mode Handling
        /// </summary>
        public bool TestMode
        {
            get { return _testMode; }
            set { _testMode = value; }
        }

        /// <summary>
        /// Serializes the object into the parameters array used by the serivce
        /// </summary>
        /// <returns></returns>
        public object[] ToParameters()
        {
            // The array order is fixed by position, and the internal constructor reads it back by
            // the same index, so both must change together. FinancialCenterUid, DepositMacroUid
            // and CorporationUid are appended after the original entries, so older arrays without
            // them can still be read.
            return new object[] {_accountResponsiblePartyUid, _paymentTypeUid, _suggestedArBatchUid, 
            _creditCardDefaultBatchUserUid, _amount, _referenceNumber, _appointmentUid, _notes, _testMode,
            _financialCenterUid, _depositMacroUid, _corporationUid};
        }

        /// <summary>
        /// Constructor for serializing object
        /// </summary>
        /// <param name="parameters"></param>
        internal DepositProcessorParameters(object[] parameters)
        {
            // The guard accepts as few as six entries, but the reads below go up to index 8. An
            // array of six to eight entries passes here and then fails with an index error instead
            // of this message.
            if (parameters == null || parameters.Length < 6)
            {
                throw new DeveloperException("Invalid parameters for DepositProcesorParameters");
            }
            // Each entry is unboxed with a direct cast. A null in a Guid, decimal or bool slot, or
            // a value of another type, throws InvalidCastException or NullReferenceException. The
            // two string slots may be null.
            _accountResponsiblePartyUid = (Guid)parameters[0];
            _paymentTypeUid = (Guid)parameters[1];
            _suggestedArBatchUid = (Guid)parameters[2];
            _creditCardDefaultBatchUserUid = (Guid)parameters[3];
            _amount = (decimal)parameters[4];
            _referenceNumber = (string)parameters[5];
            _appointmentUid = (Guid)parameters[6];
            _notes = (string)parameters[7];
            _testMode = (bool)parameters[8];
            if (parameters.Length > 11)
            {
                _financialCenterUid = (Guid)parameters[9];
                _depositMacroUid = (Guid)parameters[10];
                _corporationUid = (Guid)parameters[11];
            }
        }

        /// <summary>
        /// Adds the parameter values to the log
        /// </summary>
        /// <param name="workflowLog"></param>
        internal void WriteToWorkflowLog(WorkflowLog workflowLog)
        {
            // This nests a child log under the caller's log, so these entries appear grouped
            // beneath it rather than at the top level.
            WorkflowLog l = WorkflowLog.Create("DepositProcesorParameters", workflowLog);
            l.Add(string.Format("Account Responsible Party: {0}", _accountResponsiblePartyUid), true);
            l.Add(string.Format("Payment Type: {0}", _paymentTypeUid), true);
            l.Add(string.Format("Amount: {0}", _amount), true);
            // The reference number is written to the log as given, and the audit description later
            // repeats it.
            l.Add(string.Format("Credit Card Reference Value: {0}", _referenceNumber), true);
            l.Add(string.Format("Appointment: {0}", _appointmentUid), true);
            l.Add(string.Format("Deposit Macro Uid: {0}", _depositMacroUid), true);
            l.Add(string.Format("Suggested Batch: {0}", _suggestedArBatchUid), true);
            l.Add(string.Format("Credit Card Default Batch User: {0}", _creditCardDefaultBatchUserUid), true);
            l.Add(string.Format("Notes: {0}", _notes), true);
            l.Add(string.Format("Test Mode: {0}", _testMode), true);
            
        }
    }
}
