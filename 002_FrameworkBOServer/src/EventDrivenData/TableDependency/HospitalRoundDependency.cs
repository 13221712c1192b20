/*
 * Watches the HospitalRound table through SqlTableDependency for inserted and deleted rows, each
 * mapped onto HospitalRoundTableModel. The change handler is attached in the constructor. On each
 * change it records the event arguments, builds change details from the base's table name, and
 * reports them to the client profile service within an object context that lasts only for that
 * call. Stop removes the handler first, then stops the base listener.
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
    public class HospitalRoundDependency : TableDependencyMonitorBase<HospitalRoundTableModel>
	{
        #region Properties and Fields
        private const string TABLENAME = "HospitalRound";

        private IEDDClientProfileService eddClientProfileService;
        /// <summary>
        /// Holds the most recent change event; GetChangedEntityDetail returns it, or null before
        /// any change has been handled.
        /// </summary>
        private Object changedEntityDetail;
        IDBContext dbContext;
        private string appserverName;
        #endregion
        public HospitalRoundDependency(IDBContext dbContext, string connectionString, IEDDClientProfileService eddClientProfileService)
            : base(connectionString, TABLENAME, notifyOn: DefaultTriggerTypes)
        {
            // For example, a server on port 9100 yields PRMAppService9100. The constructor must
            // run where the current runtime context is a ServerContext, or the cast throws
            // InvalidCastException.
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

        protected override void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<HospitalRoundTableModel> e)
        {
            changedEntityDetail = e;
            EDDChangeEventDetails eddDetails = EDDUtils.CreateDataChangeEventDetails(TableName, e);
            // The object context is disposed when the using block ends, right after
            // ReportDataChange returns.
            using (ObjectContext ctx = dbContext.GetObjectContext("AppointmentDependency"))
            {
                this.eddClientProfileService.ReportDataChange(ctx, eddDetails);
            }
        }
    }
}
