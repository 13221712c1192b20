/*
 * Implements one batch-process type by sending each lifecycle step to a resolved service, a stored
 * command or a summary builder. Both detail steps build a fresh DBContext from the item's data
 * store. They initialize a new AppServerCompositionRoot with it, resolve one service and dispose
 * the root when that call returns. After detail generation, GenerateSummaryInfo combines
 * ViewBatchProcess totals with the process's own parameter XML and stores the result in
 * SummaryXml. Cleanup runs a single stored command keyed by the batch process UID.
 */
using Neo.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Xml.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS {
    public class CombinedUDSBatchProcessHandler
        : IGenerateBatchProcessDetailHandlers, IBatchProcessHandlers {

        /// <summary>
        /// The summary only reflects the counts that exist at the moment this call runs.
        /// </summary>
        public void CompletedDetailGeneration (BatchProcess batchProcess) {
            GenerateSummaryInfo (batchProcess);
        }

        public void DeleteBatchProcessTypeSpecificData (BatchProcess batchProcess) {
            var dbContext = new DBContext (batchProcess.Context.DbDataStore.DatabaseServer, batchProcess.Context.DbDataStore.Database);

            // The using block disposes the object context once the delete command has finished.
            using (var context = dbContext.GetObjectContext ("CombinedUDSBatchProcessHandler.DeleteBatchProcessTypeSpecificData")) {
                var parameters = new List<IDataParameter> {
                    new DbDataParameter ("batchProcessUid", batchProcess.BatchProcessUid),
                };

                // This is the only database action in cleanup, and its single parameter is the
                // batch process UID.
                context.ExecuteNonQuery ("DeleteCombinedUdsBatchProcessDetailAttachments", parameters);
            }
        }

        public void GenerateBatchProcessDetail (BatchProcess batchProcess, Guid userUid, CancellationToken ct) {
            IDBContext dbContext = GetDbContext (batchProcess);

            // Each call gets its own composition root, so no service instance is shared between
            // calls.
            using (var ach = new AppServerCompositionRoot ()) {
                ach.Initialize (dbContext);

                ICombinedUdsBatchProcessDetailCreator detailHandler = ach.GetService<ICombinedUdsBatchProcessDetailCreator> ();

                // The token is passed straight to the creator, which decides how and when to react
                // to cancellation.
                detailHandler.Create (batchProcess.Context, batchProcess, userUid, ct);
            }
        }

        public bool GenerateDetailInfo (BatchProcessDetail batchProcessDetail) {
            IDBContext dbContext = GetDbContext (batchProcessDetail);

            using (var ach = new AppServerCompositionRoot ()) {
                ach.Initialize (dbContext);

                ICombinedUdsReportGenerationRunner udsGenerator = ach.GetService<ICombinedUdsReportGenerationRunner> ();

                // The runner's boolean result is returned to the caller unchanged.
                return udsGenerator.Generate (batchProcessDetail.Context, batchProcessDetail);
            }
        }

        public void GenerateSummaryInfo (BatchProcess batchProcess) {
            // The totals are read from the view row loaded with full load rules, not from the
            // BatchProcess object itself.
            ViewBatchProcess vbp = batchProcess.Context.GetObjectFromTable<ViewBatchProcess> (batchProcess.BatchProcessUid, ObjectContext.LoadRules.Full);

            var document = new XDocument ();

            var element = new XElement ("summary");
            document.Add (element);

            element.SetAttributeValue ("Status", batchProcess.Status);
            element.SetAttributeValue ("RunMode", batchProcess.RunMode);
            // XElement.SetAttributeValue removes the attribute when the value is null, so any null
            // total is left out instead of being written empty.
            element.SetAttributeValue ("TotalGeneratedItems", vbp.TotalGeneratedItemsNull);
            element.SetAttributeValue ("TotalCompletedItems", vbp.TotalCompletedItemsNull);
            element.SetAttributeValue ("TotalErrors", vbp.TotalErrorItemsNull);
            element.SetAttributeValue ("TotalDetailItems", vbp.TotalDetailItemsNull);
            element.SetAttributeValue ("CreatedDateTime", vbp.CreatedDateTime);
            element.SetAttributeValue ("Name", vbp.Name);
            element.SetAttributeValue ("Archive", vbp.Archive);
            element.SetAttributeValue ("BatchProcessType", vbp.BatchProcessType);
            element.SetAttributeValue ("BatchProcessUid", vbp.BatchProcessUid);

            if (!string.IsNullOrEmpty (batchProcess.Parameters)) {
                // The root of the parameter XML becomes a child of summary. Malformed parameter
                // text makes Parse throw, and SummaryXml is then left unset.
                element.Add (XDocument.Parse (batchProcess.Parameters).Root);
            }

            // Only the summary element is serialized, including any parameter child added above.
            batchProcess.SummaryXml = element.ToString ();
        }

        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary (ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct) {
            throw new NotImplementedException ("CombinedUDSBatchProcessHandler.PreviewGenerateSummary");
        }

        public void SetStatusAfterDetailGeneration (BatchProcess batchProcess) {
            // The status is set to Completed whatever the error count is.
            batchProcess.Status = BatchProcessBase.Statuss.Completed;
        }

        /// <summary>
        /// The two overloads differ only in which object supplies the Context.
        /// </summary>
        IDBContext GetDbContext (BatchProcess batchProcess) {
            return new DBContext (batchProcess.Context.DbDataStore.DatabaseServer, batchProcess.Context.DbDataStore.Database);
        }

        IDBContext GetDbContext (BatchProcessDetail batchProcessDetail) {
            return new DBContext (batchProcessDetail.Context.DbDataStore.DatabaseServer, batchProcessDetail.Context.DbDataStore.Database);
        }
    }
}
