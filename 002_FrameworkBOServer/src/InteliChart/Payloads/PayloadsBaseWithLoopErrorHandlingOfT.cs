using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// The loop base for a payload over one out-of-date view type (TView) sent as one save DTO type
    /// (TDto): the out-of-date list comes typed.
    /// </summary>
    public abstract class PayloadsBaseWithLoopErrorHandling<TView, TDto> : PayloadsBaseWithLoopErrorHandling
    {
        protected PayloadsBaseWithLoopErrorHandling(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService, IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
        }

        public (List<TView>, InteliChartSendResultDetails) GetOutOfDateList(IcProcessorDto icProcessorDto)
        {
            return GetOutOfDateList<TView>(icProcessorDto);
        }
    }
}
