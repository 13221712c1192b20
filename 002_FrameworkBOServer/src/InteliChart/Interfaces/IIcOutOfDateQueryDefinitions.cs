/*
 * Supplies out-of-date query text per payload name or view name, plus a payload send limit and a
 * query timeout in seconds.
 */
namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IIcOutOfDateQueryDefinitions
    {
        string GetOutOfDateQuery(string payloadName);
        string GetOutOfDateQueryForView(string viewName);
        string GetOutOfDateQueryFromViewGroupBy(string payloadName);
        int GetMaxPayloadSendLimit();
        int GetQueryTimeoutInSeconds();
    }
}
