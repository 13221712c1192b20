using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Ink=Microsoft.Ink;
using System.Runtime.InteropServices;
using WdFieldKind = Word.WdFieldKind;
using WdUnderline = Word.WdUnderline;
using WdFindWrap = Word.WdFindWrap;
using cyviRix;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.NeoWrapper;
using Neo.Framework;
using Neo.Core;
using cyviRix.Framework;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Util
{
	/// <summary>
	/// This class handles microsoft word task of generating documents, getting data, parsing fields, primers, HL7 conversion...
	/// </summary>
	public partial class DocumentGeneration : IDisposable
	{
		/// <summary>
		/// Document Generation facility for constructing other types of documents
		/// </summary>
		/// <param name="style">Can be Visit or AccountResponsibleParty</param>
		/// <param name="uids">A list of guids consistent with the style as either VisitUid or AccountResponsiblePartyUid</param>
		/// <param name="templateUids">A list of letter models to use as templates for document generation.</param>
		/// <param name="serverContext">Context for data acquisition (including CleintRuntimeContext).</param>
		/// <param name="attachmentTypeUid">Attachment type for the document.</param>
		/// <param name="requestingUserUid">User initiating document generation.</param>
		/// <returns>Number of success generations</returns>
		public int CreateDocuments(
			EnglishTextFormatter.Style style,
			List<Guid> uids,
			List<Guid> templateUids,
			IContext serverContext,
			Guid attachmentTypeUid,
			Guid requestingUserUid)
		{
			// Stays set for every later call on this instance.
			this.selectedAttachmentTypeUid = attachmentTypeUid;
			return this.CreateDocuments(style, uids, templateUids, serverContext, requestingUserUid);
		}

		/// <summary>
		/// To Create the documents from the template only with selected attachment type
		/// </summary>
		/// <param name="style">Any of the date requesting models</param>
		/// <param name="uids">list of uids depends on the Time range option</param>
		/// <param name="templateUids">Attached letter models</param>
		/// <param name="serverContext">Server Context for retrieving the Server info</param>
		/// <param name="requestingUserUid">User who initiated the generation</param>
		/// <returns>Success count</returns>
		public int CreateDocuments(
			EnglishTextFormatter.Style style,
			List<Guid> uids,
			List<Guid> templateUids,
			IContext serverContext,
			Guid requestingUserUid)
		{
			// OCBelongsToMe makes Dispose release this context.
			holdServerContext = serverContext;
			objectContext = ObjectContextFactory.CreateDefaultObjectContext(serverContext, null);
			OCBelongsToMe = true;
			int cnt = 0;
			foreach (Guid targetUid in uids)
			{
				// Only the uid matching the style is set; the others keep what earlier calls left.
				// CreateLetterAttachment files the document on the first non-empty of account
				// responsible party, visit, appointment and patient.
				switch (style)
				{
					case EnglishTextFormatter.Style.AccountResponsible:
						accountResponsiblePartyUid = targetUid;
						break;
					case EnglishTextFormatter.Style.Visit:
						visitUid = targetUid;
						break;
					case EnglishTextFormatter.Style.Patient:
						patientUid = targetUid;
						break;
					case EnglishTextFormatter.Style.Appointment:
						appointmentUid = targetUid;
						break;
				}

				// serverContext must be a PRMServerContext or a PRMServerPairContext. Any other
				// type throws InvalidCastException, and null throws NullReferenceException.
				PRMServerContext psContext = serverContext as PRMServerContext;
				if (psContext == null)
					psContext = ((PRMServerPairContext)serverContext).Server;

				string xmlText = (string)SyncTaskManagerClient.StartSyncTask(psContext, typeof(EnglishTextFormatter),
					new object[] {style, targetUid, requestingUserUid});

				// A null result skips the target without counting it.
				if (xmlText != null)
				{
					// The formatter returns its markup escaped, so these replacements must run
					// before parsing; after LoadXml they would be literal text. Newlines become
					// real line breaks, later turned into \par in RTF, and pre wrappers are
					// dropped.
					xmlText = xmlText.Replace("&lt;newline/&gt;", "\n");
					xmlText = xmlText.Replace("&lt;tab/&gt;", "\t");
					xmlText = xmlText.Replace("&lt;pre&gt;", "");
					xmlText = xmlText.Replace("&lt;/pre&gt;", "");
					if (saveXmlFile)
					{
						SaveToFile(xmlText);
					}
					dataDoc = new XmlDocument();
					try
					{
						dataDoc.LoadXml(xmlText);
					}
					catch (XmlException ex)
					{
						// On a parse error the text is written out whatever saveXmlFile says, so
						// the failing input can be inspected.
						SaveToFile(xmlText);
						throw new ApplicationException("XML Exception reading text.  See 'Documents and Settings\\All Users\\Application Data\\cyviRix'", ex);
					}

					foreach (Guid templateUid in templateUids)
					{
						// Change illegal OS character in name to underscore from this list
						char[] Illegals = Path.GetInvalidFileNameChars();
						string uidName = templateUid.ToString();
						for (int i = 0; i < Illegals.Length; i++)
							uidName = uidName.Replace(Illegals[i], '_');
						fileNamePrefix = uidName;

						// Output names start with the temp path and the template uid; the rest of
						// the name is added when the file is saved.
						newDocNameRoot = Path.GetTempPath() + fileNamePrefix;
						// Reset per template so ReferTo processing starts at the first provider.
						referToCount = 0;
						LocateAndFormatAttachment(templateUid);

						// patientUid is set here only by the Patient style, or from an appointment
						// in CreateLetterAttachment. Other targets log whatever value it holds.
						Auditing.WriteAudit("Document Generated: " + fileNamePrefix, "printrpt", patientUid);
						// Counts template renders, not targets. Two targets and three templates
						// give 6, including templates whose letter model is not found.
						cnt++;
					}
				}
			}
			return cnt;
		}

		/// <summary>
		/// To create the documents from collection letter model
		/// </summary>
		/// <param name="style">AccountResponsible</param>
		/// <param name="uids">uids</param>
		/// <param name="templateUids">Attached collection letter models</param>
		/// <param name="targetDirectory">Directory receiving the generated documents</param>
		/// <param name="serverContext">Server context</param>
		/// <param name="inDBContext">Database context used when no server context is given</param>
		public void CreateDocuments(
			EnglishTextFormatter.Style style,
			List<Guid> uids,
			List<Guid> templateUids,
			string targetDirectory,
			IContext serverContext,
			IDBContext inDBContext)
		{
			holdServerContext = serverContext;
			keepWordDark = true;
			// Without a server context, inDBContext must be supplied; it provides both the object
			// context and the in-process formatter.
			if (serverContext == null)
			{
				objectContext = inDBContext.GetObjectContext(this.GetType().ToString(), true, null);
				OCBelongsToMe = true;
			}
			else
			{
				objectContext = ObjectContextFactory.CreateDefaultObjectContext(serverContext, null);
				OCBelongsToMe = true;
			}

			// Other styles do nothing beyond creating the object context.
			if (style == EnglishTextFormatter.Style.AccountResponsible)
			{
				foreach (Guid targetUid in uids)
				{
					accountResponsiblePartyUid = targetUid;
					string xmlText;

					if (serverContext == null)
					{
						// Runs the formatter in-process; like the remote call below, no requesting
						// user is passed.
						using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())
						{
							compositionRoot.Initialize(inDBContext);
							EnglishTextFormatter eng = compositionRoot.GetService<EnglishTextFormatter>();
							xmlText = (string)eng.Start(inDBContext, new object[] {EnglishTextFormatter.Style.AccountResponsible, targetUid});
						}
					}
					else
					{
						PRMServerContext psContext = serverContext as PRMServerContext;
						if (psContext == null)
							psContext = ((PRMServerPairContext)serverContext).Server;

						xmlText = (string)SyncTaskManagerClient.StartSyncTask(psContext, typeof(EnglishTextFormatter),
							new object[] {EnglishTextFormatter.Style.AccountResponsible, targetUid});
					}

					xmlText = xmlText.Replace("&lt;newline/&gt;", "\n");
					xmlText = xmlText.Replace("&lt;tab/&gt;", "\t");
					xmlText = xmlText.Replace("&lt;pre&gt;", "");
					xmlText = xmlText.Replace("&lt;/pre&gt;", "");

					if (saveXmlFile)
					{
						SaveToFile(xmlText);
					}

					dataDoc = new XmlDocument();
					try
					{
						dataDoc.LoadXml(xmlText);
					}
					catch (XmlException ex)
					{
						SaveToFile(xmlText);
						throw new ApplicationException("XML Exception reading text.  See 'Documents and Settings\\All Users\\Application Data\\cyviRix'", ex);
					}

					foreach (Guid templateUid in templateUids)
					{
						// Every collection letter in the directory shares this prefix.
						fileNamePrefix = "CollectionLetter";

						newDocNameRoot = targetDirectory;
						// Only a trailing "//" is detected, so "C:\Letters" and "C:\Letters\" both
						// get "//CollectionLetter" appended.
						if (targetDirectory.EndsWith("//"))
							newDocNameRoot = targetDirectory + fileNamePrefix;
						else
							newDocNameRoot = targetDirectory + "//" + fileNamePrefix;
						referToCount = 0;
						LocateAndFormatAttachment(templateUid);

						// No patient applies here, so the audit uses Guid.Empty.
						Auditing.WriteAudit("Collection Letter Generated: " + targetUid.ToString(), "printrpt", System.Guid.Empty);
					}
				}
				// Word is quit once after all targets and templates, discarding unsaved changes.
				// Nulling the field lets InitWord start a fresh instance next time.
				if (wordApplication != null)
				{
					object saveChanges = false;
					saveChanges = false;
					wordApplication.Quit(ref saveChanges, ref oMissing, ref oMissing);
					wordApplication = null;
				}
			}
		}

		/// <summary>
		/// Data Acquisition and Document Generation from one or more models.
		/// </summary>
		/// <param name="guids">List of VisitUids.</param>
		/// <param name="inVisitUid">Visit of the departure.</param>
		/// <param name="name">Ultimate file name of the document.</param>
		/// <param name="serverContext">Context for data acquisition.</param>
		/// <param name="attachmentTypeUid">Generated Attachment Type/Library Assigned.</param>
		/// <param name="requestingUserUid">User who requested the action.</param>
		public void CreateDocuments(Guid[] guids, Guid inVisitUid, string name, IContext serverContext, Guid attachmentTypeUid, Guid requestingUserUid)
		{
			selectedAttachmentTypeUid = attachmentTypeUid;
			CreateDocuments(guids, inVisitUid, name, serverContext, requestingUserUid);
		}

		/// <summary>
		/// Data Acquisition and Document Generation from one or more models.
		/// </summary>
		/// <param name="guids">List of VisitUids.</param>
		/// <param name="inVisitUid">Visit of the departure.</param>
		/// <param name="name">Ultimate file name of the document.</param>
		/// <param name="serverContext">Context for data acquisition.</param>
		/// <param name="requestingUserUid">User who requested the action.</param>
		public void CreateDocuments(Guid[] guids, Guid inVisitUid, string name, IContext serverContext, Guid requestingUserUid)
		{
			// An empty list returns before any data is fetched.
			if (guids.Length < 1)
				return;

			holdServerContext = serverContext;

			// Turns on per-provider rendering for every model; it stays on for this instance.
			processReferTo = true;
			PRMServerContext psContext = serverContext as PRMServerContext;
			if (psContext == null)
				psContext = ((PRMServerPairContext)serverContext).Server;

			// Data is fetched once for the visit and shared by all models. CreateDocument finds
			// dataDoc loaded and skips its own fetch.
			string xmlText = (string)SyncTaskManagerClient.StartSyncTask(psContext, typeof(EnglishTextFormatter),
				new object[] {EnglishTextFormatter.Style.Visit, inVisitUid, requestingUserUid});
			xmlText = xmlText.Replace("&lt;newline/&gt;", "\n");
			xmlText = xmlText.Replace("&lt;tab/&gt;", "\t");
			xmlText = xmlText.Replace("&lt;pre&gt;", "");
			xmlText = xmlText.Replace("&lt;/pre&gt;", "");
			if (saveXmlFile)
			{
				SaveToFile(xmlText);
			}

			dataDoc = new XmlDocument();
			try
			{
				dataDoc.LoadXml(xmlText);
			}
			catch (XmlException ex)
			{
				SaveToFile(xmlText);
				throw new ApplicationException("XML Exception reading text.  See 'Documents and Settings\\All Users\\Application Data\\cyviRix'", ex);
			}

			foreach (Guid g in guids)
			{
				// A null object context makes each model create its own.
				CreateDocument(g, inVisitUid, name, serverContext, null);
			}
		}

		/// <summary>
		/// Data Acquisition and Document Generation from a single model.
		/// </summary>
		/// <param name="inModelUid">Model to render.</param>
		/// <param name="inVisitUid">Visit of the departure.</param>
		/// <param name="name">Ultimate file name of the document.  Does not contain a .doc extension.</param>
		/// <param name="serverContext">Context for data acquisition.</param>
		/// <param name="inObjectContext">Prior Object Context or null.</param>
		private void CreateDocument(Guid inModelUid, Guid inVisitUid, string name, IContext serverContext, ObjectContext inObjectContext)
		{
			// Empty model uids are skipped silently.
			if (inModelUid.Equals(Guid.Empty))
				return;			//get outta here

			letterModelUid = inModelUid;
			visitUid = inVisitUid;

			if (inObjectContext == null)
			{
				objectContext = ObjectContextFactory.CreateDefaultObjectContext(serverContext, null);
				OCBelongsToMe = true;
			}
			else
			{
				objectContext = inObjectContext;
				OCBelongsToMe = false;
			}

			// dataDoc is kept between calls, so data this instance already loaded is reused even
			// for a different visit.
			if (dataDoc == null)
			{
				PRMServerContext psContext = serverContext as PRMServerContext;
				if (psContext == null)
					psContext = ((PRMServerPairContext)serverContext).Server;

				string xmlText = (string)SyncTaskManagerClient.StartSyncTask(psContext, typeof(EnglishTextFormatter),
					new object[] {EnglishTextFormatter.Style.Visit, visitUid});
				xmlText = xmlText.Replace("&lt;newline/&gt;", "\n");
				xmlText = xmlText.Replace("&lt;tab/&gt;", "\t");
				xmlText = xmlText.Replace("&lt;pre&gt;", "");
				xmlText = xmlText.Replace("&lt;/pre&gt;", "");
				if (saveXmlFile)
				{
					SaveToFile(xmlText);
				}

				dataDoc = new XmlDocument();
				try
				{
					dataDoc.LoadXml(xmlText);
				}
				catch (XmlException ex)
				{
					SaveToFile(xmlText);
					throw new ApplicationException("XML Exception reading text.  See 'Documents and Settings\\All Users\\Application Data\\cyviRix'", ex);
				}
			}

			// Change illegal OS character in name to underscore from this list
			char[] Illegals = Path.GetInvalidFileNameChars();
			// name may hold characters not allowed in file names; each becomes '_', so "A/B: C"
			// becomes "A_B_ C".
			string uidName = name;
			for (int i = 0; i < Illegals.Length;i++)
				uidName = uidName.Replace(Illegals[i], '_');
			fileNamePrefix = uidName;

			newDocNameRoot = Path.GetTempPath() + fileNamePrefix;
			referToCount = 0;
			LocateAndFormatAttachment(inModelUid);

			Auditing.WriteAudit("Document Generated: " + fileNamePrefix, "printrpt", patientUid);
		}

		/// <summary>
		/// Goes to an AttachmentFactory and looks for the first attachment related to the Model (disregards any others).
		/// </summary>
		/// <param name="inModelUid">Model to render.</param>
		private void LocateAndFormatAttachment(Guid inModelUid)
		{
			ListLetterModelFactory lmf = new ListLetterModelFactory(objectContext);
			ListLetterModel lm = lmf.FindObject(inModelUid);
			if (lm != null)
			{
				if (lm.AttachmentGroup != null)
				{
					Attachment attachment = null;
					AttachmentFactory af = new AttachmentFactory(objectContext);
					IEntityObjectList<Attachment> attList = af.Find("AttachmentGroupUid = {0}", lm.AttachmentGroup.AttachmentGroupUid);
					// Only the first attachment returned by Find is used.
					if (attList.Count > 0)
						attachment = attList[0];									//only interested in first one found

					// Without an attachment, templateName and modelIsRTF keep the values from the
					// previous model and formatting still runs.
					if (attachment != null)
					{
						RawAttachmentFactory raf = new RawAttachmentFactory(objectContext);
						RawAttachment ra = raf.FindObject(attachment.AttachmentUid);
						// The temp name is the temp path, the current millisecond (0 to 999) and
						// the stored file name, e.g. "<temp>\457Letter.doc". DeleteFileList
						// removes such copies when the name starts with three digits.
						templateName = Path.GetTempPath() + DateTime.Now.Millisecond.ToString() + attachment.FileName;			// create a temporary file
						SetContent((string)templateName, ra.AttachmentContent);					// open that file

						// Compared case-insensitively; any type other than ".rtf" is treated as a
						// Word document.
						if (attachment.AttachmentContentType.ToLower() == ".rtf")				// for word - open that file to see if it is rtf
							modelIsRTF = true;
						else
							modelIsRTF = false;
					}
				}
				if (processReferTo)
				{
					// referToNodes is loaded once per instance, from the first data document that
					// reaches here, and is reused for later models.
					if (referToNodes == null)
					{
						referToNodes = dataDoc.SelectNodes("//VisitData/Visit/ReferToProviders/ReferToProvider");
					}
					// Without providers the model renders once.
					if (referToNodes == null || referToNodes.Count == 0)
					{
						FormatDocument(lm.Name, inModelUid);
						return;
					}
					else
					{
						bool doFormat = true;
						// The single & evaluates both operands on every pass. Rendering repeats
						// once per ReferToProvider node until FormatDocument returns false, and
						// referToCount picks the node that ProcessField reads.
						while (referToCount < referToNodes.Count & doFormat)
						{
							doFormat = FormatDocument(lm.Name, inModelUid);
							referToCount++;
						}
						return;
					}
				}
				else
				{
					FormatDocument(lm.Name, inModelUid);
				}
			}
		}

		private Guid letterModelUid = Guid.Empty, visitUid = Guid.Empty, patientUid = Guid.Empty, appointmentUid = Guid.Empty, accountResponsiblePartyUid = Guid.Empty;
		/// <summary>
		/// Default type; the overloads taking attachmentTypeUid replace it for the life of the
		/// instance.
		/// </summary>
		private Guid selectedAttachmentTypeUid = SystemGuid.AttachmentTypeGeneratedDocument; // The attachment type used for generated doc library.

		private XmlDocument dataDoc = null;
		private XmlNodeList referToNodes = null;

		private Word.Application wordApplication = null;
		private Word._Document wrdDoc = null;
		private ObjectContext objectContext = null;
		private IContext holdServerContext;
		private bool OCBelongsToMe = false;
		private string fileNamePrefix = null;

		private object templateName = null, newDocName = null;
		private string newDocNameRoot = null;
		private bool saveXmlFile = false;
		private bool keepWordDark = false;
		private bool processReferTo = false;
		private bool faxToReferringProviderWA = false;
		private bool faxToReferralProviderWA = false;
		private bool faxToPatientWA = false;
		private bool faxToPrimaryCareProviderWA = false;

		private List<string> faxToReferringProviderAttachments = new List<string>();
		private List<string> faxToReferralProviderAttachments = new List<string>();
		private List<string> faxToPatientAttachments = new List<string>();
		private List<string> faxToPrimaryCareProviderAttachments = new List<string>();
		private int referToCount = 0;
		private bool modelIsRTF = false;

		private object oMissing = System.Reflection.Missing.Value;

		/// <summary>
		/// Maps a Word document FullName to the Guid of its attachment, for SavingTheDocument.
		/// </summary>
		private Hashtable currentFileNames = new Hashtable();
		#region rtf constants

		private string RTF_IMAGE_POST = "}";
		private const int MM_TEXT = 1;
		private const int MM_LOMETRIC = 2;
		private const int MM_HIMETRIC = 3;
		private const int MM_LOENGLISH = 4;
		private const int MM_HIENGLISH = 5;
		private const int MM_TWIPS = 6;
		private const int MM_ISOTROPIC = 7;
		private const int MM_ANISOTROPIC = 8;
		private const string FF_UNKNOWN = "UNKNOWN";
		private enum EmfToWmfBitsFlags
		{
			EmfToWmfBitsFlagsDefault = 0x00000000,
			EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
			EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
			EmfToWmfBitsFlagsNoXORClip = 0x00000004
		}
		/// <summary>
		/// Converts an enhanced metafile handle to WMF bytes for GetRtfImage.
		/// </summary>
		[DllImport("gdiplus.dll")]
		private static extern uint GdipEmfToWmfBits(
			IntPtr _hEmf,
			uint _bufferSize,
			byte[] _buffer,
			int _mappingMode,
			EmfToWmfBitsFlags _flags
			);

		/// <summary>
		/// Hundredths of a millimetre and twips per inch, used for RTF picture sizes.
		/// </summary>
		private const int HMM_PER_INCH = 2540;
		private const int TWIPS_PER_INCH = 1440;
		private const string RTF_DOCUMENT_PRE = "\\viewkind4\\uc1\\pard\\cf1\\f0\\fs20";
		private const string RTF_DOCUMENT_POST = "\\cf0\\fs17}";
		#endregion

		/// <summary>
		/// Markup formats that can be applied to the active Word document.
		/// </summary>
		private enum FormattingType
		{
			/// <summary>
			/// Each value except RtfInkStream maps to one markup tag pair in PerformFormatting.
			/// </summary>
			RtfInkStream = 0,
			Bold = 1,
			StrikeThrough = 2,
			Underline = 3,
			Italic = 4
		}

		//***************
		//* constructor()
		//***************
		/// <summary>
		/// Constructor
		/// </summary>
		public DocumentGeneration()
		{
		}

		/// <summary>
		/// Remove cyviRix created temp doc files from the users temp directory.
		/// </summary>
		public static void DeleteTempFiles()
		{
			System.IO.DirectoryInfo tempDir = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath());
			if (tempDir.Exists)
			{
				System.IO.FileInfo[] files = tempDir.GetFiles("*.doc");
				DeleteFileList(files);
				files = tempDir.GetFiles("*.rtf");
				DeleteFileList(files);
			}						
		}

		private static void DeleteFileList(System.IO.FileInfo[] fileList)
		{
			foreach (System.IO.FileInfo file in fileList)
			{
				// Drops the four-character extension, ".doc" or ".rtf".
				string documentName = file.Name.Substring(0, file.Name.Length - 4);

				// Shorter names are skipped, which also keeps the index checks below in range.
				if (documentName.Length >= 4)
				{
					// Deletes only names of two shapes: containing ", " and ending in a digit, or
					// starting with three digits like the millisecond-prefixed template copies.
					if ((char.IsDigit(documentName[documentName.Length - 1]) && documentName.Contains(", "))
						|| (char.IsDigit(documentName[0]) && char.IsDigit(documentName[1]) && char.IsDigit(documentName[2])))

					{
						try
						{
							// Refresh re-reads the file state, and Normal attributes let read-only
							// files be deleted. IO errors, such as a file Word still holds open,
							// skip that file.
							file.Refresh();
							if (file.Exists)
							{
								file.Attributes = FileAttributes.Normal;
								file.Delete();
							}
						}
						catch (IOException)
						{
						} //squelch IO exceptions
					}
				}
			}
		}

		/// <summary>
		/// Cleanup (if required).
		/// </summary>
		public void Dispose()
		{
			// Only a context this instance created is disposed; one passed in belongs to the
			// caller.
			if (objectContext != null && OCBelongsToMe)
			{
				objectContext.Dispose();
			}
		}

		/// <summary>
		/// Fax lists collect entries across every document this instance generates; each entry is
		/// "modelUid;attachmentUid".
		/// </summary>
		public List<string> FaxToReferringProviderAttachments
		{
			get
			{
				return faxToReferringProviderAttachments;
			}
		}
		public List<string> FaxToReferralProviderAttachments
		{
			get
			{
				return faxToReferralProviderAttachments;
			}
		}
		public List<string> FaxToPatientAttachments
		{
			get
			{
				return faxToPatientAttachments;
			}
		}
		public List<string> FaxToPrimaryCareProviderAttachments
		{
			get
			{
				return faxToPrimaryCareProviderAttachments;
			}
		}

		/// <summary>
		/// Renders the model in templateName into newDocName and attaches it: an RTF model through
		/// FormatRTFDocument, any other through Word (its fields filled and locked, the markup tags
		/// and ink turned into formatting), noting the attachment for the fax lists its fax fields name.
		/// </summary>
		/// <param name="nameModifier">Name of the letter model.</param>
		/// <param name="inModelUid">Model being rendered.</param>
		/// <returns>true while the model is to be rendered again for the next refer-to provider.</returns>
		private bool FormatDocument(string nameModifier, Guid inModelUid)
		{
			if (modelIsRTF)
				return FormatRTFDocument(nameModifier, inModelUid);
			if (!InitWord())
				return false;

			faxToReferringProviderWA = faxToReferralProviderWA = faxToPatientWA = faxToPrimaryCareProviderWA = false;
			object readOnly = false;
			wrdDoc = wordApplication.Documents.Open(ref templateName, ref oMissing, ref readOnly, ref oMissing);
			foreach (Word.Field field in wrdDoc.Fields)
				ProcessField(field, true);
			foreach (FormattingType type in Enum.GetValues(typeof(FormattingType)))
				PerformFormatting(type);

			wrdDoc.SaveAs(ref newDocName, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
			object saveChanges = false;
			wrdDoc.Close(ref saveChanges, ref oMissing, ref oMissing);
			wrdDoc = null;

			Guid attachmentUID = CreateLetterAttachment((string)newDocName, nameModifier);
			if (faxToReferringProviderWA)
				faxToReferringProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToReferralProviderWA)
				faxToReferralProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToPatientWA)
				faxToPatientAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToPrimaryCareProviderWA)
				faxToPrimaryCareProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			return processReferTo;
		}

		/// <summary>
		/// An RTF version of method FormatDocument
		/// </summary>
		/// <param name="nameModifier">Name of the letter model.</param>
		/// <param name="inModelUid">Model being rendered.</param>
		/// <returns>false</returns>
		//***************************
		//* FormatRTFDocument ()
		//***************************
		private bool FormatRTFDocument(string nameModifier, Guid inModelUid)
		{
			// Never changes, so this method always returns false.
			bool processCaseStatement = false;
			bool faxToReferringProvider = false;
			bool faxToReferralProvider = false;
			bool faxToPatient = false;
			bool faxToPrimaryCareProvider = false;

			// templateName must name the template and newDocName the output file before this runs.
			StreamReader sr = new StreamReader((string)templateName);
			string inStr = sr.ReadToEnd();
			sr.Close();
			StreamWriter sw = new StreamWriter((string)newDocName);

			// Each field result group starts with "{\fldrslt {". A match at index 0 ends the loop
			// the same way as no match.
			int thisPos = inStr.IndexOf("{\\fldrslt {");
			int fieldStart = 0;
			int fieldCount = 0;
			Guid attachmentUID;

			//begin processing the newfile
			while (thisPos > 0)
			{
				sw.Write(inStr.Substring(fieldStart, thisPos - fieldStart));
				int offset = inStr.IndexOf(@"\'ab", thisPos);
				int end = offset < 0 ? -1 : inStr.IndexOf(@"\'bb", offset);
				int final = end < 0 ? -1 : inStr.IndexOf("}", end);
				if (offset < 0 || end < 0 || final < 0)
				{
					fieldStart = thisPos;
					break;
				}

				fieldCount++;
				// end is moved past the four-character \'bb escape, so the name lies between
				// offset + 4 and end - 4. Example: « at 100 and » at 120 give end 124 and
				// Substring(104, 16), the characters 104 to 119.
				end = end + 4;
				string field = GetRealFieldName(IsolateFieldName(inStr.Substring(offset + 4, end - offset - 8)));

				if (!ValidFieldName(field))
					throw new System.ApplicationException("The template contains an error:  '" + field + "' is an invalid field name.  Correct your template and retry.");

				// Fax markers, and fields with no data below, are replaced by an empty "{\fldrslt
				// " group. final++ skips the inner group's closing brace. The brace that closed
				// the original fldrslt group still follows in the template, so braces stay
				// balanced and the field shows nothing.
				if (field == "FaxToReferringProvider")
				{
					faxToReferringProvider = true;
					sw.Write("{\\fldrslt ");
					final++;
				}
				else if (field == "FaxToReferralProvider")
				{
					faxToReferralProvider = true;
					sw.Write("{\\fldrslt ");
					final++;
				}
				else if (field == "FaxToPatient")
				{
					faxToPatient = true;
					sw.Write("{\\fldrslt ");
					final++;
				}
				else if (field == "FaxToPrimaryCareProvider")
				{
					faxToPrimaryCareProvider = true;
					sw.Write("{\\fldrslt ");
					final++;
				}
				else
				{
					string xpath;
					// History fields are searched under Visit; others take the first match
					// anywhere in the data.
					if (field.EndsWith("History"))
						xpath = "//VisitData//Visit//" + field;
					else
						xpath = "//" + field;

					XmlNode node = null;
					node = dataDoc.SelectSingleNode(xpath);
					//if the field is a single node, insert it here
					if (node != null && node.Attributes.Count < 1)
					{
						sw.Write(inStr.Substring(thisPos, offset - thisPos));
						sw.Write(TranslateMarkupsToRtf(node.InnerText));
						sw.Write(inStr.Substring(end, final - end));
					}
					else if (node != null && node.Attributes.Count > 0)
					{
						bool encodedNode = false;
						foreach (XmlAttribute att in node.Attributes)
						{
							// Image data cannot be rendered in RTF mode, so a notice is written in
							// its place.
							if (att.Name.Equals("encoded"))
							{
								sw.Write(inStr.Substring(thisPos, offset - thisPos));
								sw.Write("Fields using graphics cannot be used in RTF templates.");
								sw.Write(inStr.Substring(end, final - end));
								encodedNode = true;
							}
						}
						if (!encodedNode)
						{
							sw.Write(inStr.Substring(thisPos, offset - thisPos));
							sw.Write(TranslateMarkupsToRtf(node.InnerText));
							sw.Write(inStr.Substring(end, final - end));
						}
					}
					else if (node == null)
					{
						sw.Write("{\\fldrslt ");
						final++;
					}
				}
				fieldStart = final;
				thisPos = inStr.IndexOf("{\\fldrslt {", final);
			}
			// Copies everything after the last field, or from the point where parsing stopped.
			if (fieldStart < inStr.Length)
			{
				sw.Write(inStr.Substring(fieldStart, inStr.Length - fieldStart));
			}
			sw.Flush();
			sw.Close();
			// The attachment is created even when the template has no fields.
			attachmentUID = CreateLetterAttachment((string)newDocName, nameModifier);
			//store away what GUIDs we need to fax

			if (faxToReferringProvider)
				faxToReferringProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToReferralProvider)
				faxToReferralProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToPatient)
				faxToPatientAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			if (faxToPrimaryCareProvider)
				faxToPrimaryCareProviderAttachments.Add(inModelUid.ToString() + ";" + attachmentUID.ToString());
			return processCaseStatement;
		}

		/// <summary>
		/// Intercept Saving of document and update the database attachment
		/// </summary>
		/// <param name="wrdDoc">Word.Document</param>
		/// <param name="SaveAsUI">bool</param>
		/// <param name="Cancel">bool</param>
		public void SavingTheDocument(Word.Document wrdDoc, ref bool SaveAsUI, ref bool Cancel)
		{
			// if either document is an attachment then save it to the database
			if (Cancel || currentFileNames.Count < 1)
			{	// If Cancel received from event don't save. Cancels are from Print Proofing.
				return;		
			}
			// Not registered as attachment document array (String: index, Guid: attachment UID)
			if (!currentFileNames.Contains(wrdDoc.FullName))
			{
				return;
			}
			Guid attachUid = (Guid)currentFileNames[wrdDoc.FullName];		// Get the uid of the attachment for my purposes

			// Saved as root + millisecond + ".doc", e.g. "<temp>\<prefix>457.doc".
			newDocName = newDocNameRoot + DateTime.Now.Millisecond.ToString() + ".doc";
			wrdDoc.SaveAs(ref newDocName, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);
			// Word now names the document by the new file, so that name is registered for the next save.
			currentFileNames[wrdDoc.FullName] = attachUid;

			// Word keeps the file it saved open, so the content is read from a copy, which is
			// deleted after the update.
			string source = (string)newDocName;
			string dest = newDocNameRoot + DateTime.Now.Millisecond.ToString() + ".doc"; 
			System.IO.File.Copy(source, dest, true);

			// Errors are only logged. Cancel stays false, so Word's own save goes on.
			try
			{
				using (ObjectContext pointerObjectContext = ObjectContextFactory.CreateDefaultObjectContext(holdServerContext, null))
				{
					AttachmentFactory af = new AttachmentFactory(pointerObjectContext);
					Attachment rtfAtt = af.FindObject(attachUid);
					RawAttachmentFactory raf = new RawAttachmentFactory(pointerObjectContext);
					RawAttachment rtfRaw = raf.FindObject(attachUid);
					rtfRaw.AttachmentContent = GetContent(dest);
					rtfAtt.AttachmentContentSize = rtfRaw.AttachmentContent.Length;
					pointerObjectContext.SaveChanges();
					System.IO.File.Delete(dest);
				}
			}
			catch (Exception e)
			{
				Logging.LogMessage(Logging.MyAppLogger, "DocumentGeneration.SavingTheDocument threw an exception ", null);
				Logging.LogMessage(Logging.MyAppLogger, e.Message, null);
				Logging.LogMessage(Logging.MyAppLogger, e.StackTrace, null);
			}
		}

		//***********
		//* InitWord()
		//***********
		/// <summary>
		/// Initialize Word including Early Binding Compatibility Test.
		/// </summary>
		/// <returns>true if success.</returns>
		private bool InitWord()
		{
			// One Word instance is reused for all documents until it is quit.
			if (wordApplication != null)
				return true;

			try
			{
				wordApplication = new Word.ApplicationClass();
				if (wordApplication.Documents == null)
					throw new ApplicationException("Wrong Word version");

				// Only major versions 11, 12, 14, 15 and 16 are accepted.
				if (!wordApplication.Version.StartsWith("11") && !wordApplication.Version.StartsWith("12") && !wordApplication.Version.StartsWith("14")
					&& !wordApplication.Version.StartsWith("15") && !wordApplication.Version.StartsWith("16"))
					throw new ApplicationException("Wrong Word Version");
			}
			catch (Exception)
			{
				// Interactive sessions show a message and return false; otherwise the exception
				// propagates to the caller.
				if (Environment.UserInteractive)
					MessageBox.Show("Microsoft(r) Office Word 2003 or 2007 or 2010 or 2013 must be installed to use the Document Generation feature.", "Product Prerequisite Missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				else
					throw new ApplicationException("Microsoft(r) Office Word 2003 or 2007 or 2010 or 2013 must be installed to use the Document Generation feature.");
				return false;
			}
			return true;
		}

		//******************
		//* ProcessField()
		//******************
		/// <summary>
		/// Processes one field in the letter to generate actual content.
		/// </summary>
		/// <param name="field">Microsoft Word field.</param>
		/// <param name="lockField">lock the field?</param>
		/// <returns>Field TextHook found - allow encoded fields to be written into.</returns>
		private bool ProcessField(Word.Field field, bool lockField)
		{
			bool allowEncodingTextHook = false;

			// Locked fields and cold fields, which have no result in Word, are left as they are.
			if (field.Locked
				|| field.Kind == WdFieldKind.wdFieldKindCold)
				return allowEncodingTextHook;

			char cOpen = '\x00ab';
			char cClose = '\x00bb';

			if (field.Result == null
				|| field.Result.Text == null)
				return allowEncodingTextHook;
			// offset is the index just past «. For "Name: «PatientName»", « is at 6 and » at 18,
			// so offset is 7 and the name is Substring(7, 11).
			int offset = field.Result.Text.IndexOf(cOpen) + 1;
			int end = field.Result.Text.IndexOf(cClose);
			if (offset < 0 || end < 0)
				return allowEncodingTextHook;

			string fieldName = GetRealFieldName(field.Result.Text.Substring(offset, end - offset));

			if (!ValidFieldName(fieldName))
				throw new System.ApplicationException("The template contains an error:  '" + fieldName + "' is an invalid field name.  Correct your template and retry.");
			if (fieldName == "FaxToReferringProvider")
			{
				faxToReferringProviderWA = true;
				field.Result.Text = "";
			}
			else if (fieldName == "FaxToReferralProvider")
			{
				faxToReferralProviderWA = true;
				field.Result.Text = "";
			}
			else if (fieldName == "FaxToPatient")
			{
				faxToPatientWA = true;
				field.Result.Text = "";
			}
			else if (fieldName == "FaxToPrimaryCareProvider")
			{
				faxToPrimaryCareProviderWA = true;
				field.Result.Text = "";
			}
			else
			{
				string xpath;
				if (fieldName.EndsWith("History"))
					xpath = "//VisitData//Visit//" + fieldName;
				else
					xpath = "//" + fieldName;

				XmlNode node = null;
				// ReferTo fields read from the current provider node. Outside ReferTo processing
				// they return early, unlocked and unchanged. Past the last provider the node is
				// null and the field is emptied.
				if (fieldName.StartsWith("ReferTo"))
				{
					allowEncodingTextHook = true;
					if (processReferTo && referToNodes != null)
					{
						if (referToCount < referToNodes.Count)
							node = referToNodes[referToCount].SelectSingleNode(fieldName);
					}
					else
					{
						return allowEncodingTextHook;
					}
				}
				else
				{
					node = dataDoc.SelectSingleNode(xpath);
				}
				if (node != null)
				{
					// An "encoded" attribute marks base64 image data, which is pasted through the
					// clipboard; such fields return before the lock below. Nodes with other
					// attributes are inserted as text.
					if (node.Attributes.Count > 0)
					{
						bool encodedNode = false;
						//stuff the clipboard with the data and call "Paste"
						foreach (XmlAttribute att in node.Attributes)
						{
							if (att.Name.Equals("encoded"))
							{
								byte[] inBytes = Convert.FromBase64String(node.InnerText);
								ByteArrayToClipboard(inBytes, Ink.InkClipboardFormats.Bitmap);
								System.Windows.Forms.IDataObject iData = System.Windows.Forms.Clipboard.GetDataObject();
								if (iData.GetDataPresent(DataFormats.Bitmap))
								{
									// Only a Bitmap is pasted; without one the field is emptied.
									field.Result.Paste();  //formats can be Bitmap and HTML.  Desire Bitmap only.
								}
								else
								{
									field.Result.Text = "";
								}
								encodedNode = true;
							}
						}
						if (encodedNode)
							return allowEncodingTextHook;
					}
					// The result holds nothing but «name», so the whole result becomes the value.
					if (offset == 1 && end == field.Result.Text.Length - 1)
					{
						field.Result.Text = node.InnerText;
					}
					else
					{
						System.Text.StringBuilder newText = new System.Text.StringBuilder("");
						// offset goes back to the index of «, so frontText is everything before
						// it.
						offset = offset - 1;
						if (offset > 0)
						{
							bool wasUnderline = false;
							bool wasBold = false;
							bool wasItalic = false;
							string frontText = field.Result.Text.Substring(0, offset);
							// A label ending in a colon gets special handling. The underline, bold
							// and italic of the whole result are cleared, and the text before the
							// colon is wrapped in markup tags so PerformFormatting can re-apply
							// them to that label alone. The colon and the inserted value stay
							// plain. A bold result "Diagnosis: «Dx»" becomes
							// "<bold>Diagnosis</bold>: " followed by the value.
							if (frontText.TrimEnd(null).EndsWith(":"))
							{
								wasUnderline = field.Result.Underline != WdUnderline.wdUnderlineNone;
								wasBold = field.Result.Bold > 0;
								wasItalic = field.Result.Italic > 0;

								// move the format to the value and leave the colon unfomatted
								int colonPos = frontText.LastIndexOf(":");
								string newFrontText = frontText.Substring(0, colonPos);
								string colonLeft = frontText.Substring(colonPos, frontText.Length - colonPos);
								if (wasUnderline)
									field.Result.Underline = WdUnderline.wdUnderlineNone;
								if (wasBold)
									field.Result.Bold = 0;
								if (wasItalic)
									field.Result.Italic = 0;

								// Closing tags are appended in the same order as the opening ones,
								// so they are not nested. This works because PerformFormatting
								// matches each tag kind in its own pass.
								System.Text.StringBuilder boundString = new StringBuilder();
								System.Text.StringBuilder edgeString = new StringBuilder();
								if (wasUnderline)
								{
									boundString.Append("<underline>");
									edgeString.Append("</underline>");
								}
								if (wasItalic)
								{
									boundString.Append("<italic>");
									edgeString.Append("</italic>");
								}
								if (wasBold)
								{
									boundString.Append("<bold>");
									edgeString.Append("</bold>");
								}
								newText.Append(boundString.ToString() + newFrontText + edgeString.ToString() + colonLeft);
							}
							else
							{
								newText.Append(frontText);
							}
						}

						newText.Append(node.InnerText);
						if (end < field.Result.Text.Length - 1)
						{
							newText.Append(field.Result.Text.Substring(end + 1));
						}
						field.Result.Text = newText.ToString();
					}
				}
				else
				{
					field.Result.Text = "";
				}
			}
			// Fields that returned early above keep their lock state.
			field.Locked = lockField;
			return allowEncodingTextHook;
		}

		//***************************
		//* PerformFormatting()
		//***************************
		/// <summary>
		/// Interprets cyviRix style formats (markup), such as Strikethrough,
		///     bold, underline.  Applies these formats to the current word
		///     document.
		/// </summary>
		/// <param name="type">Formatting to apply to the active Microsoft Word document.</param>
		private void PerformFormatting(FormattingType type)
		{
			if (type == FormattingType.RtfInkStream)
				PerformFormattingInkstream();
			else
			{
				object opening, closing;
				switch (type)
				{
					case FormattingType.Bold:
						opening = "<bold>";
						closing = "</bold>";
						break;
					case FormattingType.StrikeThrough:
						opening = "<strikethru>";
						closing = "</strikethru>";
						break;
					case FormattingType.Underline:
						opening = "<underline>";
						closing = "</underline>";
						break;
					case FormattingType.Italic:
						opening = "<italic>";
						closing = "</italic>";
						break;
					default:
						return;
				}

				// Finds run over the whole document. Each pass removes the opening tag it found,
				// so the loop ends when none are left.
				wordApplication.Selection.WholeStory();
				Word.Selection range = wordApplication.Selection;
				while (range.Find.Execute(ref opening, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
					ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing))
				{
					Word.Range toFormat = range.Range;
					range.Delete(ref oMissing, ref oMissing);						//remove the tag from the doc
					range.Find.ClearFormatting();
					range.Find.Forward = true;
					range.Find.Wrap = WdFindWrap.wdFindContinue;
					// An opening tag without a closing tag is removed and nothing is formatted.
					if (range.Find.Execute(ref closing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
						ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing))
					{
						//found end tag
						object start = toFormat.Start;
						// The range runs from the removed opening tag to the end of the closing
						// tag. The closing tag is removed next, leaving only the tagged text
						// formatted.
						object end = range.Range.End;
						Word.Range strikeThru = wrdDoc.Range(ref start, ref end);
						switch (type)
						{
							case FormattingType.Bold:
								strikeThru.Bold = 1;
								break;
							case FormattingType.StrikeThrough:
								strikeThru.Font.StrikeThrough = 1;
								break;
							case FormattingType.Underline:
								strikeThru.Font.Underline = WdUnderline.wdUnderlineSingle;
								break;
							case FormattingType.Italic:
								strikeThru.Font.Italic = 1;
								break;
						}

						range.Delete(ref oMissing, ref oMissing);				//remove end tag from doc
						range.Find.ClearFormatting();
						range.Find.Forward = true;
						range.Find.Wrap = WdFindWrap.wdFindContinue;
					}
				}
			}
		}

		//*********************
		//* PerformFormattingInkstream()
		//*********************
		/// <summary>
		/// Replaces the inkstream markup in the current word document with
		///     the picture rendered from the ink.
		/// </summary>
		private void PerformFormattingInkstream()
		{
			object opening = "<rtfInkstream>";
			object closing = "</rtfInkstream>";

			// Unlike PerformFormatting, the search starts from the current selection instead of
			// selecting the whole story first.
			Word.Selection range = wordApplication.Selection;
			while (range.Find.Execute(ref opening, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
				ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing))
			{
				Word.Range toFormat = range.Range;
				range.Delete(ref oMissing, ref oMissing);						//remove the tag from the doc
				range.Find.ClearFormatting();
				range.Find.Forward = true;
				range.Find.Wrap = WdFindWrap.wdFindContinue;
				if (range.Find.Execute(ref closing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
					ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing))
				{
					//found end tag
					object start = toFormat.Start;
					object end = range.Range.End;
					Word.Range pastedInkstream = wrdDoc.Range(ref start, ref end);
					// Pull back to the "\v" preceding the inkstream.
					int pos = pastedInkstream.Text.IndexOf("InkStream:");
					int begin = pos;
					for (begin = pos; begin > 0; begin--)
					{
						if (pastedInkstream.Text.Substring(begin, 2) == @"\v")
						{
							break;
						}
					}

					//Locate the wmf stored in the inkstream
					int wmfStart = pastedInkstream.Text.IndexOf(@"{\pict\wmetafile8");
					int wmfEnd = pastedInkstream.Text.IndexOf("}", wmfStart);

					// The ink text starts 10 characters after pos, the length of "InkStream:", and
					// runs to the next backslash. Example: "InkStream:xyzw\par" with pos 0 gives
					// end2 14, length 4 and "xyzw".
					int end2 = pastedInkstream.Text.IndexOf('\\', pos);
					int length = end2 - pos - 10;
					string toRead = pastedInkstream.Text.Substring(pos + 10, length);
					System.Windows.Forms.IDataObject iData;
					bool inkCopied = false;
					try
					{
						Ink.InkPicture ink = new Ink.InkPicture();
						// The text is the ASCII form of the base64 serialized ink written by
						// FormatBitmapAsRtf, which Ink.Load reads back.
						ink.Ink.Load(System.Text.Encoding.ASCII.GetBytes(toRead));
						ink.Ink.ClipboardCopy(null, Ink.InkClipboardFormats.Bitmap, Ink.InkClipboardModes.Copy);
						inkCopied = true;
					}
					catch (System.TypeLoadException)
					{
						//typelaod occurs when p/invoking for ink class.  If tablet pc os then we're all set, otherwise draw a blank spot ...
						//ok to eat the exception.
					}

					iData = System.Windows.Forms.Clipboard.GetDataObject();
					// The ink's bitmap is pasted over the whole range, removing both tags. When the
					// ink was not copied, a bitmap already on the clipboard is not used: the range
					// is cleared, tags included.
					if (inkCopied && iData.GetDataPresent(DataFormats.Bitmap))
					{
						pastedInkstream.Paste();
					}
					else
					{
						pastedInkstream.Text = "";
					}

					range.Find.ClearFormatting();
					range.Find.Forward = true;
					range.Find.Wrap = WdFindWrap.wdFindContinue;
				}
			}
		}

		/// <summary>
		/// Create one attachment (fileName) on the db based on nameModifier
		/// </summary>
		/// <param name="fileName">Filename (and path) pointing to the Word Document.</param>
		/// <param name="nameModifier">Name (or text) of the Letter Model...</param>
		//********************************
		//* CreateLetterAttachment()
		//********************************
		private Guid CreateLetterAttachment(string fileName, string nameModifier)
		{
			// The owner is chosen in a fixed order: account responsible party, then visit, then
			// appointment or patient. The uid fields are instance state, so a uid set by an
			// earlier call also takes part. If none is set, nothing is created and Guid.Empty is
			// returned.
			Guid attachmentUID = new Guid();
			// if the parent was set to account responsible then create a RelAttachmentGroup for it 
			if (!accountResponsiblePartyUid.Equals(Guid.Empty))
			{
				RelAttachmentGroupFactory rf = new RelAttachmentGroupFactory(objectContext);
				RelAttachmentGroup group = rf.CreateObject();
				group.Inactive = false;
				group.AccountResponsiblePartyUid = accountResponsiblePartyUid;
				AttachmentGroupFactory af = new AttachmentGroupFactory(objectContext);
				AttachmentGroup attGroup = af.CreateObject();
				attGroup.Name = "Modelled From " + nameModifier;
				group.AttachmentGroupUid = attGroup.AttachmentGroupUid;
				attachmentUID = CreateLetterAttachmentObjects(attGroup, fileName);
				//also, this is a Collection Letter addded to the queue
				CollectionLetterPrintQueueFactory clf = new CollectionLetterPrintQueueFactory(objectContext);
				// Only account-responsible documents get a collection letter print queue entry,
				// linked through the new RelAttachmentGroup.
				CollectionLetterPrintQueue cl = clf.CreateObject();
				cl.RelAttachmentGroupUid = group.RelAttachmentGroupUid;
			}
			else
			{
				// if parent is visit create AttachmentGroup with visit relation
				if (!visitUid.Equals(Guid.Empty))
				{
					VisitFactory vf = new VisitFactory(objectContext);
					Visit visit = vf.FindObject(visitUid);
					RelAttachmentGroupFactory rf = new RelAttachmentGroupFactory(objectContext);
					RelAttachmentGroup group = rf.CreateObject();
					group.Inactive = false;
					group.IncludeInSummary = false;
					group.Visit = visit;
					AttachmentGroupFactory af = new AttachmentGroupFactory(objectContext);
					AttachmentGroup attGroup = af.CreateObject();
					attGroup.Name = "Modelled From " + nameModifier;
					group.AttachmentGroupUid = attGroup.AttachmentGroupUid;
					attachmentUID = CreateLetterAttachmentObjects(attGroup, fileName);
				}
				// if parent is appointment then get patient from appointment 

				// and create AttachmentGroupRel with person relation
				else
				{
					if (!appointmentUid.Equals(Guid.Empty) || !patientUid.Equals(Guid.Empty))
					{
						if (!appointmentUid.Equals(Guid.Empty))
						{
							// The appointment's patient overwrites patientUid. The document is
							// filed on that patient, and later audits on this instance use it.
							AppointmentFactory af = new AppointmentFactory(objectContext);
							Appointment appointment = af.FindObject(appointmentUid);
							patientUid = appointment.PatientUid;
						}

						if (!patientUid.Equals(Guid.Empty))
						{
							PatientFactory pf = new PatientFactory(objectContext);
							Patient patient = pf.FindObject(patientUid);
							RelAttachmentGroupFactory rf = new RelAttachmentGroupFactory(objectContext);
							RelAttachmentGroup group = rf.CreateObject();
							group.Inactive = false;
							group.PersonUid = patientUid;

							AttachmentGroupFactory af = new AttachmentGroupFactory(objectContext);
							AttachmentGroup attGroup = af.CreateObject();
							attGroup.Name = "Modelled From " + nameModifier;
							group.AttachmentGroupUid = attGroup.AttachmentGroupUid;
							attachmentUID = CreateLetterAttachmentObjects(attGroup, fileName);
						}
					}
				}
			}
			// One save persists the relation group and, for collection letters, the queue entry;
			// the attachment itself was already saved in CreateLetterAttachmentObjects.
			objectContext.SaveChanges();
			return attachmentUID;
		}

		/// <summary>
		/// Add a group and an attachment object based on information about the group and the physical file.
		/// </summary>
		/// <param name="group">Parent Attachment Group</param>
		/// <param name="fileName">The physical filename of the doc to create.</param>
		//****************************
		//* CreateLetterAttachmentObjects()
		//****************************
		private Guid CreateLetterAttachmentObjects(AttachmentGroup group, string fileName)
		{
			group.AttachmentTypeUid = selectedAttachmentTypeUid;
			// create Attachment
			AttachmentFactory af = new AttachmentFactory(objectContext);
			Attachment attachment = af.CreateObject();
			attachment.AttachmentGroupUid = group.AttachmentGroupUid;
			attachment.FileName = Path.GetFileName(fileName);
			// Extension and content type are always ".doc", whatever the template type.
			attachment.FileExtension = ".doc";
			attachment.AttachmentContentType = attachment.FileExtension;
			// Each group holds this single attachment.
			attachment.DisplayOrder = 1;
			RawAttachment ra = attachment.RawAttachment;
			// An existing raw attachment row is reused, otherwise one is created under the
			// attachment uid.
			if (ra == null)
			{
				RawAttachmentFactory raf = new RawAttachmentFactory(objectContext);
				ra = raf.CreateObject(attachment.AttachmentUid);
			}
			ra.AttachmentContent = GetContent(fileName);
			attachment.AttachmentContentSize = ra.AttachmentContent.Length;
			objectContext.SaveChanges();
			return attachment.AttachmentUid;
		}

		/// <summary>
		/// Load an image from bytes, scale it to fit the signature area and copy it to the clipboard.
		/// </summary>
		/// <param name="input">Image bytes.</param>
		/// <param name="format">Clipboard format.</param>
		#region byteArrayToClipboard
		private void ByteArrayToClipboard(byte[] input, Ink.InkClipboardFormats format)
		{
			try
			{
				using (MemoryStream buffer = new MemoryStream(input))
				{
					using (Bitmap bmp1 = new Bitmap(buffer))
					{
						// The image is scaled to fit 464 by 120 with its aspect ratio kept, and
						// small images are enlarged. 928x200 gives ratios 0.5 and 0.6, so 464x100;
						// 232x60 gives ratio 2 and 464x120.
						double destWidth = 464;
						double destHeight = 120;
						double ratioX = destWidth / bmp1.Width;
						double ratioY = destHeight / bmp1.Height;
						double ratio = Math.Min(ratioX, ratioY);

						int width = (int)(bmp1.Width * ratio);
						int height = (int)(bmp1.Height * ratio);
						System.Drawing.Bitmap bmp2 = new Bitmap(width, height);
						Graphics g = Graphics.FromImage(bmp2);
						g.DrawImage(bmp1, 0, 0, width, height);
						System.Windows.Forms.Clipboard.SetImage(bmp2);
					}
				}
			}
			catch (System.TypeLoadException)
			{
			}
		}

		/// <summary>
		/// Converts a string representation of ink serialized bytes into array of bytes for inkstream.
		/// </summary>
		/// <param name="input">String representation of ink serialized bytes.</param>
		/// <param name="format">Desired ink stream format xp or tablet.x</param>
		private void ByteArrayToClipboard(string input, Ink.InkClipboardFormats format)
		{
			try
			{
				using (Ink.Ink ink = new Ink.Ink())
				{
					byte[] binary = IntsStringToByteArray(input);
					ink.Load(binary);
					ink.ClipboardCopy(null, format, Ink.InkClipboardModes.Copy);
				}
			}
			catch (System.TypeLoadException)
			{
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}
		#endregion

		/// <summary>
		/// Converts a string of ASCII recognizable ints into an array of bytes
		/// </summary>
		/// <param name="input">String of comma terminated integers.</param>
		/// <returns>Array of bytes.</returns>
		//**************************
		//* IntsStringToByteArray()
		//**************************
		private byte[] IntsStringToByteArray(string input)
		{
			int count = 0;
			int iOffset;
			byte[] inBytes;
			int start;
			int i = 0;
			// Counts commas; text after the last comma is ignored. "12,255,0," gives 3 bytes,
			// "12,255,7" gives 12 and 255, and an empty string gives an empty array. Each value
			// must be 0 to 255 or byte.Parse throws.
			while (i < input.Length)
			{
				iOffset = input.Substring(i).IndexOf(',');
				if (iOffset == -1)
					break;
				count++;
				i += iOffset + 1;
			}
			inBytes = new byte[count];
			start = 0;
			for (int j = 0; j < count; j++)
			{
				iOffset = input.Substring(start).IndexOf(',');
				if (iOffset == -1)
					break;
				string sub = input.Substring(start, iOffset);
				inBytes[j] = byte.Parse(sub);
				start += iOffset + 1;
			}
			return inBytes;
		}

		/// <summary>
		/// Because of Word ASCI restrictions, long field names are truncated.
		///     Attempt to restore the full field names for long fields.
		/// </summary>
		/// <param name="candidate">Possibly truncated long field name.</param>
		/// <returns>The full form of the Long field name or the candidate.</returns>
		//*************************
		//* GetRealFieldName()
		//*************************
		private string GetRealFieldName(string candidate)
		{
			// Names under 40 characters are returned as they are. A longer candidate maps to the
			// first FieldNames entry, in enum order, that has at least 40 characters and starts
			// with it. With no match it is returned unchanged.
			if (candidate.Length < 40)		//restore potentially truncated field names
			{
				return candidate;
			}
			else
			{
				string[] names = Enum.GetNames(typeof(EnglishTextFormatter.FieldNames));
				foreach (string e in names)
				{
					if (e.Length >= 40 && e.StartsWith(candidate))
						return e;
				}
			}
			return candidate;
		}

		//******************
		//* ValidFieldName()
		//******************
		/// <summary>
		/// Validate the field name found in the letter model.
		/// </summary>
		/// <param name="fieldname">A field name.</param>
		/// <returns>Boolean: true if valid.</returns>
		private bool ValidFieldName(string fieldname)
		{
			// Only letters, digits and underscores pass; an empty name is valid.
			for (int i = 0; i < fieldname.Length; i++)
			{
				if (!char.IsLetterOrDigit(fieldname, i) && fieldname[i] != '_')
				{
					//error found
					return false;
				}
			}
			return true;
		}

		//********************
		//* IsolateFieldName()
		//********************
		/// <summary>
		/// For use in RTF mode.  Isolate a field name from an XML style word field named in the
		///		letter model.
		/// </summary>
		/// <param name="input">Input field name from the model.</param>
		/// <returns>The unmarked field name.</returns>
		private string IsolateFieldName(string input)
		{
			System.Text.StringBuilder output = new System.Text.StringBuilder();
			char[] inc = input.ToCharArray();
			bool noTrash = false;
			for (int i = 0; i < inc.Length; i++)
			{
				// A backslash or brace starts an RTF control word, skipped up to and including the
				// next space, and control characters are dropped. "\b PatientName" gives
				// "PatientName". A control word not followed by a space swallows text up to the
				// next space.
				if (inc[i] == '\\' || inc[i] == '{' || inc[i] == '}')
					noTrash = true;
				else if (char.GetUnicodeCategory(inc[i]) == System.Globalization.UnicodeCategory.Control)
					continue;
				else
				{
					if (noTrash)
					{
						if (inc[i] == ' ')
							noTrash = false;
					}
					else
						output.Append(inc[i]);
				}
			}
			return output.ToString();
		}

		//*************************
		//* TranslateMarkupsToRtf()
		//*************************
		/// <summary>
		/// For use in RTF mode.  Isolate cyviRix markups from document content and
		///     translate to the RTF equivalent before writing field contents.
		/// </summary>
		/// <param name="inputString">document data</param>
		/// <returns>document data with VisitData markups turned into RTF markups.</returns>
		private string TranslateMarkupsToRtf(string inputString)
		{
			// Markup tags become RTF groups and each "\n" becomes "\par ".
			string bld = inputString.Replace("<bold>", @"{\b ");
			string bld2 = bld.Replace("</bold>", @"\b0}");
			string uml = bld2.Replace("<underline>", @"{\ul");
			string uml2 = uml.Replace("</underline>", @"\ul0}");
			string ulik = uml2.Replace("<strikethru>", @"{\strike");
			string ulik2 = ulik.Replace("</strikethru>", @"\strike0}");
			string model = ulik2.Replace("<italic>", @"{\i");
			string model2 = model.Replace("</italic>", @"\i0}");
			string par2 = model2.Replace("\n", @"\par ");
			return par2;
		}

		//*********************
		//* FormatBitmapAsRtf()
		//*********************
		/// <summary>
		/// For use in RTF mode.  Write the inkstream and the picture drawn from it
		///     into the document.
		/// </summary>
		/// <param name="encodedBytes">Ink serialized bytes as a string of integers.</param>
		/// <returns>Assembled RTF form of the drawing.</returns>
		private string FormatBitmapAsRtf(string encodedBytes)
		{
			System.Text.StringBuilder stuff = new StringBuilder();		// big string for return
			using (Ink.Ink ink = new Ink.Ink())
			{
				//write the stuff specific to the inkstream for tagging
				stuff.Append(@"{\par\v InkStream:");
				byte[] iData = IntsStringToByteArray(encodedBytes);
				ink.Load(iData);
				byte[] serial = ink.Save(Ink.PersistenceFormat.Base64InkSerializedFormat);
				stuff.Append(new string(System.Text.Encoding.ASCII.GetChars(serial)));
				stuff.Append(@"}");
				//find the boundaries of the original strokes in a rectangle
				Rectangle bounds = ink.Strokes.GetBoundingBox();
				//cut the picture to the size of the inking
				Point location = bounds.Location;
				Point pt = location + bounds.Size;
				Bitmap bmPic = new Bitmap(pt.X - location.X, pt.Y - location.Y);
				using (Graphics g = Graphics.FromImage(bmPic))
				{
					//draw the strokes in the bitmap
					Ink.Ink ink2 = new Ink.Ink();
					bounds.Offset(-bounds.Left, -bounds.Top);
					ink2.AddStrokesAtRectangle(ink.Strokes, bounds);
					Ink.Renderer r = new Ink.Renderer();
					r.Scale(1, 1);	//no change
					r.Draw(g, ink2.Strokes);
					//	
					// add the picture size to the rich text
					//	Get the picture data in text form
					//
					stuff.Append(GetImagePrefix(bmPic, g.DpiX, g.DpiY));		// format rtf picture and dimensions
					stuff.Append(GetRtfImage(bmPic, g));						// draw the rtf encoded picture
				}
				//close rtf picture block
				stuff.Append(RTF_IMAGE_POST);
			}
			return stuff.ToString();
		}

		//*********************
		//* GetImagePrefix()
		//*********************
		/// <summary>
		/// Format the initial data for a RTF image encoding.
		/// </summary>
		/// <param name="_image">The image to encode as rtf.</param>
		/// <param name="xDpi">X Resolution of display.</param>
		/// <param name="yDpi">Y Resolution of display.</param>
		/// <returns>A prefix describing image attributes.</returns>
		private string GetImagePrefix(Image _image, float xDpi, float yDpi)
		{
			StringBuilder stuff = new StringBuilder();
			// picw and pich are in hundredths of a millimetre, the goals in twips. A 300x100 image
			// at 96 dpi gives picw 7938 (7937.5 rounded to even), pich 2646, picwgoal 4500 and
			// pichgoal 1500.
			int width = (int)Math.Round(_image.Width / xDpi * HMM_PER_INCH);
			int height = (int)Math.Round(_image.Height / yDpi * HMM_PER_INCH);
			int widthGoal = (int)Math.Round(_image.Width / xDpi * TWIPS_PER_INCH);
			int heightGoal = (int)Math.Round(_image.Height / yDpi * TWIPS_PER_INCH);
			stuff.Append(@"{\pict\wmetafile8");
			stuff.Append(@"\picw");
			stuff.Append(width);
			stuff.Append(@"\pich");
			stuff.Append(height);
			stuff.Append(@"\picwgoal");
			stuff.Append(widthGoal);
			stuff.Append(@"\pichgoal");
			stuff.Append(heightGoal);
			stuff.Append(" ");
			return (stuff.ToString());
		}

		//*********************
		//* GetRtfImage()
		//*********************
		/// <summary>
		/// Write the RTF description of a drawing or image.
		/// </summary>
		/// <param name="_image">Bitmap information.</param>
		/// <param name="graphics">Graphics needed for draw.</param>
		/// <returns>The rtf image.</returns>
		private string GetRtfImage(Image _image, Graphics graphics)
		{
			StringBuilder imageText = null;
			MemoryStream stream = null;
			Metafile metafile = null;
			try
			{
				imageText = new StringBuilder();
				stream = new MemoryStream();
				IntPtr hdc;
				// A hidden form supplies a screen device context as the metafile's reference; the
				// context is released once the metafile exists.
				using (Form dummy = new Form())
				{
					dummy.Visible = false;
					using (Graphics graf = dummy.CreateGraphics())
					{
						hdc = graf.GetHdc();
						metafile = new Metafile(stream, hdc);
						graf.ReleaseHdc(hdc);
					}
					using (Graphics g = Graphics.FromImage(metafile))
					{
						g.DrawImage(_image, new Rectangle(0, 0, _image.Width, _image.Height));
					}

					IntPtr eHdc = metafile.GetHenhmetafile();
					// \wmetafile8 data must be WMF, so the EMF is converted. The first call, with
					// a null buffer, returns the size needed; the second fills the buffer.
					uint wmfSize = GdipEmfToWmfBits(eHdc, 0, null, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
					byte[] wmfData = new byte[wmfSize];
					uint retval = GdipEmfToWmfBits(eHdc, wmfSize, wmfData, MM_ANISOTROPIC, EmfToWmfBitsFlags.EmfToWmfBitsFlagsDefault);
					// Each byte becomes two uppercase hex digits, e.g. 10 becomes "0A", as RTF
					// picture data expects.
					for (int i = 0; i < (int)wmfData.Length; i++)
					{
						imageText.Append(string.Format("{0:X2}", wmfData[i]));
					}
				}
				return imageText.ToString();
			}
			finally
			{
				if (metafile != null)
				{
					metafile.Dispose();
				}
				if (stream != null)
				{
					stream.Dispose();
				}
			}
		}

		//*********************************
		//* SetContent()
		//*********************************
		/// <summary>
		/// Store content into a temporary file.
		/// </summary>
		/// <param name="filePath">Name of the file.</param>
		/// <param name="contents">Ideally document form encoded contents.</param>
		private void SetContent(string filePath, byte[] contents)
		{
			// FileMode.Create overwrites an existing file; disposing the writer closes the stream.
			FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
			using (BinaryWriter binaryStream = new BinaryWriter(fileStream))
			{
				binaryStream.Write(contents);
			}
		}

		//*********************************
		//* GetContent()
		//*********************************
		/// <summary>
		/// Acquire the file contents.
		/// </summary>
		/// <param name="filePath">Name of the file.</param>
		/// <returns>The file contents in byte form.</returns>
		private byte[] GetContent(string filePath)
		{
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			using (BinaryReader binaryStream = new BinaryReader(fileStream))
			{
				return binaryStream.ReadBytes((int)fileStream.Length);
			}
		}

		//*********************************
		//* SaveToFile()
		//*********************************
		/// <summary>
		/// Write all content to a file - for debug purposes.
		/// </summary>
		/// <param name="xmltext">Data to persist to file.</param>
		private void SaveToFile(string xmltext)
		{
			// CommonStorageLib decides the location; the name varies only by the current
			// millisecond.
			using (FileStream file = CommonStorageLib.CreateFile("XmlTextException" + DateTime.Now.Millisecond.ToString() + ".txt"))
			using (StreamWriter stream = new StreamWriter(file))
				if (stream != null)
				{
					stream.Write(xmltext);
				}
		}
	}
}
