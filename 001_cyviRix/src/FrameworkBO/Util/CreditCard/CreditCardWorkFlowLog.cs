/*
 * Collects workflow audit entries in an in-memory WorkflowLog and writes them to the audit store
 * through an ObjectContext. A subclass calls InitializeWorkFlowLog first, which switches logging
 * on and records the time, the user PRM id and every public property of an input object. It then
 * adds steps or sections while processing and finally calls WriteWorkFlowLogToDatabase. The
 * logging flag and the current log object are shared by all methods. Adding steps does nothing
 * until logging has been switched on.
 */
using cyviRix.Framework.Reporting;                                              // Imports WorkflowLog class.
using cyviRix.Prm.BusinessObject;

using Neo.Core;                                                                 // Imports object oriented framework objects

using System;
using System.Collections.Generic;
using System.Reflection;

namespace FrameworkBO.Util.CreditCard
{
	/// <summary>
	/// The class that provides workflow logging methods.
	/// </summary>
	/// <remarks>
	/// This class also implements functionality to:
	/// <list type="number">
	///	<item>Log methods input argument.</item>
    /// <item>Add workflow logging step to application logging.</item>
    /// <item>Add workflow logging section with steps to application logging.</item>
	/// <item>Log workflow to database.</item>
	/// </list>
	/// 
	/// IMPORTANT INFORMATION
	/// 
	/// The purpose of the class is to collect the results (logging) in a workflow log that then is written
	/// to the workflow audit.  This means that all that has to be done after all the processing within
	/// "this section of code" is all done it's a matter of writing that workflow log to the Database.
	/// 
	/// E.g.
	/// 
	/// WriteWorkFlowLogToDatabase(oc); 
	/// </remarks>
	public class CreditCardWorkFlowLog
	{
		#region Protected properties

        /// <summary>
        /// Set the User's PRM unique identidier
        /// </summary>
        protected Guid UserPrmUid
        {
            // Write-only; the value is recorded when InitializeWorkFlowLog runs, so it must be set
            // before that call or Guid.Empty is logged.
            set { _userPrmUid = value; }
        }

        /// <summary>
        /// This property manages the Workflow logging of the supply service.
        /// </summary>
		protected bool LogWorkFlow
		{
			get { return _logWorkFlow; }
			set
			{
				// Setting the flag always drops the current log. Setting it to true again starts
				// an empty log and discards collected steps, and setting it false leaves no log at
				// all.
				_workFlowLog = null;

				if (value)
				{
					// The new log is named after the section name given to the constructor, or
					// empty text when the parameterless constructor was used.
					_workFlowLog = WorkflowLog.Create(_workFlowSectionName, 2);
				}
				
				_logWorkFlow = value;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Class constructor.
		/// </summary>
		public CreditCardWorkFlowLog()
		{ }

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="workFlowSectionName">The name of the workflow section being logged.</param>
		public CreditCardWorkFlowLog(string workFlowSectionName) : this()
		{
			// Readonly, so the section name is fixed for the object's lifetime.
			_workFlowSectionName = workFlowSectionName;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// This method renders the workflow audit log instance to null.
		/// </summary>
		protected void DisposeWorkFlowLog()
		{
			// Only the log object is cleared and the flag stays set, so AddStep and
			// AddSectionWithSteps then skip their work because the log is null.
			_workFlowLog = null;
		}

		/// <summary>
		/// This method initializes the work flow audit logging.
		/// </summary>
		/// <param name="inArgs">The input arguments associated by Input log object to be logged.</param>
		/// <param name="workflowDescription">The description of the workflow.</param>
		protected void InitializeWorkFlowLog(Object inArgs, string workflowDescription)
		{
			// The prefixed description is kept and becomes the audit description at write time.
			_workFlowDescription = "Credit Card - " + workflowDescription;

			LogInputArguments(inArgs);
		}

		/// <summary>
		/// This method logs the incoming requests to the method processing.
		/// </summary>
		/// <param name="inArgs">The input object containing the list of inputs to be logged.</param>
		private void LogInputArguments(Object inArgs)
		{
			// Switches logging on only when it is off, so a second initialization appends to the
			// existing log rather than replacing it.
			if (!LogWorkFlow)
				LogWorkFlow = true;

			// The time is local and uses a 12-hour format with an AM/PM marker.
			_workFlowLog.Add(string.Format("DateTime : {0}", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt")), true);
			_workFlowLog.Add(string.Format("UserPrmUid : {0}", _userPrmUid.ToString()), true);

			// We only attempt to log any results if we have any to log
			// ... some methods have no input requirements
			if (inArgs != null)
			{
				// Inputs go into a child section of the main log, one "Name : value" line per
				// public property read by reflection.
				var inputLogArgs = WorkflowLog.Create("Input Arguments", _workFlowLog);

				PropertyInfo[] infos = inArgs.GetType().GetProperties();
				foreach (var info in infos)
				{
					inputLogArgs.Add(string.Format("{0} : {1}", info.Name, info.GetValue(inArgs, null)), true);
				}
			}
		}

        /// <summary>
        /// Adds a stand-alone log step to the Workflow audit.
        /// </summary>
        /// <param name="stepText">The step statement to be logged to the Workflow audit.</param>
        protected void AddWorkFlowLogStep(string stepText)
        {
            AddStep(stepText);
        }

        /// <summary>
        /// Adds the Workflow audit step.
        /// </summary>
        /// <param name="stepText">The step to be logged.</param>
        private void AddStep(string stepText)
        {
            // Silently ignored unless logging is on and a log exists.
            if (_logWorkFlow && (_workFlowLog != null))
            {
                _workFlowLog.Add(stepText, true);
            }
        }

        /// <summary>
        /// Adds a workflow audit section along with its result steps to the Workflow document.
        /// </summary>
        /// <param name="sectionDescription">A section description, title.</param>
        /// <param name="errMsgLst">A list of resulting steps from the process execution, titled: errMsgLst</param>
        protected void AddWorkFlowLogSectionWithSteps(string sectionDescription, List<string> errMsgLst)
        {
            AddSectionWithSteps(sectionDescription, errMsgLst);
        }

		/// <summary>
		/// Adds a workflow audit section along with its result steps to the Workflow document.
		/// </summary>
		/// <param name="sectionDescription">A section description, title.</param>
		/// <param name="errMsgLst">A list of resulting steps from the process execution, titled: errMsgLst</param>
		private void AddSectionWithSteps(string sectionDescription, List<string> errMsgLst)
		{
			if (_logWorkFlow && (_workFlowLog != null))
			{
				var resultLog = WorkflowLog.Create(sectionDescription, _workFlowLog);
				// Each message becomes one step in a new child section, in list order.
				foreach (var msg in errMsgLst)
				{
					resultLog.Add(msg, true);
				}
			}
		}

		/// <summary>
		/// Adds an input or result section with result steps to the Workflow audit.
		/// </summary>
		/// <param name="sectionDescription">A section description, title.</param>
		/// <param name="inArgs">The step to be logged.</param>
		protected void AddWorkFlowLogSectionWithSteps(string sectionDescription, Object inArgs)
		{
			// Uses the same property dump as for input arguments, placed under the given section
			// title; a null object adds nothing.
			if (inArgs != null)
			{
				var inputLogArgs = WorkflowLog.Create(sectionDescription, _workFlowLog);

				PropertyInfo[] infos = inArgs.GetType().GetProperties();
				foreach (var info in infos)
				{
					inputLogArgs.Add(string.Format("{0} : {1}", info.Name, info.GetValue(inArgs, null)), true);
				}
			}
		}

		/// <summary>
		/// This method adds the processed results from this methods instance to the
		/// audit workflow
		/// </summary>
		protected void WriteWorkFlowLogToDatabase(ObjectContext oc)
		{
			// These two guard conditions prevent redundant processing
			// ... at minimum the ObjectContext instance object must have a value
			// ... and the flag that allows logging to the Workflow must be set to true
			if ((oc != null) && _logWorkFlow)
			{
				// Nothing is written without a context, with logging off, or after
				// DisposeWorkFlowLog, and none of these cases raises an error.
				if (_workFlowLog != null)
				{
					WriteWorkflowAuditToDb(oc);
				}
			}
		}

		/// <summary>
		/// Writes the workflow log to the audit.
		/// </summary>
		/// <param name="oc"></param>
		private void WriteWorkflowAuditToDb(ObjectContext oc)
		{
			// Bundles the description built in InitializeWorkFlowLog with the collected log;
			// without a prior initialization the description is empty.
			var clsArgs = new WorkflowAuditWriteArgs
			{
				WorkflowDescription = _workFlowDescription,
				WorkflowLog = _workFlowLog,
				UseWorkflowDescriptionAsProvided = true,
			};

			// Write the Workflow Log out to the Audit Log with Save
			AuditWorkflowLog.WriteWorkflowAuditWithSafeSave(oc, clsArgs);
		}

		#endregion

		#region Member variables

		/// <summary>
		/// Off by default; only the LogWorkFlow setter changes it.
		/// </summary>
		private bool _logWorkFlow;

		private Guid _userPrmUid = Guid.Empty;

		private readonly string _workFlowSectionName = string.Empty;
		private string _workFlowDescription = string.Empty;
		private WorkflowLog _workFlowLog;
		#endregion
	}
}
