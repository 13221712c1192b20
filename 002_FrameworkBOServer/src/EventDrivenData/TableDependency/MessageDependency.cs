/*
 * Watches the Message table for updated rows only, whereas the sibling monitors use inserts and
 * deletes, and maps each row onto MessageTableModel. The constructor attaches the change handler.
 * Every update is turned into change details and reported to the client profile service within an
 * object context opened from the concrete DBContext. Stop detaches the handler before stopping the
 * base listener.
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
    public class MessageDependency : TableDependencyMonitorBase<MessageTableModel>
	{
        #region Properties and Fields
        private const string TABLENAME = "Message";

        private IEDDClientProfileService eddClientProfileService;
        DBContext dbContext; 
        #endregion
        public MessageDependency(DBContext dbContext, string connectionString, IEDDClientProfileService eddClientProfileService)
            : base(connectionString, TABLENAME, null, null, null, null, DmlTriggerType.Update)
        {
            this.dbContext = dbContext;
            this.eddClientProfileService = eddClientProfileService;
            
            this.OnChanged += OnDataChangedHandler;
        }

        public override void Stop()
        {
            this.OnChanged -= OnDataChangedHandler;

            base.Stop();
        }

        protected override void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<MessageTableModel> e)
        {
            EDDChangeEventDetails eddDetails = EDDUtils.CreateDataChangeEventDetails(TableName, e);
            // The context is labelled MessageDependency and is disposed right after the report, so
            // none outlives a single change.
            using (ObjectContext ctx = dbContext.GetObjectContext("MessageDependency"))
            {
                this.eddClientProfileService.ReportDataChange(ctx, eddDetails);
            }
        }
    }
}
