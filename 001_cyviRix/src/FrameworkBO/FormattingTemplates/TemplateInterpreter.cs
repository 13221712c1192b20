/*
 * Fills a stored formatting template with data for a root object uid and returns the result as a
 * text control, HTML, RTF, plain text or PDF bytes. The public Interpret overloads set shared
 * instance fields (localContext, ignoreReferTo, processingHeader, header settings and recipient)
 * and then hand off to ProcessTemplate. The header and footer variants instead load the template
 * into a header or footer and fill its embedded fields. The export methods open an ObjectContext,
 * build a control through GetInterpretControl, save it in the requested format and, for single
 * documents, write a record-disclosure audit. Because these settings live in fields, values set by
 * one call on an instance carry into later calls.
 */
#region namespaces
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using FrameworkBO.FormattingTemplates.TXTextControlServices;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.USCDI;
using cyviRix.FrameworkBO.USCDI;
using cyviRix.FrameworkBO.Util;
using FrameworkBO.Util.AttachmentOutput;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using static cyviRix.FrameworkBO.Util.ServerCustomChartPrintDtos;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ListCustomNotePrint;
using static cyviRix.Prm.BusinessObject.ListDrugMonograph;
using static cyviRix.Prm.BusinessObject.ListImmunizationHistoryPrint;
using static cyviRix.Prm.BusinessObject.ListMammoReport;
using static cyviRix.Prm.BusinessObject.ListReimbursementPolicy;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Ionic.Zip;
using Ionic.Zlib;
using Neo.Core;
using TXTextControl;
using TXTextControl.Windows.Forms.DocumentObjectModel;
using Leadtools;
using Leadtools.Codecs;
using Font = System.Drawing.Font;
using System.ServiceModel;
#endregion

namespace FrameworkBO.FormattingTemplates
{
    public partial class TemplateInterpreter
    {
        #region fields / constructors
        public Guid VisitAssessmentFormUid { get; set; } = Guid.Empty;

        /// <summary>
        /// Glyph strings for unchecked and checked boxes, kept as strings so they can be inserted
        /// directly as document text.
        /// </summary>
        private readonly string UNCHECKED = '☐'.ToString();
        private readonly string CHECKED = '☑'.ToString();
        private readonly String HYPERLINK = "hyperlink";
        /// <summary>
        /// Public constant name, so code outside the class can use the same key string.
        /// </summary>
        public const string NewlineBeforeLeadingText = "NewlineBeforeLeadingText";
        private readonly String _dynamicId = "DynamicId";

        public const int DisplaySignatureInkWidth = 384;
        public const int DisplaySignatureInkHeight = 158;

        private const string naviString = "<Navigation ";
        private const string formatString = "<Format ";

        /// <summary>
        /// Counters and limits below are mutable instance state, so one interpreter instance keeps
        /// their values across successive Interpret calls.
        /// </summary>
        private int lastFieldID = 1;
        private int lastTableID = 50;
        private int maxAttachmentAllowed = 1400000;
        private int maxTifAttachmentAllowed = 34000000;
        private int maxPDFAttachmentAllowed = 13000000;
        /// <summary>
        /// maxReferTo starts at -1 and is what the single-section Interpret overload returns, so -1
        /// means nothing updated it during processing.
        /// </summary>
        private int referToCount = -1;
        private int maxReferTo = -1;
        /// <summary>
        /// Defaults to true; the entry points recompute it from whether the control is a server
        /// text control before processing.
        /// </summary>
        private bool ignoreReferTo = true;
        private bool saveFiles = false;
        private IEnumerable<XElement> referToNodes = null;
        /// <summary>
        /// True while a header template is being interpreted and false for body templates; every
        /// entry point sets it before calling ProcessTemplate, because the flag outlives each call.
        /// </summary>
        private bool processingHeader = false;
        private string pageNumberLocation = null;
        private string pageNumberStyle = null;
        private string alternateHeaderRootType = null;
        private bool excludeLogo = false;
        /// <summary>
        /// Object context used for data lookups; most entry points only fill it when it is still
        /// null, so the first context supplied to an instance is kept.
        /// </summary>
        private ObjectContext localContext = null;
        /// <summary>
        /// Field names for the four fax targets, filled by the constructor.
        /// </summary>
        private readonly List<String> faxFieldNames = new List<string>();
        /// <summary>
        /// Field names whose content needs passthru parameters; the constructor seeds it, and
        /// InterpretHeaderFooter adds any field whose layout is Mapped, so the list only grows over
        /// the instance's life.
        /// </summary>
        private readonly List<String> fieldsNeedingParms = new List<string>();
        private readonly IRecordDisclosureAuditCreator recordDisclosureAuditCreator;
        private TXTextControlFormattingService _txTextControlFormattingService;
        private IUSCDI_GenerateTagSectionService _tagService;
        private Guid receipientProviderUid = Guid.Empty;
        private int lastStatement = -1;
        private bool prmImageInitialized = false;
        private RasterCodecs rasterCodecs = null;
        private PrmImage prmImage = null;
        private string embeddedParms = null;
        private string statementBatchXML = null;
        private int nextStatement = 0;
        private XDocument statementBatchDocument = null;
        private XElement currentDerivedXml;
        private UIParameters uiParameters = null;
        protected TemplateParameters tpParameters = null;
        private readonly String _bold = "bold";
        private readonly String _italic = "italic";
        private readonly String _underline = "underline";
        private readonly String _strikethru = "strikethru";

        private HeaderFooterCollection hfs;

        /// <summary>
        /// Readonly, but the four-argument constructor replaces the empty list made by the
        /// parameterless constructor with the caller's list.
        /// </summary>
        private readonly IList<Files> files;

        private RPNOptions userRPNOptions = null;

        /// <summary>
        /// Opening XHTML markup, paired with htmlTrailer; the HTML export methods wrap error text
        /// between the two so a failure still comes back as a displayable page.
        /// </summary>
        private String htmlHeader =
            "<?xml version=\"1.0\" ?><!DOCTYPE html          PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\"" + "\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html " +
            @"xmlns=""http://www.w3.org/1999/xhtml""><head><meta content=""TX151HTM 15.1.303.503"" name=""GENERATOR"" /><title></title></head><body style=" +
            "\"font-family:\'Arial\';font-size:12pt;text-align:left;\"><p style=\"margin-top:0pt;margin-bottom:0pt;\"><span style=\"font-size:10pt;\">";
        private String htmlTrailer = "</span></p></body></html>";
        private bool calledFromOPS = false;

        private bool faxToReferringProvider = false;
        private bool faxToReferralProvider = false;
        private bool faxToPatient = false;
        private bool faxToPrimaryCareProvider = false;

        private Guid generationUid = Guid.Empty;
        private RestrictedPatient restrictedPatientItems = null;
        private bool anyItemsRestricted = false;
        private bool createIndex;
        private bool fromVisitText;

        private Guid assessmentFormUid;
        private int linksLength;
        private Dictionary<string, string> indexRequests = new Dictionary<string, string>();
        private StringBuilder passthruParms = new StringBuilder();
        private int linksOffset = 2;
        private List<int> targetFieldIds = new List<int>();
        private List<string> targetText = new List<string>();
        private List<int> linkLocation = new List<int>();
        private List<string> hyperlinkText = new List<string>();
        private int idOffset = 666;
        private int tableIdOffset = 1110;
        private Color tableBorder = Color.Black;
        private float sizingFactor = 1f;
        private string overrideScale = "100";

        /// <summary>
        /// Every other constructor chains to this one, so the fax names, parameter-needing field
        /// names, services, default TemplateParameters and empty files list always exist before the
        /// other constructors run.
        /// </summary>
        public TemplateInterpreter()
        {
            faxFieldNames.Add("FaxToReferringProvider");
            faxFieldNames.Add("FaxToReferralProvider");
            faxFieldNames.Add("FaxToPatient");
            faxFieldNames.Add("FaxToPrimaryCareProvider");

            fieldsNeedingParms.Add("PatientVitalsFlow");
            fieldsNeedingParms.Add("PatientVitalsFlowMetric");
            fieldsNeedingParms.Add("VisitVitalsFlow");
            fieldsNeedingParms.Add("VisitVitalsFlowMetric");
            fieldsNeedingParms.Add("VitalsFlow");
            fieldsNeedingParms.Add("VitalsFlowMetric");
            fieldsNeedingParms.Add("FilteredMedicationHistory");
            fieldsNeedingParms.Add("VisitFilteredMedicationHistory");
            fieldsNeedingParms.Add("PatientFilteredMedicationHistory");
            fieldsNeedingParms.Add("VisitConfidentialNote");
            recordDisclosureAuditCreator = new RecordDisclosureAuditCreator();
           
            _txTextControlFormattingService =
                new TXTextControlFormattingService();
            _tagService = new USCDI_GenerateTagSectionService(new USCDI_NoteTypeService());
            tpParameters =
                new TemplateParameters(new CustomNoteParameters());
            files = new List<Files>();
        }

        /// <summary>
        /// Keeps the caller's UI parameters on top of the defaults set by the parameterless
        /// constructor.
        /// </summary>
        public TemplateInterpreter(UIParameters uiParameters)
            : this()
        {
            this.uiParameters = uiParameters;
        }

        /// <summary>
        /// Replaces the default TemplateParameters built in the parameterless constructor with the
        /// caller's.
        /// </summary>
        public TemplateInterpreter(TemplateParameters tp)
            : this()
        {
            tpParameters = tp;
        }

        /// <summary>
        /// Chains through the TemplateParameters constructor and then swaps the empty files list
        /// for the supplied one.
        /// </summary>
        public TemplateInterpreter(TemplateParameters tp, IList<Files> files)
            : this(tp)
        {
            this.files = files;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Records whether the call came from OPS and then delegates to the recipient overload with
        /// Guid.Empty as the recipient, so processing runs without a recipient provider.
        /// </summary>
        public void Interpret(ListFormattingTemplate template, Guid uid, ITextControl textControl, bool fromOPS = false, bool removeTagsFields = true)
        {
            calledFromOPS = fromOPS;
            Interpret(template, uid, textControl, Guid.Empty, removeTagsFields);
        }


        /// <summary>
        /// Stores the caller's RPN options for later template processing. The context is only
        /// adopted when the instance has none, so an earlier context wins.
        /// </summary>
        public void Interpret(ListFormattingTemplate template, Guid uid, ITextControl textControl, RPNOptions rpnOptions, ObjectContext inObjectContext, bool fromOPS = false, bool removeTagsFields = true)
        {
            userRPNOptions = rpnOptions;
            calledFromOPS = fromOPS;
            if (inObjectContext != null && localContext == null)
            {
                localContext = inObjectContext;
            }
            Interpret(template, uid, textControl, Guid.Empty, removeTagsFields);
        }

        /// <summary>
        /// Interprets one section, removes empty pages and returns maxReferTo as it stands after
        /// processing; the header/footer collection is also kept in the hfs field.
        /// </summary>
        public int Interpret(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            bool inIgnoreReferTo, ObjectContext inObjectContext, IEnumerable<GenericBusinessObject> subObjects = null,
            HeaderFooterCollection hfs = null)
        {
            this.hfs = hfs;
            InterpretForSingleSection(template, uid, textControl, inIgnoreReferTo, inObjectContext, subObjects, hfs);
            RemoveEmptyPages(textControl);
            return maxReferTo;
        }

        /// <summary>
        /// Server-control or null control means ignoreReferTo becomes true. Unlike the
        /// single-section overload, this path does not call RemoveEmptyPages.
        /// </summary>
        public void InterpretWithHeader(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            ObjectContext objectContext, HeaderFooterCollection hfs)
        {
            this.hfs = hfs;
            // With a null control ignoreReferTo is forced to true.
            ignoreReferTo = textControl != null ? textControl.IsServerTextControl : true;
            processingHeader = false;
            // Unlike most overloads, the supplied context always replaces localContext here.
            localContext = objectContext;
            Section s = ProcessTemplate(template, uid, textControl, null, null, hfs);
        }
        
        private Section InterpretForSingleSection(ListFormattingTemplate template, Guid uid,
            ITextControl textControl,
            bool inIgnoreReferTo, ObjectContext inObjectContext, IEnumerable<GenericBusinessObject> subObjects = null,
            HeaderFooterCollection hfs = null)
        {
            // Non-short-circuit AND: refer-to links are ignored only when the control is a server
            // control (or null) and the caller also asked to ignore them; false from the caller
            // always turns them back on.
            ignoreReferTo = (textControl != null
                ? textControl.IsServerTextControl
                : true) & inIgnoreReferTo;
            processingHeader = false;
            // Always overwrites localContext, even with null.
            localContext = inObjectContext;
            return ProcessTemplate(template, uid, textControl, subObjects, null, hfs);
        }

        /// <summary>
        /// Stores the embedded parameter string in the embeddedParms field before delegating. That
        /// field stays set for later calls on the same instance.
        /// </summary>
        public void Interpret(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            Guid receipientProviderUid, String inEmbeddedParms, bool removeTagsFields = true)
        {
            embeddedParms = inEmbeddedParms;
            Interpret(template, uid, textControl, receipientProviderUid);
        }

        /// <summary>
        /// Main body path: it picks a context, decides refer-to handling, records the recipient,
        /// optionally prepares index requests, processes the template and then strips empty pages.
        /// The whole run is timed under a trace named after the template.
        /// </summary>
        public void Interpret(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            Guid receipientProviderUid, bool removeTagsFields = true)
        {
            using (new PerformanceTrace("Interpret " + (template == null ? "null" : template.Name)))
            {
                // Falls back to the template's own context when no context was supplied earlier.
                if (localContext == null)
                {
                    localContext = template.Context;
                }
                // A null control leaves ignoreReferTo at whatever value an earlier call left it,
                // instead of resetting it.
                ignoreReferTo = textControl != null
                    ? textControl.IsServerTextControl
                    : ignoreReferTo;
                this.receipientProviderUid = receipientProviderUid;
                processingHeader = false;
                // Index requests must be prepared before ProcessTemplate so the template pass can
                // use them.
                if (createIndex)
                {
                    PrepareIndexRequest(template);
                }
                ProcessTemplate(template, uid, textControl, removeTagsFields: removeTagsFields);
                // Runs after all content is placed, because pages only become empty once field
                // processing is done.
                RemoveEmptyPages(textControl);
            }
        }

        /// <summary>
        /// Sets header mode, logo exclusion and page number location and style before
        /// ProcessTemplate, which reads them from the instance fields. An optional section can be
        /// passed to take the header and footer.
        /// </summary>
        public void InterpretHeader(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            String inpageNumberLocation, String inpageNumberStyle,
            bool inExcludeLogo, ObjectContext inObjectContext = null,
            Section sectionForHeaderFooter = null)
        {
            processingHeader = true;
            excludeLogo = inExcludeLogo;
            pageNumberLocation = inpageNumberLocation;
            pageNumberStyle = inpageNumberStyle;
            if (inObjectContext != null && localContext == null)
            {
                localContext = inObjectContext;
            }
            ProcessTemplate(template, uid, textControl, null, sectionForHeaderFooter);
        }

        /// <summary>
        /// Builds one header or footer of the given type straight on the control rather than
        /// through ProcessTemplate. It loads the template RTF into it, groups the embedded fields
        /// by content provider, fills them in one pass and then blanks empty fields and trims
        /// whitespace.
        /// </summary>
        public void InterpretHeaderFooter(ListFormattingTemplate template, Guid uid, ITextControl textControl,
            bool inExcludeLogo, HeaderFooterType headerFooterType, bool removeTagsFields = true)
        {
            if (localContext == null)
            {
                localContext = template.Context;
            }
            processingHeader = true;
            excludeLogo = inExcludeLogo;

            if (!String.IsNullOrEmpty(template.TemplateParameters))
            {
                // This gets the final header = merged on-disk template + parms in template (if there were any)
                // these parms are expected to be embedded fields.
                SetupTemplateParameters((XDocument)template.TemplateParameters.TryParse(), textControl);
            }
            // The header or footer must be added before GetItem can return it for loading.
            textControl.HeadersAndFooters.Add(headerFooterType);
            var h = textControl.HeadersAndFooters.GetItem(headerFooterType);
            // Loads into the header/footer's own selection, so the body text of the control is
            // untouched.
            h.Selection.Load(template.Template, StringStreamType.RichTextFormat);
            // cps holds the content providers looked up or added by uid. passthruParmsBuilders
            // maps a provider uid to the passthru parameter string of its first field that needs
            // parameters.
            var cps = new List<ContentProvider>();
            var passthruParmsBuilders = new Dictionary<string, StringBuilder>();
            foreach (TextField tf in h.TextFields)
            {
                TXTextControlUtil.FieldInfo fieldInfo = new TXTextControlUtil.FieldInfo(tf);
                // Exclude non embedded fields
                // These "[|[" and "[{[" prefixes are used for templated page or record links.
                if (tf.Name.StartsWith("[|[") || tf.Name.StartsWith("[{["))
                    continue;

                // Exclude checkboxes
                if (tf.Name.StartsWith("Checkbox"))
                    continue;

                // Fields whose info carries no content provider uid cannot be filled and are
                // skipped.
                String cpUid = fieldInfo.ContentProvider;
                if (cpUid.Equals(""))
                    continue; // Embedded field with no content prvider?

                String fn = fieldInfo.Name;
                // A Mapped layout marks the field as needing parameters. The name is added to the
                // shared instance list, so it also counts for later templates.
                if (tf.Name.Contains("Layout=\"Mapped\""))
                    fieldsNeedingParms.Add(fn);

                // Fields that share a provider uid reuse one ContentProvider and each adds its
                // name as a template field. This lets one provider serve several fields in a
                // single pass.
                ContentProvider cp = cps.GetOrAdd(cpUid, template.Context);
                cp.AddTemplateField(new List<KeyValuePair<String,String>>() {new KeyValuePair<String,String>(FrameworkBO.Util.DataFormatters.ContentSourceFormatters.ContentSourceFormatterBase.Name, fn)});
                // Only the first parameter-needing field for a provider gets a passthru builder.
                // For example, if two vitals-flow fields share provider X, only the first field's
                // FormatPassthru text is used for X.
                if (fieldsNeedingParms.Contains(fn) && !passthruParmsBuilders.ContainsKey(cpUid))
                {
                    var passthruParmsBuilder = new StringBuilder();
                    passthruParmsBuilder.Append(FormatPassthru(fn, tf.Name));
                    passthruParmsBuilders.Add(cpUid, passthruParmsBuilder);
                }
            }

            // Skips data retrieval when the template has no embedded fields with providers.
            if (cps.Count > 0)
                ProcessFieldsInTemplate(template, uid, textControl, cps, h, passthruParmsBuilders);

            // Both cleanup steps act on the control's whole header and footer collection, not only
            // the header or footer just added.
            BlankOutEmptyFields(textControl, textControl.HeadersAndFooters, removeTagsFields);
            RemoveWhitespace(textControl, textControl.HeadersAndFooters);
        }

        /// <summary>
        /// Same header setup as the other InterpretHeader overload, but it also records an
        /// alternate root object type. That value stays in the instance field after the call.
        /// </summary>
        public void InterpretHeader(ListFormattingTemplate template, string rootObjectType, Guid uid, ITextControl textControl,
            String inpageNumberLocation, String inpageNumberStyle,
            bool inExcludeLogo)
        {
            if (localContext == null)
            {
                localContext = template.Context;
            }
            processingHeader = true;
            excludeLogo = inExcludeLogo;
            alternateHeaderRootType = rootObjectType;
            pageNumberLocation = inpageNumberLocation;
            pageNumberStyle = inpageNumberStyle;
            ProcessTemplate(template, uid, textControl, null);
        }

        public void Interpret(Neo.Core.ObjectContext context, ListFormattingTemplate template, Guid uid,
            ITextControl textControl, Guid receipientProviderUid)
        {
            if (context == null)
            {
                new ArgumentNullException("The context was NULL");
            }
            // Overwrites localContext unconditionally before delegating.
            localContext = context;
            Interpret(template, uid, textControl, receipientProviderUid);
        }

        public object Interpret(ListFormattingTemplate template, Guid uid, TXTextControl.StringStreamType outputFormat)
        {
            return null;
        }

        /// <summary>
        /// Server-side HTML entry for client calls; a null dbContext is rejected with a developer
        /// exception before any work begins.
        /// </summary>
        public String InterpretToHTMLFromClient(IDBContext dbContext, Guid uid, Guid templateUid)
        {
            if (dbContext == null)
            {
                throw new DeveloperException("The dbContext is null. Call from client may not be using SyncTaskManager client. ");
            }
            return this.InterpretToHTML<PrmServerTextControl>(dbContext, uid, templateUid);
        }

        /// <summary>
        /// Never throws: any failure is returned as an HTML page holding the exception message and
        /// stack trace between htmlHeader and htmlTrailer.
        /// </summary>
        public String InterpretToHTML<T>(IDBContext dbContext, Guid uid, Guid templateUid) where T: class, ITextControl
        {
            try
            {
                return InterpretToHtmlThrows<T>(dbContext, uid, templateUid);
            }
            catch (Exception e)
            {
                return htmlHeader + e.Message + e.StackTrace + htmlTrailer;
            }
        }

        /// <summary>
        /// Opens a dedicated object context, builds and fills a control of type T, and saves it as
        /// HTML. The control is disposed before the disclosure audit is written, using the template
        /// returned through the out parameter.
        /// </summary>
        public String InterpretToHtmlThrows<T>(IDBContext dbContext, Guid uid, Guid templateUid)  where T: class, ITextControl
        {
            String result = htmlHeader + "Say what?" + htmlTrailer;
            using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
            {
                ListFormattingTemplate template;
                using (T tc = GetInterpretControl<T>(context, uid, templateUid, out template))
                {
                    tc.Save(out result, StringStreamType.HTMLFormat);
                }
                HandleRecordDisclosureAudit(template, uid, context);
            }

            return result;
        }

        /// <summary>
        /// Never throws; errors come back as the same HTML error page the HTML export uses, not as
        /// RTF.
        /// </summary>
        public String InterpretToRTF<T>(IDBContext dbContext, Guid uid, Guid templateUid) where T: class, ITextControl
        {
            try
            {
                String s = InterpretToRtfThrows<T>(dbContext, uid, templateUid);

                return s;
            }
            catch (Exception e)
            {
                return htmlHeader + e.Message + e.StackTrace + htmlTrailer;
            }
        }

        /// <summary>
        /// Same flow as the HTML variant but saved as rich text. Exceptions propagate to the
        /// caller.
        /// </summary>
        public String InterpretToRtfThrows<T>(IDBContext dbContext, Guid uid, Guid templateUid) where T: class, ITextControl
        {
            String result = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Microsoft Sans Serif;}}\r\n" +
                            "\\viewkind4\\uc1\\pard\\f0\\fs17\r\n";
            using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
            {
                ListFormattingTemplate template;
                using (T tc = GetInterpretControl<T>(context, uid, templateUid, out template))
                {
                    tc.Save(out result, StringStreamType.RichTextFormat);
                }
                HandleRecordDisclosureAudit(template, uid, context);
            }

            return result;
        }


        /// <summary>
        /// Builds PDF output for a statement batch, returning null when no statement XML is found.
        /// Exceptions are rethrown unchanged.
        /// </summary>
        public byte[] CreateStatements<T>(IDBContext dbContext, Guid uid, Guid templateUid,
            DocumentSaveSettings documentSettings,  String statementXml = null) where T: class, ITextControl
        {
            byte[] result = null;

            try
            {
                using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
                {
                    // The batch XML is stored in a field, and the parsed document is too, so the
                    // control-building code can reach the statements.
                    statementBatchXML = GetStatementXml(uid, statementXml, context);

                    if (String.IsNullOrEmpty(statementBatchXML))
                    {
                        return null;
                    }

                    // Optional debug dump of the batch XML, controlled by the saveFiles field.
                    if (saveFiles)
                        SaveToFile(statementBatchXML, "CreateStatements");

                    statementBatchDocument = XDocument.Parse(statementBatchXML);
                    var statements = statementBatchDocument.Root.Elements("Statement");
                    // Each element represents one statement that will print as a dedicated page.
                    if (statements != null && statements.Count() > 0)
                    {
                        // lastStatement is only updated when Statement elements exist. If there
                        // are none and it is still at its initial -1, the loop below never runs
                        // and null is returned.
                        lastStatement = statements.Count();
                    }
                    ListFormattingTemplate template;
                    for (int i = 0; i < lastStatement; i++)
                    {
                        // A fresh control is built for each statement index and disposed after
                        // saving.
                        using (T tc = GetInterpretControl<T>(context, uid, templateUid, out template))
                        {
                            // PDF metadata comes from the caller's settings, with the creation
                            // date defaulting to the current time when none is given.
                            var dss = new TXTextControl.SaveSettings
                            {
                                DocumentTitle = documentSettings.Title,
                                DocumentSubject = documentSettings.Subject,
                                Author = documentSettings.Author,
                                CreationDate = documentSettings.CreationDateTime ?? DateTime.Now
                            };

                            if (documentSettings.Keywords != null)
                            {
                                dss.DocumentKeywords = documentSettings.Keywords;
                            }
                            // Symbol fonts are fixed right before saving so checkbox and other
                            // symbol glyphs render in the PDF.
                            _txTextControlFormattingService.FixSymbolFonts(tc);
                            tc.Save(out result, BinaryStreamType.AdobePDF, dss);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Never throws: failures come back as ASCII bytes of an error element holding the
        /// exception text, so callers must check the bytes before treating them as a PDF.
        /// </summary>
        public byte[] InterpretToPDF<T>(IDBContext dbContext, Guid uid, Guid templateUid, DocumentSaveSettings documentSettings = null, NameValueCollection aofParameters = null) where T: class, ITextControl
        {
            try
            {
                return InterpretToPDFThrows<T>(dbContext, uid, templateUid, documentSettings, aofParameters);
            }
            catch (Exception e)
            {
                return Encoding.ASCII.GetBytes(String.Format("<error>{0}</error>", e));
            }
        }

        /// <summary>
        /// Builds the body, adds the template's header when one is set, optionally adds disclosure
        /// header and footer text, and saves to PDF. The PDF carries metadata only when a title is
        /// supplied.
        /// </summary>
        public byte[] InterpretToPDFThrows<T>(IDBContext dbContext, Guid uid, Guid templateUid,
            DocumentSaveSettings documentSettings, NameValueCollection aofParameters) where T: class, ITextControl
        {
            byte[] result = null;

            using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
            {
                ListFormattingTemplate template;
                using (T tc = GetInterpretControl<T>(context, uid, templateUid, out template))
                {
                    // Template parameters are parsed first so the header uid and page number
                    // settings read below are available.
                    template.ParseTemplateParameters();
                    if (template.HeaderTemplateUid != Guid.Empty)
                    {
                        var h = new ListFormattingTemplateFactory(context).FindObject(template.HeaderTemplateUid);
                        var hUid = uid;
                        // A Patient-rooted header on a Visit-rooted template is fed the visit's
                        // patient uid. For example, visit V belonging to patient P gives a body
                        // from V and a header from P; if the visit is not found, the visit uid is
                        // used.
                        if (h != null && template.RootObjectType == "Visit" && h.RootObjectType == "Patient")
                        {
                            var v = new VisitFactory(context).FindObject(uid);
                            if (v != null)
                                hUid = v.PatientUid;
                        }
                        if (h != null)
                            InterpretHeader(h, hUid, tc, template.PageNumberLocation, template.PageNumberStyle, false);
                    }

                    if (aofParameters != null)
                    {
                        // Disclosure header and footer text is added only for attachment output,
                        // and the formatter is disposed right after use.
                        using (var attachmentOutput =AttachmentFormatterFactory._CreateForNonPdf(aofParameters, tc, true))
                        {
                            attachmentOutput.AddDisclosureHeaderAndFooter();
                        }
                    }

                    // Metadata is written only when a title is present; a missing subject or
                    // author becomes an empty string.
                    if (documentSettings != null && !string.IsNullOrEmpty(documentSettings.Title))
                    {
                        var dss = new TXTextControl.SaveSettings
                        {
                            DocumentTitle = documentSettings.Title,
                            DocumentSubject = string.IsNullOrEmpty(documentSettings.Subject) ? "" : documentSettings.Subject,
                            Author = string.IsNullOrEmpty(documentSettings.Author) ? "" : documentSettings.Author,
                            CreationDate = documentSettings.CreationDateTime ?? DateTime.Now
                        };

                        if (documentSettings.Keywords != null)
                        {
                            dss.DocumentKeywords = documentSettings.Keywords;
                        }
                        _txTextControlFormattingService.FixSymbolFonts(tc);
                        tc.Save(out result, BinaryStreamType.AdobePDF, dss);
                    }
                    else
                    {
                        _txTextControlFormattingService.FixSymbolFonts(tc);
                        tc.Save(out result, BinaryStreamType.AdobePDF);
                    }
                }

                if (aofParameters == null)
                {
                    // Do not create audit if user is attaching to a note or uploading
                    HandleRecordDisclosureAudit(template, uid, context);
                }
            }

            return result;
        }

        /// <summary>
        /// Renders one template for several root objects into a single control and returns one PDF.
        /// Errors are returned as an ASCII error element instead of being thrown.
        /// </summary>
        public byte[] InterpretToPDF<T>(IDBContext dbContext, Guid templateUid, Guid[] uids, NameValueCollection aofParameters=null) where T: class, ITextControl
        {
            byte[] result = null;
            try
            {

                using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
                {
                    using (T tc = GetInterpretControl<T>(context, templateUid, uids, aofParameters, true))
                    {
                        _txTextControlFormattingService.FixSymbolFonts(tc);
                        tc.Save(out result, BinaryStreamType.AdobePDF);
                    }
                }
            }
            catch (Exception e)
            {
                return Encoding.ASCII.GetBytes(String.Format("<error>{0}</error>", e));
            }
            return result;
        }

        /// <summary>
        /// Like the multi-uid overload, but each request names its own template and root object, so
        /// mixed documents end up in one PDF.
        /// </summary>
        public byte[] InterpretToPDF<T>(IDBContext dbContext, IList<FormattingTemplateIdentifier> documentRequests, NameValueCollection aofParameters=null) where T: class, ITextControl
        {
            byte[] result = null;
            try
            {

                using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter"))
                {
                    using (T tc = GetInterpretControl<T>(context, documentRequests, aofParameters, true))
                    {
                        _txTextControlFormattingService.FixSymbolFonts(tc);
                        tc.Save(out result, BinaryStreamType.AdobePDF);
                    }
                }
            }
            catch (Exception e)
            {
                return Encoding.ASCII.GetBytes(String.Format("<error>{0}</error>", e));
            }
            return result;
        }

        /// <summary>
        /// Plain-text export. It writes no disclosure audit, and exceptions propagate.
        /// </summary>
        public String InterpretToText<T>(IDBContext dbContext, Guid uid, Guid templateUid) where T: class, ITextControl
        {
            String result = null;
            using (ObjectContext context = dbContext.GetObjectContext("ServerTemplateInterpreter.InterpretToText"))
            {
                ListFormattingTemplate template;
                using (T tc = GetInterpretControl<T>(context, uid, templateUid, out template))
                {
                    tc.Save(out result, StringStreamType.PlainText);
                }
            }

            return result;
        }


        /// <summary>
        /// Creates a control of type T (it needs a public parameterless constructor at run time)
        /// and appends one generated document per uid into it. The caller owns and must dispose the
        /// returned control; on any failure the control is disposed here and the exception is
        /// rethrown.
        /// </summary>
        protected T GetInterpretControl<T>(ObjectContext context, Guid templateUid, Guid[] uids, NameValueCollection aofParameters,bool removeTagsFields = true) where T : class, ITextControl
        {
            T tc = null;

            try
            {
                tc = Activator.CreateInstance<T>();
                tc.Create();
                // An empty uid list returns the created, blank control.
                if (!uids.Any())
                    return tc;
                // The page height is set before any content is generated into the control.
                tc.PageSize.Height = 1000;
                
                foreach (Guid guid in uids)
                { 
                    GenerateDocumentForTemplateAndRootObject(context, templateUid, guid, tc);
                }
                // Empty pages are removed after all documents are appended, before disclosure text
                // is added.
                RemoveEmptyPages(tc);

                if (aofParameters != null)
                {
                    using (
                        var attachmentOutput = AttachmentFormatterFactory._CreateForNonPdf(aofParameters, tc, true))
                    {
                        attachmentOutput.AddDisclosureHeaderAndFooter();
                    }
                }

                
                return tc;
            }
            catch
            {
                if (tc != null)
                {
                    tc.Dispose();
                }
                throw;
            }
        }


        /// <summary>
        /// Same building steps as the multi-uid overload, but the template and root object come
        /// from each request. Ownership passes to the caller on success, and the control is
        /// disposed on failure.
        /// </summary>
        protected T GetInterpretControl<T>(ObjectContext context, IList<FormattingTemplateIdentifier> documentRequests, NameValueCollection aofParameters, bool removeTagsFields = true) where T : class, ITextControl
        {
            T tc = null;

            try
            {
                tc = Activator.CreateInstance<T>();
                tc.Create();
                // An empty request list returns the blank control.
                if (!documentRequests.Any())
                    return tc;
                tc.PageSize.Height = 1000;
                foreach (var documentRequest in documentRequests)
                {
                    GenerateDocumentForTemplateAndRootObject(context, documentRequest.FormattingTemplateUid, documentRequest.RootObjectUid, tc);
                }
                RemoveEmptyPages(tc);

                if (aofParameters != null)
                {
                    using (var attachmentOutput = AttachmentFormatterFactory._CreateForNonPdf(aofParameters, tc, true))
                    {
                        attachmentOutput.AddDisclosureHeaderAndFooter();
                    }
                }

                return tc;
            }
            catch
            {
                if (tc != null)
                {
                    tc.Dispose();
                }
                throw;
            }
        }
        #endregion
    }
}
