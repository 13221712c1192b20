namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// One parameter of a report's stored procedure: its name (without "@"), prompt and SQL data type.
    /// </summary>
    public interface IReportParameter
    {
        string Name { get; set; }
        string Prompt { get; set; }
        string DataType { get; set; }
    }
}
