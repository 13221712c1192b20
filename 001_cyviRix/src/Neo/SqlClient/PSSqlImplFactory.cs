namespace Neo.SqlClient
{
    /// <summary>The product's SQL Server implementation factory (Neo's, under the product's trace category).</summary>
    public class PSSqlImplFactory : SqlImplFactory
    {
    }
}
