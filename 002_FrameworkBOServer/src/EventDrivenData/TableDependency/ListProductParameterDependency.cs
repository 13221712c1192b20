/*
 * Watches the ListProductParameter table through SqlTableDependency, mapping rows onto
 * ListProductParameterTableModel. Its constructor takes only a connection string and the client
 * profile service, and builds the app-server name from the port. Stop detaches the change handler
 * before stopping the base listener.
 */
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
    public class ListProductParameterDependency : TableDependencyMonitorBase<ListProductParameterTableModel>
	{
        #region Properties and Fields
        private const string TABLENAME = "ListProductParameter";

        private IEDDClientProfileService eddClientProfileService;
        private Object changedEntityDetail;
        IDBContext dbContext;
        private string appserverName;
        #endregion
        public ListProductParameterDependency(string connectionString, IEDDClientProfileService eddClientProfileService)
            : base(connectionString, TABLENAME, notifyOn: DefaultTriggerTypes)
        {
            // For example, port 9000 yields PRMAppService9000; the cast throws
            // InvalidCastException if the current runtime context is not a ServerContext.
            appserverName = "PRMAppService" + ((ServerContext)ServerRuntimeContext.CurrentRuntimeContext).Port.ToString();
            this.eddClientProfileService = eddClientProfileService;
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

        protected override void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<ListProductParameterTableModel> e)
        {
        }
    }
}
