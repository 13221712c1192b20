// Stand-in for the FirstDataBank drug-database client (FirstDataBank, FDBDataConnection). The code imports the
// FirstDataBank namespace without taking a type from it, and names FDBConnection only as the type of a context's
// connection; the drug database itself is SQL Server, which isn't here.
namespace FirstDataBank
{
    internal static class NamespaceMarker { }
}

namespace FDBDataConnection
{
    /// <summary>A connection to the drug database, by its connection string.</summary>
    public class FDBConnection
    {
        public FDBConnection(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; }
    }
}
