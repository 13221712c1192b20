/*
 * Builds patient document attachments and files them under one relation-to-attachment-group
 * record, whose uid is returned in a CommandResult. Formatting templates are rendered to RTF in
 * one of two ways: through a server text control and TemplateInterpreter, or, for a visit
 * procedure, through the injected DPN generator. CDA sections go through the injected Cat1
 * generator. The public methods split the requested templates into formatting models and CDA
 * sections and run the formatting models first. The group they produce, possibly null, is handed
 * to the CDA step so both kinds share one group. Each step creates the group lazily, adds
 * attachments through the ObjectContext without saving it, and RelAttachmentGroupReturn finally
 * deletes an empty group and yields Guid.Empty, which every caller treats as failure.
 */
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.SendDocuments;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ViewFindFormattingModelCDA;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using TXTextControl;

using AppService.Core.Models.FND.DPN;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.Util.Cat1Config;
using cyviRix.FrameworkBO.Services.DocumentGeneration.Interfaces;

namespace cyviRix.FrameworkBO.Services.DocumentGeneration
{
    /// <summary>
    /// Holds only the two injected generators, so one instance can serve repeated calls; all group
    /// and attachment state is passed along as arguments and return values.
    /// </summary>
    public class PatientAttachmentGenerator : IPatientAttachmentGenerator
    {
        /// <summary>
        /// Produces CDA section documents together with their error, hint and intermediate XML
        /// text.
        /// </summary>
        private readonly ICat1DocumentGenerator cat1DocumentGenerator;
        /// <summary>
        /// Renders formatting templates for a visit procedure in the by-visit-procedure path.
        /// </summary>
        private readonly IDpnFormattingTemplateGenerator dpnFormattingTemplateGenerator;

        public PatientAttachmentGenerator(ICat1DocumentGenerator cat1DocumentGenerator, IDpnFormattingTemplateGenerator dpnFormattingTemplateGenerator)
        {
            this.cat1DocumentGenerator = cat1DocumentGenerator;
            this.dpnFormattingTemplateGenerator = dpnFormattingTemplateGenerator;
        }

        /// <summary>
        /// Resolves the given CDA section uids into templates and generates them into a new group,
        /// since null is passed as the starting group. It fails when no uids are given, when none
        /// resolve, or when nothing was attached. Otherwise it succeeds with the group uid, and any
        /// per-section errors travel with the success.
        /// </summary>
        public CommandResult<Guid> GenerateCCDAttachment(ObjectContext objectContext, string purpose, Guid[] cdaSectionUids, Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid patientUid, Guid visitUid, Guid carePlanUid, NeoDate startDate, NeoDate endDate)
        {
            // Checking for null before Any() means a missing array and an empty array give the
            // same failure message.
            if (cdaSectionUids == null || !cdaSectionUids.Any())
            {
                return CommandResult.Failure<Guid>("No CCDA Formatting Template Specified");
            }

            var cdaTemplates = FormattingModelCDA.CreateFromFormattingTemplateUids(objectContext, cdaSectionUids);

            if (!(cdaTemplates.Any()))
            {
                return CommandResult.Failure<Guid>("Unable to Generate CCDA - No Formatting Template Found!");
            }

            // The caller's attachmentTypeUid is used for the group and for each CDA attachment;
            // inside the generator an empty uid falls back to the generated-document type only for
            // the group.
            var (rag, cdaGenerationErrors) = GenerateCdasWithAttachments(objectContext, purpose, null, cdaTemplates, attachmentTypeUid, patientReferralKey, patientUid, visitUid, carePlanUid, startDate, endDate);
            // Called before the checks below because it also deletes the group when it ended up
            // holding no attachments.
            var ccdaRelAttachmentGroupUid = RelAttachmentGroupReturn(rag);
            // The generator returns a null group when it caught an exception, so the count is
            // guarded against both a null group and a null collection.
            int attachmentCount = (rag != null && rag.Attachments != null) ? rag.Attachments.Count : 0;
            if (attachmentCount == 0 || ccdaRelAttachmentGroupUid == Guid.Empty)
            {
                // Collected errors take priority over the generic message, so the user sees why
                // each section was dropped instead of only learning that nothing was created.
                if (cdaGenerationErrors.Any())
                {
                    return CommandResult.Failure<Guid>(new ValidationResults(cdaGenerationErrors));
                }
                return CommandResult.Failure<Guid>("Unable to Generate CCDA - No Attachment Created!");
            }
            // Partial success: some sections produced attachments and others failed, so the group
            // uid is returned together with the failures.
            if (cdaGenerationErrors.Count > 0)
            {
                return CommandResult.Success<Guid>(ccdaRelAttachmentGroupUid, new ValidationResults(cdaGenerationErrors));
            }
            return CommandResult.Success<Guid>(ccdaRelAttachmentGroupUid);
        }

        /// <summary>
        /// Formatting models are rendered against the visit, visit procedure or patient according
        /// to each template's root object type. CDA sections then follow into the same group. The
        /// first non-empty group uid becomes the result.
        /// </summary>
        public CommandResult<Guid> GenerateDocumentsFromFormattingModelOrCdaSection(ObjectContext objectContext, string purpose, List<FormattingModelCDA> templates, Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid patientUid, Guid visitUid, Guid visitProcedureUid, Guid recipientProviderUid, Guid carePlanUid, NeoDate startDate, NeoDate endDate)
        {
            int attachmentCount = 0;
            Guid relAttachmentGroupUid = Guid.Empty;
            List<ValidationResult> resultErrors = new List<ValidationResult>();
            RelAttachmentGroup rag = null;

            // The same list is split twice, once for formatting models and once for CDA sections;
            // an entry lands in only one of the two passes.
            var formattingModels = FormattingModelCDA.FormattingModelsOnly(templates);
            if (formattingModels.Any())
            {
                rag = GenerateFormattingModelsWithAttachments(objectContext, purpose, formattingModels, null, attachmentTypeUid, patientReferralKey, patientUid, visitUid, visitProcedureUid, recipientProviderUid);
                // Count from the formatting model pass; the CDA branch below assigns its own count
                // over this value.
                attachmentCount = (rag != null) ? rag.Attachments.Count : 0;
                // If no formatting model produced an attachment, this call deletes the still-empty
                // group and leaves the uid empty, so the CDA result can supply it below.
                relAttachmentGroupUid = RelAttachmentGroupReturn(rag);
            }

            var cdaTemplates = FormattingModelCDA.CdaTemplatesOnly(templates);
            if (cdaTemplates.Any())
            {
                // CDA attachments here always get the generated-document type rather than the
                // caller's attachmentTypeUid. Passing rag lets them join the group created by the
                // formatting models.
                var (cdaRag, cdaErrors) = GenerateCdasWithAttachments(objectContext, purpose, rag, cdaTemplates, SystemGuid.AttachmentTypeGeneratedDocument, patientReferralKey, patientUid, visitUid, carePlanUid, startDate, endDate);
                // A uid from the formatting model pass wins; the CDA group's uid is used only when
                // that pass produced none.
                if (relAttachmentGroupUid == Guid.Empty)
                {
                    // The first relevant attachment is the generated cda of the procedure.
                    relAttachmentGroupUid = RelAttachmentGroupReturn(cdaRag);
                }
                attachmentCount = (cdaRag != null) ? cdaRag.Attachments.Count : 0;
                // Only CDA errors are reported; the formatting model pass collects none.
                resultErrors = cdaErrors;
            }

            // A CDA generator exception returns a null group, which leaves the count at zero and
            // reaches this failure along with the caught message.
            if (attachmentCount == 0 || relAttachmentGroupUid == Guid.Empty)
            {
                if (resultErrors.Any())
                {
                    return CommandResult.Failure<Guid>(new ValidationResults(resultErrors));
                }
                // With three templates and nothing produced, the message reads "No Attachment
                // Created template count: 3".
                return CommandResult.Failure<Guid>($"No Attachment Created template count: {templates.Count}");
            }

            if (resultErrors.Count > 0)
            {
                return CommandResult.Success<Guid>(relAttachmentGroupUid, new ValidationResults(resultErrors));
            }
            return CommandResult.Success<Guid>(relAttachmentGroupUid);
        }

        /// <summary>
        /// Used to generate single or procedure created attachments
        /// If a document is not created AND errors are found, the errors will be reported
        /// Generally speaking, the procedure will be created even if there are template errors
        /// </summary>
        public CommandResult<Guid> GenerateDocumentsFromFormattingModelOrCdaSectionByVisitProcedure(
            ObjectContext objectContext,
            string purpose,
            List<FormattingModelCDA> templates,
            Guid attachmentTypeUid,
            PatientReferralKey patientReferralKey,
            Guid patientUid,
            Guid visitUid,
            CurrentUserDto currentUser,
            VisitProcedureOrderAction visitProcedureOrderAction,
            Guid carePlanUid,
            NeoDate startDate,
            NeoDate endDate,
            RestrictedPatient restrictedPatient)
        {
            // Follows the same flow as the method above, with two differences: formatting models
            // go through the DPN generator for the order action's visit procedure, and the CDA
            // count is added to the formatting model count instead of replacing it.
            int attachmentCount = 0;
            Guid relAttachmentGroupUid = Guid.Empty;
            List<ValidationResult> resultErrors = new List<ValidationResult>();
            RelAttachmentGroup rag = null;

            var formattingModels = FormattingModelCDA.FormattingModelsOnly(templates);
            if (formattingModels.Any())
            {
                // When the order action is null or has no visit procedure uid, every template is
                // skipped and rag stays null, so only CDA sections can produce a result.
                rag = GenerateFormattingModelsWithAttachments(objectContext, purpose, formattingModels, null, attachmentTypeUid, patientReferralKey,
                                                              patientUid, currentUser, visitProcedureOrderAction, restrictedPatient);

                attachmentCount = (rag != null) ? rag.Attachments.Count : 0;
                relAttachmentGroupUid = RelAttachmentGroupReturn(rag);
            }

            var cdaTemplates = FormattingModelCDA.CdaTemplatesOnly(templates);
            if (cdaTemplates.Any())
            {
                // visitUid and carePlanUid come from the arguments, not from the order action, so
                // the CDA sections are generated against whatever visit the caller passed.
                var (cdaRag, cdaErrors) = GenerateCdasWithAttachments(objectContext, purpose, rag, cdaTemplates, SystemGuid.AttachmentTypeGeneratedDocument, patientReferralKey,
                                                                                  patientUid, visitUid, carePlanUid, startDate, endDate);
                if (relAttachmentGroupUid == Guid.Empty)
                {
                    // The first relevant attachment is the generated cda of the procedure.
                    relAttachmentGroupUid = RelAttachmentGroupReturn(cdaRag);
                }
                // Accumulates, so an attachment from either pass is enough to get past the
                // zero-count check below.
                attachmentCount += (cdaRag != null) ? cdaRag.Attachments.Count : 0;
                resultErrors = cdaErrors;
            }

            if (attachmentCount == 0 || relAttachmentGroupUid == Guid.Empty)
            {
                if (resultErrors.Any())
                {
                    return CommandResult.Failure<Guid>(new ValidationResults(resultErrors));
                }
                return CommandResult.Failure<Guid>($"No Attachment Created template count: {templates.Count}");
            }

            if (resultErrors.Count > 0)
            {
                return CommandResult.Success<Guid>(relAttachmentGroupUid, new ValidationResults(resultErrors));
            }
            return CommandResult.Success<Guid>(relAttachmentGroupUid);
        }

        /// <summary>
        /// Renders every listed formatting template against the same uid into one group. Uids not
        /// found in the table are skipped. The first rendered document creates the group and later
        /// ones append to it.
        /// </summary>
        public CommandResult<Guid> GenerateFormattingTemplateAttachment(
                                                            ObjectContext objectContext,
                                                            string purpose,
                                                            Guid[] formattingTemplateUids,
                                                            Guid attachmentTypeUid,
                                                            PatientReferralKey patientReferralKey,
                                                            Guid patientUid,
                                                            Guid recipientProviderUid,
                                                            Guid uid)
        {
            RelAttachmentGroup rag = null;
            foreach (var ftUid in formattingTemplateUids)
            {
                // A template that cannot be loaded is skipped silently and adds no error to the
                // result.
                var ft = objectContext.GetObjectFromTable<ListFormattingTemplate>(ftUid, ObjectContext.LoadRules.Normal);
                if (ft != null)
                {
                    rag = GenerateDocumentFromFormattingModelWithAttachment(objectContext, purpose, ft, rag, attachmentTypeUid, patientReferralKey, patientUid, recipientProviderUid, uid);
                }
            }

            // One check covers both outcomes: no template rendered (null group) and a group left
            // empty, which is deleted here.
            var relAttachmentGroupUid = RelAttachmentGroupReturn(rag);
            if (relAttachmentGroupUid == Guid.Empty)
            {
                return CommandResult.Failure<Guid>($"GenerateFormattingTemplateAttachment no documents generated!");
            }
            return CommandResult.Success<Guid>(relAttachmentGroupUid);
        }

        /// <summary>
        /// Passes everything unchanged to the injected Cat1 generator; the CDA loop supplies the
        /// section's display name as purpose instead of the outer purpose.
        /// </summary>
        private Cat1GeneratedDocument GenerateCat1GeneratedDocument(ObjectContext objectContext,
                                                                    string purpose,
                                                                    ListCDASection cdaSection,
                                                                    Guid patientUid,
                                                                    Guid visitUid,
                                                                    Guid carePlanUid,
                                                                    Guid relAttachmentGroupUid,
                                                                    NeoDate startDate,
                                                                    NeoDate endDate)
        {
            return cat1DocumentGenerator.Generate(objectContext, purpose, cdaSection, patientUid, visitUid, carePlanUid, relAttachmentGroupUid, startDate, endDate);
        }

        /// <summary>
        /// Renders the template into a short-lived server text control and returns the whole
        /// document as an RTF string. The name comes from the render step, and the patient uid it
        /// resolves is discarded.
        /// </summary>
        private string GenerateFormattingTemplate(ObjectContext objectContext, ListFormattingTemplate ft, Guid recipientProviderUid, Guid uid, out string name)
        {
            using (var textControl = new PrmServerTextControl())
            {
                // Create runs before rendering, because the render step writes into this control.
                textControl.Create();
                // Null origin makes the render step use the template's own root object type.
                // Passing readOnly true leaves the text fields as the interpreter set them.
                GenerateFormattingTemplateIntoTextControl(null, ft, recipientProviderUid, uid, objectContext, textControl, true, out name, out Guid patientUid);

                string documentAsString;
                // The control is disposed when the using block ends, so the RTF must be saved to a
                // string before returning.
                textControl.Save(out documentAsString, StringStreamType.RichTextFormat);
                return documentAsString;
            }
        }

        /// <summary>
        /// Interprets ft into textControl for the record identified by uid. Along the way it
        /// resolves the patient, the visit and a display name from origin, which falls back to the
        /// template's RootObjectType when null or empty. With a header template, the body is
        /// interpreted first and the header is added afterwards.
        /// </summary>
        private void GenerateFormattingTemplateIntoTextControl(string origin,
                                                               ListFormattingTemplate ft,
                                                               Guid recipientProviderUid,
                                                               Guid uid,
                                                               ObjectContext objectContext,
                                                               PrmServerTextControl textControl,
                                                               bool readOnly,
                                                               out string name,
                                                               out Guid patientUid)
        {
            // Out parameters are set first, so an unknown origin or a record that is not found
            // still returns an empty patient uid and the bare template name.
            patientUid = Guid.Empty;
            name = ft.Name;

            if (string.IsNullOrEmpty(origin))
            {
                origin = ft.RootObjectType;
            }

            ft.ParseTemplateParameters();
            var parms = new ListCustomNotePrint.CustomNoteParameters();

            // The parameter block is filled only when the template names a header. Otherwise
            // parms.headerTemplate stays empty, and the plain interpret branch below is taken.
            if (ft.HeaderTemplateUid != Guid.Empty)
            {
                parms.excludeLogo = true;
                parms.CustomNoteName = ft.Name;
                parms.headerTemplate = ft.HeaderTemplateUid;
                parms.pageNumberLocation = ft.PageNumberLocation;
                parms.pageNumberStyle = ft.PageNumberStyle;
                parms.excludeLogo = ft.SuppressLogo;
                parms.ProviderUid = recipientProviderUid;
            }

            Guid visitUid = Guid.Empty;
            // Matches exact, case-sensitive type names. Any other origin leaves visitUid empty and
            // the name unchanged.
            switch (origin)
            {
                case "Patient":
                    {
                        // summaryTemplate is set only when a header template exists; the patient
                        // uid is taken straight from uid either way.
                        if (ft.HeaderTemplateUid != Guid.Empty)
                        {
                            parms.summaryTemplate = ft.FormattingTemplateUid;
                        }
                        patientUid = uid;
                    }
                    break;

                case "Appointment":
                    {
                        // Appointment origin takes the patient from the appointment and the visit
                        // from its first linked visit appointment, if there is one.
                        var ap = objectContext.GetObjectFromTable<Appointment>(uid, ObjectContext.LoadRules.Normal);
                        if (ap != null)
                        {
                            if (ft.HeaderTemplateUid != Guid.Empty)
                            {
                                parms.onlyAppointmentUid = uid;
                                parms.appointmentTemplate = ft.FormattingTemplateUid;
                            }
                            patientUid = ap.PatientUid;
                            // Only the first linked visit is used when an appointment is linked to
                            // several.
                            if (ap.VisitAppointment != null && ap.VisitAppointment.Count > 0)
                            {
                                visitUid = ap.VisitAppointment[0].VisitUid;
                            }
                            // Yields the template name, a space, and the appointment start's short
                            // date string in the current culture.
                            name += " " + ap.StartDateTime.ToShortDateString();
                        }
                    }
                    break;

                case "Visit":
                    {
                        // visitUid is set from uid even when the visit cannot be loaded, so a
                        // header rooted at Visit still receives it.
                        visitUid = uid;
                        var vi = objectContext.GetObjectFromTable<Visit>(uid, ObjectContext.LoadRules.Normal);
                        if (vi != null)
                        {
                            if (ft.HeaderTemplateUid != Guid.Empty)
                            {
                                parms.visitTemplate = ft.FormattingTemplateUid;
                                parms.onlyVisitUid = uid;
                            }
                            name += " " + vi.VisitDate.ToShortDateString();
                            patientUid = vi.PatientUid;
                        }
                    }
                    break;

                case "VisitProcedure":
                    {
                        // A visit procedure is resolved through its parent visit, and both must
                        // load before the name, patient and visit are set.
                        var tp = objectContext.GetObjectFromTable<VisitProcedure>(uid, ObjectContext.LoadRules.Normal);
                        if (tp != null)
                        {
                            var vi = objectContext.GetObjectFromTable<Visit>(tp.VisitUid, ObjectContext.LoadRules.Normal);
                            if (vi != null)
                            {
                                if (ft.HeaderTemplateUid != Guid.Empty)
                                {
                                    parms.visitTemplate = ft.FormattingTemplateUid;
                                    parms.onlyVisitUid = uid;
                                }

                                name += " " + vi.VisitDate.ToShortDateString();
                                patientUid = vi.PatientUid;
                                visitUid = vi.VisitUid;
                            }
                        }
                    }
                    break;
            }

            // The interpreter writes into the text control passed to it, so the header call that
            // follows adds to the body already produced.
            var ti = new TemplateInterpreter();
            // With a header, the body is interpreted before the header, which is then interpreted
            // separately.
            if (parms.headerTemplate != Guid.Empty)
            {
                // First, clear the text control.
                ti.Interpret(ft, uid, textControl, recipientProviderUid, String.Empty, true);

                // Do the header using the header formatting template
                ListFormattingTemplate ftHeader = objectContext.GetObjectFromTable<ListFormattingTemplate>(parms.headerTemplate, ObjectContext.LoadRules.Normal);
                // A missing header template, or one rooted at neither Patient nor Visit, leaves
                // the body without a header and raises no error.
                if (ftHeader != null)
                {
                    // A Patient-rooted header gets the patient resolved above; a Visit-rooted one
                    // gets the visit uid, which is empty for Patient origins.
                    if (ftHeader.RootObjectType == "Patient")
                    {
                        ti.InterpretHeader(ftHeader, patientUid, textControl, parms.pageNumberLocation, parms.pageNumberStyle, parms.excludeLogo);
                    }
                    else if (ftHeader.RootObjectType == "Visit")
                    {
                        ti.InterpretHeader(ftHeader, visitUid, textControl, parms.pageNumberLocation, parms.pageNumberStyle, parms.excludeLogo);
                    }
                }
            }
            else
            {
                // Without a header, the template is interpreted against uid and the recipient
                // provider with no header or page-number settings.
                ti.Interpret(ft, uid, textControl, recipientProviderUid, String.Empty, true);
            }

            // Only an editable render unlocks every text field; the attachment path always passes
            // true and skips this loop.
            if (!readOnly)
            {
                // Set fields to editable
                foreach (TextField tf in textControl.TextFields)
                {
                    tf.Editable = true;
                }
            }
        }

        // Care please! At time of writing, the GenerateX methods return the unsaved RelAttachmentGroup.
        // If this changes, then there will be more record locking and record caching issues here...
        private RelAttachmentGroup GenerateFormattingModelsWithAttachments(ObjectContext objectContext, string purpose, IEnumerable<FormattingModelCDA> formattingModels, RelAttachmentGroup rag, Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid patientUid, CurrentUserDto currentUser, VisitProcedureOrderAction visitProcedureOrderAction, RestrictedPatient restrictedPatient)
        {
            // CDA entries and templates not found in the table are skipped. The same rag is
            // threaded through every call, so the first document creates the group and later ones
            // join it.
            foreach (var fm in formattingModels)
            {
                if (!fm.IsCDA)
                {
                    var ft = objectContext.GetObjectFromTable<ListFormattingTemplate>(fm.Uid, ObjectContext.LoadRules.Normal);
                    if (ft != null)
                    {
                        rag = GenerateDocumentFromFormattingModelWithAttachment(objectContext, purpose, ft, rag, attachmentTypeUid, patientReferralKey, patientUid, currentUser, visitProcedureOrderAction, restrictedPatient);
                    }
                }
            }
            return rag;
        }

        /// <summary>
        /// Chooses the record each template is rendered against by its root object type and threads
        /// rag through the calls, so all documents share one group.
        /// </summary>
        private RelAttachmentGroup GenerateFormattingModelsWithAttachments(ObjectContext objectContext, string purpose, IEnumerable<FormattingModelCDA> formattingModels, RelAttachmentGroup rag, Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid patientUid, Guid visitUid, Guid visitProcedureUid, Guid recipientProviderUid)
        {
            foreach (var fm in formattingModels)
            {
                if (!fm.IsCDA)
                {
                    var ft = objectContext.GetObjectFromTable<ListFormattingTemplate>(fm.Uid, ObjectContext.LoadRules.Normal);
                    if (ft != null)
                    {
                        Guid uidToSearch;
                        // For example, a template rooted at "Visit" renders against visitUid, and
                        // one rooted at "Patient" renders against patientUid.
                        switch (ft.RootObjectType)
                        {
                            case "Visit":
                                uidToSearch = visitUid;
                                break;
                            case "VisitProcedure":
                                uidToSearch = visitProcedureUid;
                                break;
                            case "Patient":
                                uidToSearch = patientUid;
                                break;
                            // continue moves on to the next formatting model, so templates with
                            // any other root type produce no document in this path.
                            default:
                                continue;
                        }
                        // RAG will be null for the first formatting template that contains
                        // a uid that can be searched for to generate
                        rag = GenerateDocumentFromFormattingModelWithAttachment(objectContext, purpose, ft, rag, attachmentTypeUid, patientReferralKey, patientUid, recipientProviderUid, uidToSearch);
                    }
                }
            }
            return rag;
        }

        /// <summary>
        /// Renders through the DPN generator for the order action's visit procedure and appends one
        /// RTF attachment to rag, creating the group on the first document. rag comes back
        /// unchanged when there is no visit procedure or no document.
        /// </summary>
        private RelAttachmentGroup GenerateDocumentFromFormattingModelWithAttachment(ObjectContext objectContext,
                                                                                     string purpose,
                                                                                     ListFormattingTemplate formattingTemplate,
                                                                                     RelAttachmentGroup rag,
                                                                                     Guid attachmentTypeUid,
                                                                                     PatientReferralKey patientReferralKey,
                                                                                     Guid patientUid,
                                                                                     CurrentUserDto currentUser,
                                                                                     VisitProcedureOrderAction visitProcedureOrderAction,
                                                                                     RestrictedPatient restrictedPatient)
        {
            // Without a visit procedure there is nothing to render for, so no group is created.
            if (visitProcedureOrderAction == null || visitProcedureOrderAction.VisitProcedureUid == Guid.Empty)
            {
                return rag;
            }

            var name = formattingTemplate.Name;
            // The generator receives the visit procedure object itself, not a uid, along with the
            // current user and the restricted-patient info.
            var doc = dpnFormattingTemplateGenerator.GenerateFormattingTemplate(formattingTemplate, StringStreamType.RichTextFormat, visitProcedureOrderAction.VisitProcedure, objectContext, currentUser, restrictedPatient);

            if (doc == null) return rag;

            // The group's visit is the visit procedure's visit. No account responsible party is
            // recorded, and the group is named after the template.
            if (rag == null)
            {
                rag = CreateRelAttachmentGroup(objectContext, purpose, formattingTemplate, attachmentTypeUid, patientReferralKey,
                                                                                visitProcedureOrderAction.VisitProcedure.VisitUid, patientUid, Guid.Empty, name);
                if (patientReferralKey != null)
                {
                    rag.PatientProviderRelationshipUid = patientReferralKey.PatientProviderRelationshipUid;
                    rag.PatientReferralUid = patientReferralKey.PatientReferralUid;
                }
            }

            // This path creates the attachment through AttachmentFactory and stores the content in
            // a RawAttachment, whereas the other overload writes AttachmentData directly.
            var atf = new AttachmentFactory(objectContext);
            var att = atf.CreateObject();

            // The attachment joins the group only by its group uid.
            att.AttachmentGroupUid = rag.AttachmentGroupUid;

            // ListProcedure Code and ShortDescription
            string attName = formattingTemplate.Name + " (" + visitProcedureOrderAction.VisitProcedure.Procedure.Code + ") " + visitProcedureOrderAction.VisitProcedure.Procedure.ShortDescription;

            // maximum length of 50
            if (attName.Length > 50)
            {
                // A 62-character name keeps its first 50 characters, which can cut the procedure
                // description mid-word.
                attName = attName.Substring(0, 50);
            }

            att.Name = attName;
            // The truncated name gets ".rtf" appended and is trimmed, and any characters invalid
            // in a file name become '_'.
            att.FileName = FileNameHelper.ReplaceInvalidCharactersInFileName(string.Format("{0}.{1}", attName, "rtf").Trim(), '_');
            att.FileExtension = ".rtf";
            att.AttachmentContentType = att.FileExtension;
            // Every attachment made in this path gets display order 1, whatever else the group
            // holds.
            att.DisplayOrder = 1;

            if (formattingTemplate != null)
            {
                att.FormattingTemplateUid = formattingTemplate.FormattingTemplateUid;
            }

            // Reuses an existing raw attachment when the new attachment already has one; otherwise
            // one is created keyed by the attachment's uid.
            var raw = att.RawAttachment;
            if (raw == null)
            {
                var rawf = new RawAttachmentFactory(objectContext);
                raw = rawf.CreateObject(att.AttachmentUid);
            }

            // The attachment is always typed as a generated document; the caller's
            // attachmentTypeUid reaches only the group, through CreateRelAttachmentGroup.
            att.AttachmentTypeUid = SystemGuid.AttachmentTypeGeneratedDocument;

            // ASCII encoding writes one byte per character and turns any non-ASCII character into
            // '?', so the stored size equals the RTF string length.
            raw.AttachmentContent = Encoding.ASCII.GetBytes(doc);
            att.AttachmentContentSize = raw.AttachmentContent.Length;

            return rag;
        }

        /// <summary>
        /// Renders the template through the text control against uid and appends the RTF as a new
        /// attachment. The group is created on the first document, with its visit or account
        /// responsible party resolved from the template's root type.
        /// </summary>
        private RelAttachmentGroup GenerateDocumentFromFormattingModelWithAttachment(ObjectContext objectContext,
                                                                                     string purpose,
                                                                                     ListFormattingTemplate ft,
                                                                                     RelAttachmentGroup rag,
                                                                                     Guid attachmentTypeUid,
                                                                                     PatientReferralKey patientReferralKey,
                                                                                     Guid patientUid,
                                                                                     Guid recipientProviderUid,
                                                                                     Guid uid)
        {
            // name comes back from the render step, for example the template name followed by the
            // visit date for a Visit-rooted template.
            var doc = GenerateFormattingTemplate(objectContext, ft, recipientProviderUid, uid, out string name);

            // Returns rag unchanged when the render yields no document string.
            if (doc == null) return rag;

            if (rag == null)
            {
                Guid visitUid = Guid.Empty;
                Guid accountResponsiblePartyUid = Guid.Empty;
                // An ObservationOrder root links the group to the order's visit, and a
                // VisitProcedure root links it to the procedure's visit. A Patient root, or a
                // record that is not found, leaves both uids empty.
                switch (ft.RootObjectType)
                {
                    case "AccountResponsibleParty":
                        var arp = objectContext.GetObjectFromTable<AccountResponsibleParty>(uid, ObjectContext.LoadRules.Normal);
                        if (arp == null) break;
                        accountResponsiblePartyUid = arp.AccountResponsiblePartyUid;
                        break;

                    case "Visit":
                        var vi = objectContext.GetObjectFromTable<Visit>(uid, ObjectContext.LoadRules.Normal);
                        if (vi == null) break;
                        visitUid = vi.VisitUid;
                        break;

                    case "VisitProcedure":
                        var tp = objectContext.GetObjectFromTable<VisitProcedure>(uid, ObjectContext.LoadRules.Normal);
                        if (tp == null) break;
                        visitUid = tp.VisitUid;
                        break;

                    case "ObservationOrder":
                        var oo = objectContext.GetObjectFromTable<ObservationOrder>(uid, ObjectContext.LoadRules.Normal);
                        if (oo != null)
                        {
                            visitUid = oo.VisitUid;
                        }
                        break;
                }

                // The group is named after the first rendered document, so later documents joining
                // it do not rename it.
                rag = CreateRelAttachmentGroup(objectContext, purpose, ft, attachmentTypeUid, patientReferralKey, visitUid, patientUid, accountResponsiblePartyUid, name);
            }

            // The group object is read from rag for each call, so attachments added by earlier
            // calls sit in the same group.
            var ag = rag.AttachmentGroup;
            var att = objectContext.CreateObject<Attachment>();
            att.AttachmentGroupUid = ag.AttachmentGroupUid;
            // Display order is the number of attachments the group already holds: 0 for the first,
            // then 1, and so on.
            att.DisplayOrder = ag.AttachmentAttachmentGroup.Count;
            att.FileDate = DateTime.Now;
            att.AttachmentTypeUid = attachmentTypeUid;
            att.Name = name;
            att.FileName = FileNameHelper.ReplaceInvalidCharactersInFileName(string.Format("{0}.{1}", name, "rtf").Trim(), '_');
            // The content type here is "rtf" without a leading dot.
            att.AttachmentContentType = "rtf";
            att.AttachmentData = Encoding.ASCII.GetBytes(doc);
            att.FormattingTemplateUid = ft.FormattingTemplateUid;

            return rag;
        }

        /// <summary>
        /// Generates documents from CDA metadata.
        ///
        /// The Cat1Generator contains these bits of information for intermediate data:
        ///  errors:         Detailed error messages regarding CCDA generation used for internal troubleshooting.
        ///                  If no resources are returned (no document), then these errors are returned to the end user.
        ///
        ///  intermediatexml: Helpful troubleshooting xml for mapping issues that is downloadable by the user.
        ///                   If no conversion/mapping of the resource bundle (XML to HTML), then this is returned
        ///                   to the end user.
        ///
        ///  hint:           Helpful troubleshooting tips for mapping issues -- downloadable by the user.
        ///                  If no conversion/mapping of the resource bundle (XML to HTML), then this is returned
        ///                  to the end user.
        /// </summary>
        private (RelAttachmentGroup, List<ValidationResult> Errors) GenerateCdasWithAttachments(ObjectContext objectContext,
                                                                                                 string purpose,
                                                                                                 RelAttachmentGroup rag,
                                                                                                 IEnumerable<FormattingModelCDA> formattingModels,
                                                                                                 Guid attachmentTypeUid,
                                                                                                 PatientReferralKey patientReferralKey,
                                                                                                 Guid patientUid,
                                                                                                 Guid visitUid,
                                                                                                 Guid carePlanUid,
                                                                                                 NeoDate startDate,
                                                                                                 NeoDate endDate)
        {
            // Each section failure is recorded and the loop moves on, so one bad section does not
            // stop the others.
            var generationErrors = new List<ValidationResult>();
            int attachmentsGenerated = 0;

            // With no group passed in, a new one is made without a template or name, so
            // CreateRelAttachmentGroup names it after purpose; an empty type uid falls back to the
            // generated-document type.
            if (rag == null)
            {
                rag = CreateRelAttachmentGroup(objectContext,
                                               purpose,
                                               null,
                                               attachmentTypeUid != Guid.Empty ? attachmentTypeUid : SystemGuid.AttachmentTypeGeneratedDocument,
                                               patientReferralKey,
                                               visitUid,
                                               patientUid,
                                               Guid.Empty,
                                               null);
            }

            // Read once before the loop, because every CDA attachment below joins this group.
            var ag = rag.AttachmentGroup;

            // The first cda document is passed in as a rag object that contains no attachments, we iterate template by template creating attachments to fullfil cda requirements
            try
            {
                foreach (var fm in formattingModels)
                {
                    // Non-CDA entries are skipped, so a mixed list can be passed safely.
                    if (fm.IsCDA)
                    {
                        // A section uid missing from the table becomes an error naming the uid,
                        // and the loop continues.
                        var cdaSection = objectContext.GetObjectFromTable<ListCDASection>(fm.Uid, ObjectContext.LoadRules.Normal);
                        if (cdaSection == null)
                        {
                            var msg = $"Generate Failed - Unable to get CCDA Section {fm.Uid}";
                            generationErrors.Add(new ValidationResult(msg));
                            continue;
                        }
                        // rag's uid is handed to the generator together with the section, the
                        // patient, visit and care plan, and the date range.
                        var cat1GeneratedDocument = GenerateCat1GeneratedDocument(objectContext, fm.Name, cdaSection, patientUid, visitUid, carePlanUid, rag.RelAttachmentGroupUid, startDate, endDate);

                        // A null result drops the section without adding an error.
                        if (cat1GeneratedDocument == null)
                        {
                            continue;
                        }

                        // Error text drops the section only when no document was produced.
                        if (!String.IsNullOrEmpty(cat1GeneratedDocument.Errors) && string.IsNullOrEmpty(cat1GeneratedDocument.Document))
                        {
                            // Errors are reported only when no document came back; a document
                            // produced alongside error text is still attached and its errors are
                            // not reported.
                            var errorMessages = GetGeneratedDocumentErrorText(fm.Name, rag.RelAttachmentGroupUid, cat1GeneratedDocument);
                            generationErrors.Add(new ValidationResult(errorMessages));
                            continue;
                        }

                        // Reached with an empty document only when the generator reported no
                        // errors, so the section is skipped silently.
                        string doc = cat1GeneratedDocument.Document;
                        if (string.IsNullOrEmpty(doc))
                        {
                            //IntermediateData can 'fail' gracefully by not having a proper document
                            //to display due to different states of a form. Example: Intermediate data can
                            //95% complete the mapping, but miss 1 field which will cause 0 documents to display
                            //When this happens, we should display intermediate data to the user instead of just erroring.
                            continue;
                        }

                        // Attachments are created in the context and linked by group uid; nothing
                        // is saved here.
                        var att = objectContext.CreateObject<Attachment>();
                        att.AttachmentGroupUid = ag.AttachmentGroupUid;

                        // might have problems here with asynch operations -- we are doing a 'Count' to keep
                        // displayorder in sync with rags added to a document
                        att.DisplayOrder = ag.AttachmentAttachmentGroup.Count;
                        // FileDate is the local time of generation.
                        att.FileDate = DateTime.Now;
                        att.AttachmentTypeUid = attachmentTypeUid;
                        // The file name and content type both come from the section, so each
                        // attachment carries the section's own extension.
                        att.FileName = FileNameHelper.CreateFileName(cdaSection.Name, cdaSection.GetFileExtension(), false);
                        att.AttachmentContentType = cdaSection.GetFileExtension();
                        // The generated text is stored as ASCII bytes, with any non-ASCII
                        // character becoming '?'.
                        att.AttachmentData = Encoding.ASCII.GetBytes(doc);
                        // Links the attachment back to the CDA section that produced it.
                        att.CDASectionUid = fm.Uid;

                        // The hint and intermediate XML are stored only for sections flagged to
                        // keep them.
                        if (cdaSection.StoreIntermediateData)
                        {
                            StoreIntermediateData(att, cat1GeneratedDocument);
                        }

                        attachmentsGenerated++;
                    }
                }

                // When a group was passed in, the same object comes back, now holding both the
                // earlier and the new attachments.
                return (rag, generationErrors);

            }
            catch (Exception ex) when (ex is ArgumentException || ex is DeveloperException)
            {
                // The filter catches only ArgumentException, its subclasses, and
                // DeveloperException; any other exception propagates to the caller.
                string message = "CAT1 Document Generation Failed - " + ex.Message;
                Logging.LogWarning(Logging.MyLogger, message);
                generationErrors.Add(new ValidationResult(message));
                // A null group makes every caller report failure with this message; the
                // attachments created so far are not returned.
                return (null, generationErrors);
            }
        }

        /// <summary>
        /// Creates an unsaved group record for the patient and visit, copies the referral key when
        /// present, and sets the group's type and display name.
        /// </summary>
        private static RelAttachmentGroup CreateRelAttachmentGroup(ObjectContext objectContext, string purpose, ListFormattingTemplate formattingTemplate,
                                                                   Guid attachmentTypeUid, PatientReferralKey patientReferralKey, Guid visitUid, Guid patientUid, Guid accountResponsiblePartyUid, string name)
        {
            var rag = objectContext.CreateObject<RelAttachmentGroup>();
            // An AttachmentGroup is created only when the new record has no group uid yet.
            if (rag.AttachmentGroupUid == Guid.Empty)
            {
                rag.AttachmentGroup = objectContext.CreateObject<AttachmentGroup>();
            }
            var ag = rag.AttachmentGroup;
            rag.PersonUid = patientUid;
            rag.VisitUid = visitUid;
            if (patientReferralKey != null)
            {
                rag.PatientProviderRelationshipUid = patientReferralKey.PatientProviderRelationshipUid;
                rag.PatientReferralUid = patientReferralKey.PatientReferralUid;
            }
            rag.AccountResponsiblePartyUid = accountResponsiblePartyUid;

            ag.AttachmentTypeUid = attachmentTypeUid;
            // Without a template the name falls back to purpose when name is empty: the CDA path
            // passes null for both and gets purpose. With a template, name is used as given.
            ag.Name = (formattingTemplate == null) ? string.IsNullOrEmpty(name) ? purpose : name : name;
            return rag;
        }

        /// <summary>
        /// Returns the uid of a group holding attachments. A null group, or one with no
        /// attachments, returns Guid.Empty.
        /// </summary>
        private static Guid RelAttachmentGroupReturn(RelAttachmentGroup rag)
        {
            if (rag == null)
            {
                return Guid.Empty;
            }
            // An empty group and its relation record are deleted from the context, so callers
            // never return a uid for a group with nothing in it.
            if (rag.AttachmentGroup.AttachmentAttachmentGroup.Count == 0)
            {
                rag.AttachmentGroup.Delete();
                rag.Delete();
                return Guid.Empty;
            }
            return rag.RelAttachmentGroupUid;
        }

        /// <summary>
        /// Produces "Formatting Model: &lt;name&gt; RelAttachmentGroupUid: &lt;uid&gt; " followed
        /// directly by the generator's error text.
        /// </summary>
        private string GetGeneratedDocumentErrorText(string formattingModelName, Guid relAttachmentGroupUid, Cat1GeneratedDocument generatedDocument)
        {
            StringBuilder errors = new StringBuilder($"Formatting Model: {formattingModelName} RelAttachmentGroupUid: {relAttachmentGroupUid} ");
            errors.Append(generatedDocument.Errors);

            return errors.ToString();
        }

        /// <summary>
        /// Wraps the hint and the intermediate XML under one root and stores the serialized text on
        /// the attachment; an empty part is left out, giving just the root element when both are
        /// empty.
        /// </summary>
        private void StoreIntermediateData(Attachment attachment, Cat1GeneratedDocument generatedDocument)
        {
            var intermediateData = new XDocument(new XElement("IntermediateData"));

            if (!String.IsNullOrEmpty(generatedDocument.Hint))
            {
                var hintElement = new XElement("Hint");
                // XElement.Parse throws XmlException on malformed text, and the CDA loop's catch
                // filter does not catch that type, so it propagates to the caller.
                hintElement.Add(XElement.Parse(generatedDocument.Hint));

                intermediateData.Root.Add(hintElement);
            }


            if (!String.IsNullOrEmpty(generatedDocument.IntermediateXml))
            {
                var intermediateXmlElement = new XElement("IntermediateXml");
                intermediateXmlElement.Add(XElement.Parse(generatedDocument.IntermediateXml));

                intermediateData.Root.Add(intermediateXmlElement);
            }

            // ToString serializes the document with indentation and no XML declaration.
            attachment.IntermediateData = intermediateData.ToString();
        }
    }
}
