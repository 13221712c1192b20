/*
 * Maps a scheduled-report DTO onto a new job schedule using AutoMapper's static Mapper and saves
 * it. It then reloads the schedule through a new context and maps it back. Each method parameter
 * must survive the round trip, and the DTO's Id must be the schedule's uid as a string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.FindControl;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    /// <summary>
    /// The scheduled-report find control's mapping (the start's profiles): the report's parameters are packed
    /// into the schedule's method parameters and unpacked again when the schedule is read back.
    /// </summary>
    [Collection("Start")]
    public class JobScheduleMapperTests
    {
        [Fact]
        public void ScheduledReportParametersArePackedIntoTheScheduleAndReadBack()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid report = Guid.NewGuid(), filter = Guid.NewGuid(), recipient = Guid.NewGuid();
                var context = new ObjectContext();
                var schedule = new JobScheduleFactory(context).CreateObject();

                // Mapping into an existing schedule object fills its method parameters from the
                // four MethodParams fields.
                Mapper.Map(new FcScheduledReportDto
                {
                    MethodParamsReportUid = report,
                    MethodParamsUiFilterUid = filter,
                    MethodParamsRecipientUids = new List<Guid> { recipient },
                    MethodParamsOutputFormType = "PDF"
                }, schedule);
                context.SaveChanges();

                // The schedule is reloaded from the store, so the mapped-back values come from
                // what was saved rather than from the object in memory.
                var read = Mapper.Map<FcScheduledReportDto>(new JobScheduleFactory(new ObjectContext()).FindObject(schedule.JobScheduleUid));
                Assert.Equal(schedule.JobScheduleUid.ToString(), read.Id);
                Assert.Equal(report, read.MethodParamsReportUid);
                Assert.Equal(filter, read.MethodParamsUiFilterUid);
                // The recipient list comes back as the same single uid.
                Assert.Equal(new[] { recipient }, read.MethodParamsRecipientUids);
                Assert.Equal("PDF", read.MethodParamsOutputFormType);
            }
        }
    }
}
