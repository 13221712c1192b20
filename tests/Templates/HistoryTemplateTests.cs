/*
 * Loads HistoryContentSource into a Visit element opened on an XmlTextWriter, the way a visit
 * template embeds the history section. It then checks which of three seeded problems reach the
 * ActiveProblems field. Each problem differs in one way: a null status, a status whose
 * ActiveStatus is false, or IsDelete set.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Templates
{
    [Collection("Start")]
    public class HistoryTemplateTests
    {
        // The history section a visit template embeds (the history content source writing into the visit's output)
        // gives its ActiveProblems field the patient's standing problems: the resolved one (its status not active) and
        // the deleted one are left out.
        [Fact]
        public void HistoryActiveProblemsListThePatientsStandingProblems()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Person person = new PersonFactory(oc).CreateObject();
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                ListProblemStatus resolved = oc.CreateObject<ListProblemStatus>();
                resolved.Name = "Resolved";
                // ActiveStatus false is what makes the sprain resolved. The hypertension row shows
                // that a null status counts as standing.
                resolved.ActiveStatus = false;
                NewProblem(oc, person.PersonUid, "Essential hypertension", "I10", null, false);
                NewProblem(oc, person.PersonUid, "Ankle sprain", "S93.4", resolved, false);
                NewProblem(oc, person.PersonUid, "Entered in error", "Z00.0", null, true);
                oc.SaveChanges();

                var output = new StringWriter();
                using (var writer = new XmlTextWriter(output))
                {
                    // The outer Visit element gives the source's output a single root, so the
                    // result parses as a document with ActiveProblems under it.
                    writer.WriteStartElement("Visit");
                    new HistoryContentSource { UseContextObjects = true }
                        .Load(writer, "", oc, "<Fields><Field Name=\"ActiveProblems\"/></Fields>", person.PersonUid, null, null);
                    writer.WriteEndElement();
                }

                // The writer was disposed before this point, which flushes all of its output into
                // the StringWriter.
                string problems = XDocument.Parse(output.ToString()).Root.Element("ActiveProblems").Value;
                // Each problem is shown as its name followed by its code in parentheses.
                Assert.Contains("Essential hypertension (I10)", problems);
                Assert.DoesNotContain("Ankle sprain", problems);
                Assert.DoesNotContain("Entered in error", problems);
            }
        }

        private static void NewProblem(ObjectContext oc, Guid patientUid, string name, string code, ListProblemStatus status, bool deleted)
        {
            PatientProblemDiagnosisHistory problem = new PatientProblemDiagnosisHistoryFactory(oc).CreateObject();
            problem.PatientUid = patientUid;
            problem.GroupingUid = Guid.NewGuid();
            problem.Name = name;
            problem.Code = code;
            problem.ProblemStatus = status;
            problem.IsCurrentHistoryRow = true;
            problem.IsDelete = deleted;
        }
    }
}
