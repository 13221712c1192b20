using cyviRix.FrameworkBO.DravaTo.Models;
using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using Neo.Core;

using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.InteliChart.Payloads;
using FrameworkBO.Server.InteliChart.Interfaces;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>Contains helper methods related to the IC Transcated rows.</summary>
    public class IcTransactedService : IIcTransactedService
    {
        private readonly IForcePayloadResendFactory _forcePayloadResendFactory;

        /// <summary>Constructor which takes the IForcePayloadResendFactory.</summary>
        /// <param name="forcePayloadResendFactory">The IForcePayloadResendFactory instance.</param>
        public IcTransactedService(IForcePayloadResendFactory forcePayloadResendFactory)
        {
            _forcePayloadResendFactory = forcePayloadResendFactory;
        }

        /// <summary>
        /// Creates a new IcTransacted object using a new IcTransactedUid.
        /// </summary>
        /// <param name="context">The context to use when locating the transaction uid.</param>
        /// <param name="inteliChartApiName">The name of the InteliChart API call ("document_reviewed_indicator" or "document_manual_task_creation")</param>
        /// <returns>Returns a new instance of the IcTransacted class with a new IcTransactedUid.</returns>
        public IcTransacted CreateTransacted(ObjectContext context, string inteliChartApiName)
        {
            var newIcTransactedUid = Guid.NewGuid();
            var transactedFactory = new IcTransactedFactory(context);
            var transacted = transactedFactory.CreateObject();
            transacted.IcTransactedUid = newIcTransactedUid;
            transacted.InteliChartApiName = inteliChartApiName;
            return transacted;
        }

        /// <summary>
        /// Adds one link row from an IcTransacted to a foreign row, named by its table and uid. The
        /// new row is only created in the context and is not saved here; it is written when the
        /// caller saves that context.
        /// </summary>
        public void CreateRelTransacted(ObjectContext context, Guid transactedUid, String dralanoTableName, Guid uid)
        {
            var relTransactedFactory = new IcRelTransactedFactory(context);
            var relTransacted = relTransactedFactory.CreateObject();
            relTransacted.IcTransactedUid = transactedUid;
            relTransacted.ForeignObjectName = dralanoTableName;
            relTransacted.ForeignObjectUid = uid;
        }

        /// <summary>
        /// Creates a new IcTransacted with one link row. Both objects live only in the given
        /// context until the caller saves it.
        /// </summary>
        public IcTransacted InsertTransactedUid(ObjectContext context, string inteliChartApiName, string dralanoTableName, Guid uid)
        {
            var transacted = CreateTransacted(context, inteliChartApiName);
            CreateRelTransacted(context, transacted.IcTransactedUid, dralanoTableName, uid);
            return transacted;
        }

        /// <summary>
        /// Same as the single-link overload, but creates two link rows under the same
        /// IcTransactedUid. The pair is then matched by the two-join lookup in LocateTransactedUid.
        /// </summary>
        public IcTransacted InsertTransactedUid(ObjectContext context, string inteliChartApiName, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2)
        {
            var transacted = CreateTransacted(context, inteliChartApiName);
            CreateRelTransacted(context, transacted.IcTransactedUid, dralanoTableName1, uid1);
            CreateRelTransacted(context, transacted.IcTransactedUid, dralanoTableName2, uid2);
            return transacted;
        }

        /// <summary>
        /// Finds the IcTransacted for this API name that is linked to the given foreign row.
        /// Returns null when there is no match. When there are several matches, it removes every
        /// match but the first and returns the first.
        /// </summary>
        public Guid? LocateTransactedUid(ObjectContext context, string inteliChartMessageType, string dralanoTableName, Guid uid)
        {
            // Single quotes in the names are doubled so they stay inside the SQL string literals.
            // The Guid formats as hex and dashes, so it needs no escaping. A null name formats as
            // an empty string. NOLOCK reads can see rows that are not yet committed.
            var list = SqlHelper.SelectSingleResultSet<IcTransactedUidDto>(string.Format(@"Select IT.IcTransactedUid as UID
                           From IcTransacted IT WITH(NOLOCK)
                               JOIN IcRelTransacted irt WITH(NOLOCK)
                                   ON irt.IcTransactedUid = it.IcTransactedUid
                                      AND irt.ForeignObjectName = '{0}'
                                      AND irt.ForeignObjectUid = '{1}'
                           WHERE it.InteliChartApiName = '{2}'", dralanoTableName?.Replace("'", "''"), uid, inteliChartMessageType?.Replace("'", "''")), SqlHelper.GetNames(context));
            if (list == null || list.Count == 0)
            {
                return null;
            }
            else
            {
                if (list.Count > 1)
                {
                    // FixDuplicates deletes through sibling contexts, so the returned list still
                    // holds the deleted uids. Only list[0], which is kept, is returned.
                    FixDuplicates(context, list);
                }

                return list[0].UID;
            }
        }

        /// <summary>
        /// Take a list of transactions that all related to the same IcTransactedUid, 
        /// detect duplicate rows that are supposed to be the same and remove the duplicate rows.
        /// </summary>
        /// <param name="context">The datacontext for this transaction.</param>
        /// <param name="list">The list of transactions rows to detect and remove duplicates.</param>
        public void FixDuplicates(ObjectContext context, List<IcTransactedUidDto> list)
        {
            Guid compareValue = (Guid)list[0].UID;

            foreach (var item in list)
            {
                if (item.UID.HasValue && item.UID.Value != compareValue)
                {
                    using (var otherContext = context.CreateSiblingContext())
                    {
                        IcTransacted ict = otherContext.GetObjectFromTable<IcTransacted>((Guid)item.UID.Value, Neo.Core.ObjectContext.LoadRules.UpdateWithConcurrencyChecks);
                        if (ict != null)
                        {
                            ict.Delete();
                            otherContext.SaveChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two-link version of the lookup. A row matches only when it has link rows for both
        /// foreign objects. It follows the same null and duplicate rules as the single-link
        /// overload.
        /// </summary>
        public Guid? LocateTransactedUid(ObjectContext context, string inteliChartMessageType, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2)
        {
            var list = SqlHelper.SelectSingleResultSet<IcTransactedUidDto>(string.Format(@"Select IT.IcTransactedUid as UID
                           From IcTransacted IT WITH(NOLOCK)
                               JOIN IcRelTransacted irt1 WITH(NOLOCK)
                                   ON irt1.IcTransactedUid = it.IcTransactedUid
                                      AND irt1.ForeignObjectName = '{0}'
                                      AND irt1.ForeignObjectUid = '{1}'
                               JOIN IcRelTransacted irt2 WITH(NOLOCK)
                                   ON irt2.IcTransactedUid = it.IcTransactedUid
                                      AND irt2.ForeignObjectName = '{2}'
                                      AND irt2.ForeignObjectUid = '{3}'
                           WHERE it.InteliChartApiName = '{4}'", dralanoTableName1?.Replace("'", "''"), uid1, dralanoTableName2?.Replace("'", "''"), uid2, inteliChartMessageType?.Replace("'", "''")), SqlHelper.GetNames(context));
            if (list == null || list.Count == 0)
            {
                return null;
            }
            else
            {
                if (list.Count > 1)
                {
                    FixDuplicates(context, list);
                }
                return list[0].UID;
            }
        }

        /// <summary>
        /// Locates info pertaining to the IcTransacted row with the IcTransactedUid.
        /// </summary>
        /// <param name="context">The data context used to find (or set) the values.</param>
        /// <param name="inteliChartMessageApiName">IntelicChart message api name value.</param>
        /// <param name="reviewed">ReviewedDate.</param>
        /// <param name="rejectReason">FilterReason.</param>
        /// <param name="dralanoTableName">The ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid">The ForeignObjectUid which is the Dralano Uid column.</param>
        /// <returns></returns>
        public Guid SetIcTransactedReviewed(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, string rejectReason, string dralanoTableName, Guid uid)
        {
            Guid? uid2 = LocateTransactedUid(context, inteliChartMessageApiName, dralanoTableName, uid);

            // Upsert: a new row is created only when the lookup finds none. Either way the row is
            // changed only in the context, so the caller must save it.
            var transacted = (uid2 == null) ? InsertTransactedUid(context, inteliChartMessageApiName, dralanoTableName, uid) : new IcTransactedFactory(context).FindObject(uid2);
            transacted.Reviewed = reviewed;
            // A blank reject reason marks the row as transmitted and clears any earlier
            // FilterReason. A non-blank reason marks it as not transmitted.
            SetRejectState(transacted, rejectReason);
            return transacted.IcTransactedUid;
        }

        /// <summary>
        /// Locates info pertaining to the IcTransacted row with the IcTransactedUid.
        /// </summary>
        /// <param name="context">The data context used to find (or set) the values.</param>
        /// <param name="inteliChartMessageApiName">IntelicChart message api name value.</param>
        /// <param name="reviewed">ReviewedDate.</param>
        /// <param name="rejectReason">FilterReason.</param>
        /// <param name="dralanoTableName1">The first ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid1">The first ForeignObjectUid which is the Dralano Uid column.</param>
        /// <param name="dralanoTableName2">The seond ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid2">The second ForeignObjectUid which is the Dralano Uid column.</param>
        /// <returns></returns>
        public Guid SetIcTransactedReviewed(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, string rejectReason, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2)
        {
            var uid = LocateTransactedUid(context, inteliChartMessageApiName, dralanoTableName1, uid1, dralanoTableName2, uid2);
            var transacted = (uid == null) ? InsertTransactedUid(context, inteliChartMessageApiName, dralanoTableName1, uid1, dralanoTableName2, uid2) : new IcTransactedFactory(context).FindObject(uid);
            transacted.Reviewed = reviewed;
            SetRejectState(transacted, rejectReason);
            return transacted.IcTransactedUid;
        }

        /// <summary>
        /// Sets the IcTransacted row with the DeleteSent flag.
        /// This method will not generate a Delete request, but is used in conjunction with a delete request. 
        /// </summary>
        /// <param name="context">The data context used to find (or set) the values.</param>
        /// <param name="inteliChartMessageApiName">IntelicChart message api name value.</param>
        /// <param name="reviewed">ReviewedDate, if the IcTransacted row does not exist.</param>
        /// <param name="deleteSent">Parameter DeleteSent to set to this IcTransacted row.</param>
        /// <param name="dralanoTableName">The ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid">The ForeignObjectUid which is the Dralano Uid column.</param>
        /// <returns>Returns the IcTransactedUid, incase this is a newly created IcTransacted (hasn't been inserted into the database).</returns>
        public Guid SetIcTransactedDeleteSent(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, bool deleteSent, string dralanoTableName, Guid uid)
        {
            Guid? uid2 = LocateTransactedUid(context, inteliChartMessageApiName, dralanoTableName, uid);
            // When the row is new, its uid is returned before any save. The caller can use it to
            // tie other objects to the same transaction.
            var transacted = (uid2 == null) ? InsertTransactedUid(context, inteliChartMessageApiName, dralanoTableName, uid) : new IcTransactedFactory(context).FindObject(uid2);
            // Reviewed is set only when the row is created; existing rows keep their date.
            if (uid2 == null)
                transacted.Reviewed = reviewed;
            transacted.DeleteSent = deleteSent;
            return transacted.IcTransactedUid;
        }

        /// <summary>
        /// Sets the IcTransacted row with the DeleteSent flag.
        /// This method will not generate a Delete request, but is used in conjunction with a delete request. 
        /// </summary>
        /// <param name="context">The data context used to find (or set) the values.</param>
        /// <param name="inteliChartMessageApiName">IntelicChart message api name value.</param>
        /// <param name="reviewed">ReviewedDate, if the IcTransacted row does not exist.</param>
        /// <param name="deleteSent">Parameter DeleteSent to set to this IcTransacted row.</param>
        /// <param name="dralanoTableName1">The first ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid1">The first ForeignObjectUid which is the Dralano Uid column.</param>
        /// <param name="dralanoTableName2">The second ForeignObjectName which is the DralanoTable instance.</param>
        /// <param name="uid2">The second ForeignObjectUid which is the Dralano Uid column.</param>
        /// <returns>Returns the IcTransactedUid, incase this is a newly created IcTransacted (hasn't been inserted into the database).</returns>
        public Guid SetIcTransactedDeleteSent(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, bool deleteSent, String dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2)
        {
            var uid = LocateTransactedUid(context, inteliChartMessageApiName, dralanoTableName1, uid1, dralanoTableName2, uid2);
            var transacted = (uid == null) ? InsertTransactedUid(context, inteliChartMessageApiName, dralanoTableName1, uid1, dralanoTableName2, uid2) : new IcTransactedFactory(context).FindObject(uid);
            if (uid == null)
                transacted.Reviewed = reviewed;
            transacted.DeleteSent = deleteSent;
            return transacted.IcTransactedUid;
        }

        /// <summary>
        /// Takes the IcTransacted row and response from inteliChart, and sets the correct values, with the correct filtering in play.
        /// </summary>
        /// <param name="transacted">The IcTransacted row to set status on.</param>
        /// <param name="rejectReason">The rejectReason response from IntelicChart.</param>
        private void SetRejectState(IcTransacted transacted, string rejectReason)
        {
            // Whitespace-only reasons count as no rejection. Transmitted and FilterReason are kept
            // consistent, so a row is never both transmitted and filtered.
            if (string.IsNullOrWhiteSpace(rejectReason))
            {
                transacted.Transmitted = true;
                transacted.FilterReason = null;
            }
            else
            {
                transacted.Transmitted = false;
                transacted.FilterReason = rejectReason;
            }
        }

        /// <summary>
        /// Locates an IcTransacted object by the Dralano Uid and creates the DELETE request back into inteliChart.
        /// Sets the DeleteSent column in IcTransacted as true.
        /// </summary>
        /// <param name="objectContext">The datacontext used to query for the value.</param>
        /// <param name="inteliChartMessageApiName">The name of the InteliChart API call ("document_reviewed_indicator" or "document_manual_task_creation")</param>
        /// <param name="dralanoTableName">The DralanoTable instance related to the Dralano Uid.</param>
        /// <param name="uid">The Dralano Uid column value.</param>
        public void DeleteIcTransactedRow(Neo.Core.ObjectContext objectContext, string inteliChartMessageApiName, string dralanoTableName, Guid uid)
        {
            // The row lookup and the DELETE request are handled by the resend object that the
            // factory selects for these parameters.
            var forcePayloadResendParameters = IcTransactedIdentifierParameters.CreateWithForeignObjectUid(inteliChartMessageApiName, dralanoTableName, uid);
            var forcePayloadResend = _forcePayloadResendFactory.GetInstance(forcePayloadResendParameters);
            forcePayloadResend.ForceResend(objectContext, forcePayloadResendParameters);
        }

        /// <summary>
        /// Locates an IcTransacted object by the Dralano Uid and creates the DELETE request back into inteliChart.
        /// Sets the DeleteSent column in IcTransacted as true.
        /// </summary>
        /// <param name="objectContext">The datacontext used to query for the value.</param>
        /// <param name="inteliChartMessageApiName">The name of the InteliChart API call ("document_reviewed_indicator" or "document_manual_task_creation")</param>
        /// <param name="dralanoTableName1">The first DralanoTable instance related to the Dralano Uid.</param>
        /// <param name="uid1">The first Dralano Uid column value.</param>
        /// <param name="dralanoTableName2">The second DralanoTable instance related to the Dralano Uid.</param>
        /// <param name="uid2">The second Dralano Uid column value.</param>
        public void DeleteIcTransactedRow(Neo.Core.ObjectContext objectContext,
            string inteliChartMessageApiName, string dralanoTableName1, Guid uid1,
            string dralanoTableName2, Guid uid2)
        {
            var forcePayloadResendParameters = IcTransactedIdentifierParameters.CreateWithForeignObjectUid(inteliChartMessageApiName, 
                dralanoTableName1, 
                uid1,
                dralanoTableName2,
                uid2);
            var forcePayloadResend = _forcePayloadResendFactory.GetInstance(forcePayloadResendParameters);
            forcePayloadResend.ForceResend(objectContext, forcePayloadResendParameters);
        }
    }
}
