/*
 * Looks up stored credit card service call records and error logs. Each method casts the base
 * class's InputArguments to its typed request and OutputArguments to its typed response, fills the
 * response, and returns the base class's ResponseMessage. The history lookup builds a qualifier
 * from optional filters against a joined view and copies the matching rows. The two single-record
 * lookups parse a Guid key and query through a factory Find. Every method catches any exception,
 * passes it to LogError and then calls LogErrorToDb, and still returns ResponseMessage, so callers
 * get a reply rather than an exception.
 */
using System;
using FrameworkBO.CardProc;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Holds no state of its own; argument casting, the database context and logging all come from
    /// CreditCardBase.
    /// </summary>
    internal class CreditCardServiceCall : CreditCardBase
    {
        public CreditCardServiceCall() : base() { }

        /// <summary>
        /// Hands the class name, method name, request text and database context to CreditCardBase,
        /// which supplies the InputArguments, OutputArguments and DBObjectContext used below.
        /// </summary>
        public CreditCardServiceCall(string className, string methodName, string requestMessage, IDBContext idbContext) : base(className, methodName, requestMessage, idbContext) { }

        /// <summary>
        /// Returns service call rows sorted by SubmitDateTime ascending. The rows can be narrowed
        /// by submit date range, remote session id and user, and limited to rows that carry an
        /// error log.
        /// </summary>
        public string GetServiceCallsAndErrorHistory()
        {
            try
            {
                GetServiceCallsAndErrorHistoryRequestType inputArgs = (GetServiceCallsAndErrorHistoryRequestType)InputArguments;
                GetServiceCallsAndErrorHistoryResponseType outputArgs = (GetServiceCallsAndErrorHistoryResponseType)OutputArguments;

                DynamicQualifier qualifier = new DynamicQualifier();

                DateTime submitDateStart = DateTime.Now;
                // Each date read has its own empty catch, so a read that throws leaves
                // DateTime.Now in place, and that value then acts as a real bound.
                try { submitDateStart = inputArgs.SubmitDateStart; } catch { }

                DateTime submitDateEnd = DateTime.Now;
                try { submitDateEnd = inputArgs.SubmitDateEnd; } catch { }

                // Check values of submitDateStart and submitDateEnd.
                if (submitDateEnd > DateTime.MinValue && DateTime.Compare(submitDateStart, submitDateEnd) > 0)
                    submitDateEnd = submitDateStart;
                // A DateTime.MinValue bound counts as unset and adds no condition. When the end is
                // set but earlier than the start, it was moved up to the start just above. For
                // example, a start on the 10th and an end on the 5th both become the 10th, giving
                // a single-day window.
                if (submitDateStart > DateTime.MinValue || submitDateEnd > DateTime.MinValue)
                {
                    if (submitDateStart > DateTime.MinValue)
                        qualifier.AppendCondition("SubmitDate",
                            DynamicQualifier.ComparisonType.GreaterThanOrEqual, submitDateStart);
                    // The end bound is compared by date only so that all calls on the end day
                    // still match. For example, an end of 3/5 becomes "SubmitDate <= 3/5".
                    if (submitDateEnd > DateTime.MinValue)
                        qualifier.AppendCondition("SubmitDate",
                            DynamicQualifier.ComparisonType.LessThanOrEqual, submitDateEnd.Date);
                }

                // A null, empty or whitespace session id adds no condition, so every session
                // matches.
                if (!string.IsNullOrWhiteSpace(inputArgs.RemoteSessionId))
                    qualifier.AppendCondition("RemoteSessionId",
                        DynamicQualifier.ComparisonType.Equal, inputArgs.RemoteSessionId);

                Guid userPrmPersonUid = Guid.Empty;
                // TryParse leaves Guid.Empty on a null or malformed value, and the check below
                // then adds no user filter instead of reporting an error.
                Guid.TryParse(inputArgs.UserPrmPersonUid, out userPrmPersonUid);
                if (userPrmPersonUid != Guid.Empty)
                    qualifier.AppendCondition("UserPrmPersonUid",
                        DynamicQualifier.ComparisonType.Equal, userPrmPersonUid);

                // Stays zero when the fetch returns nothing; ServiceCallsAndErrorHistory is then
                // never assigned.
                outputArgs.NumRecords = 0;

                IEntityObjectList<cyviRix.Prm.BusinessObject.ViewCreditCardServiceCallsAndErrorHistory> list;
                FetchSpecification<cyviRix.Prm.BusinessObject.ViewCreditCardServiceCallsAndErrorHistory> fetchSpecification =
                    new FetchSpecification<cyviRix.Prm.BusinessObject.ViewCreditCardServiceCallsAndErrorHistory>(this.DBObjectContext);
                fetchSpecification.Qualifier = qualifier.Qualifer;
                fetchSpecification.AddSortOrdering("SubmitDateTime", SortDirection.Ascending);
                // The output array keeps the order of this fetched list, so the SubmitDateTime
                // sort sets the response order.
                list = fetchSpecification.GetObjects(false);
                if (list != null && list.Count > 0)
                {
                    // A first pass counts the rows to size the array, using the same ErrorLogUid
                    // test the copy loop uses to skip rows, so index i never outruns the array.
                    // For example, 5 rows of which 2 carry an error log give an array of 2 when
                    // only errors are requested and 5 otherwise.
                    if (inputArgs.IncludeOnlyErrors)
                    {
                        foreach (cyviRix.Prm.BusinessObject.ViewCreditCardServiceCallsAndErrorHistory item in list)
                        {
                            if (item.ErrorLogUid != Guid.Empty)
                                outputArgs.NumRecords++;
                        }
                    }
                    else
                        outputArgs.NumRecords = list.Count;
                    
                    outputArgs.ServiceCallsAndErrorHistory = new ServiceCallsAndErrorHistoryResponseType[outputArgs.NumRecords];
                    int i = 0;
                    foreach (cyviRix.Prm.BusinessObject.ViewCreditCardServiceCallsAndErrorHistory item in list)
                    {
                        // This test must match the counting pass above; changing one without the
                        // other breaks the array bounds.
                        if (inputArgs.IncludeOnlyErrors && item.ErrorLogUid == Guid.Empty) continue;

                        int errorCode = 0;
                        // A database null in ErrorCode is reported as 0, so a 0 can also mean no
                        // code was stored.
                        if (!((Neo.Core.GeneralObject)item).IsDBNullValue("ErrorCode"))
                            errorCode = item.ErrorCode;

                        // Null or whitespace-only text fields become empty strings. Guid fields
                        // are converted with ToString and get no such check.
                        outputArgs.ServiceCallsAndErrorHistory[i] = new ServiceCallsAndErrorHistoryResponseType
                        {
                            UserPrmLoginName = (string.IsNullOrWhiteSpace(item.UserPrmLoginName) ? "" : item.UserPrmLoginName),
                            UserPrmLastName = (string.IsNullOrWhiteSpace(item.UserPrmLastName) ? "" : item.UserPrmLastName),
                            UserPrmFirstName = (string.IsNullOrWhiteSpace(item.UserPrmFirstName) ? "" : item.UserPrmFirstName),
                            SubmitDate = (DateTime)item.SubmitDate,
                            SubmitDateTime = item.SubmitDateTime,
                            ResponseDateTime = item.ResponseDateTime,
                            LastModifiedDate = item.LastModifiedDate,
                            DisplayErrorMessage = (string.IsNullOrWhiteSpace(item.DisplayErrorMessage) ? "" : item.DisplayErrorMessage),
                            ErrorMessage = (string.IsNullOrWhiteSpace(item.ErrorMessage) ? "" : item.ErrorMessage),
                            ErrorCode = errorCode,
                            DralanoEndPointName = (string.IsNullOrWhiteSpace(item.DralanoEndPointName) ? "" : item.DralanoEndPointName),
                            ServiceEndPointName = (string.IsNullOrWhiteSpace(item.ServiceEndPointName) ? "" : item.ServiceEndPointName),
                            CreditCardServiceCallUid = item.CreditCardServiceCallUid.ToString(),
                            RemoteSessionId = (string.IsNullOrWhiteSpace(item.RemoteSessionId) ? "" : item.RemoteSessionId),
                            UserPrmPersonUid = item.UserPrmPersonUid.ToString(),
                            ErrorLogUid = item.ErrorLogUid.ToString(),
                            ErrorModuleName = (string.IsNullOrWhiteSpace(item.ModuleName) ? "" : item.ModuleName),
                            ErrorServiceMethodCall = (string.IsNullOrWhiteSpace(item.ServiceMethodCall) ? "" : item.ServiceMethodCall)
                        };

                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Runs for any exception thrown after the casts. Fields already written to
                // outputArgs before the failure are not cleared.
                LogError(ex);
                LogErrorToDb();
            }

            // Returned both after success and after a caught exception.
            return this.ResponseMessage;
        }

        /// <summary>
        /// Finds one service call by its Guid key and copies its stored request and response
        /// arguments. A key that fails to parse is searched as Guid.Empty in string form.
        /// </summary>
        public string GetCreditCardServiceCall()
        {
            try
            {
                GetCreditCardServiceCallRequestType inputArgs = (GetCreditCardServiceCallRequestType)InputArguments;
                GetCreditCardServiceCallResponseType outputArgs = (GetCreditCardServiceCallResponseType)OutputArguments;

                Guid queryKey = Guid.Empty;
                Guid.TryParse(inputArgs.CreditCardServiceCallUid, out queryKey);
                outputArgs.NumRecords = 0;
                CreditCardServiceCallFactory factory = new CreditCardServiceCallFactory(this.DBObjectContext);
                IEntityObjectList<cyviRix.Prm.BusinessObject.CreditCardServiceCall> list = factory.Find("CreditCardServiceCallUid={0}", new object[] { queryKey.ToString() });
                // Only a single match fills the response. Zero or several matches leave
                // CreditCardServiceCall unassigned and NumRecords at 0, so a duplicated key gets
                // the same reply as a missing one.
                if (list != null && list.Count == 1)
                {
                    outputArgs.CreditCardServiceCall = new CreditCardServiceCallResponseType[list.Count];
                    int i = 0;
                    foreach (cyviRix.Prm.BusinessObject.CreditCardServiceCall item in list)
                    {
                        outputArgs.CreditCardServiceCall[i] = new CreditCardServiceCallResponseType
                        {
                            CreditCardServiceCallUid = item.CreditCardServiceCallUid.ToString(),
                            UserPRMUid = item.UserPRMUid.ToString(),
                            RemoteSessionId = item.RemoteSessionId,
                            DralanoEndPointName = item.DralanoEndPointName,
                            DralanoInArgs = item.DralanoInArgs,
                            DralanoOutArgs = item.DralanoOutArgs,
                            ServiceEndPointName = item.ServiceEndPointName,
                            ServiceCallInArgs = item.ServiceCallInArgs,
                            ServiceCallOutArgs = item.ServiceCallOutArgs,
                            SubmitDate = (DateTime)item.SubmitDate,
                            SubmitDateTime = item.SubmitDateTime,
                            ResponseDateTime = item.ResponseDateTime,
                            LastModifiedDate = item.LastModifiedDate,
                            LastModifiedByUid = item.LastModifiedByUid.ToString()
                        };
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return this.ResponseMessage;
        }

        /// <summary>
        /// Follows the same lookup pattern as GetCreditCardServiceCall, but keyed by ErrorLogUid
        /// against the error log table. It copies the logged module input, messages, exception text
        /// and stack trace.
        /// </summary>
        public string GetCreditCardErrorLog()
        {
            try
            {
                GetCreditCardErrorLogRequestType inputArgs = (GetCreditCardErrorLogRequestType)InputArguments;
                GetCreditCardErrorLogResponseType outputArgs = (GetCreditCardErrorLogResponseType)OutputArguments;

                Guid queryKey = Guid.Empty;
                Guid.TryParse(inputArgs.ErrorLogUid, out queryKey);
                outputArgs.NumRecords = 0;
                CreditCardErrorLogFactory factory = new CreditCardErrorLogFactory(this.DBObjectContext);
                IEntityObjectList<cyviRix.Prm.BusinessObject.CreditCardErrorLog> list = factory.Find("ErrorLogUid={0}", new object[] { queryKey.ToString() });
                // As in the service call lookup, zero or duplicate matches leave
                // CreditCardErrorLog unassigned.
                if (list != null && list.Count == 1)
                {
                    outputArgs.CreditCardErrorLog = new CreditCardErrorLogResponseType[list.Count];
                    int i = 0;
                    foreach (cyviRix.Prm.BusinessObject.CreditCardErrorLog item in list)
                    {
                        outputArgs.CreditCardErrorLog[i] = new CreditCardErrorLogResponseType
                        {
                            ErrorLogUid = item.ErrorLogUid.ToString(),
                            ModuleName = item.ModuleName,
                            ModuleInArgs = item.ModuleInArgs,
                            ServiceMethodCall = item.ServiceMethodCall,
                            DisplayErrorMessage = item.DisplayErrorMessage,
                            ResponseMessage = item.ResponseMessage,
                            ErrorMessage = item.ErrorMessage,
                            ErrorCode = item.ErrorCode,
                            ExceptionMessage = item.ExceptionMessage,
                            StackTrace = item.StackTrace,
                            LastServiceEndPointName = item.LastServiceEndPointName,
                            LastServiceCallUid = item.LastServiceCallUid.ToString(),
                            UserPRMUid = item.UserPRMUid.ToString(),
                            RemoteSessionId = item.RemoteSessionId,
                            SubmitDate = (DateTime)item.SubmitDate,
                            SubmitDateTime = item.SubmitDateTime,
                            LastModifiedDate = item.LastModifiedDate,
                            LastModifiedByUid = item.LastModifiedByUid.ToString()
                        };
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(ex);
                LogErrorToDb();
            }

            return this.ResponseMessage;
        }
    }
}
