namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Subscribes to the medical history update feed, paired with UnsubscriblanleRialHxUpdate on the
    /// same endpoint and differing only in IsSubscribe.
    /// </summary>
    public class SubscriblanleRialHxUpdate : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscriblanleRialHxUpdate(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Keep in step with UnsubscriblanleRialHxUpdate's endpoint; the pair only works while
            // both strings agree.
            EndPoint = "medical-hx-update";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}
