namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Removes the medical history update subscription, on the same endpoint as
    /// SubscriblanleRialHxUpdate with only IsSubscribe flipped.
    /// </summary>
    public class UnsubscriblanleRialHxUpdate : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public UnsubscriblanleRialHxUpdate(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Keep in step with SubscriblanleRialHxUpdate's endpoint; the pair only works while
            // both strings agree.
            EndPoint = "medical-hx-update";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}
