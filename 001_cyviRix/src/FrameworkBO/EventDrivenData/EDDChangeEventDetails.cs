using System.Collections.Generic;

namespace FrameworkBO.EventDrivenData
{
    /// <summary>
    /// Store the list of all the new values that has changed
    /// </summary>
    public class EDDChangeEventDetails
    {
        public EDDChangeEventDetails(string tableName, List<EDDEntityDetail> entityDetails)
        {
            this.TableName = tableName;
            this.EntityDetails = entityDetails;
        }
        public string TableName { get;  }
        public List<EDDEntityDetail> EntityDetails { get; }
    }
}
