namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>The data service a server runs for its clients' SQL Server work (WebApiSqlDataService).</summary>
    public interface ISqlDataService
    {
    }
}
