/*
 * Carries the outcome of the deposit service task: success flag, new deposit uid and error text.
 * Across the task boundary it travels as one string: ToReturnObject joins the three values with
 * semicolons, and the public constructor splits that string back into fields. The internal
 * constructor starts as a failure with an empty message, which the task then fills in.
 * WriteToWorkflowLog records the three values under a child log entry.
 */
using System;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Util.Financials.DepositProcessing
{
    /// <summary>
    /// Object sent back from the DepositProcessingServiceTask to indicate the result of calling the task
    /// </summary>
    public class DepositProcessorResult
    {
        private Guid _depositUid;
        private bool _success;
        private string _errorMessage;

        /// <summary>
        /// Starts as a failure with an empty message and a DepositUid of Guid.Empty, so a caller
        /// that never sets the fields reports failure.
        /// </summary>
        internal DepositProcessorResult()
        {
            _success = false;
            _errorMessage = String.Empty;
        }

        /// <summary>
        /// Changes only the message; Success stays false, so a test-mode run reads as unsuccessful.
        /// </summary>
        internal void SetTestModeErrorMessage()
        {
            _errorMessage = "Test Mode Set To True: Not valid in production environment.";
        }

        /// <summary>
        /// Parses the string made by ToReturnObject. For True;&lt;uid&gt;;, Success is true, the
        /// uid is read back and ErrorMessage is empty.
        /// </summary>
        public DepositProcessorResult(object returnObject)
        {
            if (returnObject == null || !(returnObject is string))
            {
                throw new DeveloperException("ReturnObject MUST be a non null string");
            }
            string returnString = returnObject.ToString();
            string[] returnParts = returnString.Split(';');
            // Only missing parts are rejected; any parts past the third are not read.
            if (returnParts.Length < 3)
            {
                throw new DeveloperException("ReturnStrings have insuffienct information");                
            }
            // bool.Parse accepts the True/False text that bool.ToString writes,
            // case-insensitively, and throws FormatException on anything else. The Guid
            // constructor throws likewise on a malformed uid.
            _success = bool.Parse(returnParts[0]);
            _depositUid = new Guid(returnParts[1]);
            _errorMessage = returnParts[2];
            
        }

        /// <summary>
        /// UID for the created deposit
        /// </summary>
        public Guid DepositUid
        {
            get { return _depositUid; }
            set { _depositUid = value; }
        }

        /// <summary>
        /// If true the deposit was successfully processed
        /// </summary>
        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        /// <summary>
        /// If success is false this is the error message for the failure
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        internal object ToReturnObject()
        {
            // Field order must match the indexes read by the public constructor: success, then
            // deposit uid, then message.
            return _success.ToString() + ";" + _depositUid.ToString() + ";" + _errorMessage;            
        }

        internal void WriteToWorkflowLog(WorkflowLog workflowLog)
        {
            // Adds a child entry under the given log, so these lines sit beside the parameter
            // entries for the same run.
            WorkflowLog l = WorkflowLog.Create("DepositProcesorResults", workflowLog);
            l.Add(string.Format("Success: {0}", _success), true);
            l.Add(string.Format("Deposit: {0}", _depositUid), true);
            l.Add(string.Format("Error Message: {0}", _errorMessage), true);
        }
    }
}
