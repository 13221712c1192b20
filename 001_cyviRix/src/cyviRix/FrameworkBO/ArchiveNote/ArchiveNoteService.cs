/*
 * Turns visits that were completed or given an addendum within a date window into stored PDF
 * attachments, and reports the outcome. ArchiveNotes fills in a missing window from the previous
 * job run and the current run's start. It runs a stored query that returns XML and deserializes
 * that XML into ArchiveNoteDto rows. For each row it picks a formatting template from the
 * provider's settings, renders the visit to PDF, and saves an attachment group, an attachment and
 * a link to the patient and visit in a fresh object context. Exceptions for single visits are
 * collected, written together as one XML audit record, and added to the job info.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.FormattingTemplates;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using Neo.Database;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.Interfaces.ArchiveNote;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.ArchiveNote
{
    public class ArchiveNoteService : IArchiveNoteService
    {
        private IAuditService _auditService;

        public ArchiveNoteService(IAuditService auditService)
        {
            _auditService = auditService;
        }

        /// <summary>
        /// Returns Success(true) when notes were archived with no failures. Returns Success(false)
        /// when nothing was archived or failed, which includes a first run with no earlier start
        /// date. Returns Failure in every other case. JobInfo is overwritten with the counts only
        /// when a start date is known.
        /// </summary>
        public CommandResult<bool> ArchiveNotes(ObjectContext objectContext, JobHistory jobHistory,
            DateTime? startDate = null, DateTime? endDate = null)
        {
            var failureCount = 0;
            var successCount = 0;
            var errorDtos = new List<ArchiveNoteErrorDto>();

            // With no explicit start, the window begins when the previous run of this schedule
            // started. If there is no previous run, the start stays null and nothing is archived.
            if (startDate == null)
            {
                startDate = GetJobLastRunDate(objectContext, jobHistory.JobScheduleUid);
            }

            if (endDate == null)
            {
                // By default the window ends at this run's start, which is also the start the next
                // run will read from GetJobLastRunDate.
                endDate = jobHistory.DateStarted;
            }

            if (startDate != null)
            {
                var listNoteCompleteCommand = new DbObjectContextCommand("GetCompletedOrWithAddendumVisitsByDate");

                //Convert local time to utc as the query is based of utc time.
                if (startDate.Value.Kind == DateTimeKind.Local)
                {
                    startDate = startDate.Value.ToUniversalTime();
                }

                // Times of Utc or Unspecified kind are passed through unchanged.
                if (endDate.Value.Kind == DateTimeKind.Local)
                {
                    endDate = endDate.Value.ToUniversalTime();
                }

                listNoteCompleteCommand.AddParameter("@startDate", startDate.Value);
                listNoteCompleteCommand.AddParameter("@endDate", endDate.Value);


                // The query returns all rows as one XML fragment string; null or empty gives an
                // empty list.
                var xmlstring = objectContext.ExecuteScalar(listNoteCompleteCommand) as string;

                var visitDetail = ConvertXmlToArchiveNoteDto(xmlstring);

                foreach (var visit in visitDetail)
                {
                    // A visit without a rendering provider maps to Guid.Empty, which makes the
                    // lookup return the default RPN template.
                    var renderingProvider = visit.RenderingProviderUid ?? System.Guid.Empty;
                    var formattingModelForClinicalNoteType =
                        GetProviderFormattingModelForClinicalNoteType(objectContext, renderingProvider, visit.ClinicalNoteTypeUid);

                    // Visits with no template UID are skipped and count as neither success nor
                    // failure.
                    if (formattingModelForClinicalNoteType != null)
                    {
                        var templateInterpreter = new TemplateInterpreter();

                        // A separate context on the same server and database, so each visit is
                        // saved on its own and an exception for one visit leaves earlier saves in
                        // place.
                        var dbContextNew = new DBContext(((ISqlDataStore)objectContext.DbDataStore).DatabaseServer,
                            ((ISqlDataStore)objectContext.DbDataStore).Database);
                        try
                        {
                            var template = objectContext.GetObject<ListFormattingTemplate>(formattingModelForClinicalNoteType.Value);
                            // Throwing here sends a missing template into the catch, so it is
                            // recorded as a failure for this visit.
                            if (template is null)
                            {
                                throw new ApplicationException("The template was not found for uid " + formattingModelForClinicalNoteType.Value);
                            }

                            using (var oc = dbContextNew.GetObjectContext("ArchiveNoteService", true))
                            {
                                var documentBytes = templateInterpreter
                                    .InterpretToPDF<PrmServerTextControl>(dbContextNew, visit.VisitUid,
                                        formattingModelForClinicalNoteType.Value);

                                var documentName = "";
                                var displayName = "";

                                // Uses the visit date string parsed as a NeoDate when present and
                                // the completed date otherwise, both in MM_dd_yyyy form.
                                var visitDate = !string.IsNullOrEmpty(visit.VisitDate) ? new NeoDate(visit.VisitDate).ToString("MM_dd_yyyy") : visit.CompletedDate.ToString("MM_dd_yyyy");
 
                                // An addendum also carries its last-modified date, giving
                                // TemplateName_MM_dd_yyyy_Last_Modified_MM_dd_yyyy.pdf, so its
                                // name differs from the plain TemplateName_MM_dd_yyyy.pdf.
                                if (visit.IsAddendum)
                                {
                                    documentName = template.Name + "_" + visitDate + "_Last_Modified_" + visit.LastModifiedDate.ToString("MM_dd_yyyy") +".pdf";
                                    displayName = template.Name + "_" + visitDate + "_Last_Modified_" + visit.LastModifiedDate.ToString("MM_dd_yyyy");
                                }
                                else
                                {
                                    documentName = template.Name + "_" + visitDate +".pdf";
                                    displayName = template.Name + "_" + visitDate;
                                }


                                // The group holds the display name without the extension, and both
                                // the group and the attachment are typed as archive notes.
                                var attGroup = oc.CreateObject<AttachmentGroup>();
                                attGroup.AttachmentTypeUid = SystemGuid.AttachmentTypeArchiveNote;
                                attGroup.Name = displayName;


                                var att = oc.CreateObject<Attachment>();

                                att.FileName = documentName;
                                att.FileExtension = ".pdf";
                                att.AttachmentContentType = ".pdf";
                                // The size is the byte count of the rendered PDF.
                                att.AttachmentContentSize = documentBytes.Length;
                                att.AttachmentGroup = attGroup;
                                att.AttachmentTypeUid = SystemGuid.AttachmentTypeArchiveNote;
                                att.RawAttachment.AttachmentContent = documentBytes;
                                att.DisplayOrder = 0;

                                // This row ties the new group to the patient and the visit, so the
                                // PDF can be reached from either.
                                var relAttGroup = oc.CreateObject<RelAttachmentGroup>();
                                relAttGroup.AttachmentGroup = attGroup;
                                relAttGroup.PersonUid = visit.PatientUid;
                                relAttGroup.VisitUid = visit.VisitUid;

                                successCount++;
                                oc.SaveChanges(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error row dates the visit by its last-modified date in yyyyMMdd
                            // form, not by the date used in the file name.
                            errorDtos.Add(new ArchiveNoteErrorDto
                            {
                                PatientName = visit.FullName,
                                VisitDate = visit.LastModifiedDate.ToString("yyyyMMdd"),
                                VisitUid = visit.VisitUid,
                                Error = ex.Message
                            });
                            failureCount++;
                        }
                    }
                }

                // Overwrites any earlier JobInfo; patient names of failures are appended after
                // this text further down.
                jobHistory.JobInfo = $"Successfully processed {successCount} note(s) and failed to process {failureCount} note(s) | ";
            }

            // Past this point, and the zero-zero case below, failureCount is above zero, so
            // errorDtos holds one entry per failure.
            if (successCount > 0 && failureCount == 0)
            {
                return CommandResult.Success(true);
            }

            if (successCount == 0 && failureCount == 0)
            {
                return CommandResult.Success(false);
            }

            if (errorDtos.Any())
            {
                // Collects the failed patients' names, each followed by " | ", to append to
                // JobInfo.
                var builder = new StringBuilder();
                foreach (var errorDto in errorDtos)
                {
                    builder.Append(errorDto.PatientName + " | ");
                }
                
                // The audit body is one audit element stamped with the UTC time, holding a note
                // child per failure with its patient, visit date, visit UID and error message.
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml("<audit />");
                xmlDocument.DocumentElement!.SetAttribute("date", DateTime.UtcNow.ToString());
                foreach (var dto in errorDtos)
                {
                    var element = xmlDocument.CreateElement("note");
                    element.SetAttribute("patient", dto.PatientName);
                    element.SetAttribute("visitDate", dto.VisitDate);
                    element.SetAttribute("visitUid", dto.VisitUid.ToString());
                    element.SetAttribute("error", dto.Error);
                    xmlDocument.DocumentElement.AppendChild(element);
                }


                // The audit is saved in its own context, apart from the per-visit contexts.
                var dbContextNew = new DBContext(((ISqlDataStore)objectContext.DbDataStore).DatabaseServer,
                    ((ISqlDataStore)objectContext.DbDataStore).Database);
                using (var oc = dbContextNew.GetObjectContext("ArchiveNoteService", true))
                {
                    WriteAudit(oc, xmlDocument.OuterXml);
                    oc.SaveChanges(true);
                }

                jobHistory.JobInfo += builder.ToString();
            }

            // Reached when at least one note failed, even if others succeeded.
            return CommandResult.Failure<bool>($"{failureCount} note(s) failed to process");
        }

        /// <summary>
        /// Reads the two most recently modified histories for the schedule and returns null when
        /// fewer than two exist, which makes ArchiveNotes skip archiving.
        /// </summary>
        private DateTime? GetJobLastRunDate(ObjectContext oc, Guid jobScheduleUid)
        {
            var fetchSpecJobHistory = new FetchSpecification<JobHistory>
            {
                Qualifier = Qualifier.Format("JobScheduleUid={0}", jobScheduleUid),
                FetchLimit = 2,
                SortOrderings = new[]
                {
                    new PropertyComparer("LastModifiedDate", SortDirection.Descending)
                }
            };

            var jobHistories = new JobHistoryFactory(oc).Find(fetchSpecJobHistory);
            
            //second last row is the job history before the current running job
            if (jobHistories.Count() > 1)
            {
                return jobHistories[1].DateStarted;
            }

            return null;
        }

        /// <summary>
        /// Resolves the template UID for the visit's clinical note type, which arrives as
        /// visitTypeUid. With no provider, no user, or no configured note types, it returns the
        /// default RPN template. Otherwise TemplateInterpreter chooses the template from the user's
        /// note-type settings under the "rpn" key, with the same default.
        /// </summary>
        private Guid? GetProviderFormattingModelForClinicalNoteType(ObjectContext objectContext, Guid providerUid, Guid visitTypeUid)
        {
            if (providerUid == Guid.Empty)
            {
                return SystemGuid.RPNVisitFormVersion2Template;
            }

            var user = objectContext.GetObject<UserPRM>(providerUid);
            if (user?.UserSetting?.ClinicalNoteTypes != null)
            {
                return TemplateInterpreter.GetTemplateForVisitType(user.UserSetting.ClinicalNoteTypes, visitTypeUid,
                    "rpn", SystemGuid.RPNVisitFormVersion2Template);
            }

            return SystemGuid.RPNVisitFormVersion2Template;
        }


        private void WriteAudit(ObjectContext objectContext, string changes)
        {
            var description = "Failed to generate document(s)";
           // An empty change text is replaced by fixed placeholder text before the audit is
           // written under the archivenote type.
           _auditService.WriteAudit(objectContext, !string.IsNullOrEmpty(changes) ? changes : "no custom text", Guid.Empty, Guid.Empty, ArchiveNoteAuditType, description);
        }
        
        private static string ArchiveNoteAuditType = "archivenote";

        /// <summary>
        /// Wraps the fragment in an ArrayOfArchiveNoteDto root, the root name XmlSerializer expects
        /// for List&lt;ArchiveNoteDto&gt;, so each child element becomes one DTO.
        /// </summary>
        private List<ArchiveNoteDto> ConvertXmlToArchiveNoteDto(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new List<ArchiveNoteDto>();
            }

            var rootElement = "ArrayOfArchiveNoteDto";
            var doc = XDocument.Parse($"<{rootElement}>{xml}</{rootElement}>");

            var serializer = new XmlSerializer(typeof(List<ArchiveNoteDto>));
            var reader = doc.CreateReader();

            var archiveNotes = (List<ArchiveNoteDto>) serializer.Deserialize(reader);
            reader.Close();

            return archiveNotes;
        }
    }
}
