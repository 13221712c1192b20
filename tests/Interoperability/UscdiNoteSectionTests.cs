/*
 * Builds two RTF formatting templates whose text carries USCDI merge fields, one rooted at Visit
 * and one at Patient, and saves them. It then asks the container's
 * IUSCDI_GenerateTagSectionService which note types each template contains. The result maps each
 * requested template id to its note types. The visit template lists each type once, in first-seen
 * order, and the patient template gets an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cyviRix.FrameworkBO.Interfaces.USCDI;
using cyviRix.FrameworkBO.USCDI;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// USCDI note sections: which note types a visit template marks (pairs of "[#[type]#]" fields), through the service
    /// the start's container hands out; unknown markers are dropped and only visit templates are read.
    /// </summary>
    [Collection("Start")]
    public class UscdiNoteSectionTests
    {
        [Fact]
        public void AVisitTemplateReportsEachMarkedNoteTypeOnceAndOtherTemplatesNone()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // The visit body marks Progress Note twice, Imaging Narrative once and Dictation
                // Note once. Dictation Note is left out of the result, and the repeated Progress
                // Note is reported once.
                string body = Marker("Progress Note") + "Seen today." + Marker("Progress Note") + " " + Marker("Imaging Narrative")
                    + "Chest film clear." + Marker("Imaging Narrative") + Marker("Dictation Note") + "x" + Marker("Dictation Note")
                    + Marker("Progress Note") + "Plan." + Marker("Progress Note");
                Guid visitTemplate = Template(context, "Visit", body);
                Guid patientTemplate = Template(context, "Patient", Marker("Progress Note") + "x" + Marker("Progress Note"));
                context.SaveChanges();

                var service = server.Container.GetInstance<IUSCDI_GenerateTagSectionService>();
                // The visit template id is passed twice, but the result is a dictionary keyed by
                // template, so it holds one entry for that id.
                Dictionary<Guid, List<USCDI_NoteType>> tags = service.GetContainedTags(new ObjectContext(), new List<Guid> { visitTemplate, patientTemplate, visitTemplate });

                Assert.Equal("ProgressNote, ImagingNarrative", string.Join(", ", tags[visitTemplate]));
                Assert.Empty(tags[patientTemplate]);
                // A single id that names no template gives an empty dictionary rather than an
                // entry with an empty list.
                Assert.Empty(service.GetContainedTags(new ObjectContext(), Guid.NewGuid()));
            }
        }

        /// <summary>
        /// Each marker is an RTF MERGEFIELD whose displayed result is the note type's name between
        /// [#[ and ]#]. A section is a pair of these around its text.
        /// </summary>
        static string Marker(string name)
        {
            return "{\\field{\\*\\fldinst MERGEFIELD USCDI}{\\fldrslt [#[" + name + "]#]}}";
        }

        static Guid Template(ObjectContext context, string rootObjectType, string body)
        {
            var template = new ListFormattingTemplateFactory(context).CreateObject();
            template.Name = rootObjectType + " note";
            template.RootObjectType = rootObjectType;
            // The body is wrapped in an rtf1 group so the stored template is a whole RTF document.
            template.Template = "{\\rtf1\\ansi " + body + "}";
            return template.FormattingTemplateUid;
        }
    }
}
