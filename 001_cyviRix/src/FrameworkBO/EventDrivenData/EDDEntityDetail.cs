namespace FrameworkBO.EventDrivenData
{
    /// <summary>
    /// Class to hold the mapping between db column name and the value for that column.
    /// </summary>
    public class EDDEntityDetail
    {
        public EDDEntityDetail(string colName, string colValue)
        {
            this.ColumnName = colName;
            this.ColumnValue = colValue;
        }

        public string ColumnName { get; set; }
        public string ColumnValue { get; set; }
    }
}
