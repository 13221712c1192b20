/*
 * Carries a master claim run's error messages and workflow log, and converts them to one string
 * and back so the result can travel as a plain object. ToReturnObject joins the messages with
 * ERRMSGDEL, then appends OBJDEL and the log's XML. The object constructor splits that string
 * apart again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Exceptions;




namespace cyviRix.Framework.Util.MasterClaim
{
    public class MasterClaimResult
    {
        const string ErrorMessageDelim = "ERRMSGDEL";
        const string ObjectDelim = "OBJDEL";

        private IList<string> _errorMessages;

        public MasterClaimResult(IList<string> errorMessages, WorkflowLog workflowLog)
        {
            _errorMessages = errorMessages;
            _workflowLog = workflowLog;
        }


        /// <summary>
        /// Rebuilds a result from a string made by ToReturnObject; null or any non-string argument
        /// throws.
        /// </summary>
        public MasterClaimResult(object returnObject)
        {
            if (returnObject == null ||  !(returnObject is string ))
            {
               throw new DeveloperException("ReturnObject MUST be a nun null string");
            }

            FromReturnObject(returnObject);
            
        }

        public IList<string> ErrorMessages { get { return _errorMessages; } }


        private WorkflowLog _workflowLog;
        public WorkflowLog WorkflowLog { get { return _workflowLog; } }



        private void FromReturnObject(object returnObject)
        {
            string retval = (string)returnObject;

            // split[0] holds the messages and split[1] the log XML; for example, messages "a" and
            // "b" arrive as "aERRMSGDELbOBJDEL" followed by the XML.
            string[] split = retval.Split(new string[] { ObjectDelim }, StringSplitOptions.None);

            _errorMessages = new List<string>();

            // Empty entries are dropped, so a result with no messages, whose string starts with
            // OBJDEL, yields an empty list.
            string[] errorMessages = split[0].Split(new string[] {ErrorMessageDelim },StringSplitOptions.RemoveEmptyEntries);

            foreach (string errMsg in errorMessages)
            {
                _errorMessages.Add(errMsg);
            }

            _workflowLog = WorkflowLog.Load(split[1]);
        }
        




        internal object ToReturnObject()
        {
            StringBuilder retval = new StringBuilder();

            foreach (string msg in _errorMessages)
            {
                if ( retval.Length > 0 )
                {
                    retval.Append (ErrorMessageDelim);                
                }

                retval.Append(msg);
            }
            // Written even when there are no messages, so the reader always finds the log after
            // the first OBJDEL.
            retval.Append(ObjectDelim);
            retval.Append(_workflowLog.ToXML());

            return retval.ToString();
        }

       
    }
}
