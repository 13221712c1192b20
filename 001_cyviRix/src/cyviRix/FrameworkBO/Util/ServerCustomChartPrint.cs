/*
 * Renders one patient's complete chart to PDF bytes and records a disclosure audit for the
 * release. PrintOneChart opens an ObjectContext, checks chart restrictions, and builds the chart
 * into one PrmServerTextControl. A restricted patient gets only an access-denied template.
 * Otherwise PrepareOneChart interprets the summary or appointment, visit, message, result and
 * attachment templates, each into a temporary control whose output is appended to the main one,
 * and then adds the header. FormatDisclosureReason then writes and saves the audit through the
 * same context before the PDF is saved. The disclosure text and the context are held in fields, so
 * the helpers only work inside a PrintOneChart call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using FrameworkBO.FormattingTemplates;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ListCustomNotePrint;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util
{
    public class ServerCustomChartPrint : global::FrameworkBO.Server.Interfaces.DocumentGeneration.ICustomChartPrint
    {
        /// <summary>
        /// Replaced with a fresh instance at the start of every PrintOneChart call.
        /// </summary>
        protected ChartAccessUtilities _cau = new ChartAccessUtilities();    
        /// <summary>
        /// Set only by the five-argument PrintOneChart and read by FormatDisclosureReason. The
        /// four-argument overload leaves it unchanged, so it keeps whatever an earlier call on this
        /// instance set.
        /// </summary>
        private string disclosureReason = null;
        private Guid disclosureReleasedByUid = Guid.Empty;

        /// <summary>
        /// Assigned by the using block in PrintOneChart and disposed when that block ends.
        /// FormatDisclosureReason and IncludePatientChartAccessDeniedTemplate rely on it being
        /// open.
        /// </summary>
        private ObjectContext localContext;
        private IRecordDisclosureAuditCreator recordDisclosureAuditCreator;
        
        public ServerCustomChartPrint()
        {
            recordDisclosureAuditCreator = new RecordDisclosureAuditCreator();
        }
        
        /// <summary>
        /// Unlike PrintOneChart, this method never throws. On failure it returns ASCII bytes of an
        /// XML error element holding the exception message and stack trace, so callers must tell
        /// that apart from PDF bytes.
        /// </summary>
        public byte[] PrintPatientChartFromPortal(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid,
            Guid visitUid, string disclosure)
        {
            string parmInfo = "";

            byte[] output = null;

            try
            {
                // Built before the call so the database and patient can be logged if the print
                // fails.
                parmInfo =
                    string.Format("DB:{0}  PatientUid:{1}", dbContext.DBContextString,
                        patientUid.ToString());

                output = PrintOneChart(dbContext, parms, patientUid, visitUid, disclosure);
            }
            catch (Exception ex)
            {
                Logging.LogMessage(logger, parmInfo, null);
                Logging.LogException(logger, "PrintPatientChartFromPortal.", ex);

                return Encoding.ASCII.GetBytes(
                    string.Format("<error><message>{0}</message><stack>{1}</stack></error>",
                        ex.Message, ex.StackTrace));
            }

            return output;
        }

        /// <summary>
        /// Stores the disclosure XML for FormatDisclosureReason and then runs the normal print.
        /// </summary>
        public byte[] PrintOneChart(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid,
            Guid visitUid, string disclosure)
        {
            disclosureReason = disclosure;
            return PrintOneChart(dbContext, parms, patientUid, visitUid);
        }
        
        public byte[] PrintOneChart(IDBContext dbContext, CustomNoteParameters parms, Guid patientUid,
            Guid visitUid)
        {
            byte[] output = null;
            using (localContext = dbContext.GetObjectContext("ServerCustomChartPrint", true))
            {
                _cau = new ChartAccessUtilities();
                List<Guid> patientUids = new List<Guid>();
                patientUids.Add(patientUid);
                List<Guid> unrestrictedPatients = new List<Guid>();
                List<Guid> restrictedPatients = new List<Guid>();
                // The restriction lookup is run for a one-element list holding just this patient.
                RestrictedPatientList restrictions = this._cau.LoadOnlyRestrictedPatientAndVisitUids(dbContext, Guid.Empty, patientUids, restrictedPatients, unrestrictedPatients);
                using (PrmServerTextControl textControl = new PrmServerTextControl()) {
                    textControl.Create();
                    // A restricted patient gets only the access-denied page; none of the requested
                    // templates are rendered.
                    if (restrictions.RestrictedPatientUids.Contains(patientUid))
                    {
                        this.IncludePatientChartAccessDeniedTemplate(localContext, patientUid, textControl);
                    }
                    else
                    {
                        this.PrepareOneChart(localContext, parms, patientUid, textControl, visitUid);
                    }
                    Person byUid = new PersonFactory(localContext).FindObject(patientUid);
                    string outputName = FormatOutputName(byUid);
                    // The audit is created and the context saved before the PDF is produced. This
                    // happens for restricted and unrestricted patients alike.
                    this.FormatDisclosureReason(byUid, parms);
                    textControl.Save(out output, TXTextControl.BinaryStreamType.AdobePDF);
                }
            }
            return output;
        }

        /// <summary>
        /// Builds the sections in a fixed order: summary or appointment, then visits, messages,
        /// results and attachments, and finally the header. A non-empty summaryTemplate takes
        /// precedence. The appointment template is used only when no summary template is set and
        /// both appointmentTemplate and onlyAppointmentUid are set. A template uid that finds no
        /// template just skips its section.
        /// </summary>
        public void PrepareOneChart(ObjectContext context, CustomNoteParameters parms, Guid patientUid, PrmServerTextControl textControl,
            Guid visitUid)
        {
            var templateFactory = new ListFormattingTemplateFactory(context);
            var interpreter = new TemplateInterpreter();

            if (parms.summaryTemplate != Guid.Empty)
            {
                var template = templateFactory.FindObject(parms.summaryTemplate);
                if (template != null)
                {
                    interpreter.Interpret(template, patientUid, textControl, true,
                        context, null);
                }
            }
            else if (parms.appointmentTemplate != Guid.Empty && parms.onlyAppointmentUid != Guid.Empty)
            {
                var template = templateFactory.FindObject(parms.appointmentTemplate);
                if (template != null)
                {
                    interpreter.Interpret(template, parms.onlyAppointmentUid, textControl, parms.excludeLogo, context);
                }
            }

            PrepareVisits(parms, context, templateFactory, visitUid, patientUid, textControl);

            if (parms.messageTemplate != Guid.Empty)
            {
                var template = templateFactory.FindObject(parms.messageTemplate);
                if (template != null)
                {
                    var messages = new MessageFactory(context).Find("PersonUid = {0}", patientUid);

                    // Each message is rendered into its own temporary control, saved as RTF and
                    // appended starting a new paragraph. Results, visits and attachments start a
                    // new section instead. Stricken messages are left out unless
                    // includeStrickenMessages is set.
                    foreach (Message message in messages)
                    {
                        if (parms.includeStrickenMessages || !message.StrikeOut)
                        {
                            using (var results = new PrmServerTextControl())
                            {
                                results.Create();
                                var interpreterResults = new TemplateInterpreter();
                                interpreterResults.Interpret(template, message.MessageUid, results, true, context);
                                string resultsData;
                                results.Save(out resultsData, TXTextControl.StringStreamType.RichTextFormat);
                                textControl.Append(resultsData, TXTextControl.StringStreamType.RichTextFormat,
                                    TXTextControl.AppendSettings.StartWithNewParagraph);
                            }
                        }
                    }
                }
            }

            if (parms.resultsTemplate != Guid.Empty)
            {
                var template = templateFactory.FindObject(parms.resultsTemplate);
                if (template != null)
                {
                    // Resets the context's loaded state for ObservationOrder before the query
                    // below.
                    context.UnMarkAsLoaded(typeof(ObservationOrder));
                    var observationOrderFactory = new ObservationOrderFactory(context);
                    // Only orders with ResultStatusID of at least 7 are printed, newest
                    // OrderDateTime first.
                    var orders = observationOrderFactory.Find("PatientUid = {0} AND ResultStatusID >= {1}", patientUid,
                        (short)7);
                    orders.Sort("OrderDateTime", SortDirection.Descending);

                    foreach (ObservationOrder order in orders)
                    {
                        try
                        {
                            using (var results = new PrmServerTextControl())
                            {
                                results.Create();
                                var interpreterResults = new TemplateInterpreter();
                                interpreterResults.Interpret(template, order.ObservationOrderUid, results, true, context);
                                string resultsData;
                                results.Save(out resultsData, TXTextControl.StringStreamType.RichTextFormat);
                                textControl.Append(resultsData, TXTextControl.StringStreamType.RichTextFormat,
                                    TXTextControl.AppendSettings.StartWithNewSection);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and rethrown, so one failing order aborts the
                            // whole chart.
                            Logging.LogException(logger, "PrepareOneChart.", ex);
                            throw;
                        }
                    }
                }
            }

            if (parms.attachmentTemplate != Guid.Empty)
            {
                PrepareAttachments(parms, context, templateFactory, textControl, patientUid);
            }

            // An alternate header is used only when alternateHeaderRoot is non-empty and
            // alternateHeaderUid is set. Otherwise the header is interpreted against the patient.
            // In both cases nothing happens without a headerTemplate.
            if (parms.alternateHeaderRoot != null && parms.alternateHeaderRoot.Length > 0 &&
                parms.alternateHeaderUid != Guid.Empty)
            {
                if (parms.headerTemplate != Guid.Empty)
                {
                    var template = templateFactory.FindObject(parms.headerTemplate);
                    if (template != null)
                    {
                        interpreter.InterpretHeader(template, parms.alternateHeaderRoot,
                            parms.alternateHeaderUid, textControl, parms.pageNumberLocation,
                            parms.pageNumberStyle, parms.excludeLogo, context);
                    }
                }
            }
            else
            {
                if (parms.headerTemplate != Guid.Empty)
                {
                    var template = templateFactory.FindObject(parms.headerTemplate);
                    if (template != null)
                    {
                        interpreter.InterpretHeader(template, patientUid,
                            textControl, parms.pageNumberLocation, parms.pageNumberStyle,
                            parms.excludeLogo, context);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once unless a single visit template or a user setting with per-note-type
        /// templates is given. When both are set, visitTemplate wins and is used for every visit.
        /// Otherwise each visit's template is looked up from the setting's ClinicalNoteTypes by the
        /// visit's clinical note type.
        /// </summary>
        private void PrepareVisits(CustomNoteParameters parms, ObjectContext local,
            ListFormattingTemplateFactory templateFactory,
            Guid visitUid, Guid patientUid, TXTextControl.ServerTextControl textControl)
        {
            if (parms.visitTemplate == Guid.Empty && parms.visitTemplatesDefinedIn == Guid.Empty)
            {
                return;
            }

            ListFormattingTemplate visitTemplate = null;
            UidList settings = null;
            if (parms.visitTemplate != Guid.Empty)
            {
                visitTemplate = templateFactory.FindObject(parms.visitTemplate);
            }
            else if (parms.visitTemplatesDefinedIn != Guid.Empty)
            {
                var listUserSetting = new ListUserSettingFactory(local).FindObject(parms.visitTemplatesDefinedIn);
                settings = listUserSetting.ClinicalNoteTypes;
            }

            IEntityObjectList<Visit> visits = null;
            // Visit choice in order of precedence: parms.onlyVisitUid, then the visitUid argument,
            // then every visit returned by the LoadVisitUidsForPatient procedure.
            if (parms.onlyVisitUid != Guid.Empty)
            {
                visits = new VisitFactory(local).Find("VisitUid = {0}", parms.onlyVisitUid);
            }
            else if (visitUid != Guid.Empty)
            {
                visits = new VisitFactory(local).Find("VisitUid = {0}",
                    visitUid);
            }
            else
            {
                //use the standard patient lset of visits, the same that filters against Access
                visits = new VisitFactory(local).FetchEntityList("LoadVisitUidsForPatient",
                    "@PatientUid", patientUid);
            }

            foreach (Visit visit in visits)
            {
                // Visits of the strike-out visit type are skipped unless includeStrickenVisits is
                // set.
                if (visit.VisitTypeUid != SystemGuid.VisitType_StrikeOut || (parms.includeStrickenVisits))
                {
                    using (var results = new PrmServerTextControl())
                    {
                        results.Create();

                        var interpreterResults = new TemplateInterpreter();
                        ListFormattingTemplate theTemplate;
                        if (settings != null)
                        {
                            Guid useTemplate = GetTemplateForThisVisit(visit.ClinicalNoteTypeUid, settings);
                            theTemplate = templateFactory.FindObject(useTemplate);
                        }
                        else
                        {
                            theTemplate = visitTemplate;
                        }

                        // A visit with no resolvable template is skipped; the continue still
                        // disposes the temporary control.
                        if (theTemplate == null)
                        {
                            continue;
                        }
                        
                        interpreterResults.Interpret(theTemplate, visit.VisitUid, results, true, local);
                        string resultsData;
                        results.Save(out resultsData, TXTextControl.StringStreamType.RichTextFormat);
                        textControl.Append(resultsData, TXTextControl.StringStreamType.RichTextFormat,
                            TXTextControl.AppendSettings.StartWithNewSection);
                    }
                }
            }
        }
        
        /// <summary>
        /// Looks up the visit type in the setting's list under the "completechart" key, passing
        /// DefaultRPNTemplate as the default.
        /// </summary>
        private Guid GetTemplateForThisVisit(Guid visitType, UidList settings)
        {
            return TemplateInterpreter.GetTemplateForVisitType(settings, visitType, "completechart", SystemGuid.DefaultRPNTemplate);
        }

        private void PrepareAttachments(CustomNoteParameters parms, ObjectContext local,
            ListFormattingTemplateFactory templateFactory,
            TXTextControl.ServerTextControl textControl, Guid patientUid)
        {
            //that this hack only works for PDFs, we will pass off the attachment page actual bytes from db
            //via a temp instance of TXT server, which interestingly makes a difference in the variant output
            //file size
            var template = templateFactory.FindObject(parms.attachmentTemplate);
            // Stricken attachments are excluded when includeStrickenAttachments is false. This is
            // checked at both the group level and the individual attachment level, so a stricken
            // group hides all of its attachments.
            if (template != null)
            {
                local.UnMarkAsLoaded(typeof(RelAttachmentGroup));
                var relGroups = new RelAttachmentGroupFactory(local)
                    .Find("PersonUid = {0}", patientUid);
                foreach (var grp in relGroups)
                {
                    if (grp.AttachmentGroup.StrikeOut && !parms.includeStrickenAttachments)
                    {
                        continue;
                    }

                    local.UnMarkAsLoaded(typeof(Attachment));
                    var attachments = new AttachmentFactory(local)
                        .Find("AttachmentGroupUid = {0}", grp.AttachmentGroupUid);
                    foreach (var attach in attachments)
                    {
                        if (attach.StrikeOut && !parms.includeStrickenAttachments)
                        {
                            continue;
                        }

                        using (var results = new PrmServerTextControl())
                        {
                            try
                            {
                                results.Create();
                                // Left and right margins of the temporary control are set to 50
                                // before interpreting.
                                results.PageMargins.Left = results.PageMargins.Right = 50;
                                var interpreterResults = new TemplateInterpreter();
                                interpreterResults.Interpret(template, attach.AttachmentUid, results, true, local);
                                string outputText;
                                // The content-type test is a case-insensitive substring match. For
                                // example, "application/pdf" takes the binary
                                // InternalUnicodeFormat path, while a null type or "image/png"
                                // takes the RTF path.
                                if (attach.AttachmentContentType != null && attach.AttachmentContentType.ToLower().Contains("pdf"))
                                {
                                    byte[] temp;
                                    results.Save(out temp, TXTextControl.BinaryStreamType.InternalUnicodeFormat);
                                    textControl.Append(temp, TXTextControl.BinaryStreamType.InternalUnicodeFormat,
                                        TXTextControl.AppendSettings.StartWithNewSection);
                                }
                                else
                                {
                                    results.Save(out outputText, TXTextControl.StringStreamType.RichTextFormat);
                                    textControl.Append(outputText, TXTextControl.StringStreamType.RichTextFormat,
                                        TXTextControl.AppendSettings.StartWithNewSection);
                                }
                            }
                            catch (OutOfMemoryException ex)
                            {
                                Logging.LogMessage(logger,
                                    string.Format("PrepareAttachments - bad attachment {0} ", attach.AttachmentUid),
                                    null);
                                Logging.LogException(logger, "PrepareAttachments-ExOoM.", ex);
                                throw;
                            }
                            catch (Exception ex)
                            {
                                Logging.LogMessage(logger,
                                    string.Format("PrepareAttachments - bad attachment {0} ", attach.AttachmentUid),
                                    null);
                                Logging.LogException(logger, "PrepareAttachments.", ex);
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds "Last_First_Middle_yyyyMMdd_Account". The account part is the
        /// MedicalRecordNumber, or the ExternalID when there is no MRN, with dots removed. Missing
        /// parts leave empty slots; for example, no middle name and MRN "12.345" give
        /// "Smith_John__19800102_12345".
        /// </summary>
        private string FormatOutputName(Person person)
        {
            string lastName = FormatNameForFilename(person.LastName);
            string firstName = FormatNameForFilename(person.FirstName);
            string middleName = FormatNameForFilename(person.MiddleName);

            string dob = "";
            if (person.Birthdate != (DateTime?)null)
            {
                dob = person.Birthdate.ToString("yyyyMMdd");
            }
            string acctId = "";
            if (person.PatientPerson != null)
            {
                if (person.PatientPerson.MedicalRecordNumber != null)
                {
                    acctId = person.PatientPerson.MedicalRecordNumber.Replace(".", "");
                }
                else if (person.PatientPerson.ExternalID != null)
                {   //if no MRN, is there something in chart id?
                    acctId = person.PatientPerson.ExternalID.Replace(".", "");
                }
            }
            return lastName + "_" + firstName + "_" + middleName + "_" + dob + "_" + acctId;

        }

        /// <summary>
        /// Trims the name, then removes dots, commas, backslashes, slashes and spaces. For example,
        /// " St. John, Jr " becomes "StJohnJr". Null or empty input gives an empty string.
        /// </summary>
        private string FormatNameForFilename(string originalName)
        {
            if (originalName == null || originalName.Length == 0)
            {
                return "";
            }

            var followOn = originalName.Trim().Replace(".", "");
            var result = followOn.Replace(",", "");
            var result2 = result.Replace(@"\", "");
            var result3 = result2.Replace("/", "");
            var result4 = result3.Replace(" ", "");
            return result4;
        }

        /// <summary>
        /// Always creates an audit stamped with the current local time. Reason, recipient,
        /// description and document name are filled only when disclosureReason holds XML.
        /// </summary>
        private void FormatDisclosureReason(Person person, CustomNoteParameters parms)
        {
            var info = DateTime.Now;
            RecordDisclosureAuditCreationData recordDisclosureAuditCreationData = new RecordDisclosureAuditCreationData(person.PersonUid, person.FullName)
            {
                DisclosureDate = info,
                PatientUid = person.PersonUid
            };

            if (disclosureReason != null && disclosureReason.Length > 0)
            {
                var reasonDocument = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the disclosure XML
                // are not fetched.
                reasonDocument.XmlResolver = null;
                reasonDocument.LoadXml(disclosureReason);

                // The values are attributes of a root DisclosureReason element. Each missing
                // attribute is recorded as "Not set correctly" rather than left empty.
                XmlNode reasonNode = reasonDocument.SelectSingleNode("DisclosureReason/@Reason");
                if (reasonNode != null)
                {
                    recordDisclosureAuditCreationData.DisclosureReason = reasonNode.Value;
                }
                else
                {
                    recordDisclosureAuditCreationData.DisclosureReason = "Not set correctly";
                }

                XmlNode recipientNode = reasonDocument.SelectSingleNode("DisclosureReason/@Recipient");
                if (recipientNode != null)
                {
                    recordDisclosureAuditCreationData.DisclosedTo = recipientNode.Value;
                }
                else
                {
                    recordDisclosureAuditCreationData.DisclosedTo = "Not set correctly";
                }

                XmlNode recipientDescriptionNode = reasonDocument.SelectSingleNode("DisclosureReason/@RecipientDescription");
                if (recipientDescriptionNode != null)
                {
                    recordDisclosureAuditCreationData.DisclosedToDescription = recipientDescriptionNode.Value;
                }
                else
                {
                    recordDisclosureAuditCreationData.DisclosedToDescription = "Not set correctly";
                }

                var disclosureDescription = new StringBuilder();
                disclosureDescription.Append("Patient:  " + person.FullName);
                
                if (person.Address1 != null)
                {
                    disclosureDescription.Append(" Address: " + person.Address1.FullAddress);
                }

                // DOB is added only when the Birthdate column is not DB null and is not
                // DateTime.MinValue.
                if (!person.IsDBNullValue("Birthdate") && person.Birthdate != DateTime.MinValue)
                {
                    disclosureDescription.Append(" DOB: " + person.Birthdate.ToShortDateString());
                }

                if (person.PatientPerson != null && person.PatientPerson.MedicalRecordNumber != null)
                {
                    disclosureDescription.Append(" MRN: " + person.PatientPerson.MedicalRecordNumber);
                }

                disclosureDescription.Append("  Disclosed Patient Demographics and Medical Records");

                recordDisclosureAuditCreationData.DisclosureDescription = disclosureDescription.ToString();

                if (!string.IsNullOrEmpty(parms.CustomNoteName))
                {
                    var docName = "Complete Chart Definition Used: " + parms.CustomNoteName;
                    // Names longer than 49 characters are cut to 50. The prefix is 32 characters,
                    // so a CustomNoteName of 20 characters (52 in total) loses its last 2.
                    recordDisclosureAuditCreationData.DocumentName = docName.Substring(0, docName.Length > 49 ? 50 : docName.Length);
                }
                
            }

            recordDisclosureAuditCreator.CreateAudit(localContext, recordDisclosureAuditCreationData);
            // Commits the audit through the shared localContext, which is why this must run inside
            // PrintOneChart's using block.
            localContext.SaveChanges(true, 30);
        }

        /// <summary>
        /// An empty name or exactly "Complete Chart" gives "CompleteChartFor". Otherwise each
        /// invalid filename character becomes '_' and spaces are removed; for example, "Visit A/B"
        /// becomes "VisitA_B".
        /// </summary>
        private string CreateValidFilename(string candidateName)
        {
            char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();

            string outputName = "CompleteChartFor";
            if (candidateName != null && candidateName.Length >= 1 && !(candidateName == "Complete Chart"))
            {
                outputName = candidateName;
                foreach (char character in invalidPathChars)
                {
                    outputName = outputName.Replace(character, '_');
                }
                outputName = outputName.Replace(" ", "");
            }

            return outputName;
        }

        /// <summary>
        /// Renders the access-denied template for the patient. It finds the template through oc but
        /// interprets with localContext, which are the same context when called from PrintOneChart.
        /// </summary>
        private void IncludePatientChartAccessDeniedTemplate(ObjectContext oc, Guid patientUid,
            PrmServerTextControl textControl)
        {
            var tempFactory = new ListFormattingTemplateFactory(oc);
            var template = tempFactory.FindObject(SystemGuid.AccessDeniedTemplatePatientChart);
            if (template != null)
            {
                var info = new TemplateInterpreter();
                info.Interpret(template, patientUid, textControl, true, localContext);
            }
        }
        
        #region Reporting

        private static log4net.ILog logger = Logging.MyAppLogger;
        #endregion
    }
}
