using System;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Reporting;

namespace cyviRix.Framework.Util.Financials.Audit
{
  /// <summary>
  /// Wraps a workflow log, either handed in directly or rebuilt from stored XML.
  /// </summary>
  public class AuditFinancialsResult
  {
    private WorkflowLog _workflowLog;

    /// <summary>
    /// Internal constructor to start return information
    /// </summary>
    /// <param name="workflowLog"></param>
    internal AuditFinancialsResult(WorkflowLog workflowLog)
    {
      this._workflowLog = workflowLog;
    }

    /// <summary>
    /// Constructor to be used externally in case of loading the results stored in the database
    /// This will implicitly load the workflow log
    /// </summary>
    /// <param name="returnObject">String of XML to restore the workflow log from</param>
    public AuditFinancialsResult(object returnObject)
    {
      // Only a string is accepted, since the stored result is the workflow log's XML.
      if (returnObject == null || !(returnObject is string))
      {
        throw new DeveloperException("ReturnObject MUST be a non null string");
      }
      FromReturnObject(returnObject);
    }

    public WorkflowLog WorkflowLog { get { return _workflowLog; } }

    private void FromReturnObject(object returnObject)
    {
      string workflowXML = (string)returnObject;
      _workflowLog = WorkflowLog.Load(workflowXML);

    }

    internal object ToReturnObject()
    {
      // Produces the string that the public object constructor restores the workflow log from.
      return _workflowLog.ToXML();
    }
  }
}
