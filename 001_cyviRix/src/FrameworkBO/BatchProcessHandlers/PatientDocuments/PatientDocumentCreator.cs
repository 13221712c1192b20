#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Framework.Activation;
using FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using FrameworkBO.Util.Cat1Config;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

#endregion

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    /// <summary>
    ///     Generates a patient document (formatting model) based on the batch process passed in.
    ///     The <see cref="BatchProcess.Parameters" /> will be parsed into an <see cref="XDocument" />.
    /// </summary>
    public class PatientDocumentCreator

    {
        /// <summary>
        /// Parsed batch parameters, set by CreateDocument before any helper runs; the helpers read
        /// it, so they must not be called before it is set.
        /// </summary>
        private XDocument xdoc;

        /// <summary>
        ///     Initializes a new instance of the <see cref="PatientDocumentCreator" /> class.
        /// </summary>
        /// <param name="objectContext">The <see cref="Neo.Core.ObjectContext" /></param>
        /// <param name="creationTime">Date and Time of when the patient documents are being generated</param>
        public PatientDocumentCreator(ObjectContext objectContext, DateTime creationTime)
        {
            ObjectContext = objectContext;
            CreationTime = creationTime;
        }

        /// <summary>
        ///     Gets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime CreationTime { get; private set; }

        /// <summary>
        ///     Gets the object context.
        /// </summary>
        /// <value>The object context.</value>
        public ObjectContext ObjectContext { get; private set; }


        /// <summary>
        ///     Creates the document.
        /// </summary>
        /// <param name="batchProcessDetail">The <see cref="BatchProcess" /></param>
        /// <returns>The patient document <see cref="PatientDocumentBatchGeneratedDocument" /></returns>
        /// <exception cref="ArgumentException"><i>batchProcessDetail</i> or its <i>BatchProcess</i> is <b>Null</b>.</exception>
        /// <exception cref="ArgumentException">The formatting model cannot be found.</exception>
        public PatientDocumentBatchGeneratedDocument CreateDocument(BatchProcessDetail batchProcessDetail)
        {
            // A null detail and a detail without a BatchProcess both throw, because the parameters
            // XML comes from the BatchProcess.
            if (batchProcessDetail?.BatchProcess == null)
            {
                throw new ArgumentException("BatchProcessDetail must be specified");
            }

            // XDocument.Parse throws on malformed or empty parameters and never returns null, so a
            // parse failure propagates as an exception rather than reaching the null check below.
            xdoc = XDocument.Parse(batchProcessDetail.BatchProcess.Parameters);

            if (xdoc == null)
            {
                return null;
            }

            // The formatting UID is resolved first because the template decides both the output
            // kind (CDA or PDF) and the file extension.
            var formattingUid = GetFormattingUid(batchProcessDetail);
            var nameFormatUid = GetNameFormatUid();
            var vffmCda = GetFormattingModel(formattingUid);

            // CDA sections become an XML export; every other template is rendered to PDF.
            return vffmCda.IsCDASection
                ? CreateCcdaDocument(batchProcessDetail, vffmCda, nameFormatUid)
                : CreatePatientDocument(batchProcessDetail, vffmCda, nameFormatUid);
        }

        /// <summary>
        ///     Creates the ccda document.
        /// </summary>
        /// <param name="batchProcessDetail">The <see cref="BatchProcess" /></param>
        /// <param name="vffmCda">The <see cref="ViewFindFormattingModelCDA" /></param>
        /// <param name="nameFormatUid">Name format UID.</param>
        /// <returns>The patient document <see cref="PatientDocumentBatchGeneratedDocument" /></returns>
        private PatientDocumentBatchGeneratedDocument CreateCcdaDocument(
            BatchProcessDetail batchProcessDetail,
            ViewFindFormattingModelCDA vffmCda,
            Guid nameFormatUid)
        {
            Stopwatch watch = new Stopwatch();
            watch.Start();

            // On failure GenerateCcda records the error on the detail and leaves IntermediateXml
            // unset, so the "Created" flag logged below is false and the generated document is
            // still built.
            GenerateCcda(batchProcessDetail, vffmCda);

            watch.Stop();
            TimeSpan timeElapsed = watch.Elapsed;
            BatchProcessLogger.Current.DebugFormat(
                "BatchProcess GenerateCcda Created {0} UID {1} elapsed {2}",
                !string.IsNullOrEmpty(batchProcessDetail.IntermediateXml),
                batchProcessDetail.BatchProcessDetailUid,
                timeElapsed);

            // The document record is built after generation, so the recorded elapsed time covers
            // only the CCDA generation and not the file naming.
            PatientDocumentBatchGeneratedDocument generatedDocument = CreateGeneratedDocument(
                batchProcessDetail,
                vffmCda,
                nameFormatUid,
                ".xml");
            generatedDocument.Debug.ClincialDocumentCreationTimeElapsed = timeElapsed.ToString();

            BatchProcessLogger.Current.DebugFormat(
                "BatchProcess CreateCcdaDocument done UID {0}",
                batchProcessDetail.BatchProcessDetailUid);

            return generatedDocument;
        }

        /// <summary>
        ///     Generates the ccda.
        /// </summary>
        /// <param name="batchProcessDetail">The <see cref="BatchProcess" /></param>
        /// <param name="vffmCda">The <see cref="ViewFindFormattingModelCDA" /></param>
        private void GenerateCcda(BatchProcessDetail batchProcessDetail, ViewFindFormattingModelCDA vffmCda)
        {
            NeoDate tmpStartDate;
            NeoDate tmpEndDate;
            // Both dates stay null when the parameters carry no timespan control.
            GetStartEndDate(batchProcessDetail.BatchProcess, out tmpStartDate, out tmpEndDate);

            // Uses the batch patient UID with an empty visit UID, so the export always covers the
            // patient and not a single visit.
            var methodArgs = new Cat1DocumentCreationArguments(
                SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid,
                "Export for " + batchProcessDetail.BatchProcess.Name,
                true,
                true)

            {
                CdaSectionUid = vffmCda.PKUid,
                PatientUid = batchProcessDetail.Uid,
                VisitUid = Guid.Empty,
                StartDate = tmpStartDate,
                EndDate = tmpEndDate
                
            };

            // Resolved by type name at run time, so the assembly must be deployable beside this
            // one; a missing type fails here and not at build time.
            ICat1DocumentCreator standardCat1 =
                (ICat1DocumentCreator)TypeResolver.CreateInstance(
                    "PQRSUtil.Cat1.Cat1DocumentCreator, PQRSUtil");

            Cat1GeneratedDocument methodResult = standardCat1.GenerateCat1Document(ObjectContext, methodArgs, string.Empty);

            // Any non-empty error text counts as failure, even if a document was returned
            // alongside it.
            if (!string.IsNullOrEmpty(methodResult.Errors))
            {
                SetBatchProcessDetailError(
                    batchProcessDetail,
                    "CCDA document generation failed.",
                    methodResult.Errors);
                // Leaving without setting IntermediateXml keeps any earlier value on the detail
                // unchanged.
                return;
            }

            batchProcessDetail.IntermediateXml = methodResult.Document;
        }

        /// <summary>
        ///     Creates the patient document.
        /// </summary>
        /// <param name="batchProcessDetail">The <see cref="BatchProcess" /></param>
        /// <param name="vffmCda"> The <see cref="ViewFindFormattingModelCDA" /></param>
        /// <param name="nameFormatUid">Name format UID.</param>
        /// <returns>The patient document <see cref="PatientDocumentBatchGeneratedDocument" /></returns>
        /// <exception cref="BatchProcessDetailException">An error occurred while trying to create the patient document</exception>
        private PatientDocumentBatchGeneratedDocument CreatePatientDocument(
            BatchProcessDetail batchProcessDetail,
            ViewFindFormattingModelCDA vffmCda,
            Guid nameFormatUid)
        {
            // Timing here includes building the document record and file name as well as the PDF
            // rendering.
            Stopwatch watch = Stopwatch.StartNew();

            PatientDocumentBatchGeneratedDocument tmpGeneratedDocument = CreateGeneratedDocument(
                batchProcessDetail,
                vffmCda,
                nameFormatUid,
                ".pdf");
            // Patient name and creation time come from the generated record so that the PDF title
            // matches the stored metadata.
            var pdfOutput = GeneratePatientDocumentAsPdf(
                batchProcessDetail,
                vffmCda,
                tmpGeneratedDocument.PatientName,
                tmpGeneratedDocument.CreationTime);


            tmpGeneratedDocument.DocumentAsBase64(pdfOutput);

            watch.Stop();
            TimeSpan timeElapsed = watch.Elapsed;
            BatchProcessLogger.Current.DebugFormat(
                "BatchProcess CreatePatientDocument Created {0} UID {1} elapsed {2}",
                pdfOutput != null,
                batchProcessDetail.BatchProcessDetailUid,
                timeElapsed);
            tmpGeneratedDocument.Debug.PatientDocumentCreationTimeElapsed = timeElapsed.ToString();
            return tmpGeneratedDocument;
        }


        /// <summary>
        ///     Generates a patient document as PDF.
        /// </summary>
        /// <param name="batchProcessDetail">The batch process task.</param>
        /// <param name="vffmCda">The formatting model.</param>
        /// <param name="patientName">The patient name.</param>
        /// <param name="creationTime">The creation time.</param>
        /// <returns>The patient document PDF.</returns>
        /// <exception cref="BatchProcessDetailException">An error occurred while trying to generate the patient document</exception>
        private byte[] GeneratePatientDocumentAsPdf(
            BatchProcessDetail batchProcessDetail,
            ViewFindFormattingModelCDA vffmCda,
            string patientName,
            DateTime creationTime)
        {
            var tmpInterpreter = new TemplateInterpreter();

            try
            {
                byte[] tmpResult =
                    tmpInterpreter.InterpretToPDF<PrmServerTextControl>(
                        new DBContext(ObjectContext.DbDataStore.DatabaseServer, ObjectContext.DbDataStore.Database),
                        batchProcessDetail.Uid2 != Guid.Empty
                            ? batchProcessDetail.Uid2
                            : batchProcessDetail.Uid,
                        vffmCda.PKUid,
                        CreateDocumentSaveSettings(ObjectContext, creationTime, patientName, vffmCda.Name),
                        null);

                BatchProcessLogger.Current.DebugFormat(
                    "BatchProcess GeneratePatientDocumentAsPdf Created UID {0}",
                    batchProcessDetail.BatchProcessDetailUid);

                return tmpResult;
            }

            catch (Exception tmpException)
            {
                // Every rendering failure is wrapped so that the batch sees one exception type,
                // with the cause kept as the inner exception.
                throw new BatchProcessDetailException(
                    "Patient document generation from formatting model failed.",
                    tmpException);
            }
        }


        /// <summary>
        ///     Creates the document save settings.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="creationTime">The creation time.</param>
        /// <param name="patientName">The patient name.</param>
        /// <param name="formattingTemplateName"></param>
        /// <returns>The document save settings.</returns>
        private TemplateInterpreter.DocumentSaveSettings CreateDocumentSaveSettings(
            ObjectContext objectContext,
            DateTime creationTime,
            string patientName,
            string formattingTemplateName)
        {
            // Title example: creation 2024-03-05, template "Summary", patient "Ann Lee" gives
            // "03/05/2024 Summary for Ann Lee"; the separators follow the current culture.
            var tmpTitle = $"{creationTime:MM/dd/yyyy} {formattingTemplateName} for {patientName}";
            var tmpResult = new TemplateInterpreter.DocumentSaveSettings
            {
                Title = tmpTitle,
                Author = PracticeSettings.GetPracticeSettings(objectContext, true).Name,
                Subject = "Patient Document",
                CreationDateTime = creationTime
            };

            return tmpResult;
        }

        /// <summary>
        /// Builds the stored document record; the entity loaded here is also the source of the file
        /// name.
        /// </summary>
        private PatientDocumentBatchGeneratedDocument CreateGeneratedDocument(
            BatchProcessDetail batchProcessDetail,
            ViewFindFormattingModelCDA vffmCda,
            Guid nameFormatUid,
            string fileNameExtension)
        {
            IEntityObject eo;
            string patientName;
            Guid patientUid;
            NeoDate visitDate;

            // Visit-rooted templates load the visit by Uid2; all others load the patient by Uid.
            // When the row is missing, the name is null and the patient UID is empty.
            if (vffmCda.RootObjectType == "Visit")
            {
                eo = ObjectContext.GetObjectFromTable<ViewFindVisit>(
                    batchProcessDetail.Uid2,
                    ObjectContext.LoadRules.AllowUIDLookup);
                if (eo != null)
                {
                    patientName = ((ViewFindVisit)eo).PatientName;
                    patientUid = ((ViewFindVisit)eo).PatientUid;
                    visitDate = ((ViewFindVisit)eo).VisitDate;
                }
                else
                {
                    patientName = null;
                    patientUid = Guid.Empty;
                    visitDate = NeoDate.Null;
                }
            }
            else
            {
                eo = ObjectContext.GetObjectFromTable<Patient>(
                    batchProcessDetail.Uid,
                    ObjectContext.LoadRules.AllowUIDLookup);
                if (eo != null)
                {
                    patientName = ((Patient)eo).Person.FullName;
                    patientUid = batchProcessDetail.Uid;
                    // Patient-rooted documents carry no visit date.
                    visitDate = null;
                }
                else
                {
                    patientName = null;
                    patientUid = Guid.Empty;
                    visitDate = NeoDate.Null;
                }
            }

            var patientDocumentBatchGeneratedDocument = new PatientDocumentBatchGeneratedDocument
            {
                CreationTime = CreationTime,
                DocumentName = CreateDocumentName(vffmCda),
                FormattingModelUid = vffmCda.PKUid,
                FormattingModelName = vffmCda.Name,
                FormattingModelRootObjectType = vffmCda.RootObjectType,
                PatientUid = patientUid,
                PatientName = patientName,
                VisitDate = visitDate,
                VisitUid = batchProcessDetail.Uid2,
                FullFileName =
                    PatientDocumentFileNameCreator.CreateFileName(ObjectContext, eo, nameFormatUid, fileNameExtension),
                FileNameExtension = fileNameExtension,
                ContentType = vffmCda.IsCDASection ? "xml" : "pdf",
                MimeType = vffmCda.IsCDASection ? "text/xml" : "application/pdf",
                IsClinicalDocument = vffmCda.IsCDASection,
                //Add the QualifiesAsClinicalSummary flag from the model to the patient document
                QualifiesAsClinicalSummary = vffmCda.QualifiesAsClinicalSummary,
                DocumentStatus = DocumentStatuss.Incomplete.ToString(),
                IsVisitDocument = batchProcessDetail.Uid2 != Guid.Empty
            };

            return patientDocumentBatchGeneratedDocument;
        }

        /// <summary>
        ///     Create a language specific document/file name
        /// </summary>
        /// <param name="vffmCda">Formatting model to create document/file name from</param>
        /// <returns>Document/file name for model</returns>
        private string CreateDocumentName(ViewFindFormattingModelCDA vffmCda)
        {
            // Falls back to a fixed name by output kind when the template is unnamed.
            if (!string.IsNullOrEmpty(vffmCda.Name))
            {
                return vffmCda.Name;
            }

            if (vffmCda.IsCDASection)
            {
                return "CCDA";
            }

            return "Patient Document";
        }

        /// <summary>
        ///     Gets the formatting UID.
        /// </summary>
        /// <param name="batchProcessDetail">The batch process task.</param>
        /// <returns>The formatting UID.</returns>
        private Guid GetFormattingUid(BatchProcessDetail batchProcessDetail)
        {
            bool tmpRadioFormattingValue = GetRadioFormattingValue();

            // True selects one fixed template; false picks the template by the visit's clinical
            // note type.
            if (tmpRadioFormattingValue)
            {
                XElement tmpFormattingModelControl = xdoc.Root.XPathSelectElement("./Control[@Name='findFormattingModel']");
                string formattingUidGuid = tmpFormattingModelControl == null
                    ? null
                    : (string)tmpFormattingModelControl.Attribute("Guid");

                if (string.IsNullOrEmpty(formattingUidGuid))
                {
                    throw new ArgumentException("The formatting model must be specified");
                }

                // Guid.Parse throws FormatException on a malformed value; that exception is not
                // converted here.
                return Guid.Parse(formattingUidGuid);
            }

            return GetFormattingUidBasedOnVisitClinicalNoteType(batchProcessDetail);
        }

        /// <summary>
        ///     Gets the formatting uid based on visit clinical note type.
        /// </summary>
        /// <param name="batchProcessDetail">The batch process task.</param>
        /// <returns>The formatting uid based on the visit clinical note type.</returns>
        private Guid GetFormattingUidBasedOnVisitClinicalNoteType(
            BatchProcessDetail batchProcessDetail)
        {
            XElement tmpClinicalNoteModelControl =
                xdoc.Root.XPathSelectElement("./Control[@Name='findClinicalNoteTypes']");
            string formattingModelSelectionString = (string)tmpClinicalNoteModelControl?.Attribute("Guid");

            if (string.IsNullOrEmpty(formattingModelSelectionString))
            {
                throw new ArgumentException("At least one Clinical Note Type must be specified");
            }

            Visit tmpVisit =
                ObjectContext.GetObjectFromTable<Visit>(
                    batchProcessDetail.Uid2,
                    ObjectContext.LoadRules.AllowUIDLookup);
            if (tmpVisit == null)
            {
                throw new ArgumentException($"Visit {batchProcessDetail.Uid2} does not exist");
            }

            // Assumes a visit exists in Uid2; patient-only items throw above when this mode is
            // used.
            string visitClinicalNoteType = tmpVisit.ClinicalNoteTypeUid.ToString();

            // Substring check only; the exact position is found by IndexOf below.
            if (!formattingModelSelectionString.Contains(visitClinicalNoteType))
            {
                throw new ArgumentException("Visit's Clinical Note Type not in specified list");
            }

            // Note types and template UIDs are parallel ';'-separated lists. For example "A;B" and
            // "g1;g2": a visit of type B gets g2.
            string[] tmpModelNameArray = formattingModelSelectionString.Split(';');

            // Split never returns null or an empty array, so these guards cannot fire.
            if (tmpModelNameArray == null || tmpModelNameArray.Length == 0)
            {
                throw new ArgumentException("Failed to extract Clinical Note Types");
            }

            XElement tmpFormattingModelControl =
                xdoc.Root.XPathSelectElement("./Control[@Name='findClinicalNoteTypes']");
            string formattingModelTagString = (string)tmpFormattingModelControl?.Attribute("Tag");

            if (string.IsNullOrEmpty(formattingModelTagString))
            {
                throw new ArgumentException("At least one Formatting Model must be specified");
            }

            string[] tmpFormattingModelGuidStringArray = formattingModelTagString.Split(';');

            if (tmpFormattingModelGuidStringArray == null || tmpFormattingModelGuidStringArray.Length == 0)
            {
                throw new ArgumentException("Failed to extract Formatting Models");
            }

            // The counts must match so that one index can address both lists.
            if (tmpFormattingModelGuidStringArray.Length != tmpModelNameArray.Length)
            {
                throw new ArgumentException(
                    "The number of Clinical Note Types and the number of Formatting Models don't agree");
            }

            var tmpModelNameList = new List<string>(tmpModelNameArray);
            var tmpFormattingModelGuidStringList = new List<string>(tmpFormattingModelGuidStringArray);

            int tmpClinicalNoteModelIndex = tmpModelNameList.IndexOf(visitClinicalNoteType);

            if (tmpClinicalNoteModelIndex < 0)
            {
                throw new ArgumentException("Failed to find Visit's Clinical Note Type in list");
            }

            // An empty entry, for example from a trailing ';', would fail in the Guid constructor.
            return new Guid(tmpFormattingModelGuidStringList.ElementAt(tmpClinicalNoteModelIndex));
        }

        /// <summary>
        ///     Gets the radio formatting value.
        /// </summary>
        /// <returns><b>True</b> if formatting -- not CNT; otherwise, <b>False</b>.</returns>
        private bool GetRadioFormattingValue()
        {
            XElement tmpClinicalNoteModelControl =
                xdoc.Root.XPathSelectElement("./Control[@Name='findClinicalNoteTypes']");
            XElement tmpRadioFormatting = xdoc.Root.XPathSelectElement("./Control[@Name='radioFormatting']");

            // Without both controls the step uses the single fixed formatting model.
            if (tmpClinicalNoteModelControl == null || tmpRadioFormatting == null)
            {
                return true; // if "findClinicalNoteTypes" control doesn't exist or "radioFormatting" not exist, default to 'true'
            }

            string radioFormattingValue = ((string)tmpRadioFormatting.Attribute("Value"))?.ToLower();

            // The comparison is case-insensitive; any other value falls back to the fixed-model
            // mode.
            if (string.IsNullOrEmpty(radioFormattingValue) ||
                (radioFormattingValue != "true" && radioFormattingValue != "false"))
            {
                return true; // if radioFormattingValue is empty or neither 'true' nor 'false', default to 'true'
            }

            return radioFormattingValue == "true";
        }

        /// <summary>
        ///     Gets the formatting model.
        /// </summary>
        /// <param name="formattingModelUid">The formatting model Uid.</param>
        /// <returns>The formatting model.</returns>
        private ViewFindFormattingModelCDA GetFormattingModel(
            Guid formattingModelUid)
        {
            ViewFindFormattingModelCDA tmpViewFindFormattingModelCda =
                ObjectContext.GetObjectFromTable<ViewFindFormattingModelCDA>(
                    formattingModelUid,
                    ObjectContext.LoadRules.AllowUIDLookup);

            if (tmpViewFindFormattingModelCda == null)
            {
                throw new ArgumentException(
                    "The formatting model could not be found " + formattingModelUid);
            }

            return tmpViewFindFormattingModelCda;
        }

        /// <summary>
        ///     Gets the name of the patient.
        /// </summary>
        /// <param name="patientUid">The patient UID.</param>
        /// <returns>The patient name.</returns>
        private string GetPatientName(Guid patientUid)
        {
            Person tmpPerson = ObjectContext.GetObjectFromTable<Person>(
                patientUid,
                ObjectContext.LoadRules.AllowUIDLookup);

            if (tmpPerson == null)
            {
                return "";
            }

            return tmpPerson.FullName;
        }

        /// <summary>
        ///     Gets the name format UID.
        /// </summary>
        /// <returns>Name format UID.</returns>
        private Guid GetNameFormatUid()
        {
            XElement tmpFormattingModelControl =
                xdoc.Root.XPathSelectElement("./Control[@Name='findTextControlNameFormat']");
            string nameFormatGuid = tmpFormattingModelControl == null
                ? null
                : (string)tmpFormattingModelControl.Attribute("Guid");

            if (string.IsNullOrEmpty(nameFormatGuid))
            {
                // A missing name format uses the patient-document default.
                return SystemGuid.NameFormatDefaultPatientDocumentUid;
            }

            try
            {
                Guid tmpNameFormatUid = Guid.Parse(nameFormatGuid);
                return tmpNameFormatUid;
            }
            catch (FormatException)
            {
                // A malformed GUID falls back to the statement default and not the
                // patient-document default.
                return SystemGuid.NameFormatDefaultStatementUid;
            }
        }

        /// <summary>
        ///     Gets the start end date from the timespan
        /// </summary>
        /// <param name="batchProcess">The batch process</param>
        /// <param name="startDate">The start date from the timespan</param>
        /// <param name="endDate">The end date from the timespan</param>
        private void GetStartEndDate(
            BatchProcess batchProcess,
            out NeoDate startDate,
            out NeoDate endDate)
        {
            startDate = null;
            endDate = null;

            // Leaves both dates null when the parameters are absent.
            if (batchProcess == null || string.IsNullOrEmpty(batchProcess.Parameters))
            {
                return;
            }

            XElement tmpTimespanControlElement =
                xdoc.Root.XPathSelectElement("./Control[@Name='findCDATimespan']");

            if (tmpTimespanControlElement == null)
            {
                return;
            }

            Guid offsetUid = XUtil.GetAttributeValue(
                tmpTimespanControlElement,
                "Uid",
                Guid.Empty);

            // A configured timespan list entry takes precedence; the literal StartDate/EndDate
            // attributes are used only when it is missing or has no data.
            ListTimespan tmsp = batchProcess.Context.GetObjectFromTable<ListTimespan>(
                offsetUid,
                ObjectContext.LoadRules.AllowUIDLookup) as ListTimespan;

            if (tmsp != null && !string.IsNullOrEmpty(tmsp.DataXml))
            {
                cyviRix.Framework.Util.TimespanCalculator calc = new cyviRix.Framework.Util.TimespanCalculator(tmsp.DataXml);
                startDate = calc.StartDate;
                endDate = calc.EndDate;
            }
            else
            {
                startDate = XUtil.GetAttributeValue(tmpTimespanControlElement, "StartDate", default(NeoDate));
                endDate = XUtil.GetAttributeValue(tmpTimespanControlElement, "EndDate", default(NeoDate));
            }
        }

        /// <summary>
        ///     Logs an error that occured while processing a BatchProcessDetail.
        /// </summary>
        /// <param name="batchProcessDetail">BatchProcessDetail to set the error on</param>
        /// <param name="summary">The error title</param>
        /// <param name="details">The error details</param>
        /// <exception cref="ArgumentNullException"><i>batchProcessDetail</i> is <b>Null</b>.</exception>
        /// <exception cref="ArgumentNullException"><i>summary</i> is <b>Null</b>.</exception>
        /// <exception cref="ArgumentException"><i>summary</i> is empty.</exception>
        /// <exception cref="ArgumentNullException"><i>details</i> is <b>Null</b>.</exception>
        /// <exception cref="ArgumentException"><i>details</i> is empty.</exception>
        /// <exception cref="ArgumentException">
        ///     <i>batchProcessDetail</i> does not contains a <see cref="BatchProcess" />
        ///     thus there is no Parameters xml to append the error onto.
        /// </exception>
        /// <exception cref="ArgumentException"><i>batchProcess.Parameters</i> has bad xml format.</exception>
        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string summary, string details)
        {
            BatchProcessDetailError.SetError(batchProcessDetail, summary, details);
            // Deselects the item, which excludes it from later processing.
            batchProcessDetail.Selected = false;
        }
    }
}
