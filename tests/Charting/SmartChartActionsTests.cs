/*
 * Builds a visit smart chart, turns a SOAP note of 85% confidence into pending actions, and reads
 * them back from a sibling context after saving. The chart is fetched or created per visit, and
 * the note's sections and list entries each become one action. A second chart fed the same note at
 * 20% confidence gets none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.ValvivexAI;
using AppService.Core.Models.ValvivexAI.FND;
using cyviRix.FrameworkBO.SmartChart;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    [Collection("Start")]
    public class SmartChartActionsTests
    {
        [Fact]
        public void ConfidentSoapNoteBecomesOnePendingActionPerSectionAndEntry()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid visitUid = Guid.NewGuid();
                var service = new SmartChartService();
                // Called again for the same visit after the save, this returns the stored chart
                // rather than a new one, as the uid check a few lines on shows.
                var chart = service.GetCreateVisitSmartChart(context, visitUid);

                // One CC/HPI, one plan, two diagnoses and one medication give the five actions
                // counted below: 1 + 1 + 2 + 1.
                var note = new SoapNoteResponseDto
                {
                    SoapNote = new SoapNoteResponseDto.SoapNoteDto
                    {
                        ConfidenceLevel = "85%",
                        CcHpi = "Cough for three days.",
                        Plan = "Fluids and rest.",
                        Diagnoses = new List<object> { new { Code = "J06.9" }, new { Code = "R05" } },
                        Medications = new List<MedicationsDto> { new MedicationsDto { DrugName = "Benzonatate" } }
                    }
                };
                Assert.True(service.CreateSmartChartActions(context, chart, note).IsSuccess);
                context.SaveChanges();
                Assert.Equal(chart.VisitSmartChartUid, service.GetCreateVisitSmartChart(context.CreateSiblingContext(), visitUid).VisitSmartChartUid);

                var actions = new SmartChartActionFactory(context.CreateSiblingContext()).Find("VisitSmartChartUid = {0}", chart.VisitSmartChartUid);
                Assert.Equal(5, actions.Count);
                Assert.Equal("Cough for three days.", actions.Single(a => a.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddCcHpi).Data);
                // Each diagnosis object is stored as its JSON text. Sorting the texts keeps the
                // check independent of creation order.
                Assert.Equal(new[] { "{\"Code\":\"J06.9\"}", "{\"Code\":\"R05\"}" }, actions.Where(a => a.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddDiagnosis).Select(a => a.Data).OrderBy(d => d));
                Assert.Contains("Benzonatate", actions.Single(a => a.SmartChartActionTypeUid == SystemGuid.SmartChartAction_AddMedication).Data);

                // A note of 20% confidence or less adds nothing.
                var doubtful = service.GetCreateVisitSmartChart(context, Guid.NewGuid());
                note.SoapNote.ConfidenceLevel = "20%";
                service.CreateSmartChartActions(context, doubtful, note);
                // Read through the same context, with no save in between.
                Assert.Empty(new SmartChartActionFactory(context).Find("VisitSmartChartUid = {0}", doubtful.VisitSmartChartUid));
            }
        }
    }
}
