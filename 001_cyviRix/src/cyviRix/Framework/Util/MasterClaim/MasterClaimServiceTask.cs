/*
 * Runs a master claim merge as a service task. It takes an object context from the first context,
 * passes the positional parameters to MasterClaimHelper.Process and returns the result as a
 * serialized string. Progress reported by Process during the run is kept in two fields, exposed
 * through StatusMessage and StatusPercentComplete.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Reporting;
using Neo.Core;

namespace cyviRix.Framework.Util.MasterClaim
{
    public class MasterClaimServiceTask : IServiceTask
    {
        public bool Cancel { get; set; }

        public object Start(object[] parameters, IContext[] contexts)
        {
            MasterClaimResult retval =null;
            using (ObjectContext masterClaimContext = ((DBContext)contexts[0]).GetObjectContext("MasterClaimServiceTask"))
            {
                if (((object)masterClaimContext) == null)
                {
                    throw new Exception("ScrubSuperbill: Started without ObjectContext");
                }

                IList<string> errorMessages;
                WorkflowLog workflowLog;
                // Parameters are positional: 0 superbill uid list, 1 AR batch, 2 financial center,
                // 3 service site, 4 claiming provider, 5 rendering provider, 6 target superbill
                // status, 7 user, 8 allow batch auto-uncomplete; a value of the wrong type fails
                // its cast.
                MasterClaimHelper.Process(masterClaimContext, (IList < Guid > ) parameters[0],
                                          (Guid) parameters[1],
                                          (Guid) parameters[2],
                                          (Guid) parameters[3],
                                          (Guid) parameters[4],
                                          (Guid) parameters[5],
                                          (Guid) parameters[6],
                                          (Guid) parameters[7],
                                          (bool) parameters[8],
                                          out errorMessages,
                                          out workflowLog,
                                          SetStatusAndPercent);

                retval  = new MasterClaimResult(errorMessages, workflowLog);

            }

            
            // retval is set whenever the using block completes normally, because Process reports
            // its failures through its outputs.
            return retval.ToReturnObject();
        }

        private void SetStatusAndPercent( int total, int processed, string message)
        {
            if (total > 0)
            {
                // Integer percentage: 3 processed of 8 gives 300 / 8 = 37; a zero total reports 0
                // instead of dividing.
                _statusPercentComplete = Convert.ToInt32(100 * processed / total);
            }
            else
            {
                _statusPercentComplete = 0;
            }
            _statusMessage = message;
        }

        private string _statusMessage = "Not Started";

        public string StatusMessage
        {
            get { return _statusMessage; }
        }

        int _statusPercentComplete = 0;
        public int StatusPercentComplete
        {
            get { return _statusPercentComplete; }
        }
    }
}
