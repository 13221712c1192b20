/*
 * Watches the Visit table through SqlTableDependency for inserted and deleted rows, each mapped
 * onto VisitTableModel. The constructor subscribes the change handler. For each change, the
 * handler keeps the event, converts it to change details using the base's table name, and passes
 * them to the client profile service through a per-change object context. Stop unsubscribes the
 * handler, then stops the base listener.
 */
using FrameworkBO.EventDrivenData;
using FrameworkBO.EventDrivenData.Interfaces;
using FrameworkBO.Server.EventDrivenData.TableModels;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using System;
using TableDependency.SqlClient;
using TableDependency.SqlClient.Base.Enums;
using FrameworkBO.EventDrivenData.Utils;
using cyviRix.FrameworkBO;

namespace FrameworkBO.Server.EventDrivenData.TableDependency
{ 
    public class VisitDependency : TableDependencyMonitorBase<VisitTableModel>
	{
        #region Properties and Fields
        private const string TABLENAME = "Visit";

        private IEDDClientProfileService eddClientProfileService;
        /// <summary>
        /// Holds the last change event handled, returned by GetChangedEntityDetail; it is null
        /// until one arrives.
        /// </summary>
        private Object changedEntityDetail;
        IDBContext dbContext;
        private string appserverName;
        #endregion
        public VisitDependency(IDBContext dbContext, string connectionString, IEDDClientProfileService eddClientProfileService)
            : base(connectionString, TABLENAME, notifyOn: DefaultTriggerTypes)
        {
            // For example, port 8443 gives PRMAppService8443. The cast throws InvalidCastException
            // unless the current runtime context is a ServerContext.
            appserverName = "PRMAppService" + ((ServerContext)ServerRuntimeContext.CurrentRuntimeContext).Port.ToString();
            this.eddClientProfileService = eddClientProfileService;
            this.dbContext = dbContext;
            this.OnChanged += OnDataChangedHandler;
        }

        public override void Stop()
        {
            this.OnChanged -= OnDataChangedHandler;
        
            base.Stop();
        }

        public object GetChangedEntityDetail()
        {
            return changedEntityDetail;
        }

        protected override void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<VisitTableModel> e)
        {
            changedEntityDetail = e;
            EDDChangeEventDetails eddDetails = EDDUtils.CreateDataChangeEventDetails(TableName, e);
            // The context is named VisitDependency and is disposed once the report returns, so
            // each change uses a fresh context.
            using (ObjectContext ctx = dbContext.GetObjectContext("VisitDependency"))
            {
                this.eddClientProfileService.ReportDataChange(ctx, eddDetails);
            }
        }
    }
}
