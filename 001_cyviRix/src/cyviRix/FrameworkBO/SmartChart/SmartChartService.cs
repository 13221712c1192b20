/*
 * Turns a SOAP note response into chart actions for a visit. GetCreateVisitSmartChart finds or
 * creates the visit's chart in the caller's object context. CreateSmartChartActions then adds one
 * SmartChartAction to that context for each note section or list item, tagged with a type Guid and
 * linked by the chart's id. Nothing in this class saves the context, so the caller commits both
 * the chart and its actions.
 */
using System;
using cyviRix.FrameworkBO.Interfaces.SmartChart;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using AppService.Core.Models.ValvivexAI.FND;
using AppService.Frameworks.Validation;
using ObjectFactory = Neo.Framework.ObjectFactory;
using AppService.Core.Models.ValvivexAI;

namespace cyviRix.FrameworkBO.SmartChart
{
    public class SmartChartService : ISmartChartService
    {
        public SmartChartService()
        {

        }

        public VisitSmartChart GetCreateVisitSmartChart(ObjectContext objectContext, Guid visitId)
        {
            var visitSmartChartFactory = new VisitSmartChartFactory(objectContext);

            // A null result is treated as the visit having no chart yet.
            var visitSmartChart = visitSmartChartFactory.FindFirst("VisitUid={0}", visitId);

            if (visitSmartChart == null)
            {
                // A new chart gets a fresh Guid and is linked to the visit here, then left in the
                // context for the caller to save.
                visitSmartChart = visitSmartChartFactory.CreateObject(System.Guid.NewGuid());
                visitSmartChart.VisitUid = visitId;
            }

            return visitSmartChart;
        }

        /// <summary>
        /// Every exit returns the chart it was given, converted implicitly to CommandResult. New
        /// actions reference the chart only through VisitSmartChartUid, so that id must already be
        /// set.
        /// </summary>
        public CommandResult<VisitSmartChart> CreateSmartChartActions(ObjectContext objectContext, VisitSmartChart visitSmartChart, SoapNoteResponseDto responseDto)
        {

            var smartChartActionFactory = new SmartChartActionFactory(objectContext);

            // responseDto itself must not be null. A missing note returns the chart without adding
            // any actions.
            if (responseDto.SoapNote == null)
                return visitSmartChart;

            var confidenceValue = GetConfidenceValue(responseDto.SoapNote.ConfidenceLevel);

            // The cutoff excludes 20: "20%" parses to 20 and is dropped, while "21%" is kept. A
            // missing or unparsable confidence gives 0, so no actions are created for it.
            if (confidenceValue <= 20)
            {
                return visitSmartChart;
            }

            var data = responseDto.SoapNote;


            // Each text section becomes one action whose Data is the section text unchanged.
            // Actions are added in this order: CcHpi, review of systems, physical exam, plan, then
            // the lists.
            if (data.CcHpi != null)
            {
                var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;

                smartChartAction.Data = data.CcHpi;
                smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddCcHpi;
            }

            if (data.ReviewOfSystems != null)
            {
                var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;

                smartChartAction.Data = data.ReviewOfSystems;
                smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddReviewOfSystems;
            }

            if (data.PhysicalExam != null)
            {
                var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;

                smartChartAction.Data = data.PhysicalExam;
                smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddPhysicalExam;
            }

            if (data.Plan != null)
            {
                var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;

                smartChartAction.Data = data.Plan;
                smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddPlan;
            }

            // Count > 0 on a null-conditional is false for both a null list and an empty one. Each
            // list item becomes its own action, with the item serialized to JSON as its Data.
            if (data.Diagnoses?.Count > 0)
            {
                foreach (var diagnosis in data.Diagnoses)
                {
                    var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                    smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;
                    smartChartAction.Data = JsonConvert.SerializeObject(diagnosis);
                    smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddDiagnosis;
                }
            }

            if (data.ServicesPerformed?.Count > 0) {
                foreach (var servicePerformed in data.ServicesPerformed) {
                    var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                    smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;
                    smartChartAction.Data = JsonConvert.SerializeObject(servicePerformed);
                    smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddSP;
                }
            }

            if (data.ServicesOrdered?.Count > 0) {
                foreach (var serviceOrdered in data.ServicesOrdered) {
                    var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                    smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;
                    smartChartAction.Data = JsonConvert.SerializeObject(serviceOrdered);
                    smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddSO;
                }
            }

            if (data.Medications?.Count > 0) {
                foreach (var med in data.Medications) {
                    var smartChartAction = smartChartActionFactory.CreateObject(Guid.NewGuid());
                    smartChartAction.VisitSmartChartUid = visitSmartChart.VisitSmartChartUid;
                    smartChartAction.Data = JsonConvert.SerializeObject(med);
                    smartChartAction.SmartChartActionTypeUid = SystemGuid.SmartChartAction_AddMedication;
                }
            }

            return visitSmartChart;
        }

        /// <summary>
        /// Reads the integer that comes before the first percent sign.
        /// </summary>
        private int GetConfidenceValue(string confidenceStr)
        {
            if (string.IsNullOrEmpty(confidenceStr))
            {
                return 0;
            }
            // For "85%", Split gives ["85", ""], so values[0] is "85". Without a percent sign, the
            // whole string is parsed.
            string[] values = confidenceStr.Split('%');
            // A failed parse, such as "85.5%" or "high", leaves value at 0 instead of throwing.
            int.TryParse(values[0], out var value);
            return value;
        }
    }
}
