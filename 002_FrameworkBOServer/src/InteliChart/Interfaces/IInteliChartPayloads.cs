/*
 * Declares an instance-keyed service, through IServiceInstanceWithInstanceId, that builds and
 * sends payloads. Send and CreatePayloads have matching overloads: each takes an IcProcessorDto,
 * an IcProcessorDto with IcCreatePayloadParameters, or an IcDeleteProcessorDto, and each returns
 * InteliChartSendResultDetails. GetOutOfDateList lets the caller pick the row type T and returns
 * that list together with the result details as a tuple.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartPayloads : IServiceInstanceWithInstanceId
    {
        InteliChartSendResultDetails Send(IcProcessorDto icProcessorDto);
        InteliChartSendResultDetails Send(IcProcessorDto icProcessorDto, IcCreatePayloadParameters createPayloadParameters);
        InteliChartSendResultDetails Send(IcDeleteProcessorDto icDeleteProcessorDto);
        InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto);
        InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto, IcCreatePayloadParameters createPayloadParameters);
        InteliChartSendResultDetails CreatePayloads(IcDeleteProcessorDto icDeleteProcessorDto);

        /// <summary>
        /// Returns nothing, so a failure can show only through an exception or a side effect.
        /// </summary>
        void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime);

        (List<T> outOfDateList, InteliChartSendResultDetails sendResultDetails) GetOutOfDateList<T>(IcProcessorDto icProcessorDto);
    }
}
