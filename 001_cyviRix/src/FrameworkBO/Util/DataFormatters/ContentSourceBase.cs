/*
 * Shared base for content sources that turn record objects such as people, addresses, medications
 * and referrals into an XML string of named fields. Start unpacks a positional parameter array,
 * opens an object context, runs the subclass Load, returns what Save produces, and disposes the
 * context afterward. Subclasses produce output by calling InitializeOutput, then the
 * element-writing Format helpers, which share the writer and stream fields and put the Prefix
 * before most element names, and finally TerminateOutput to get the text. String helpers join
 * lists and mark deleted text, PrepareMappings and the FindMapped methods supply substitution text
 * for coded items, and NeedsField caches which requested fields must be produced.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Xml;
using System.Xml.Linq;
using System.DirectoryServices.AccountManagement;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using AppService.Frameworks.Core.Extensions;
using System.Xml;
using System.Windows.Forms;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
	/// <summary>
	/// Base class for all Content Sources doing output formatting
	/// </summary>
	public abstract class ContentSourceBase: IContentSource, IContentSourceNavigator, IDisposable, cyviRix.Framework.Interfaces.ISyncTask
    {
        /// <summary>
        /// Assessment form Guid taken from position 7 of Start's parameters; it stays Guid.Empty
        /// when fewer than eight parameters are passed.
        /// </summary>
        public Guid VisitAssessmentFormUid { get; set; } = Guid.Empty;

        /// <summary>
        /// Cache for NeedsField and NeedsDynamicField, keyed by a field name or by a field name
        /// plus dynamic id, holding whether that field was requested. Entries are added once and
        /// never removed, so the first answer for a key holds for the life of the instance.
        /// </summary>
        protected Dictionary<string, bool> Needs = new Dictionary<string, bool>();

        /// <summary>
        /// Output writer and its backing memory stream. InitializeOutput creates both, and
        /// TerminateOutput ends the document, reads the stream back as text and closes them; every
        /// element-writing helper needs InitializeOutput to have run first.
        /// </summary>
        protected XmlTextWriter writer;
		protected System.IO.MemoryStream stream;

        // Members initialized on program definition
        protected TimeZone localTimeZone = TimeZone.CurrentTimeZone;

        /// <summary>
        /// Hour offsets added in FormatDateTimeAttributeString (after converting to UTC) and in
        /// OffsetForClientTimeSettings (without converting); localTimeZone's daylight saving test
        /// picks which one applies. Both start at zero.
        /// </summary>
        protected int normalHoursOffset;
		protected int daylightSavingsHoursOffset;
		/// <summary>
		/// Context used by every lookup here. Start sets it and disposes it once Save returns; the
		/// six-argument Load sets it without disposing it.
		/// </summary>
		protected ObjectContext objectContext = null;
		protected RestrictedPatient restrictedPatient = null;
		/// <summary>
		/// MapItem rows loaded by PrepareMappings for the mapped source Guids; stays null when no
		/// field asks for a mapped layout.
		/// </summary>
		protected IEntityObjectList<MapItem> mappings = null;

        /// <summary>
        /// Names of fields whose Format has Layout "Mapped". The FindMapped methods read mappings
        /// only for these names, and any name here means PrepareMappings has loaded mappings.
        /// </summary>
        protected List<string> mappedFields = new List<string>();
        /// <summary>
        /// As-of date from the AsOfDate element of the field parameters; DateTime.MinValue means
        /// none was given.
        /// </summary>
        protected DateTime generateAsOf = DateTime.MinValue;

        protected readonly string dateFormatMdy = "MMMM dd, yyyy";
		protected const string dateFormatNumbersTime = "MM/dd/yyyy hh:mm tt";
		protected const string dateFormatNumbersTimeSecs = "MM/dd/yyyy hh:mm:ss tt";
		protected const string dateFormatNumbers = "MM/dd/yyyy";
		protected const string dollarFormat = "C";
		/// <summary>
		/// Element-name prefix that most Format helpers add; it is set through Prefix, which trims
		/// it.
		/// </summary>
		private string prefix = "";
		/// <summary>
		/// Starts true and is not changed here, so FormatWithDelete empties deleted text instead of
		/// striking it through.
		/// </summary>
		private bool removeDeletedText = true;
        /// <summary>
        /// Sub-objects passed to the six-argument Load; null when Start is the entry point.
        /// </summary>
        protected IEnumerable<GenericBusinessObject> _subObjects;

        /// <summary>
        /// These markers are plain text inside element values. XmlTextWriter.WriteString escapes
        /// their angle brackets, so they reach the XML as escaped text, not as child elements.
        /// </summary>
        public const string newlineInXml = "<newline/>";
		public const string tableSeparator = "<tab/>";
		protected const string privateBanner = "(Information from Private Visit).  ";
		protected const string hyperLink = "hyperlink";
		protected const string dynamicId = "DynamicId";
		protected const string _completedRx = "Completed Rx";
		protected const string _pendingRx = "Pending Rx";
		protected readonly string _fieldName = "Name";
        /// <summary>
        /// When true, FormatRtfString writes RTF that holds ink or metafile data as raw encoded
        /// content with attributes, and reduces other RTF to plain text.
        /// </summary>
        protected bool useEncoding = false;
        /// <summary>
        /// Backs UseContextObjects; when true, FormatAddendumStrangeness looks the person up only
        /// among objects already in the context.
        /// </summary>
        private bool noReads = false;
        private bool nested = false;
        protected RPNOptions rpnOptions = new RPNOptions();
        /// <summary>
        /// Exposed read-only through AnyItemsRestricted, so only this class and its subclasses can
        /// set it.
        /// </summary>
        protected bool _anyItemsRestricted = false;

        // Abstract members to be defined in subclasses
        public abstract void Load(ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters);
		public abstract void Load(XmlTextWriter writer, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters);
		/// <summary>
		/// Start returns this result as its own, and calls it after Load while the object context
		/// is still open.
		/// </summary>
		public abstract string Save();
        public abstract List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo);

        protected ContentSourceBase()
		{
		}

		/// <summary>
		/// Only drops the two references; closing the writer and disposing the stream happen in
		/// TerminateOutput.
		/// </summary>
		public void Dispose()
        {
            writer = null;
            stream = null;
        }

		#region IJob Members
		/// <summary>
		/// Parameters are positional: 0 the requested-fields document, 1 the root object Guid, 2
		/// data, 3 field parameters, 4 a RestrictedPatient, 5 RPNOptions, 6 TemplateParameters, 7
		/// the assessment form Guid. Each position after 1 is read only when the array is long
		/// enough, and apart from position 4, which is type-tested, a slot holding the wrong type
		/// makes its cast throw.
		/// </summary>
		public object Start(cyviRix.Framework.Interfaces.IDBContext dbContext, params object[] parameters)
		{
			try
			{
				//In test mode, it is bad to assume you are going to have
				//so many parameters. You should do validation on the data
				//and just return something if its not.
				if (parameters == null || parameters.Length < 2)
				{
					// With fewer than two parameters there is no root object, so an empty string
					// is returned before any context is opened; the finally block still runs.
					return "";
				}
				// Don't use setting used elsewhere as I found an issue with switching caches causing an error with currencies
				objectContext = dbContext.GetObjectContext<ObjectContextCache>("ContentSourceBase");

				if (parameters.Length > 4 && parameters[4] != null && parameters[4] is RestrictedPatient)
				{
					restrictedPatient = (RestrictedPatient)parameters[4];
				}
				if (parameters.Length > 5)
				{
                    RPNOptions = (RPNOptions)parameters[5];
				}
				if (parameters.Length > 6)
				{
					TemplateParameters = (TemplateParameters)parameters[6];
				}
                if (parameters.Length > 7)
                {
                    VisitAssessmentFormUid = (Guid)parameters[7];
                }
				// Positions 2 and 3 become null when absent. Load must run before Save, and both
				// finish before the finally block disposes the context.
				Load(objectContext, (string)parameters[0], (Guid)parameters[1], (parameters.Length > 2 ? (string)parameters[2] : null), (parameters.Length > 3 ? (string)parameters[3] : null));

				var result = this.Save();
				return result;
			}
			finally
			{
				// Disposal happens whether Load and Save succeed or throw, so subclasses must
				// finish every read through objectContext before Save returns.
				if(objectContext != null)
				{
					objectContext.Dispose();
				}
			}
		}

		public bool Secured
		{
			get { return true; }
		}

        /// <summary>
        /// Entry point for callers that already own a context. It stores the sub-objects and the
        /// context, then runs the abstract Load; unlike Start it neither calls Save nor disposes
        /// the context.
        /// </summary>
        public virtual void Load(Neo.Core.ObjectContext objectContext, string fieldsRequestedDocument, Guid rootObjectUid, string data, string fieldParameters, IEnumerable<GenericBusinessObject> subObjects)
        {
            _subObjects = subObjects;

            this.objectContext = objectContext;
            this.Load(objectContext, fieldsRequestedDocument, rootObjectUid, data, fieldParameters);
        }
        #endregion
        #region ISyncJob Members
        public bool RunAsynchronously
		{
			get { return false; }
		}
        #endregion

        #region INavigatable methods

        /// <summary>
        /// Read by FormatAddendumStrangeness to choose between a local-object lookup and a
        /// PersonFactory search.
        /// </summary>
        public bool UseContextObjects
        {
            get { return noReads; }
            set { noReads = value; }
        }

        public bool NestedCall
        {
            get { return nested; }
            set { nested = value; }
        }


        public RPNOptions RPNOptions
        {
            get { return rpnOptions; }
            set { rpnOptions = value; }
        }

        #endregion

        public RestrictedPatient RestrictedPatient
        {
            set { restrictedPatient = value;  }
        }

        /// <summary>
        /// The value must not be null, since the setter trims it.
        /// </summary>
        protected string Prefix
		{
			get { return prefix; }			
			set { prefix = value.Trim(); }
		}

      
		public bool AnyItemsRestricted
        {
            get
            {
                return _anyItemsRestricted;
            }
        }

        public TemplateParameters TemplateParameters { get; set; }

        /// <summary>
        /// Must run before any element-writing helper. The encoding writes no byte-order mark and
        /// throws on invalid characters instead of replacing them, and WriteStartDocument emits the
        /// XML declaration.
        /// </summary>
        protected void InitializeOutput()
		{
			stream = new System.IO.MemoryStream();
			writer = new XmlTextWriter(stream, new System.Text.UTF8Encoding(false, true));
			writer.WriteStartDocument();
		}

		/// <summary>
		/// Ends the document, flushes, rewinds to the start and decodes the whole stream as UTF-8
		/// into the returned string.
		/// </summary>
		protected string TerminateOutput()
		{
			writer.WriteEndDocument();
			writer.Flush();
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			int read;
			Byte[] bytes = new Byte[stream.Length];
			Char[] chars;
			// The first read takes a 20-byte block, and the loop then copies one byte at a time
			// until read equals the stream length. The XML declaration written by InitializeOutput
			// is already longer than 20 bytes.
			read = stream.Read(bytes, 0, 20);
			while (read < stream.Length)
			{
				bytes[read++] = System.Convert.ToByte(stream.ReadByte());
			}
			System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();

			chars = new Char[encoder.GetCharCount(bytes, 0, read)];
			encoder.GetDecoder().GetChars(bytes, 0, read, chars, 0);
			string result = new string(chars);
			// Closing here means the writer cannot be reused; InitializeOutput must run again
			// before any further output.
			writer.Close();
			stream.Dispose();
			return result;

		}

		/// <summary>
		/// Writes nothing at all for a null or empty value, so callers that need the element even
		/// without data pass a placeholder such as two spaces, as FormatDateNode does. Encoded adds
		/// Encoded="true", and includePrefix puts the Prefix before the name.
		/// </summary>
		protected void FormatElement(string elementName, string elementValue, bool encoded, bool includePrefix)
		{
			if (elementValue == null || elementValue.Length == 0)
			{
				return;
			}
			if (includePrefix)
			{
				writer.WriteStartElement(prefix + elementName);
			}
			else
			{
				writer.WriteStartElement(elementName);
			}
			if (encoded)
			{
				writer.WriteAttributeString("Encoded", "true");
			}
			writer.WriteString(elementValue);
			writer.WriteEndElement();
		}	// FormatElementWith
		protected void FormatElement(string elementName, string elementValue)
		{
			FormatElement(elementName, elementValue, false, true);
		}	// FormatElement
		protected void FormatElementNoPrefix(string elementName, string elementValue)
		{
			FormatElement(elementName, elementValue, false, false);
		}	// FormatElementNoPrefix

		protected void FormatElement(string elementName, string elementValue, List<string> attributes)
		{
			FormatElementWithAttributes(elementName, elementValue, attributes, true);
		}	// FormatElement
		protected void FormatElementNoPrefix(string elementName, string elementValue, List<string> attributes)
		{
			FormatElementWithAttributes(elementName, elementValue, attributes, false);
		}	// FormatElementNoPrefix

		/// <summary>
		/// Attributes come as a flat list of alternating names and values. For example
		/// ["Name","Refer To","Width","15"] gives Name="Refer To" and Width="15", and a trailing
		/// name with no value is dropped.
		/// </summary>
		private void FormatElementWithAttributes(string elementName, string elementValue, List<string> attributes, bool includePrefix)
		{
			// An empty value is skipped only when there are no attributes either, so an attributed
			// element is written even without text.
			if (attributes == null || attributes.Count == 0)
			{
				if (elementValue == null || elementValue.Length == 0)
				{
					return;
				}
			}
			if (includePrefix)
			{
				writer.WriteStartElement(prefix + elementName);
			}
			else
			{
				writer.WriteStartElement(elementName);
			}
			// firstPair flips on each entry: when true the entry is a name to remember, when false
			// it is the value written for that name.
			bool firstPair=true;
			string attribName="";
			if (attributes != null)
			{
				foreach (string attribVal in attributes)
				{
					if (firstPair)
					{
						firstPair = false;
						attribName = attribVal;
					}
					else
					{
						firstPair = true;
						writer.WriteAttributeString(attribName, attribVal);
					}
				}
			}
			if (elementValue != null && elementValue.Length > 0)
			{
				writer.WriteString(elementValue);
			}
			writer.WriteEndElement();

		}	// FormatElementWithAttributes
		/// <summary>
		/// Writes a bare List element of Item children, with no wrapper, inside whatever element is
		/// open.
		/// </summary>
		protected void FormatElementList(IList items)
		{
			FormatElementList("", items, null, false);
		}	// FormatElementList
		protected void FormatElementList(string elementName, IList items)
		{
			FormatElementList(elementName, items, null, true);
		}	// FormatElementList
		/// <summary>
		/// With createElement, writes an element named Prefix plus elementName that has a
		/// Type="List" attribute and holds a List element of Item children. Without it only the
		/// List element is written, and any attributes go on the element open at that point. Null
		/// or empty items write nothing, each item is cast to string, and empty items produce no
		/// Item because FormatElement skips them.
		/// </summary>
		protected void FormatElementList(string elementName, IList items, List<string> attributes, bool createElement)
		{
			if (items == null || items.Count < 1)
			{
				return;
			}
			if (createElement)
			{
				writer.WriteStartElement(prefix + elementName);
			}
			bool firstPair = true;
			string attribName = "";
			if (attributes != null)
			{
				foreach (string attribVal in attributes)
				{
					if (firstPair)
					{
						firstPair = false;
						attribName = attribVal;
					}
					else
					{
						firstPair = true;
						writer.WriteAttributeString(attribName, attribVal);
					}
				}
			}
			if(createElement)
			{
				writer.WriteAttributeString("Type", "List");
			}
			writer.WriteStartElement("List");
			foreach (string item in items)
			{
				FormatElementNoPrefix("Item", item);
			}
			// With createElement, the first end closes List and the second closes the named
			// wrapper; without it, the single remaining end closes List.
			if (createElement)
			{
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}	// FormatElementList
		/// <summary>
		/// Wraps the elements in Prefix plus collectionName plus "s" and writes each one as a
		/// collectionName element; "Problem" gives a Problems wrapper of Problem children. Active
		/// and Offset attributes come from the parallel states and offsets lists, which are read by
		/// the same index and must be at least as long as elements.
		/// </summary>
		protected void FormatElementCollection(string collectionName, ArrayList elements, List<bool> states, List<string> attributes, List<int> offsets)
		{
			if (elements.Count == 0)
			{
				return;
			}
			writer.WriteStartElement(prefix + collectionName + "s");
			bool firstPair = true;
			string attribName = "";
			if (attributes != null)
			{
				foreach (string attribVal in attributes)
				{
					if (firstPair)
					{
						firstPair = false;
						attribName = attribVal;
					}
					else
					{
						firstPair = true;
						writer.WriteAttributeString(attribName, attribVal);
					}
				}
			}
			int i = 0;
			foreach (string element in elements)
			{
				writer.WriteStartElement(collectionName);
				if(states != null)
				{
					writer.WriteAttributeString("Active", states[i].ToString());
				}
				if (offsets != null)
				{
					writer.WriteAttributeString("Offset", offsets[i].ToString());
				}
				writer.WriteString(element);
				writer.WriteEndElement();
				++i;
			}
			writer.WriteEndElement();
		}	// FormatElementCollection

		/// <summary>
		/// Writes a Prefix plus typeName plus "Names" wrapper holding each name part, prefixed and
		/// skipped when empty, plus derived forms. For first "First", middle "Middle", last "Last"
		/// and suffix "Sr", it gives MiddleInitial "M.", FullName "First Middle Last Sr" and
		/// LastCommaFirstName "Last, First Middle Sr".
		/// </summary>
		protected void FormatName(string typeName, Person person)
		{
			StringBuilder value = new StringBuilder("");
			writer.WriteStartElement(Prefix + typeName + "Names");
			FormatElement(typeName + "FirstName", person.FirstName);
			FormatElement(typeName + "LastName", person.LastName);
			FormatElement(typeName + "MiddleName", person.MiddleName);
			if (person.MiddleName != null && person.MiddleName.Length > 0)
			{
				FormatElement(typeName + "MiddleInitial", person.MiddleName.Substring(0, 1) + ".");
			}
			FormatElement(typeName + "Suffix", person.Suffix);
			value.Append(person.FirstName);
            if (person.MiddleName != null && person.MiddleName.Length > 0)
            {
                value.Append(" " + person.MiddleName);
            }
            value.Append(" " + person.LastName);
            if (person.Suffix != null && person.Suffix.Length > 0)
            {
                value.Append(" " + person.Suffix);
            }
            FormatElement(typeName + "FullName", value.ToString());
			// The LastCommaFirst form joins all four parts with spaces and trims only the ends, so
			// a missing middle name leaves two spaces between the first name and the suffix.
			value.Length = 0;
			value.Append(person.LastName + ", " + person.FirstName + " " + person.MiddleName + " " + person.Suffix);
			FormatElement(typeName + "LastCommaFirstName", value.ToString().Trim());
			// Title is written only when Prefix is non-null, and FormatElement still drops it when
			// it trims to empty.
			if (person.Prefix != null)
			{
				FormatElement(typeName + "Title", person.Prefix.Trim());
			}
			FormatElement(typeName + "AKAFirstName", person.AkaFirstName);
			FormatElement(typeName + "AKALastName", person.AkaLastName);
			writer.WriteEndElement();
		}	// FormatName

		/// <summary>
		/// Same wrapper shape as FormatName, built from the mother's maiden first and last names,
		/// with no middle, suffix or title parts.
		/// </summary>
		protected void FormatMothersMaidenName(string typeName, Person person)
		{
			StringBuilder value = new StringBuilder("");
			writer.WriteStartElement(Prefix + typeName + "Names");
			FormatElement(typeName + "FirstName", person.MotherMaidenFirstName);
			FormatElement(typeName + "LastName", person.MotherMaidenName);
			value.Append(person.MotherMaidenFirstName);
            
			value.Append(" " + person.MotherMaidenName);

            FormatElement(typeName + "FullName", value.ToString());
			value.Length = 0;
			value.Append(person.MotherMaidenName + ", " + person.MotherMaidenFirstName);
			FormatElement(typeName + "LastCommaFirstName", value.ToString().Trim());	
			writer.WriteEndElement();
		}	// FormatMothersMaidenName

		/// <summary>
		/// A corporation gets only the FullName part inside the Names wrapper.
		/// </summary>
		protected void FormatName(string typeName, Corporation corporation)
		{
			StringBuilder value = new StringBuilder("");
			writer.WriteStartElement(Prefix + typeName + "Names");
			FormatElement(typeName + "FullName", corporation.Name);
			writer.WriteEndElement();
		}	// FormatName

		/// <summary>
		/// Writes nothing, not even the wrapper, unless AddressString has text; each part is then
		/// checked on its own.
		/// </summary>
		protected void FormatAddress(string name, Address address)
		{
			if (address == null || (address.AddressString == null || address.AddressString.Length == 0))
			{
				return;
			}
			StringBuilder addressFormatted = new StringBuilder("");
			writer.WriteStartElement(Prefix + name + "Addresses");
			if (address.Address1 != null && address.Address1.Length > 0)
			{
				addressFormatted.Append(address.Address1 + newlineInXml);
				FormatElement(name + "AddressLine1", address.Address1);
			}
			if (address.Address2 != null && address.Address2.Length > 0)
			{
				addressFormatted.Append(address.Address2 + newlineInXml);
				FormatElement(name + "AddressLine2", address.Address2);
			}
			if (address.City != null && address.City.Length > 0)
			{
				addressFormatted.Append(address.City);
				FormatElement(name + "AddressCity", address.City);
			}
			if (address.State != null && address.State.Length > 0)
			{
				addressFormatted.Append(", " + address.State);
				FormatElement(name + "AddressState", address.State);
			}
			if (address.Zip != null && address.Zip.Length > 0)
			{
				addressFormatted.Append("  " + address.Zip);
				FormatElement(name + "AddressZip", address.Zip);
			}
			if (address.Country != null && address.Country.Length > 0)
			{
				addressFormatted.Append("  " + address.Country);
				FormatElement(name + "AddressCountry", address.Country);
			}
			// The formatted form puts each street line before a newline marker, then City, ",
			// State", two spaces before Zip and before Country, and a final newline marker.
			if (addressFormatted.Length > 0)
			{
				addressFormatted.Append(newlineInXml);
				FormatElement(name + "AddressFormatted", addressFormatted.ToString());
			}
			writer.WriteEndElement();
		}	// FormatAdress

        
		/// <summary>
		/// Writes Prefix plus typeName plus "Phones" with one element per filled phone slot, named
		/// after its cleaned phone type; slot 1 is also written as MainPhone. AllPhone joins "Type:
		/// number" pairs with two spaces, e.g. "Home: n1  Cell: n2". Emails are written after the
		/// Phones wrapper closes, so they sit beside it rather than inside.
		/// </summary>
		protected void FormatPhoneAndEmail(string typeName, Person person)
		{
			StringBuilder value = new StringBuilder();
			writer.WriteStartElement(Prefix + typeName + "Phones");
			if (person.Phone1 != null && person.Phone1.PhoneNumber != null && person.Phone1.PhoneNumber.Length > 0)
			{
				// Two slots with the same phone type produce two elements with the same name.
				FormatElement(typeName + MakeValidXMLName(person.Phone1.PhoneType) + "Phone", person.Phone1.PhoneNumber);
				FormatElement(typeName + "MainPhone", person.Phone1.PhoneNumber);
				value.Append(person.Phone1.PhoneType + ": " + person.Phone1.PhoneNumber);
			}
			if (person.Phone2 != null && person.Phone2.PhoneNumber != null && person.Phone2.PhoneNumber.Length > 0)
			{
				FormatElement(typeName + MakeValidXMLName(person.Phone2.PhoneType) + "Phone", person.Phone2.PhoneNumber);
				value.Append("  " + person.Phone2.PhoneType + ": " + person.Phone2.PhoneNumber);
			}
			if (person.Phone3 != null && person.Phone3.PhoneNumber != null && person.Phone3.PhoneNumber.Length > 0)
			{
				FormatElement(typeName + MakeValidXMLName(person.Phone3.PhoneType) + "Phone", person.Phone3.PhoneNumber);
				value.Append("  " + person.Phone3.PhoneType + ": " + person.Phone3.PhoneNumber);
			}
			if (person.Phone4 != null && person.Phone4.PhoneNumber != null && person.Phone4.PhoneNumber.Length > 0)
			{
				FormatElement(typeName + MakeValidXMLName(person.Phone4.PhoneType) + "Phone", person.Phone4.PhoneNumber);
				value.Append("  " + person.Phone4.PhoneType + ": " + person.Phone4.PhoneNumber);
			}
			if (value.Length > 0)
			{
				FormatElement(typeName + "AllPhone", value.ToString().Trim());
			}
			writer.WriteEndElement();
			if (person.Email1 != null)
			{
				FormatElement(typeName + "PrimaryEmail", person.Email1);
			}
			if (person.Email2 != null)
			{
				FormatElement(typeName + "SecondaryEmail", person.Email2);
			}
		}	// FormatPhoneAndEmail
	
		/// <summary>
		/// Same output as the Person overload, built from the corporation's phone and email slots.
		/// </summary>
		protected void FormatPhoneAndEmail(string typeName, Corporation corporation)
		{
            StringBuilder value = new StringBuilder();
            writer.WriteStartElement(Prefix + typeName + "Phones");
            if (corporation.Phone1 != null && corporation.Phone1.PhoneNumber != null && corporation.Phone1.PhoneNumber.Length > 0)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone1.PhoneType) + "Phone", corporation.Phone1.PhoneNumber);
                FormatElement(typeName + "MainPhone", corporation.Phone1.PhoneNumber);
                value.Append(corporation.Phone1.PhoneType + ": " + corporation.Phone1.PhoneNumber);
            }
            if (corporation.Phone2 != null && corporation.Phone2.PhoneNumber != null && corporation.Phone2.PhoneNumber.Length > 0)
            {
                FormatElement(typeName + MakeValidXMLName(corporation.Phone2.PhoneType) + "Phone", corporation.Phone2.PhoneNumber);
                value.Append("  " + corporation.Phone2.PhoneType + ": " + corporation.Phone2.PhoneNumber);
            }
			if (corporation.Phone3 != null && corporation.Phone3.PhoneNumber != null && corporation.Phone3.PhoneNumber.Length > 0)
			{
				FormatElement(typeName + MakeValidXMLName(corporation.Phone3.PhoneType) + "Phone", corporation.Phone3.PhoneNumber);
				value.Append("  " + corporation.Phone3.PhoneType + ": " + corporation.Phone3.PhoneNumber);
			}
			if (corporation.Phone4 != null && corporation.Phone4.PhoneNumber != null && corporation.Phone4.PhoneNumber.Length > 0)
			{
				FormatElement(typeName + MakeValidXMLName(corporation.Phone4.PhoneType) + "Phone", corporation.Phone4.PhoneNumber);
				value.Append("  " + corporation.Phone4.PhoneType + ": " + corporation.Phone4.PhoneNumber);
			}
			if (value.Length > 0)
			{
				FormatElement(typeName + "AllPhone", value.ToString().Trim());
			}
			writer.WriteEndElement();
			if (corporation.Email1 != null)
			{
				FormatElement(typeName + "PrimaryEmail", corporation.Email1);
			}
			if (corporation.Email2 != null)
			{
				FormatElement(typeName + "SecondaryEmail", corporation.Email2);
			}
		}	// FormatPhoneAndEmail

        /// <summary>
        /// Writes the provider's Direct addresses as a Type="List" element; nothing is written for
        /// an empty name, an empty Guid or when no addresses are found.
        /// </summary>
        protected void FormatProviderDirectAddresses(string elementName, Guid providerUid)
        {
            if (string.IsNullOrEmpty(elementName) || providerUid == Guid.Empty)
            {
                return;
            }

            var viewDirectAddresses = ViewSenderDirectAddress.FindSenderDirectAddressForProvider(objectContext, providerUid).ToList();
            FormatDirectAddresses(elementName, viewDirectAddresses);
        }

        /// <summary>
        /// Service-site counterpart of FormatProviderDirectAddresses, with the same empty-input
        /// rules.
        /// </summary>
        protected void FormatServiceSiteDirectAddresses(string elementName, Guid serviceSiteUid)
        {
            if (string.IsNullOrEmpty(elementName) || serviceSiteUid == Guid.Empty)
            {
                return;
            }

            var viewDirectAddresses = ViewSenderDirectAddress.FindSenderDirectAddressForServiceSite(objectContext, serviceSiteUid).ToList();
            FormatDirectAddresses(elementName, viewDirectAddresses);
        }

        /// <summary>
        /// A null or empty list writes nothing, and FormatElementList then skips any empty address
        /// string.
        /// </summary>
        private void FormatDirectAddresses(string elementName, List<ViewSenderDirectAddress> viewDirectAddresses)
        {
            var serviceSiteDirectAddresses = viewDirectAddresses?.Select(x => x.DirectAddress).ToList();

            if (serviceSiteDirectAddresses?.Count > 0)
            {
                FormatElementList(elementName, serviceSiteDirectAddresses);
            }
        }

		/// <summary>
		/// Always writes all five child formats. For DateTime.MinValue each child holds two spaces,
		/// because FormatElement drops empty values and the children would otherwise be missing.
		/// The wrapper gets the Prefix and the children do not.
		/// </summary>
		protected void FormatDateNode(string nodeName, DateTime dateValue)
		{
			writer.WriteStartElement(Prefix + nodeName);
			if (dateValue.Equals(DateTime.MinValue))
			{
				FormatElement("Text", "  ", false, false);
                FormatElement("MonthDayYear", "  ", false, false);
                FormatElement("DayMonthYear", "  ", false, false);
                FormatElement("MonthDayYearTime", "  ", false, false);
                FormatElement("DayOfWeekMonthDayYear", "  ", false, false);
            }
			else
			{
				// Text spells out the month name; MonthDayYear and DayMonthYear differ only in
				// order; MonthDayYearTime adds a 12-hour time with AM/PM; DayOfWeekMonthDayYear
				// puts the weekday name first.
				FormatElement("Text", dateValue.ToString(dateFormatMdy), false, false);
                FormatElement("MonthDayYear", dateValue.ToString(dateFormatNumbers), false, false);
                FormatElement("DayMonthYear", dateValue.ToString("dd/MM/yyyy"), false, false);
                FormatElement("MonthDayYearTime", dateValue.ToString(dateFormatNumbersTime), false, false);
                FormatElement("DayOfWeekMonthDayYear", dateValue.ToString("dddd, MM/dd/yyyy"), false, false);
            }
			writer.WriteEndElement();
		}	// FormatDateNode

		/// <summary>
		/// Converts to UTC, then adds the daylight or standard offset depending on whether the
		/// local time zone is in daylight saving time for the original value, and writes the
		/// month/day/year 12-hour form.
		/// </summary>
		protected void FormatDateTimeAttributeString(string attributeName, DateTime timeValue)
		{
			if (localTimeZone.IsDaylightSavingTime(timeValue))
			{
				writer.WriteAttributeString(attributeName, timeValue.ToUniversalTime().AddHours(daylightSavingsHoursOffset).ToString(dateFormatNumbersTime));
			}
			else
			{
				writer.WriteAttributeString(attributeName, timeValue.ToUniversalTime().AddHours(normalHoursOffset).ToString(dateFormatNumbersTime));
			}

		}	// FormatDateTimeAttributeString

		/// <summary>
		/// Unlike FormatDateTimeAttributeString, adds the offset to the value as given, with no UTC
		/// conversion.
		/// </summary>
		protected DateTime OffsetForClientTimeSettings(DateTime timeValue)
		{
			if (localTimeZone.IsDaylightSavingTime(timeValue))
			{
				return timeValue.AddHours(daylightSavingsHoursOffset);
			}
			else
			{
				return timeValue.AddHours(normalHoursOffset);
			}

		}

		/// <summary>
		/// Blank or whitespace-only input yields an empty string instead of an empty marker pair.
		/// </summary>
		protected string FormatWithStrikethru(string input)
		{
			if (IsNotEmptyString(input))
			{
				return "<strikethru>" + input + "</strikethru>";
			}
			else
			{
				return "";
			}
		}	// FormatWithStrikethru

		/// <summary>
		/// Strikes deleted text through regardless of removeDeletedText, so unlike FormatWithDelete
		/// it never empties the text; blank input comes back unchanged.
		/// </summary>
		protected string FormatWithDeleteAlways(string input, bool isDelete)
		{
			if (isDelete)
			{
				if (IsNotEmptyString(input))
				{
					return "<strikethru>" + input + "</strikethru>";
				}
				else
				{
					return input;
				}
			}
			else
			{
				return input;
			}
		}	// FormatWithDeleteAlways

        /// <summary>
        /// Only the first character changes, and null and one-character strings come back
        /// unchanged: "a" stays "a" while "ab" becomes "Ab".
        /// </summary>
        protected string Capitalize(string input)
        {
            if (input == null || input.Length < 2)
            {
                return input;
            }
            else
            {
                return input.Substring(0, 1).ToUpper() + input.Substring(1, input.Length - 1);
            }
        }

        /// <summary>
        /// Keeps leading acronyms: "HIV test" stays as is because its first two characters are
        /// uppercase, while "Fever" becomes "fever". Strings shorter than two characters are
        /// returned as given.
        /// </summary>
        protected string Uncapitalize(string input)
        {
            if (input == null || input.Length < 2)
            {
                return input;
            }
            else if (char.IsUpper(input[0]) && char.IsUpper(input[1]))
            {
                return input;
            }
            else
            {
                return input.Substring(0, 1).ToLower() + input.Substring(1, input.Length - 1);
            }
        }

        protected string Parenthesize(string input)
        {
            return Parenthesize(input, true);
        }

        /// <summary>
        /// "x" gives " (x)" and "(x)" gives " (x)" without a second pair; leadingSpace false drops
        /// the space. Only a leading parenthesis is checked.
        /// </summary>
        protected string Parenthesize(string input, bool leadingSpace)
		{
			if (input == null || input.Length == 0)
			{
				return input;
			}
			else
			{
				StringBuilder output = new StringBuilder();
				if (leadingSpace)
				{
					output.Append(" ");
				}
				if (input.StartsWith("("))
				{
					output.Append(input);
				}
				else
				{
					output.Append("(");
					output.Append(input);
					output.Append(")");
				}
				return output.ToString();
			}
		}	// Parenthesize

		/// <summary>
		/// Tests the text before the first space: "CBC panel" gives true and "Cbc panel" false. A
		/// word without letters also counts, since uppercasing leaves it unchanged.
		/// </summary>
		protected bool FirstWordAcronym(string input)
		{
			if(input.Length < 1)
			{
				return false;
			}
			char[] delimiterChars = { ' ' };
			string[] words = input.Split(delimiterChars);
			if (words.Length == 0)
			{
				return false;
			}
			string test = words[0];
			return test.ToUpper().Equals(test);
		}

		/// <summary>
		/// With the default conjunctor, ["a","b","c"] gives "a, b and c", two items give "a and b",
		/// one gives "a" and none gives "". lastItemIndex stays -1 for a single item, so no
		/// conjunction is added.
		/// </summary>
		protected string CommaSeparatedList(ArrayList stringSet, string conjunctor = " and ")
		{
			StringBuilder output = new StringBuilder("");
            int lastItemIndex = -1;
            if (stringSet.Count > 1)
            {
                lastItemIndex = stringSet.Count - 1;
            }
            for(int i = 0; i < stringSet.Count; i++)
			{
                if (i > 0)
                {
                    if (i == lastItemIndex)
                    {
                        output.Append(conjunctor);
                    }
                    else
                    {
                        output.Append(", ");
                    }
                }
                output.Append((string)stringSet[i]); 
			}
			return output.ToString();
		}	// CommaSeparatedList

		// Under special circumstances this format is called for to show a strange way to separate individual items in the list

		protected string NamedCommaSeparatedList(ArrayList stringSet, string conjunctor = " and ")
		{
			// The first item is a label followed by "- ", and the rest are joined like
			// CommaSeparatedList: ["Label","a","b","c"] gives "Label- a, b and c" and
			// ["Label","a"] gives "Label- a". A label alone returns "", so a label with no entries
			// prints nothing.
			StringBuilder output = new StringBuilder("");
			if (stringSet.Count == 1)
			{
				return output.ToString();
			}
			output.Append(stringSet[0] + "- ");
			int lastItemIndex = -1;
			// The conjunction needs at least two entries after the label; with one entry
			// lastItemIndex stays -1.
			if (stringSet.Count > 2)
			{
				lastItemIndex = stringSet.Count - 1;
			}
			for (int i = 1; i < stringSet.Count; i++)
			{
				if (i > 1)
				{
					if (i == lastItemIndex)
					{
						output.Append(conjunctor);
					}
					else
					{
						output.Append(", ");
					}
				}
				output.Append((string)stringSet[i]);
			}
			return output.ToString();
		}   // NamedCommaSeparatedList

		/// <summary>
		/// ["Label","a","b"] gives "Label- a; b", and a label alone gives "".
		/// </summary>
		protected string NamedSemicolonSeparatedList(ArrayList stringSet)
		{
			StringBuilder output = new StringBuilder("");
			if (stringSet.Count == 1)
			{
				return output.ToString();
			}
			output.Append(stringSet[0] + "- ");
			for (int i = 1; i < stringSet.Count; i++)
			{
				if (i > 1)
				{
					output.Append("; ");
				}
				output.Append((string)stringSet[i]);
			}
			return output.ToString();
		}   // NamedSemicolonSeparatedList

		/// <summary>
		/// A separator is added only once output is non-empty, and the item in the last position
		/// gets "; and, ": ["a","b","c"] gives "a; b; and, c" and two items give "a; and, b".
		/// </summary>
		protected string SemicolonSeparatedList(ArrayList stringSet)
		{
			StringBuilder output = new StringBuilder("");
			IEnumerator iter = stringSet.GetEnumerator();
			int i=1;
			while (iter.MoveNext())
			{
				string s = (string)iter.Current;
				if (output.Length > 0)
				{
					if (i == stringSet.Count)
					{
						output.Append("; and, ");
					}
					else
					{
						output.Append("; ");
					}
				}
				output.Append(s);
                i++;
            }
			return output.ToString();
		}   // SemicolonSeparatedList
		
		/// <summary>
		/// Every item, the last included, is followed by the newline marker.
		/// </summary>
		protected string NewLineSeparatedList(ArrayList stringSet)
		{
			StringBuilder output = new StringBuilder("");
			IEnumerator iter = stringSet.GetEnumerator();
			while (iter.MoveNext())
			{
				string s = (string)iter.Current;
				output.Append(s + newlineInXml);
			}
			return output.ToString();
		}     // NewLineSeparatedList

		/// <summary>
		/// The tab marker goes only between items, so a single item comes back unchanged.
		/// </summary>
		protected string TabSeparatedList(ArrayList stringSet)
		{
			StringBuilder output = new StringBuilder("");
			IEnumerator iter = stringSet.GetEnumerator();
			while (iter.MoveNext())
			{
				string s = (string)iter.Current;
				if (output.Length > 0)
				{
					output.Append(tableSeparator);
				}
				output.Append(s);
			}
			return output.ToString();
		}     // TabSeparatedList

		/// <summary>
		/// Every item gets a trailing period and items are separated by one space: ["a","b"] gives
		/// "a. b.".
		/// </summary>
		protected string PeriodSeparatedList(ArrayList stringSet)
		{
			StringBuilder output = new StringBuilder("");
			IEnumerator iter = stringSet.GetEnumerator();
			while (iter.MoveNext())
			{
				string s = (string)iter.Current;
				if (output.Length > 0)
				{
					output.Append(" ");
				}
				output.Append(s + ".");
			}
			return output.ToString();
		}   // PeriodSeparatedList

		/// <summary>
		/// Null, empty and whitespace-only strings all count as empty.
		/// </summary>
		protected bool IsNotEmptyString(string s)
		{
			if (s == null)
			{
				return false;
			}
             if (s == "")
			{
				return false;
			}
			if (s.Trim() == "")
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Replaces every character that is not a letter or digit with an underscore, then
		/// capitalizes: "home phone" becomes "Home_phone" and "Cell-Work" becomes "Cell_Work".
		/// </summary>
		protected string MakeValidXMLName(string name)
		{
			StringBuilder validName = new StringBuilder(name);
			for (int i = 0; i < validName.Length; ++i)
			{
				if (!char.IsLetterOrDigit(validName[i]))
				{
					validName[i] = '_';
				}
			}
            return Capitalize(validName.ToString());
		}

		/// <summary>
		/// Spaces are removed before cleaning, so "home phone" becomes "Homephone" instead of
		/// "Home_phone".
		/// </summary>
		protected string MakeValidXMLNameRemoveSpaces(string name)
		{
			return MakeValidXMLName(name.Replace(" ",""));
		}

		protected bool FormatHtmlString(string elementName, string input)
		{
			return FormatHtmlString(elementName, input, false, null);
		}

		/// <summary>
		/// The element is always written, because the HTML="true" attribute makes
		/// FormatElementWithAttributes keep even an empty value, and the method always returns
		/// true.
		/// </summary>
		protected bool FormatHtmlString(string elementName, string input, bool isStrikethru, string precedingText = null)
		{
            var attributes = new List<string>();
            // This local shadows the prefix field and decides whether the Prefix is added: true
            // only when precedingText is null.
            var prefix = (precedingText == null);
            if (precedingText != null)
            {
                attributes.Add("PrecedingText");
                attributes.Add(precedingText);
            }

			attributes.Add("HTML");
			attributes.Add("true");
            FormatElementWithAttributes(elementName, input, attributes, prefix);

			return true;
		}	// FormatHtmlString

        /// <summary>
        /// The Rtf setter of a RichTextBox does the check; an ArgumentException from it means the
        /// text is not valid RTF.
        /// </summary>
        public bool ValidRtf(string text)
        {
            try
            {
                var tst = new RichTextBox();
                tst.Rtf = text;
               

                return true;
            }
            catch (ArgumentException ex)
            {
                return false;
            }
        }

        protected bool FormatRtfString(string input, string elementName, string uid)
        {
            return FormatRtfString(input, elementName, uid, Guid.Empty, DateTime.MinValue, false, null);
        }

        /// <summary>
        /// Writes input as an element and returns whether visible, non-struck text was produced.
        /// With useEncoding, RTF holding ink or metafile data is written raw with Uid, Encoded,
        /// Format and optional AddendumParenthesis and GraphicNoteUid attributes and returns false,
        /// and other RTF becomes plain text. Without it, RTF becomes plain text and ink content
        /// gets only a Uid attribute. Non-RTF input is written as is, and blank input writes
        /// nothing and returns false.
        /// </summary>
        protected bool FormatRtfString(string input, string elementName, string uid, Guid personUid, DateTime modified, bool isStrikethru, string precedingText = null)
        {
            var anyTextFormatted = false;
            var endText = "";
            var attributes = new List<string>();
            // Same shadowing as in FormatHtmlString: elements carrying a PrecedingText attribute
            // are written without the Prefix.
            var prefix = (precedingText == null);

            if (precedingText != null)
            {
                attributes.Add("PrecedingText");
                attributes.Add(precedingText);
            }


            if (IsNotEmptyString(input))
            {
                RichTextBox rtBox = null;
                var addendumStuff = new StringBuilder();
                // Empty when personUid is Guid.Empty, so the addendum branches below apply only
                // when an author is given.
                addendumStuff.Append(FormatAddendumStrangeness(personUid, modified));
                if (useEncoding)
                {
                    try
                    {
                        int useLength = 300;
                        if (input.Length < 300)
                        {
                            useLength = input.Length;
                        }
                        if (input.StartsWith(@"{\rtf1"))
                        {
                            rtBox = new RichTextBox();  
							rtBox.Rtf = input;
                            // "InkStream:" or "wmetafile8" in the raw RTF selects the encoded
                            // path.
                            if (input.IndexOf("InkStream:") != -1 || input.IndexOf("wmetafile8") != -1)
                            {
                                string useUid = "";
                                // The Guid text sits between "GraphicNoteUid:" and the next colon;
                                // 15 is the marker's length, so uidStart lands on the first
                                // character after it. The span is used only when it is shorter
                                // than 42 characters.
                                int uidStart = input.IndexOf("GraphicNoteUid:");
                                if (uidStart > 0)
                                {
                                    uidStart += 15;
                                    int uidEnd = input.IndexOf(":", uidStart);
                                    if (uidEnd > 0 && uidEnd - uidStart < 42)
                                    {
                                        useUid = input.Substring(uidStart, uidEnd - uidStart);
                                    }
                                }
                                attributes.Add(elementName + "Uid");
                                attributes.Add(uid);
                                attributes.Add("Encoded");
                                attributes.Add("true");
                                attributes.Add("Format");
                                attributes.Add("rtf");
                                if (addendumStuff.Length > 0)
                                {
                                    attributes.Add("AddendumParenthesis");
                                    attributes.Add(addendumStuff.ToString());
                                }
                                if (useUid.Length > 0)
                                {
                                    attributes.Add("GraphicNoteUid");
                                    attributes.Add(useUid);
                                }
                                FormatElementWithAttributes(elementName, input, attributes, prefix);
                                // Clearing endText stops the block below from writing a second,
                                // plain-text element, so this path returns false.
                                endText = "";
                            }
                            else
                            {
                                // Swaps the list-bullet text group for a bullet control word and
                                // reloads, so bullets survive in Text; newlines then become the
                                // newline marker.
                                var useInput = rtBox.Rtf.Replace(@"{\pntext\f1\'B7\tab}", @"\bullet  ");
                                rtBox.Clear();
                                rtBox.Rtf = useInput;
                                endText = rtBox.Text;
                                endText = endText.Replace("\n", newlineInXml);
                            }
                        }
                        else
                        {
                            endText = input;
                        }
                    }
                    catch(ArgumentException ex)
                    {
                        // Invalid RTF falls back to writing the raw input as text.
                        endText = input;
                    }
                    finally
                    {
                        // The RichTextBox is disposed on every path, including when the Rtf setter
                        // throws.
                        if (rtBox != null)
                        {
                            rtBox.Dispose();
                            rtBox = null;
                        }
                    }
                    // Blank plain text writes nothing here and leaves the result false.
                    if (endText.Trim().Length > 0)
                    {
                        if (addendumStuff.Length > 0)
                        {
                            // With isStrikethru, FormatWithDelete returns "" while
                            // removeDeletedText is set, so the element carries only its attributes
                            // or is skipped when it has none.
                            FormatElementWithAttributes(elementName, FormatWithDelete(endText + addendumStuff.ToString(), isStrikethru), attributes, prefix);
                        }
                        else
                        {
                            
                            FormatElementWithAttributes(elementName, FormatWithDelete(endText, isStrikethru), attributes, prefix);
                        }
                        anyTextFormatted = !isStrikethru;
                    }
                }
                else if (input.StartsWith(@"{\rtf1"))
                {
                    var useText = "";
                    try
                    {
                        rtBox = new RichTextBox();
                        rtBox.Rtf = input;

                     
                        // Ink data found after the start of the converted text is cut off, keeping
                        // only the text before it.
                        int inkPos = rtBox.Text.IndexOf("InkStream:");
                        if (inkPos > 0) // Something went wrong and the Ink stuff is in the boilerplate
                        {
                            useText = rtBox.Text.Substring(0, inkPos);
                        }
                        else
                        {
                            useText = rtBox.Text.Replace("\n", newlineInXml);
                        }
                    }
                    catch(ArgumentException ex)
                    {
                    }
                    finally
                    {
                        if (rtBox != null)
                        {
                            rtBox.Dispose();
                            rtBox = null;
                        }
                    }
                    // The raw RTF is tested here, not the plain text. The attribute list is
                    // replaced by just the Uid pair, so any PrecedingText is dropped and the
                    // element is written even with empty text; this path returns true whatever
                    // isStrikethru is.
                    if (input.IndexOf("InkStream:") != -1) // Special handler to tell the browser edit scrible control that there is something to edit here
                    {
                        attributes.Clear();
                        attributes.Add(elementName + "Uid");
                        attributes.Add(uid);
                        FormatElementWithAttributes(elementName, useText, attributes, prefix);
                        anyTextFormatted = true;
                    }
                    else
                    {
                        // When the RTF failed to load, useText is empty, so an element appears
                        // only if attributes were supplied.
                        if (addendumStuff.Length > 0 && useText.Trim().Length > 0)
                        {
                            FormatElementWithAttributes(elementName, FormatWithDelete(useText + addendumStuff.ToString(), isStrikethru), attributes, prefix);
                        }
                        else
                        {
                            FormatElementWithAttributes(elementName, FormatWithDelete(useText, isStrikethru), attributes, prefix);
                        }
                        anyTextFormatted = !isStrikethru;
                    }
                }
                else
                {
                    // Addendum text is appended only to non-blank input.
                    if (addendumStuff.Length > 0 && input.Trim().Length > 0)
                    {
                        FormatElementWithAttributes(elementName, FormatWithDelete(input + addendumStuff.ToString(), isStrikethru), attributes, prefix);
                    }
                    else
                    {
                        FormatElementWithAttributes(elementName, FormatWithDelete(input, isStrikethru), attributes, prefix);
                    }
                    anyTextFormatted = !isStrikethru;
                }
            }
			return anyTextFormatted;

		}	// FormatRtfString

		/// <summary>
		/// Builds the text appended after an addendum: " (Addendum By 'NAME' TIME) " when the
		/// person is found, or " (Addendum TIME) " when not, with TIME in the month/day/year
		/// 12-hour form. An empty Guid yields "", which callers test by length.
		/// </summary>
		protected string FormatAddendumStrangeness(Guid who, DateTime when)
		{
			if (who.Equals(System.Guid.Empty))
			{
				return "";
			}
			StringBuilder addendumStuff = new StringBuilder();
			addendumStuff.Append(" (Addendum By '");
            Person person = null;
            // Chooses between an object already loaded in the context and a PersonFactory search.
            if (UseContextObjects)
            {
                person = objectContext.GetLocalObject<Person>(who);
            }
            else
            {
                PersonFactory personFactory = new PersonFactory(objectContext);
                person = personFactory.FindObject(who);
            }
			if (person != null)
			{
				addendumStuff.Append(person.FullName);
                addendumStuff.Append("' ");
			}
			else
			{
				// Clearing drops the " (Addendum By '" start, so the unknown-author form has no
				// empty quotes.
				addendumStuff.Length = 0;
				addendumStuff.Append(" (Addendum ");
			}
			addendumStuff.Append(when.ToString(dateFormatNumbersTime));
			addendumStuff.Append(") ");
			return addendumStuff.ToString();
		}	// FormatAddendumStrangeness

		/// <summary>
		/// Returns text without writing anything: RTF becomes its plain text with newline markers
		/// and ink data after the start cut off, invalid RTF gives "", non-RTF input comes back
		/// unchanged and blank input gives "".
		/// </summary>
		protected string ExtractRtfString(string input)
		{
			RichTextBox rtBox = null;
			var value = new StringBuilder("");
			if (IsNotEmptyString(input))
			{
				if (input.StartsWith(@"{\rtf1"))
				{
					try
					{
						rtBox = new RichTextBox();
						rtBox.Rtf = input;
						int inkPos = rtBox.Text.IndexOf("InkStream:");
						if (inkPos > 0) // Something went wrong and the Ink stuff is in the boilerplate
						{
							value.Append(rtBox.Text.Substring(0, inkPos));
						}
						else
						{
							value.Append(rtBox.Text.Replace("\n", newlineInXml));
						}
					}
					catch(ArgumentException ex)
					{
						// Not need, leave value empty
					}
					finally
					{
						if (rtBox != null)
						{
							rtBox.Dispose();
							rtBox = null;
						}
					}
				}
				else
				{
					value.Append(input);
				}
			}
			return value.ToString();
		}	// ExtractRtfString

		/// <summary>
		/// Deleted input returns "" while removeDeletedText is set; otherwise non-blank deleted
		/// text is wrapped in strikethru markers, and all other input comes back unchanged.
		/// </summary>
		protected string FormatWithDelete(string input, bool isDelete)
		{
			if (removeDeletedText & isDelete)
			{
				return "";
			}
			if (isDelete)
			{
				if (IsNotEmptyString(input))
				{
					return "<strikethru>" + input + "</strikethru>";
				}
				else
				{
					return input;
				}
			}
			else
			{
				return input;
			}
		}	// FormatWithDelete

		/// <summary>
		/// In-place form of the same rule: the builder is emptied, or wrapped in strikethru markers
		/// when it is not empty.
		/// </summary>
		protected void FormatWithDelete(StringBuilder input, bool isDelete)
		{
			if (removeDeletedText & isDelete)
			{
				input.Length = 0;
				return;
			}
			else if (isDelete)
			{
				if (input.Length > 0)
				{
					input.Insert(0, "<strikethru>");
					input.Append("</strikethru>");
				}
			}
		}	// FormatWithDelete

		/// <summary>
		/// {1, 2, 255} gives "1,2,255,": each value is followed by a comma, the last one included.
		/// </summary>
		protected string ByteArrayToIntsString(byte[] input)
		{
			StringBuilder value = new StringBuilder();
			for (int i = 0; i < input.Length; ++i)
			{
				value.Append(input[i].ToString() + ",");
			}
			return value.ToString();
		}

		/// <summary>
		/// Records every Field whose Format has Layout "Mapped" and a Guid, reads an optional
		/// AsOfDate, then loads in one query all MapItems whose MapSourceUid is among those Guids.
		/// Null parameters change nothing. Duplicate Guids and names are skipped, and mappedFields
		/// keeps entries from earlier calls.
		/// </summary>
		protected void PrepareMappings(string fieldParameters, Neo.Core.ObjectContext context)
		{
			if (fieldParameters == null)
			{
				return;
			}
			List<Guid> getSubsFor = new List<Guid>();
			XmlDocument doc = new XmlDocument();
			// The fragment may hold several top-level elements, such as many Field elements and an
			// AsOfDate, so it is parsed as the inner XML of a FieldParmRoot element.
			XmlNode rootField = doc.CreateNode(XmlNodeType.Element, "FieldParmRoot", null);
            if (fieldParameters.Contains('&')) // ODD. Client has decided to allow & to display charts when patient has an &. We want it to work for our stuff too
            {
                rootField.InnerXml = fieldParameters.Replace("&", "&amp;");
            }
            else
            {
                rootField.InnerXml = fieldParameters;
            }
			XmlNodeList fieldList = rootField.SelectNodes("Field");
			foreach (XmlNode fieldNode in fieldList)
			{
				// Each Field needs a Name attribute; a Field without one throws here.
				var fieldName = fieldNode.Attributes[_fieldName].Value;
				XmlNode formatNode = fieldNode.SelectSingleNode("Format");
				if (formatNode != null)
				{
					if (formatNode.Attributes["Layout"] != null)
					{
						string layoutValue = formatNode.Attributes["Layout"].Value;
						if (layoutValue != null && layoutValue == "Mapped")
						{
							if (formatNode.Attributes["Guid"] != null)
							{
								string guidValue = formatNode.Attributes["Guid"].Value;
								if (guidValue != null && fieldName != null)
								{
									// The Guid attribute must be text the Guid constructor
									// accepts, or this throws.
									var guidVal = new Guid(guidValue);
									if (!getSubsFor.Contains(guidVal))
									{
										getSubsFor.Add(guidVal);
									}
                                    if (!mappedFields.Contains(fieldName))
                                    {
                                        mappedFields.Add(fieldName);
                                    }
								}
							}
						}
					}
				}
			}
			var asOfDateNode = rootField.SelectSingleNode("AsOfDate");
			if (asOfDateNode != null)
			{
				if (asOfDateNode.Attributes["Value"] != null)
				{
					// DateTime.Parse reads the value with the current culture and throws on text
					// it cannot read.
					generateAsOf = DateTime.Parse(asOfDateNode.Attributes["Value"].Value);
				}
			}
            // mappings is assigned only when some field is mapped, and a new result replaces any
            // earlier one.
            if (getSubsFor.Count > 0)
            {
                MapItemFactory mapFactory = new MapItemFactory(context);
                DynamicQualifier dynamicQualifier = new DynamicQualifier();
                dynamicQualifier.AppendInCondition("MapSourceUid", getSubsFor.ToArray());

                var fetchSpecification = new FetchSpecification(mapFactory.EntityMap, dynamicQualifier.Qualifer);

                mappings = mapFactory.Find(fetchSpecification);
            }
		}

		/// <summary>
		/// Returns the source Uid followed by the substitution texts, e.g. "S,X, Y" for tests [a,
		/// b] mapped to "X" and "Y". The source Uid comes from the mapping of the first Guid in
		/// tests, and each Guid adds its text in order. Returns "" when the field is not mapped or
		/// the first Guid has no mapping.
		/// </summary>
		protected string FindMappedValueList(string fieldName, List<Guid> tests)
		{
			StringBuilder value = new StringBuilder();
            if (mappedFields.Contains(fieldName))
			{
				var mapping = mappings.FirstOrDefault(x => x.FindTableFromItemUid.Equals(tests.FirstOrDefault()));
				var mapSourceUid = mapping?.MapSourceUid;
				if (!mapSourceUid.HasValue)
				{
					return string.Empty;
				}
				// A Guid with no substitution text adds null, which string.Join writes as an empty
				// entry, so Any is true whenever tests has items.
				var subTexts = tests.Select(test =>
					mappings.FirstOrDefault(item => item.FindTableFromItemUid.Equals(test) && item.SubstitutionText != null)
						?.SubstitutionText).ToList();
				if (subTexts.Any())
				{
					value.Append(mapSourceUid.ToString() + ",");
					value.Append(string.Join(", ", subTexts));
				}
			}
			return value.ToString();
		}	// FindMappedValueList

		/// <summary>
		/// Collects every mapping of the Guid that has substitution text as "source,text" pairs
		/// joined by semicolons, e.g. "S1,X;S2,Z"; returns "" when the field is not mapped or
		/// nothing matches.
		/// </summary>
		protected string FindMappedValue(string fieldName, Guid test)
		{
			StringBuilder value = new StringBuilder();
            if (mappedFields.Contains(fieldName))
            {
                foreach (MapItem mapping in mappings)
				{
					if (mapping.FindTableFromItemUid.Equals(test) && mapping.SubstitutionText != null)
                    {
						if (value.Length > 0)
                        {
                            value.Append(";");
                        }
                        value.Append(mapping.MapSourceUid.ToString() + "," + mapping.SubstitutionText);
					}
				}
			}
			return value.ToString();
		}	// FindMappedValue

		/// <summary>
		/// The root wrapper lets several top-level elements parse. Returns the Value of the first
		/// WithinVisit element at any depth, or null when there is none or it has no Value; null
		/// parameters give an empty root and null, and malformed XML throws.
		/// </summary>
		protected string GetVisitIdInFieldParms(string fieldParameters)
		{
			var rootField = XElement.Parse("<root>" + fieldParameters + "</root>");
			var withinVisitElement = rootField.Descendants("WithinVisit").FirstOrDefault();
			string withinVisit = withinVisitElement?.Attribute("Value")?.Value;
			return withinVisit;
		}

        /// <summary>
        /// Fetches each relation's PatientReferrals from the relation's own context and turns each
        /// referral into a text line and a nine-column row. When at least one line exists it writes
        /// an element named fieldName, without the Prefix, holding a List of the lines followed by
        /// a Table of the rows; relations without referrals add nothing.
        /// </summary>
        protected void FormatReferrals(IList<PatientProviderRelationship> relations, string fieldName)
        {
            ArrayList referralLines = new ArrayList();
            List<string[]> referralTable = new List<string[]>();
            StringBuilder referLine = new StringBuilder();
            if (relations != null && relations.Count > 0)
            {
                foreach (PatientProviderRelationship relation in relations)
                {
                    // Column positions follow FormatReferralTable's headers: 0 refer-to name, 1
                    // specialty, 2 status, 3 service site, 4 appointment, 5 referral notes, 6
                    // relation notes, 7 visit, 8 care type.
                    string[] columns = new string[9];
                    referLine.Length = 0;
                    DynamicQualifier qualifier = new DynamicQualifier();
                    qualifier.AppendCondition("PatientProviderRelationshipUid", relation.PatientProviderRelationshipUid);
                    var fetchSpecification = new FetchSpecification(typeof(PatientReferral));
                    fetchSpecification.Qualifier = qualifier.Qualifer;

                    IEntityObjectList<PatientReferral> referrals = (IEntityObjectList<PatientReferral>)relation.Context.GetLocalObjects(fetchSpecification);
                    if (referrals != null && referrals.Count >= 1)
                    {
                        foreach (PatientReferral referral in referrals)
                        {
                            columns = new string[9];
                            referLine.Length = 0;
                            if (relation.ProviderUid != Guid.Empty && relation.Provider != null && relation.Provider.Person != null)
                            {
                                referLine.Append(relation.Provider.Person.FullNameFormal);									// Provider:  Dr. John Doe, MD, Specialty (pediatrics), Care Type for visit (primary care), Notes:  Out of town last week.  
																															// Or: Provider: ABC Clinic, Specialty (pediatrics), Care Type for visit (primary care), Notes:  Out of town last week.  
                                columns[0] = relation.Provider.Person.FullNameFormal;
                            }
                            else if (relation.MedicalServicesProviderUid != Guid.Empty && relation.MedicalServicesProvider != null && relation.MedicalServicesProvider.Corporation != null)
                            {
                                // Without a usable provider person, the medical services
                                // provider's corporation name is used.
                                referLine.Append(relation.MedicalServicesProvider.Corporation.Name);
                                columns[0] = relation.MedicalServicesProvider.Corporation.Name;
                            }
                            else
                            {
                                // A single space instead of null keeps a Column element in the
                                // row, since FormatElementNoPrefix writes nothing for empty
                                // values.
                                columns[0] = " ";
                            }
                            if (relation.ProviderUid != Guid.Empty && relation.Provider != null && relation.Provider.SpecialtyUid != Guid.Empty && relation.Provider.Specialty != null && relation.Provider.Specialty.Name != null)
                            {
                                referLine.Append(" (" + relation.Provider.Specialty.Name + ")");
                                columns[1] = relation.Provider.Specialty.Name;
                            }
                            else
                            {
                                columns[1] = " ";
                            }
                            if (referral.ReferralTrackingStatusUid != Guid.Empty && referral.ReferralTrackingStatus.Name != null)
                            {
                                referLine.Append(" Status: " + referral.ReferralTrackingStatus.Name);
                                columns[2] = referral.ReferralTrackingStatus.Name;
                            }
                            else
                            {
                                columns[2] = " ";
                            }
                            if (relation.ServiceSiteUid != Guid.Empty && relation.ServiceSite.Name != null)
                            {
                                referLine.Append(" Service Site: " + relation.ServiceSite.Name);
                                columns[3] = relation.ServiceSite.Name;
                            }
                            else
                            {
                                columns[3] = " ";
                            }
                            // AppointmentDate is formatted only after AppointmentDateNull shows a
                            // value is set.
                            if (referral.AppointmentDateNull != null)
                            {
                                referLine.Append(" Appointment: " + referral.AppointmentDate.ToString(dateFormatNumbersTime));
                                columns[4] = (referral.AppointmentDate.ToString(dateFormatNumbersTime));
                            }
                            else
                            {
                                columns[4] = " ";
                            }
                            if (referral.Notes != null)
                            {
                                referLine.Append(" " + referral.Notes);
                                columns[5] = referral.Notes;
                            }
                            else
                            {
                                columns[5] = " ";
                            }
                            if (relation.Notes != null)
                            {
                                referLine.Append(" " + relation.Notes);
                                columns[6] = relation.Notes;
                            }
                            else
                            {
                                columns[6] = " ";
                            }
                            if (referral.VisitUid != Guid.Empty)
                            {
                                // The line shows only the visit date, while the column holds date
                                // and time.
                                referLine.Append(" Visit: " + referral.Visit.VisitDate.ToString(dateFormatNumbers));
                                columns[7] = referral.Visit.VisitDate.ToString(dateFormatNumbersTime);
                            }
                            else
                            {
                                columns[7] = " ";
                            }
                            // Care type comes from the relation's provider care type, and
                            // otherwise from the medical services provider's type.
                            if (relation.ProviderCareTypeUid != Guid.Empty && relation.ProviderCareType.Name != null)
                            {
                                referLine.Append(" Care Type: " + relation.ProviderCareType.Name);
                                columns[8] = relation.ProviderCareType.Name;
                            }
                            else if (relation.MedicalServicesProviderUid != Guid.Empty && relation.MedicalServicesProvider != null && relation.MedicalServicesProvider.MedicalServicesTypeUid != Guid.Empty && relation.MedicalServicesProvider.MedicalServicesType != null && relation.MedicalServicesProvider.MedicalServicesType.Name != null)
                            {
                                referLine.Append(" Care Type: " + relation.MedicalServicesProvider.MedicalServicesType.Name);
                                columns[8] = relation.MedicalServicesProvider.MedicalServicesType.Name;
                            }
                            else
                            {
                                columns[8] = " ";
                            }

                            // Line and row are added together, so the List and the Table stay in
                            // step.
                            if (referLine.Length > 0)
                            {
                                referralLines.Add(referLine.ToString());
                                referralTable.Add(columns);
                            }
                        }
                    }
                }
                if (referralLines.Count > 0)
                {
                    writer.WriteStartElement(fieldName);
                    // The overload without a name writes a bare List directly under the fieldName
                    // element.
                    FormatElementList(referralLines);
                    FormatReferralTable(referralTable);
                    writer.WriteEndElement();
                }

            }
        }

		/// <summary>
		/// Writes nine Header elements with Name and Width="15" attributes and empty text, kept
		/// because they have attributes, then one Row per referral with one Column per cell in
		/// header order.
		/// </summary>
		private void FormatReferralTable(List<string[]> rows)
		{
            if (rows.Count > 0)
            {
                writer.WriteStartElement("Table");
                List<string> attributes = new List<string>();
				attributes.Add(_fieldName);
                attributes.Add("Refer To");
                attributes.Add("Width");
				attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
				attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Specialty");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Status");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Service Site");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Appointment");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Appt Notes");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Referral Notes");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Visit");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                attributes.Add(_fieldName);
                attributes.Add("Care Type");
                attributes.Add("Width");
                attributes.Add("15");
                FormatElementNoPrefix("Header", "", attributes);
                attributes.Clear();
                foreach (string[] row in rows)
                {
                    writer.WriteStartElement("Row");


                    foreach (string elementText in row)
                    {
                        FormatElementNoPrefix("Column", elementText);
                    }

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
		}

        /// <summary>
        /// Builds medication directions. When structured SIG details apply, each detail becomes one
        /// comma-joined line and the lines are joined with semicolons. Otherwise the full-text SIG
        /// or the name is returned alone, with no association, completion or addendum text added.
        /// </summary>
        /// <summary>
        /// The medication as an item's name: the short form, without association or notes.
        /// </summary>
        protected string FormatMedication(MedicationSIG medSIG, RelVisitMedication relVisitMedication, bool isDeleted)
        {
            // Short form with no association, no discontinue notes, the default pending status and
            // no addendum.
            return FormatMedication(medSIG, relVisitMedication, isDeleted, false, null, true);
        }

        /// <summary>
        /// The long form adds refills, quantity, start and end dates, SIG comment, discontinue
        /// reason unless currentMedStatus is Active, and maintenance and administered flags to each
        /// detail line. needAssociation appends linked diagnoses, and relVisitMedication adds
        /// Completed Rx or Pending Rx and, with withAddendum, who deleted or appended it and when.
        /// </summary>
        protected string FormatMedication(MedicationSIG medSIG, RelVisitMedication relVisitMedication, bool isDeleted, bool needAssociation, string notes, bool shortForm, MedicationStatus currentMedStatus = MedicationStatus.Pending, bool withAddendum = false)
		{
            StringBuilder sb = new StringBuilder("");
            ArrayList displayItems = new ArrayList();
            ArrayList displayLines = new ArrayList();
            // Build up ArrayList of MedicationSIG
            // If medication order is linked to a drug, we'll translate to the structured information for the medication
            IEntityObjectList<SIGDetail> details = medSIG.AllSIGDetailGetSortedList("DisplayOrder");
            // Structured details are used only when some exist and FDB_MEDID is positive or
            // FDB_RMID is null or zero; otherwise the full-text SIG, then the name, is returned.
            if (details.Count > 0 && (medSIG.FDB_MEDID > 0 || !medSIG.FDB_RMIDNull.HasValue || medSIG.FDB_RMID == 0))
            {
                foreach (SIGDetail sigDetail in details)
                {
                    // A detail without SIGText adds the SIG's name and its e-prescribe direction
                    // as two separate items.
                    if (string.IsNullOrEmpty(sigDetail.SIGText))
                    {
                        displayItems.Add(sigDetail.MedicationSIG.Name);
                        displayItems.Add(sigDetail.DirectionEPrescribe);
                    }
                    else
                    {
                        displayItems.Add(sigDetail.SIGText);
                    }
                    // Duration 1 gives "1 day" and larger values give "N days"; zero or negative
                    // durations add nothing.
                    if (!sigDetail.IsDBNullValue("Duration"))
                    {
                        if (sigDetail.Duration == 1)
                        {
                            displayItems.Add(sigDetail.Duration.ToString() + " day");
                        }
                        else if (sigDetail.Duration > 0)
                        {
                            displayItems.Add(sigDetail.Duration.ToString() + " days");
                        }
                    }
                    if (!shortForm)
                    {

                        if (!sigDetail.MedicationSIG.IsDBNullValue("RefillQuantity") && sigDetail.MedicationSIG.RefillQuantity > 0)
                        {
                            if (sigDetail.MedicationSIG.RefillQuantity > 1)
                            {
                                displayItems.Add(sigDetail.MedicationSIG.RefillQuantity.ToString() + " refills");
                            }
                            else
                            {
                                displayItems.Add(sigDetail.MedicationSIG.RefillQuantity.ToString() + " refill");
                            }
                        }
                        if (IsNotEmptyString(sigDetail.Quantity))
                        {
                            displayItems.Add("for a total of " + sigDetail.Quantity);
                        }
                        if (!sigDetail.IsDBNullValue("ItemStartDate"))
                        {
                            displayItems.Add("start on " + sigDetail.ItemStartDate.ToString(dateFormatMdy));
                        }
                        if (!sigDetail.IsDBNullValue("ItemStopDate"))
                        {
                            displayItems.Add("end on " + sigDetail.ItemStopDate.ToString(dateFormatMdy));
                        }
                        if (IsNotEmptyString(sigDetail.SIGComment))
                        {
                            displayItems.Add(sigDetail.SIGComment);
                        }
                        if (currentMedStatus != MedicationStatus.Active)
                        {
                            if (sigDetail.MedicationSIG.DiscontinueReasonUid != Guid.Empty)
                            {
                                if (notes != null && notes.Length > 0)
                                {
                                    displayItems.Add("discontinued because:  " + sigDetail.MedicationSIG.DiscontinueReason.Name + " " + notes);
                                }
                                else
                                {
                                    displayItems.Add("discontinued because:  " + sigDetail.MedicationSIG.DiscontinueReason.Name);
                                }
                            }
                        }
                        if (sigDetail.MedicationSIG.IsMaintenanceDrug)
                        {
                            displayItems.Add("maintenance drug");
                        }
                        if (sigDetail.MedicationSIG.IsAdministered)
                        {
                            displayItems.Add("administered");
                        }
                    }
                   	// Passing ", " as the conjunctor makes every separator a comma, e.g. "Take one
                   	// tablet daily, 10 days". FormatWithDeleteAlways strikes deleted lines through
                   	// regardless of removeDeletedText.
                   	displayLines.Add(FormatWithDeleteAlways(CommaSeparatedList(displayItems, ", "), isDeleted));
                    displayItems.Clear();
                }
            }
            else
            {
                if (IsNotEmptyString(medSIG.FullTextSIG))
                {
                       sb.Append(medSIG.FullTextSIG);
                       return FormatWithDeleteAlways(sb.ToString(), isDeleted);
 
                }
                else if (IsNotEmptyString(medSIG.Name))
                {
                       sb.Append(medSIG.Name);
                       return FormatWithDeleteAlways(sb.ToString(), isDeleted);

                }
                else
                {
                       return "";
                }
            }

           
            // Lines are joined by SemicolonSeparatedList, so two details give "L1; and, L2".
            StringBuilder result = new StringBuilder(SemicolonSeparatedList(displayLines));
            if (needAssociation && medSIG.RelMedicationDiagnosisMedicationSIG != null && medSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
            {
                var addStuff = new ArrayList();
                for (int i = 0; i < medSIG.RelMedicationDiagnosisMedicationSIG.Count; i++)
                {
                    IDiagnosis diag = medSIG.RelMedicationDiagnosisMedicationSIG[i].Diagnosis;
                    // Code10 is used, or Code9 when Code10 is empty, followed by the code
                    // description.
                    addStuff.Add((String.IsNullOrEmpty(diag.Code10) ? diag.Code9 : diag.Code10) + " " + diag.CodeDescription);
                }
                result.Append(FormatWithDeleteAlways(".  Prescription associated to " + CommaSeparatedList(addStuff, " and ") + ".  ", isDeleted));
            }
            if (relVisitMedication != null)
            {
                // A null or empty workflow status counts as completed, and any other status as
                // pending.
                var isCompleted = (relVisitMedication.RxWorkflowStatusUid.AsNullable() ?? Guid.Empty) == Guid.Empty;
                result.Append(". " + (isCompleted ? _completedRx : _pendingRx ));
                if (withAddendum)
                {
                    if (relVisitMedication.AddendumNotes != null)
                    {
                        var addendumNotes = "";
                        string startDelim = "";
                        if (relVisitMedication.IsDelete)
                        {
                            addendumNotes = "Deleted By";
                            startDelim = "Deleted";
                        }
                        else if (relVisitMedication.IsAddendum)
                        {
                            addendumNotes = "Appended By";
                            startDelim = "Addendum";
                        }
                        if (!string.IsNullOrEmpty(addendumNotes))
                        {
                            // AddendumNotes is an XML fragment, so it is wrapped in a root first.
                            // The child named Deleted or Addendum supplies Date and Name
                            // attributes, giving e.g. " (Deleted By 'NAME' DATE)"; malformed notes
                            // make Parse throw.
                            var rootAddendum = XElement.Parse("<RootAddendumNotes>" + relVisitMedication.AddendumNotes + "</RootAddendumNotes>");
                            var desiredNode = rootAddendum.Element(startDelim);
                            if (desiredNode != null)
                            {
                                var date = XUtil.GetAttributeValue(desiredNode, typeof(string), "Date") as string;
                                var who = XUtil.GetAttributeValue(desiredNode, typeof(string), _fieldName) as string;
                                result.Append(" (" + addendumNotes + " '" + who + "' " + date + ")");
                            }
                        }
                    }
                }
            }
            // Any non-empty result ends with ".  ", e.g. "Take one tablet daily, 10 days.
            // Completed Rx.  ".
            if (result.Length > 0)
            {
                result.Append(".  ");
            }
            return result.ToString();
        }	// FormatMedication

		/// <summary>
		/// Returns "" unless the SIG is administered; otherwise a comma-separated list of labeled
		/// fields with "n/a" for each missing value, e.g. "Administration Site: n/a, Lot # n/a,
		/// ...".
		/// </summary>
		protected string FormatMedicationAdministration(MedicationSIG medSig)
		{
			if (medSig == null || medSig.IsAdministered == false)
			{
				return "";
			}
			string notAvailable = "n/a";
			string site = "Administration Site: " + (string.IsNullOrEmpty(medSig.MedicationSite?.Name) ? notAvailable : medSig.MedicationSite.Name);
			string lotNumber = "Lot # " + (string.IsNullOrEmpty(medSig.LotNumber) ? notAvailable : medSig.LotNumber);
			string manufacturer = "Manufacturer: " + (string.IsNullOrEmpty(medSig.MedicationMfr?.Name) ? notAvailable : medSig.MedicationMfr.Name);
			string fundingSource = "Funding Source: " + (string.IsNullOrEmpty(medSig.MedicationFundingSource?.Name) ? notAvailable : medSig.MedicationFundingSource.Name);
			string expirationDate = "Expiration Date: " + (medSig.ExpirationDate.HasValue ? medSig.ExpirationDate.ToShortDateString() : notAvailable);
			string initials = "Initials: " + (string.IsNullOrEmpty(medSig.Initials) ? notAvailable : medSig.Initials);
			string drugWaste = "Drug Waste: " + (string.IsNullOrEmpty(medSig.DrugWaste) ? notAvailable : medSig.DrugWaste);
			string adminDate = "Administration Date: " + (medSig.AdministeredDateTime.HasValue ? medSig.AdministeredDateTime.ToShortDateString() : notAvailable);
			string time = "Administration Time: " + (medSig.AdministeredDateTime.HasValue ? medSig.AdministeredDateTime.ToShortTimeString() : notAvailable);

			return $"{site}, {lotNumber}, {manufacturer}, {fundingSource}, {expirationDate}, {initials}, {adminDate}, {time}";
		}	// FormatMedicationAdministration

		/// <summary>
		/// Keeps relations that have at least one referral whose status is neither of the two fixed
		/// status Guids that IsReferredBy counts as referred-by; relations without referrals are
		/// dropped and null input returns null.
		/// </summary>
		protected List<PatientProviderRelationship> GetReferredToRelations(List<PatientProviderRelationship> relations)
		{
			if (relations == null)
			{
				return null;
			}
			return relations.Where(x => x.PatientReferralPatientProviderRelationship.Count - x.PatientReferralPatientProviderRelationship.Count(referral => referral.ReferralTrackingStatusUid == new Guid("0673DB25-454C-44D8-B83F-AFCF97879AAD") || referral.ReferralTrackingStatusUid == new Guid("3B180FEC-FAE0-4850-AE16-6172CC31F7A7")) > 0).ToList();
		}

		/// <summary>
		/// A relation counts as referred-by when any of its referrals has one of the two fixed
		/// status Guids, or when it is active, has the referring care type and now falls within its
		/// active window; a missing start or end date leaves that side open.
		/// </summary>
		protected bool IsReferredBy(PatientProviderRelationship relation)
		{
			if (relation == null)
			{
				return false;
			}
			if (relation.PatientReferralPatientProviderRelationship.Count(referral => referral.ReferralTrackingStatusUid == new Guid("0673DB25-454C-44D8-B83F-AFCF97879AAD") || referral.ReferralTrackingStatusUid == new Guid("3B180FEC-FAE0-4850-AE16-6172CC31F7A7")) > 0)
			{
				return true;
			}
			if (relation.ProviderCareTypeUid == SystemGuid.ProviderCareTypeReferring && !relation.Inactive)
			{
				if (!relation.CareTypeActiveFrom.HasValue || (relation.CareTypeActiveFrom.HasValue && relation.CareTypeActiveFrom.DateTime.CompareTo(System.DateTime.Now) <= 0))
				{
					if (relation.CareTypeActiveUntil.HasValue)
					{
						return relation.CareTypeActiveUntil.HasValue && (relation.CareTypeActiveUntil.DateTime.CompareTo(System.DateTime.Now) >= 0);
					}
					else
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// Answers from the Needs cache first. A null fields document means every field is needed,
        /// and that answer is not cached. Otherwise the answer is a substring test on the document
        /// text, so a name found inside a longer name also counts, and the result is cached.
        /// </summary>
        protected bool NeedsField(string fields, string fieldName)
        {
            bool result = false;
            if (Needs.TryGetValue(fieldName, out result))
            {
                return result;
            }
            if (fields == null)
            {
                return true;
            }
            else if (fields.Contains(fieldName))
            {
                result = true;
            }
            Needs.Add(fieldName, result);
            return result;
        }

        /// <summary>
        /// Both the field name and the dynamic id must appear somewhere in the document, not
        /// necessarily together; the answer is cached under the key from CreateDynamicNeedsName.
        /// </summary>
        protected bool NeedsDynamicField(string fields, string fieldName, string dynamicIdValue)
        {
            string key = CreateDynamicNeedsName(fieldName, dynamicIdValue);
            bool result = false;
            if (Needs.TryGetValue(key, out result))
            {
                return result;
            }
            if (fields == null)
            {
                return true;
            }
            else if (fields.Contains(fieldName) && fields.Contains(dynamicIdValue))
            {
                result = true;
            }
            Needs.Add(key, result);
            return result;
        }

        /// <summary>
        /// Joining with "|||" keeps dynamic keys apart from plain field names: "Vitals" and "17"
        /// give "Vitals|||17".
        /// </summary>
        protected string CreateDynamicNeedsName(string fieldName, string dynamicIdValue)
        {
            return fieldName + "|||" + dynamicIdValue;
        }

    }
}
