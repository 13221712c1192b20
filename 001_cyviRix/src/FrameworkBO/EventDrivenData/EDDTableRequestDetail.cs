/*
 * Holds one client's table request: the app server name, filter string, profile id, and the
 * watched table's name and model type.
 */
using System;
using cyviRix.FrameworkBO.EventDrivenData;

namespace FrameworkBO.EventDrivenData
{
    public class EDDTableRequestDetail
    {
        public string AppserverName { get; set; }
        public string Filter { get; set; }
        public Guid ProfileId { get; set; }

        public TableModelTypes TableModelType { get; set; }
        public string TableName { get; set; }
    }
}
