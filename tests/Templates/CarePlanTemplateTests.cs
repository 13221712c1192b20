/*
 * Seeds a care plan with one standing and one deleted intervention, then loads
 * PatientCarePlanContentSource for the AllInterventions field alone. The test reads that field
 * from the XML returned by Save.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class CarePlanTemplateTests
    {
        // The care-plan content source gives a template's AllInterventions field the plan's interventions as they
        // stand (through CarePlanService): the deleted one is left out.
        [Fact]
        public void CarePlanFieldsListThePlansStandingInterventions()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Person person = new PersonFactory(oc).CreateObject();
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                PatientCP_CarePlan plan = new PatientCP_CarePlanFactory(oc).CreateObject();
                // The plan's PatientUid is set to the person's uid rather than the patient's, and
                // Load is given the person uid as well.
                plan.PatientUid = person.PersonUid;
                plan.Name = "Diabetes plan";
                plan.CreatedDate = new DateTime(2026, 1, 5);
                NewIntervention(oc, plan, "Check HbA1c every 3 months", false);
                NewIntervention(oc, plan, "Weekly glucose log", true);
                oc.SaveChanges();

                var contentSource = new PatientCarePlanContentSource { UseContextObjects = true };
                // Only AllInterventions is requested, so it is the one element the test reads
                // back.
                contentSource.Load(oc, "<Fields><Field Name=\"AllInterventions\"/></Fields>", person.PersonUid, null, null);

                // Save returns XML whose root holds an element for the requested field, and that
                // element's text lists the plan name and its interventions.
                string interventions = XDocument.Parse(contentSource.Save()).Root.Element("AllInterventions").Value;
                Assert.Contains("Diabetes plan", interventions);
                Assert.Contains("Check HbA1c every 3 months", interventions);
                Assert.DoesNotContain("Weekly glucose log", interventions);
            }
        }

        private static void NewIntervention(ObjectContext oc, PatientCP_CarePlan plan, string description, bool deleted)
        {
            PatientCP_InterventionHistory intervention = new PatientCP_InterventionHistoryFactory(oc).CreateObject();
            intervention.PatientCP_CarePlanUid = plan.PatientCP_CarePlanUid;
            intervention.GroupingUid = Guid.NewGuid();
            intervention.Description = description;
            intervention.ActiveDate = new DateTime(2026, 1, 5);
            // Both rows are marked as current history rows, so only IsDelete separates the kept
            // intervention from the one left out.
            intervention.IsCurrentHistoryRow = true;
            intervention.IsDelete = deleted;
        }
    }
}
