using System;
using cyviRix.FrameworkBO.EventDrivenData;

namespace FrameworkBO.EventDrivenData
{
    /// <summary>
    /// Dependency object class has information about the Table Request. 
    /// This holds the common table name, Model Type, Request dependency object
    /// </summary>
    public class TableDependencyObject
    {
        public object DependencyObject { get; set; }
        public TableModelTypes TableModelType { get; set; }
        public string TableName { get; set; }
    }
}
