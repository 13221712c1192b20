/*
 * Renders a stored formatting template into a TX Text Control for one root object, either as a
 * body section or as a header with optional page numbering. Rendering loads the template's RTF,
 * collects the template fields into content providers keyed by provider name, and builds
 * per-provider passthrough XML. It then calls each content source and writes the returned XML
 * values into the matching fields with bold, italic, underline and strikeout markup. State such as
 * processingHeader, localContext, page number settings, fieldsNeedingParms and generationUid lives
 * in instance fields, so InterpretHeader must set that state before ProcessTemplate reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TXTextControl;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ChartAccess;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.ApplicationServer.Images;
using Leadtools.Codecs;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;

namespace FrameworkBO.FormattingTemplates
{
	public partial class TemplateInterpreter
	{
		#region Methods

		/// <summary>
		/// Renders the template as a section that starts on a new page and, when the template names
		/// a header template, replaces that section's headers with the rendered header. A Visit
		/// template paired with a Patient header is a cross header: the header is rendered for the
		/// visit's patient rather than for the visit itself.
		/// </summary>
		protected void GenerateDocumentForTemplateAndRootObject(ObjectContext context, Guid formattingTemplateUid, Guid rootObjectUid, ITextControl control)
		{
			ListFormattingTemplate template = new ListFormattingTemplateFactory(context).FindObject(formattingTemplateUid);
			// A missing template is an error rather than an empty result, so callers never get a
			// half-built document.
			if (template == null)
			{
				throw new ApplicationException(string.Format("The template was not found for uid {0}", formattingTemplateUid));
			}

			// Parses the template parameters before anything reads them, including
			// PageNumberLocation and PageNumberStyle, which are passed on to the header below.
			template.ParseTemplateParameters();

			ListFormattingTemplate headerTemplate = null;
			bool crossHeader = false;
			if (template.HeaderTemplateUid != Guid.Empty)
			{
				headerTemplate = new ListFormattingTemplateFactory(context).FindObject(template.HeaderTemplateUid);
				if (headerTemplate != null && template.RootObjectType == "Visit" && headerTemplate.RootObjectType == "Patient")
				{
					crossHeader = true;
				}
			}

			// Everything loaded during rendering goes into a child context that is disposed when
			// this block ends.
			using (ObjectContext innerContext = ObjectContextFactory.CreateChildContext(context, "TemplateInterpreter.GetInterpretControl"))
			{
				Section section = InterpretForSingleSection(template, rootObjectUid, control, false, innerContext);
				section.Format.BreakKind = SectionBreakKind.BeginAtNewPage;

				if (headerTemplate != null)
				{
					// Defaults to the body's root object; only the Visit-to-Patient case swaps in
					// another uid, and it keeps the visit uid if the visit is not found.
					Guid headerTemplateRootObjectReference = rootObjectUid;
					if (crossHeader)
					{
						Visit visit = new VisitFactory(innerContext).FindObject(rootObjectUid);
						if (visit != null)
						{
							headerTemplateRootObjectReference = visit.PatientUid;
						}
					}
					section.HeadersAndFooters.Remove(HeaderFooterType.All);	// The headers have to be removed first, otherwise the new header does not get set.
					InterpretHeader(headerTemplate, headerTemplateRootObjectReference, control, template.PageNumberLocation, template.PageNumberStyle, true, innerContext, section);
				}

				// Clears the shared context field so a later InterpretHeader call takes its own
				// context instead of keeping this one, which the using block is about to dispose.
				localContext = null;
			}
		}

		/// <summary>
		/// Creates a control of type T, renders the template into it and hands it to the caller,
		/// who then owns and must dispose it. On any failure the partly built control is disposed
		/// before the exception is rethrown. Activator.CreateInstance&lt;T&gt; needs a public
		/// parameterless constructor, so a T without one throws here.
		/// </summary>
		protected T GetInterpretControl<T>(ObjectContext context, Guid uid, Guid templateUid, out ListFormattingTemplate template) where T : class, ITextControl
		{
			T control = null;

			try
			{
				template = new ListFormattingTemplateFactory(context).FindObject(templateUid);
				if (template == null)
				{
					throw new ApplicationException("The template was not found for uid " + templateUid.ToString());
				}

				control = Activator.CreateInstance<T>();
				control.Create();

				Interpret(template, uid, control, false, context, null);

				return control;
			}
			catch (Exception)
			{
				if (control != null)
				{
					control.Dispose();
				}

				throw;
			}

		}

		/// <summary>
		/// Records a release-to-patient disclosure audit, but only for Visit templates that qualify
		/// as a clinical summary and only when the visit exists. The creator is the visit's
		/// rendering provider when one is set, otherwise the visit's provider. The audit is saved
		/// at once through context.SaveChanges.
		/// </summary>
		protected void HandleRecordDisclosureAudit(ListFormattingTemplate template, Guid uid, ObjectContext context)
		{
			if (template.RootObjectType != "Visit" || !template.QualifiesAsClinicalSummary)
			{
				return;
			}

			Visit visit = new VisitFactory(context).FindObject(uid);
			if (visit == null)
			{
				return;
			}

			Provider creatorProvider = (visit.RenderingProviderUid != Guid.Empty) ? visit.RenderingProvider : visit.Provider;

			RecordDisclosureAuditCreationData creationData = new RecordDisclosureAuditCreationData(creatorProvider.PersonUid, creatorProvider.Person.Name)
			{
				DisclosureDate = NeoDate.Today,
				PatientUid = visit.PatientUid,
				DisclosedTo = visit.Patient.Person.Name,
				DisclosedToDescription = visit.Patient.Person.Name,
				DisclosureDescription = CreateDisclosureDescription(visit.Patient.Person),
				DisclosureReason = "Released to Patient",
				IsPortal = RecordDisclosureAudit.IsPortals.No,
				DisclosureMethod = RecordDisclosureAudit.DisclosureMethods.PaperPlusPDF,
				DisclosureType = RecordDisclosureAudit.DisclosureTypes.FullMedicalRecord,
				RecipientType = RecordDisclosureAudit.RecipientTypes.PatientorGuardian,
				Status = RecordDisclosureAudit.Statuss.Released,
				RequestedDate = NeoDate.Today,
				DocumentName = template.Name,
				VisitUid = visit.VisitUid,
				DisclosureReasonUid = SystemGuid.ListDisclosureReasonReleasedToPatient,
				DisclosureRecipientUid = visit.PatientUid
			};

			recordDisclosureAuditCreator.CreateAudit(context, creationData);
			context.SaveChanges();
		}

		/// <summary>
		/// Builds one line describing the patient, adding each part only when it is present.
		/// Example: a person with an address and birthdate but no MRN gives "Patient:  &lt;full
		/// name&gt; Address: &lt;address&gt; DOB: &lt;short date&gt;", with two spaces after
		/// "Patient:". A null person gives an empty string, and suffix is appended verbatim when
		/// not empty.
		/// </summary>
		private string CreateDisclosureDescription(Person person, string suffix = null)
		{
			if (person == null)
			{
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder();
			sb.Append("Patient:  " + person.FullName);
			if (person.Address1 != null)
			{
				sb.Append(" Address: " + person.Address1.AddressString);
			}
			if (person.Birthdate != (NeoDate)(DateTime?)null)
			{
				sb.Append(" DOB: " + person.Birthdate.ToShortDateString());
			}
			if (person.PatientPerson != null && person.PatientPerson.MedicalRecordNumber != null)
			{
				sb.Append(" MRN: " + person.PatientPerson.MedicalRecordNumber);
			}
			if (!String.IsNullOrEmpty(suffix))
			{
				sb.Append(suffix);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Stores the header settings in shared fields and then renders the template.
		/// ProcessTemplate and the helpers it calls read processingHeader, pageNumberLocation and
		/// pageNumberStyle, so these assignments must come first. A context passed in is only
		/// adopted when no local context is set yet.
		/// </summary>
		public void InterpretHeader(ListFormattingTemplate template, string rootObjectType, Guid uid, ITextControl textControl, string inpageNumberLocation, string inpageNumberStyle, bool inExcludeLogo, ObjectContext inObjectContext = null)
		{
			processingHeader = true;			// This is used by other methods within this class
			excludeLogo = inExcludeLogo;
			alternateHeaderRootType = rootObjectType;
			pageNumberLocation = inpageNumberLocation;
			pageNumberStyle = inpageNumberStyle;
			if (inObjectContext != null && localContext == null)
			{
				localContext = inObjectContext;
			}

			ProcessTemplate(template, uid, textControl, null);
		}

		#endregion

		#region Properties

		public bool FaxToReferringProvider
		{
			get { return faxToReferringProvider; }
		}

		public bool FaxToReferralProvider
		{
			get { return faxToReferralProvider; }
		}

		public bool FaxToPatient
		{
			get { return faxToPatient; }
		}

		public bool FaxToPrimaryCareProvider
		{
			get { return faxToPrimaryCareProvider; }
		}

		/// <summary>
		/// Returns the uid most recently set by ProcessTemplate, which also stores it in the
		/// control's Tag so the two can be matched.
		/// </summary>
		public Guid Uid
		{
			get { return generationUid; }
		}

		public RestrictedPatient RestrictedPatientItems
		{
			get { return restrictedPatientItems; }
			set { restrictedPatientItems = value; }
		}

		public bool AnyItemsRestricted
		{
			get { return anyItemsRestricted; }
		}
		public bool CreateIndex
		{
			get { return createIndex; }
			set { createIndex = value; }
		}

		public bool FromVisitText
		{
			get { return fromVisitText; }
			set { fromVisitText = value; }
		}
		#endregion

	#region Private Methods
		/// <summary>
		/// Drives one rendering pass. It tags the control, applies template parameters, and
		/// prepares either the header or a new body section, collecting content providers and
		/// passthrough XML. When any providers were found it fills their fields, then blanks empty
		/// fields, strips whitespace and, for headers, resets page numbers. It returns the body
		/// section, or for headers the section that was passed in.
		/// </summary>
		private Section ProcessTemplate(ListFormattingTemplate template, Guid uid, ITextControl textControl, IEnumerable<GenericBusinessObject> subObjects = null, Section sectionForHeaderFooter = null, HeaderFooterCollection hfs = null, bool removeTagsFields = true)
		{
			Section returnSection = null;
			List<ContentProvider> contentProviders = new List<ContentProvider>();
			Dictionary<string, StringBuilder> passthruParms = new Dictionary<string, StringBuilder>();
			HeaderFooter headerTX = null;
			HeaderFooter headerOrFooter = null;
			HeaderFooter footerTX = null;

			// set a unique identifier so our timer can wait for everything to complete and finish processing
			generationUid = Guid.NewGuid();
			textControl.Tag = generationUid;
			
			if (!template.IsDBNullValue("TemplateParameters"))
			{
				SetupTemplateParameters(XUtil.TryParse(template.TemplateParameters, true), textControl);
			}

			HeaderFooterCollection currentHeaderFooterCollection = null;
			if (processingHeader)
			{
				// Renders into the given section's headers when there is one, otherwise into the
				// control's document-wide headers and footers.
				currentHeaderFooterCollection = sectionForHeaderFooter?.HeadersAndFooters ?? textControl.HeadersAndFooters;
				PrepareHeaderSection(currentHeaderFooterCollection, out headerTX, out headerOrFooter, out footerTX, template, contentProviders, passthruParms);
				// Disconnects the new header and footer from the previous section so that this
				// section's header does not carry over into other sections.
				if (sectionForHeaderFooter != null)
				{
					if (headerTX != null)
					{
						headerTX.ConnectedToPrevious = false;
					}
					if (footerTX != null)
					{
						footerTX.ConnectedToPrevious = false;
					}
				}
				returnSection = sectionForHeaderFooter;
			}
			else
			{
				returnSection = PrepareBodySection(template, uid, textControl, contentProviders, passthruParms);
			}
			if (contentProviders.Count > 0)
			{				
				ProcessFieldsInTemplate(template, uid, textControl, contentProviders, headerTX, passthruParms, subObjects, hfs);
			}

			BlankOutEmptyFields(textControl, currentHeaderFooterCollection, removeTagsFields);
			RemoveWhitespace(textControl, currentHeaderFooterCollection);
			if (processingHeader)
			{
				if (pageNumberLocation != null)
				{
					ResetPageNumbers(textControl, headerOrFooter);

				}
			}

			textControl.Select(1, 0); // set the cursor to first position

			// Releases the image codec objects if field processing created them during this pass.
			if (prmImageInitialized)
			{
				rasterCodecs.Dispose();
				prmImage.Dispose();
			}
			return returnSection;
		}
		#region PrepareHeader, PrepareBody, ProcessFieldsInTemplate
		/// <summary>
		/// Adds a header, writes optional page numbering, loads the template RTF after any
		/// numbering text, and registers every content-provider field it finds. pageNumberStyle
		/// must contain the placeholder xxx: with "Page xxx of the report", "Page " goes before the
		/// number field and " of the report" plus a newline goes after it. Without xxx, IndexOf
		/// returns -1 and Substring throws.
		/// </summary>
		private void PrepareHeaderSection(HeaderFooterCollection currentHeaderFooterCollection, out HeaderFooter headerTX, out HeaderFooter headOrFoot, out HeaderFooter footerTX, ListFormattingTemplate template, List<ContentProvider> contentProviders, Dictionary<string, StringBuilder> passthruParms)
		{
			currentHeaderFooterCollection.Add(HeaderFooterType.Header);
			headerTX = currentHeaderFooterCollection.GetItem(HeaderFooterType.Header);
			footerTX = null;
			headOrFoot = null;

			if (pageNumberLocation != null && pageNumberStyle != null)		// Add page numbering where it should go
			{
				footerTX = AddFooter(currentHeaderFooterCollection, pageNumberLocation, pageNumberStyle);

				// Locations starting with "Top" put the number in the header; any other location
				// uses the footer that AddFooter just created. The suffix Center or Right sets the
				// alignment, and any other suffix keeps the default.
				if (pageNumberLocation.StartsWith("Top"))	// Add page numbering to header
				{
					headOrFoot = headerTX;
					headOrFoot.Selection = new Selection();
					headOrFoot.Selection.Text = pageNumberStyle.Substring(0, pageNumberStyle.IndexOf("xxx"));

					// Insert the page number itself
					headOrFoot.PageNumberFields.Add(new PageNumberField(1, NumberFormat.ArabicNumbers));

					// Insert the stuff following page number
					headOrFoot.Selection = new Selection(headOrFoot.Selection.Text.Length, 1);
					headOrFoot.Selection.Text = pageNumberStyle.Substring(pageNumberStyle.IndexOf("xxx") + 3) + "\n";

					headOrFoot.Selection = new Selection(0, headOrFoot.Selection.Text.Length);

					// Apply alignment
					if (pageNumberLocation.EndsWith("Center"))
					{
						headOrFoot.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Center;
					}
					else if (pageNumberLocation.EndsWith("Right"))
					{
						headOrFoot.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Right;
					}
				}
				else // Else the page numbers go in the footer
				{
					headOrFoot = footerTX;
				}
			}

			// Loads the template after any page-number text already in the header, so the
			// numbering line stays above the template content.
			headerTX.Selection = new Selection(headerTX.Selection.Text.Length, 1);
			headerTX.Selection.Load(template.Template, StringStreamType.RichTextFormat);

			// Make the content providers for the template fields
			foreach (TextField tf in headerTX.TextFields)
			{
				TXTextControlUtil.FieldInfo fieldInfo = new TXTextControlUtil.FieldInfo(tf);
				// Names starting with [|[ or [{[, and checkbox fields, are not content-provider
				// fields, so they are skipped.
				if (!tf.Name.StartsWith("[|[") && !tf.Name.StartsWith("[{[") && !tf.Name.StartsWith("Checkbox"))
				{
					string contentProviderName = fieldInfo.ContentProvider;
					if (!string.IsNullOrEmpty(contentProviderName))
					{
						string fieldName = fieldInfo.Name;
						// A field is mapped when its name carries Layout="Mapped". It is then
						// added to the shared fieldsNeedingParms set, which also affects later
						// fields of the same name and later passes.
						bool mapped = tf.Name.Contains("Layout=\"Mapped\"");
						if (mapped)
						{
							fieldsNeedingParms.Add(fieldName);
						}
						ContentProvider ContentProvider = contentProviders.GetOrAdd(contentProviderName, template.Context);
						ContentProvider.AddTemplateField(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(ContentSourceFormatterBase.Name, fieldName) });
						if (fieldsNeedingParms.Contains(fieldName) || mapped)
						{
							// In the header only the first qualifying field of each provider
							// writes passthrough XML; later fields of that provider add nothing.
							// The body loop below appends one entry for every field instead.
							if (!passthruParms.ContainsKey(contentProviderName))
							{
								StringBuilder sb = new StringBuilder();
								sb.Append(FormatPassthru(fieldName, tf.Name));
								passthruParms.Add(contentProviderName, sb);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends a new section at the end of the control and loads the template into it. Child
		/// templates marked with [|[ are inserted first, so the second loop also sees the fields
		/// they bring in and registers them with their content providers.
		/// </summary>
		private Section PrepareBodySection(ListFormattingTemplate template, Guid uid, ITextControl textControl, List<ContentProvider> contentProviders, Dictionary<string, StringBuilder> passthruParms)
		{
			// add a new selection at the end of the currently loaded text
			textControl.Select(textControl.Text.Length, 1);

			Section bodySection = textControl.Sections.AddAndGet(SectionBreakKind.BeginAtNewLine);

			// add the template
			textControl.Select(textControl.Selection.Text.Length, 1);
			textControl.Selection.Load(template.Template, StringStreamType.RichTextFormat);

			// Go through the fields, calling interpret for those that call a template
			// Do the interpretation for each Template step
			foreach (TextField tf in textControl.TextFields)
			{
				// We are putting a start tag that is "[|[" ahead of the name of the child template so that we can identify these chunks of
				// the template as being selection-able sections.
				if (tf.Text.Length > 0 && tf.Text.StartsWith("[|["))
				{
					InsertTemplate(textControl, tf, template, uid);
				}
			}

			// Import the SubTemplate(s) before we import those who actually call a Content Source
			#region Make the Content Sources for the template fields
			foreach (TextField tf in textControl.TextFields)
			{
				if (tf.Name == null || tf.Name.Length < 1)
				{
					// Fields without a name are left alone so that the rest of the template still generates.
				}
				else
				{
					// Fields with empty text are always processed. Otherwise the text must not
					// start with [|[ and the name must not start with [{[ or Checkbox.
					if (tf.Text.Length <= 0 || (!tf.Text.StartsWith("[|[") && !tf.Name.StartsWith("[{[") && !tf.Name.StartsWith("Checkbox")))
					{
						TXTextControlUtil.FieldInfo fieldInfo = new TXTextControlUtil.FieldInfo(tf);

						bool mapped = tf.Name.Contains("Layout=\"Mapped\"");
						if (mapped)
						{
							fieldsNeedingParms.Add(fieldInfo.Name);
						}
						if (!string.IsNullOrEmpty(fieldInfo.ContentProvider))
						{
							ContentProvider ContentProvider = contentProviders.GetOrAdd(fieldInfo.ContentProvider, template.Context);
							List<KeyValuePair<string, string>> fieldParameters = fieldInfo.Parameters != null
								? fieldInfo.Parameters.Attributes().Select(a => new KeyValuePair<string, string>(a.Name.LocalName, a.Value)).ToList()
								: new List<KeyValuePair<string, string>>();
							// Adds the field's own name as the Name parameter unless the field's
							// parameters already supply one. This lets the provider match the
							// returned data to the field.
							if (fieldParameters.All(p => p.Key != ContentSourceFormatterBase.Name))
							{
								fieldParameters.Add(new KeyValuePair<string, string>(ContentSourceFormatterBase.Name, fieldInfo.Name));
							}
							ContentProvider.AddTemplateField(fieldParameters);
							// Custom and Assessment Form providers always get passthrough XML.
							// Other providers get it only for fields in fieldsNeedingParms or for
							// mapped fields.
							bool needsParms = (!fieldInfo.ContentProvider.StartsWith("Custom") && !fieldInfo.ContentProvider.StartsWith("Assessment Form"))
								? fieldsNeedingParms.Contains(fieldInfo.Name)
								: true;
							if (needsParms || mapped)
							{
								if (passthruParms.ContainsKey(fieldInfo.ContentProvider))
								{
									StringBuilder sb;
									if (passthruParms.TryGetValue(fieldInfo.ContentProvider, out sb))
									{
										sb.Append(FormatPassthru(fieldInfo.Name, tf.Name));
									}
								}
								else
								{
									StringBuilder sb = new StringBuilder();
									sb.Append(FormatPassthru(fieldInfo.Name, tf.Name));
									passthruParms.Add(fieldInfo.ContentProvider, sb);
								}
							}
						}
					}
				}

			}
			return bodySection;
			#endregion
		}
		/// <summary>
		/// Collects index requests from the Hyperlink elements of the template parameters. Each
		/// child element with a Name attribute maps that name to its element text, or to an empty
		/// string when UseFirstLine is true. Templates without parameters add nothing.
		/// </summary>
		private void PrepareIndexRequest(ListFormattingTemplate template)
		{
			if (template.TemplateParameters == null)
			{
				return;
			}
			var templateParametersXML = XUtil.TryParse(template.TemplateParameters, true);
			var hyperLinksRoot = templateParametersXML.Elements("Hyperlink");
			foreach (var hyperLinkField in hyperLinksRoot)
			{
				if (hyperLinkField.HasElements)
				{
					foreach (var subElement in hyperLinkField.Elements())
					{
						if (subElement.HasAttribute("Name"))
						{
							if (subElement.GetAttributeValue<bool>("UseFirstLine", false) == false)
							{
								indexRequests.Add(subElement.GetAttributeValue("Name"), subElement.Value);
							}
							else
							{
								indexRequests.Add(subElement.GetAttributeValue("Name"), "");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Gets data from every provider that has a content source, then writes it into that
		/// provider's fields. The passthrough XML for each provider is its collected field entries
		/// plus AssessmentFormUid for AssessmentForm or PatientCase roots when set, plus
		/// RecipientProviderUid unless ignoreReferTo is set. Providers whose name contains "
		/// Derived " take their XML from GetNextDerivedXML instead of calling the source.
		/// </summary>
		private void ProcessFieldsInTemplate(ListFormattingTemplate template, Guid uid, ITextControl textControl, List<ContentProvider> contentProviders, HeaderFooter headerTX, Dictionary<string, StringBuilder> passthruParms, IEnumerable<GenericBusinessObject> subObjects = null, HeaderFooterCollection hfs = null)
		{
			foreach (var CP in contentProviders)
			{
				if (!string.IsNullOrEmpty(CP.ContentSourceAssemblyQualifiedName))
				{
					StringBuilder sb;
					passthruParms.TryGetValue(CP.Name, out sb);
					if (sb == null)
					{
						sb = new StringBuilder();
					}
					if (template.RootObjectType == "AssessmentForm" || template.RootObjectType == "PatientCase")		// Patient case templates are treated like assessment forms
					{
						if (assessmentFormUid != Guid.Empty)
						{
							sb.Append("<AssessmentFormUid>" + assessmentFormUid.ToString() + "</AssessmentFormUid>");
						}
					}
					if (!ignoreReferTo)
					{
						sb.Append("<RecipientProviderUid>" + receipientProviderUid.ToString() + "</RecipientProviderUid>");
					}
					string templateInfo = null;
					if (CP.Name.Contains(" Derived "))
					{
						templateInfo = GetNextDerivedXML(CP.RootObjectType);
					}
					else
					{
						templateInfo = CallContentSource(CP, uid, sb.ToString(), subObjects);
					}
					if (!string.IsNullOrEmpty(templateInfo))
					{
						if (saveFiles)
						{
							SaveToFile(templateInfo, CP.Name);
						}

						// Converts the markup, then strips characters that are not valid in XML
						// (except the selected radio button character) before parsing.
						// XDocument.Parse still throws XmlException if the result is not well
						// formed.
						string cleanTemplateInfo = XmlUtil.RemoveInvalidEncodedXmlChars(XmlUtil.RemoveInvalidXmlChars(ReplaceMarkup(templateInfo), new List<string> {SpecialCharacters.SelectedRadioButton}));
						XDocument xInfo = XDocument.Parse(cleanTemplateInfo);

						// The data sits under an element named after the provider's root object
						// type, or under Default when that type is empty. If that element is
						// missing, the provider's fields are left untouched.
						XElement eInfo = xInfo.Element(CP.RootObjectType != "" ? CP.RootObjectType : "Default");
						if (eInfo != null)
						{
							referToNodes = eInfo.Elements("ReferToProviders");
							if (referToNodes != null && referToNodes.Any())
							{
								// maxReferTo is the number of children in the first
								// ReferToProviders element. When none are present, referToNodes is
								// set to null so later field processing sees no refer-to data.
								maxReferTo = referToNodes.FirstOrDefault().Elements().Count();
							}
							else
							{
								referToNodes = null;
							}

							XElement eFieldDefinition = CP.ContentProviderFieldDefinition;
							IEnumerable<TXTextControlUtil.FieldInfo> fiList;
							if (processingHeader && headerTX != null)
							{
								// A null field collection returns from the whole method, so any
								// providers after this one are not processed either.
								if (headerTX.TextFields == null)
								{
									return;
								}
								fiList = GetFieldInfoList(headerTX.TextFields, eFieldDefinition, CP.Name);
							}
							else
							{
								if (textControl.TextFields == null)
								{
									return;
								}
								fiList = GetFieldInfoList(textControl.TextFields, eFieldDefinition, CP.Name);
							}
							foreach (TXTextControlUtil.FieldInfo fi in fiList)
							{
								ProcessField(fi, eInfo, textControl, template.Context, hfs);
							}
							_txTextControlFormattingService.FixSymbolFonts(textControl);
							if (createIndex)
							{
								BuildIndex(textControl, eInfo, CP.Name);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects the fields that belong to one provider by the prefix "&lt;provider&gt;." in
		/// their name, so provider Vitals matches Vitals.Height but not VitalsHistory.Height. The
		/// query is deferred and runs against the field collection only when the caller iterates
		/// it.
		/// </summary>
		private IEnumerable<TXTextControlUtil.FieldInfo> GetFieldInfoList(TextFieldCollection textFields, XElement eFieldDefinition, string fieldName)
		{
			IEnumerable<TXTextControlUtil.FieldInfo> fiList = textFields.OfType<TextField>()
				.Where(tf => !tf.Name.StartsWith("[|[") && !tf.Name.StartsWith("[{[") && !tf.Name.StartsWith("Checkbox") && tf.Name.StartsWith(fieldName + "."))
				.Select(tf => new TXTextControlUtil.FieldInfo(tf, eFieldDefinition));
			return fiList;
		}
		#endregion

		/// <summary>
		/// Flattens XML into plain text and records formatting spans. Text nodes are decoded with
		/// XmlConvert.DecodeName, and newline elements become "\n". Any other element opens a
		/// MarkUp whose Start and Length use a minus-one offset. Example: for
		/// "ab&lt;b&gt;cd&lt;/b&gt;", sbData has length 2 at the b element, so Start is 1; after
		/// "cd" the length is 4, so Length is 4 - 1 - 1 = 2. Nested elements give nested spans.
		/// </summary>
		private void GetTextAndMarkup(XElement root, List<MarkUp> markups, StringBuilder sbData)
		{
			if (root != null && markups != null && sbData != null)
			{
				foreach (XNode n in root.Nodes())
				{
					XText xText = n as XText;
					if (xText != null)
					{
						sbData.Append(XmlConvert.DecodeName(xText.Value));
					}
					else
					{
						XElement el = n as XElement;
						if (el != null)
						{
							if (string.Compare(el.Name.LocalName, "newline", true) == 0)
							{
								sbData.Append("\n");
							}
							else
							{
								MarkUp markup = new MarkUp() { Start = sbData.Length - 1 };
								markups.Add(markup);
								markup.SetCommand(el.Name.LocalName);
								GetTextAndMarkup(el, markups, sbData);
								markup.Length = sbData.Length - markup.Start - 1;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the field text from an XML-like value and then applies each recorded markup span as
		/// a selection relative to field.Start. XmlConvert.EncodeName escapes characters, and the
		/// encoded carriage-return/line-feed pair is turned back into "\n" before parsing. The
		/// value is wrapped in a data element so that mixed text and markup form one XML root.
		/// </summary>
		protected void SetFieldText(ITextControl textControl, TextField field, string value)
		{
			value = XmlConvert.EncodeName(value);
			value = UnEscapeDralanoXml(value);
			value = value.Replace("_x000D__x000A_", "\n").Replace("<newline/>", "\n");

			XElement xValue = XUtil.TryParse(
				string.Format("<data>{0}</data>", value), true);
			// When parsing fails and debugging is off, xValue stays null. GetTextAndMarkup then
			// adds nothing, and the field is set to empty text.
			if (xValue == null)
			{
				DebugSetFieldText(field, value);
			}

			List<MarkUp> markups = new List<MarkUp>();
			StringBuilder sbData = new StringBuilder();
			GetTextAndMarkup(xValue, markups, sbData);

			field.Text = sbData.ToString();

			foreach (MarkUp markup in markups)
			{
				textControl.Selection = new Selection(field.Start + markup.Start, markup.Length);
				if (markup.Bold)
				{
					textControl.Selection.Bold = true;
				}
				if (markup.Italic)
				{
					textControl.Selection.Italic = true;
				}
				if (markup.Underline != FontUnderlineStyle.None)
				{
					textControl.Selection.Underline = markup.Underline;
				}
				if (markup.Strikeout)
				{
					textControl.Selection.Strikeout = true;
				}
			}
		}

		/// <summary>
		/// Throws when no local context is set. With a context, it throws with the field text and
		/// the unparsable value only when the Debug-FormattingModels product parameter is on;
		/// otherwise it returns and rendering goes on.
		/// </summary>
		private void DebugSetFieldText(TextField field, string value)
		{
			if (localContext == null)
			{
				throw new Exception("Local Context is null, unable to debug");
			}

			bool isOn = ListProductParameter.GetParameterValue<bool>(localContext, "Debug-FormattingModels");

			if (isOn)
			{
				throw new Exception("Unable to parse in xml.\nField: " + field.Text + "\nData: " + value);
			}
		}
	#endregion
	}
}
