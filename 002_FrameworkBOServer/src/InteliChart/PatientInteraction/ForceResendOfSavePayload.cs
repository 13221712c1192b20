/*
 * Forces a payload to be sent again by handing its IcTransacted identifier parameters to a
 * factory-selected handler; the log calls this deleting the IcTransacted row. Callers name the row
 * in one of two ways. One is one or two table/uid pairs, which the first two overloads wrap into
 * IcTransactedIdentifierParameters. The other is ready-made parameters, either passed directly or
 * taken from a save action's diagnostic details. Before DeleteIcTransacted runs, a guard requires
 * an api name and at least one parameter. DeleteIcTransacted then opens its own default object
 * context for the handler.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using Dapper;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Payloads;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;
using ObjectContext = Neo.Core.ObjectContext;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
	public class ForceResendOfSavePayload : IForceResendOfSavePayload
	{
		private readonly IInteliChartLogger _logger;
		private readonly IForcePayloadResendFactory _forcePayloadResendFactory;
		/// <summary>
		/// Supplies the object context that DeleteIcTransacted opens and disposes on each call.
		/// </summary>
		private readonly IAppServerDbContext _dbContextProvider;
		public ForceResendOfSavePayload(IForcePayloadResendFactory forcePayloadResendFactory, IAppServerDbContext dbContextProvider, IInteliChartLogger logger)
		{
			_logger = logger;
			_forcePayloadResendFactory = forcePayloadResendFactory;
			_dbContextProvider = dbContextProvider;
		}

		public void ForceResend(string apiName, string tableName, Guid? foreignObjectUid, Guid? deleteByObjectUid)
		{
            IcTransactedIdentifierParameters tip = null;

            // A delete-by uid takes precedence: if both uids are given, only deleteByObjectUid is
            // used. With neither uid, tip stays null and the call returns without logging
            // anything.
            if (deleteByObjectUid.HasValue)
			{
                tip = IcTransactedIdentifierParameters.CreateWithDeleteByObjectUid(apiName, tableName, deleteByObjectUid.Value);
            }
			else if (foreignObjectUid.HasValue)
			{
                tip = IcTransactedIdentifierParameters.CreateWithForeignObjectUid(apiName, tableName, foreignObjectUid.Value);
            }
			if (tip == null)
			{
				return;
			}
			ForceResend(tip);
		}

		public void ForceResend(string apiName
								, string tableName1, Guid? foreignObjectUid1, Guid? deleteByObjectUid1
								, string tableName2, Guid? foreignObjectUid2, Guid? deleteByObjectUid2
                )
		{
			IcTransactedIdentifierParameters tip = null;

			// Both tables must use the same kind of uid. Example: with deleteByObjectUid1 and
			// foreignObjectUid2 set and the rest null, neither branch matches, so nothing is
			// resent or logged. When all four are set, the delete-by pair wins.
			if (deleteByObjectUid1.HasValue && deleteByObjectUid2.HasValue)
			{
				tip = IcTransactedIdentifierParameters.CreateWithDeleteByObjectUid(apiName, tableName1, deleteByObjectUid1.Value, tableName2, deleteByObjectUid2.Value);
			}
			else if (foreignObjectUid1.HasValue && foreignObjectUid2.HasValue)
			{
				tip = IcTransactedIdentifierParameters.CreateWithForeignObjectUid(apiName, tableName1, foreignObjectUid1.Value, tableName2, foreignObjectUid2.Value);
			}
			if (tip == null)
			{
				return;
			}
			ForceResend(tip);
		}

		/// <summary>
		/// Works like the parameters overload, but reads the parameters from the save action's
		/// diagnostic details and adds its UpdateType and Action to the log line.
		/// </summary>
		public void ForceResend(SaveChartUpdateActionDetails saveChartUpdateActionDetails)
		{
            IcTransactedIdentifierParameters tip = saveChartUpdateActionDetails.DiagnosticDetails.IcTransactedIdentifierParameters;
			// tip.Parameters?.Count > 0 is false for a null list as well as an empty one, so both
			// cases go to the error log instead of throwing.
			if (!string.IsNullOrEmpty(tip.ApiName) && tip.Parameters?.Count > 0)
			{
				if (tip.Parameters.Count == 1)
				{
                    _logger.Instance().Info("SaveChartUpdateAction - Forcing Payload Resend: Deleting IcTransacted row " +
                                            $"UpdateType {saveChartUpdateActionDetails.UpdateType} Action {saveChartUpdateActionDetails.Action} " +
                                            $"ApiName: {tip.ApiName} TableName: {tip.Parameters[0].TableName} " +
                                            $"ForeignObjectUid: {tip.Parameters[0].ForeignObjectUid}" +
                                            $"DeleteByObjectUid: {tip.Parameters[0].DeleteByObjectUid}");
                }
                else
				{
                    // With two or more parameters, only the first two are written to the log,
                    // though the whole parameter object goes on to DeleteIcTransacted.
                    _logger.Instance().Info("SaveChartUpdateAction - Forcing Payload Resend: Deleting IcTransacted row " +
                                            $"UpdateType {saveChartUpdateActionDetails.UpdateType} Action {saveChartUpdateActionDetails.Action} " +
                                            $"ApiName: {tip.ApiName} " +
                                            $"TableName1: {tip.Parameters[0].TableName} " +
                                            $"ForeignObjectUid1: {tip.Parameters[0].ForeignObjectUid}" +
                                            $"DeleteByObjectUid1: {tip.Parameters[0].DeleteByObjectUid}" +
                                            $"TableName2: {tip.Parameters[1].TableName} " +
                                            $"ForeignObjectUid2: {tip.Parameters[1].ForeignObjectUid}" +
                                            $"DeleteByObjectUid2: {tip.Parameters[1].DeleteByObjectUid}");
                }

				DeleteIcTransacted(tip);
			}
			else
			{
				_logger.Instance().Error($"SaveChartUpdateAction - Missing Data, Unable to delete IcTransacted row ApiName: {tip.ApiName} ");
			}
		}

		public void ForceResend(IcTransactedIdentifierParameters tip)
		{
			// Both uid-based overloads end here, so this guard covers them too. An empty api name
			// or a missing or empty parameter list produces only an error log and no resend.
			if (!string.IsNullOrEmpty(tip.ApiName) && tip.Parameters?.Count > 0)
			{
				if (tip.Parameters.Count == 1)
				{
					_logger.Instance().Info($"SaveChartUpdateAction - Forcing Payload Resend: Deleting IcTransacted row " +
										    $"ApiName: {tip.ApiName} TableName: {tip.Parameters[0].TableName} " +
											$"ForeignObjectUid: {tip.Parameters[0].ForeignObjectUid}" + 
											$"DeleteByObjectUid: {tip.Parameters[0].DeleteByObjectUid}");
                }
				else
				{
					_logger.Instance().Info($"SaveChartUpdateAction - Forcing Payload Resend: Deleting IcTransacted row " +
										    $"ApiName: {tip.ApiName} " +
					                        $"TableName1: {tip.Parameters[0].TableName} " +
					                        $"ForeignObjectUid1: {tip.Parameters[0].ForeignObjectUid}" + 
					                        $"DeleteByObjectUid1: {tip.Parameters[0].DeleteByObjectUid}" +
					                        $"TableName2: {tip.Parameters[1].TableName} " +
					                        $"ForeignObjectUid2: {tip.Parameters[1].ForeignObjectUid}" + 
					                        $"DeleteByObjectUid2: {tip.Parameters[1].DeleteByObjectUid}");
                }

				DeleteIcTransacted(tip);
			}
			else
			{
				_logger.Instance().Error($"SaveChartUpdateAction - Missing Data, Unable to delete IcTransacted row ApiName: {tip.ApiName} ");
			}
		}

		private void DeleteIcTransacted(IcTransactedIdentifierParameters tip)
		{
			// The context belongs to this call, not the caller. The handler's work must finish
			// inside the using block, because the context is disposed when the block ends.
			using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
			{
				_forcePayloadResendFactory.GetInstance(tip).ForceResend(objectContext, tip);
			}
		}
	}
}
