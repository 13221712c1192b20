/*
 * Watches the EDDTableRequest table through SqlTableDependency, mapping each changed row onto
 * EDDTableRequestTableModel. The constructor stores the client profile service it is given.
 */
using FrameworkBO.EventDrivenData.Interfaces;
using FrameworkBO.Server.EventDrivenData.TableModels;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using System;
using TableDependency.SqlClient;
using TableDependency.SqlClient.Base.Enums;

namespace FrameworkBO.Server.EventDrivenData.TableDependency
{ 
    public class EDDTableRequestDependency : TableDependencyMonitorBase<EDDTableRequestTableModel>
	{
        #region Properties and Fields
        private const string TABLENAME = "EDDTableRequest";

        private IEDDClientProfileService eddClientProfileService;
        #endregion
        public EDDTableRequestDependency(string connectionString, IEDDClientProfileService eddClientProfileService)
            : base(connectionString, TABLENAME, notifyOn: DefaultTriggerTypes)
        {
            this.eddClientProfileService = eddClientProfileService;
        }

        protected override void OnDataChangedHandler(Object sender, global::TableDependency.SqlClient.Base.EventArgs.RecordChangedEventArgs<EDDTableRequestTableModel> e)
        {
        }
    }
}
