/*
 * Row shape for EDDTableRequest change events. It ties a request to an app server and a profile,
 * names a table, filter and model type, and carries a flag for whether a change was detected.
 */
using System;
using System.ComponentModel.DataAnnotations;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.EventDrivenData;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class EDDTableRequestTableModel 
    {
        public Guid EDDTableRequestUid;

        public string AppserverName { get; set; }
               
        public string Filter { get; set; }

        public bool ChangeDetected { get; set; }

        public Guid ProfileUid { get; set; }

        public string TableName { get; set; }

        public TableModelTypes TableModelType { get; set; }
    }
}
