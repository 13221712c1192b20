/*
 * Holds a set of display and filter options for the RPN view: terse mode, which visit kinds to
 * show, billing and rendering provider filters, message type filters and template or history
 * filter ids. It converts them to and from an XML document whose root is RPNOptions. Both parsing
 * constructors pass through FromXml, which looks up each setting by element name; a missing
 * element or attribute leaves that field at its declared default. AsXml must call
 * InitializeOutput, FormatSettingsAsXml and TerminateOutput in that order, because they share the
 * stream and writer fields, which exist only for that one call. Some setters change other fields:
 * assigning a provider list also sets the matching provider type, and setting ShowAllMessages to
 * true empties both message filter lists.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;

using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.Util
{

	/// <summary>
	/// The stream and writer are marked NonSerialized because they exist only during an AsXml call,
	/// so serializing an instance stores just the option fields.
	/// </summary>
	[Serializable]
	public class RPNOptions
	{
            /// <summary>
            /// FromXml reads this value back by member name with Enum.Parse, and
            /// FormatSettingsAsXml writes it with ToString. Renaming a member therefore breaks any
            /// stored XML that uses the old name.
            /// </summary>
            public enum InitialRPNCategory
            {
                All,
                Visits,
                Messages,
                Attachments,
                Results
            }

            /// <summary>
            /// FormatSettingsAsXml writes this type as its integer value, so List is stored as "3",
            /// and reordering the members changes what stored values mean. In FromXml, NA marks an
            /// element with no Type attribute and switches to the fallback that reads the
            /// VisitsForAll... elements.
            /// </summary>
            public enum ProviderListType
            {
                NA,
                Me,
                All,
                List
            }
            /// <summary>
            /// Visits is the starting category whenever the XML has no RPNInitialCategory element.
            /// </summary>
            InitialRPNCategory initialRPNCategory = InitialRPNCategory.Visits;
           
            bool useTerseMode;
            bool vitalsAsMetrics;
            bool showPrivateVisits;
            bool showStruckOutVisits;
            bool showLabVisits;
            bool showRefillVisits;
            bool showDisplayPdfVisits;
            bool showAddendumInTerse;
            bool includeInactiveDxInCategory;
            bool includeConfidentialComments;
            Guid medicationHxFilterUid = Guid.Empty;
            ProviderListType billingProviderType = ProviderListType.All;
            ProviderListType renderingProviderType = ProviderListType.All;
            /// <summary>
            /// Defaults to true. FromXml also sets it back to true when no ShowMessageTypes element
            /// is found, so an instance filters messages only if a type list has been given.
            /// </summary>
            bool showAllMessageTypes = true;
            /// <summary>
            /// The four lists start empty. FromXml adds to them with AddRange instead of replacing
            /// them, so the provider type fields are not reset while they are filled.
            /// </summary>
            List<Guid> billingProviderList = new List<Guid>();
            List<Guid> renderingProviderList = new List<Guid>();
            List<Guid> messageTypesList = new List<Guid>();
            List<Guid> messageSubtypesList = new List<Guid>();
            bool includeArchiveNotesInAttachmentsCategory = true;
            /// <summary>
            /// Uses the system default template id until the XML supplies a NoteFormatTemplateUid.
            /// </summary>
            Guid noteFormatTemplateUid = SystemGuid.DefaultRPNTemplate;
            Guid problemHxFilterUid = Guid.Empty;
            
            /// <summary>
            /// Created in InitializeOutput and disposed in TerminateOutput. Outside an AsXml call
            /// it is null or already disposed.
            /// </summary>
            [NonSerialized]
            MemoryStream stream;
            [NonSerialized]
            XmlTextWriter writer;

		/// <summary>
		/// Leaves every field at its declared default: Visits category, All for both provider
		/// types, show all messages, and archive notes included.
		/// </summary>
		public RPNOptions()
		{

		}

		/// <summary>
		/// LoadXml throws on malformed text, and the exception reaches the caller.
		/// </summary>
		public RPNOptions( string documentText )
		{
            XmlDocument doc = new XmlDocument();
            doc.LoadXml( documentText );
            this.FromXml( doc );
		}

        public RPNOptions( XmlDocument document )
        {
            this.FromXml( document );
        }

		/// <summary>
		/// Each call builds a new stream and writer, so calling it again gives the same XML as long
		/// as the options have not changed.
		/// </summary>
		public string AsXml()
		{
            this.InitializeOutput();
            this.FormatSettingsAsXml();
            return this.TerminateOutput();
		}

        
        public bool UseTerseMode
        {
            get { return useTerseMode; }
            set { useTerseMode = value; }
        }

        public bool VitalsAsMetrics
        {
            get { return vitalsAsMetrics; }
            set { vitalsAsMetrics = value; }
        }

        public InitialRPNCategory RPNInitialCategory
        {
            get { return initialRPNCategory; }
            set { initialRPNCategory = value; }
        }

        public bool ShowPrivateVisits
        {
            get { return showPrivateVisits; }
            set { showPrivateVisits = value; }
        }

        public bool ShowStruckOutVisits
        {
            get { return showStruckOutVisits; }
            set { showStruckOutVisits = value; }
        }

        public bool ShowLabVisits
        {
            get { return showLabVisits; }
            set { showLabVisits = value; }
        }

        public bool ShowRefillVisits
        {
            get { return showRefillVisits; }
            set { showRefillVisits = value; }
        }

        public bool ShowDisplayPdfVisits
        {
            get { return showDisplayPdfVisits; }
            set { showDisplayPdfVisits = value; }
        }

        public Guid MedicationHxFilterUid
        {
            get { return medicationHxFilterUid; }
            set { medicationHxFilterUid = value; }
        }
        public Guid ProblemHxFilterUid
        {
            get { return problemHxFilterUid; }
            set { problemHxFilterUid = value; }
        }



        public ProviderListType BillingProviderType
        {
            get { return billingProviderType; }
            set { billingProviderType = value; }
        }

        public ProviderListType RenderingProviderType
        {
            get { return renderingProviderType; }
            set { renderingProviderType = value; }
        }

        /// <summary>
        /// The getter returns the live list, so items added through it keep the current type. The
        /// setter sets the type from the new list: a non-empty list gives List and an empty list
        /// gives All. The value must not be null, because Count is read right away.
        /// </summary>
        public List<Guid> BillingProvidersFilterList
        {
            get { return billingProviderList; }
            set
            {
                billingProviderList = value;

                if ( billingProviderList.Count > 0 )
                {
                    billingProviderType = ProviderListType.List;
                }
                else
                {
                    billingProviderType = ProviderListType.All;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as the billing list: a non-empty list gives List, an empty list
        /// gives All, and null is not accepted.
        /// </summary>
        public List<Guid> RenderingProvidersFilterList
        {
            get { return renderingProviderList; }
            set
            {
                renderingProviderList = value;

                if ( renderingProviderList.Count > 0 )
                {
                    renderingProviderType = ProviderListType.List;
                }
                else
                {
                    renderingProviderType = ProviderListType.All;
                }
            }
        }

        /// <summary>
        /// The getter is true only while UseTerseMode is also true. The setter stores the raw flag,
        /// so a stored true reads as false until terse mode is turned on.
        /// </summary>
        public bool ShowAddendumNotesInTerseMode
        {
            get { return (this.UseTerseMode && showAddendumInTerse); }
            set { showAddendumInTerse = value; }
        }

        /// <summary>
        /// Gated by UseTerseMode in the same way as the addendum flag: the raw field keeps its
        /// value, but the getter reports false while terse mode is off.
        /// </summary>
        public bool IncludeInactiveDxInCategory
        {
            get { return this.UseTerseMode && includeInactiveDxInCategory; }
            set { includeInactiveDxInCategory = value; }
        }

        public bool IncludeArchiveNotesInAttachmentsCategory
        {
            get { return includeArchiveNotesInAttachmentsCategory; }
            set { includeArchiveNotesInAttachmentsCategory = value; }
        }

        public bool IncludeConfidentialComments
        {
            get { return includeConfidentialComments; }
            set { includeConfidentialComments = value; }
        }

        public Guid NoteFormatTemplateUid
        {
            get { return noteFormatTemplateUid; }
            set { noteFormatTemplateUid = value; }
        }

        /// <summary>
        /// Setting true replaces both message type and subtype lists with new empty lists. Setting
        /// false leaves the lists unchanged.
        /// </summary>
        public bool ShowAllMessages
        {
            get { return showAllMessageTypes; }
            set
            {
                showAllMessageTypes = value;
          
                if ( showAllMessageTypes )
                {
                    messageTypesList = new List<Guid>();
                    messageSubtypesList = new List<Guid>();
                }
            }
        }



        /// <summary>
        /// A non-empty list turns off show-all. An empty list leaves the flag as it was, so it does
        /// not turn show-all back on. A null value throws at Count.
        /// </summary>
        public List<Guid> MessageTypesFilterList
        {
            get { return messageTypesList; }

            set
            {
                messageTypesList = value;

                if ( messageTypesList.Count > 0 )
                    showAllMessageTypes = false;
            }
        }

        /// <summary>
        /// Unlike the type list, assigning subtypes never changes showAllMessageTypes.
        /// </summary>
        public List<Guid> MessageSubtypesFilterList
        {
            get { return messageSubtypesList; }
            set { messageSubtypesList = value; }
        }

        /// <summary>
        /// Every lookup uses the "//RPNOptions//Name" pattern, so it takes the first matching
        /// element at any depth under any RPNOptions element. Boolean attributes are lowercased and
        /// compared to "true", so "True" and "TRUE" both give true and any other text gives false.
        /// Guid and enum attributes are parsed strictly.
        /// </summary>
        private void FromXml( XmlDocument document )
        {
            XmlNode node = document.SelectSingleNode( "//RPNOptions//UseTerseMode" );
            XmlAttribute attrib;

            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.UseTerseMode = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//VitalsAsMetrics" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.VitalsAsMetrics = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowPrivateVisits" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.ShowPrivateVisits = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowStruckOutVisits" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.ShowStruckOutVisits = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowLabVisits" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.ShowLabVisits = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowRefillVisits" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.ShowRefillVisits = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowDisplayPdfVisits" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.ShowDisplayPdfVisits = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//MedicationHxFilterUid" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Guid" ];
                if ( attrib != null )
                {
                    // The Guid constructor throws FormatException on text it cannot parse, and the
                    // rest of the settings are then not read.
                    this.MedicationHxFilterUid = new Guid( attrib.Value );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//RPNInitialCategory" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Value" ];
                if ( attrib != null )
                {
                    // Writes the field directly. Enum.Parse here is case-sensitive and throws
                    // ArgumentException for a name that is not a member.
                    initialRPNCategory = (InitialRPNCategory)Enum.Parse( typeof( InitialRPNCategory ), attrib.Value );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//VisitsForBillingProviders" );
            if ( node != null )
            {
                // Reads the Type attribute, passing NA as the default, so a missing Type leads to
                // the fallback below.
                this.BillingProviderType = XmlUtil.GetAttributeValue<ProviderListType>( ( System.Xml.XmlElement )node, "Type", ProviderListType.NA );

                // Fallback for elements without Type: a VisitsForAllBillingProviders element with
                // Checked true gives All. Anything else, including no such element, gives List.
                // For example, a bare VisitsForBillingProviders element with no sibling element
                // becomes List, and its Value is then read.
                if ( this.BillingProviderType == ProviderListType.NA )
                {
                    bool wasAllChecked = XmlUtil.GetAttributeValue<bool>( ( System.Xml.XmlElement )document.SelectSingleNode( "//RPNOptions//VisitsForAllBillingProviders" ), "Checked", false );
                    this.BillingProviderType = ( wasAllChecked ? ProviderListType.All : ProviderListType.List );
                }

                if ( this.BillingProviderType == ProviderListType.List )
                {
                    // When the type is List, this element must have a Value attribute, because
                    // attrib.Value is read without a null check.
                    attrib = node.Attributes[ "Value" ];
                    // Adds through the getter, so the List type set above stays in place.
                    this.BillingProvidersFilterList.AddRange( CreateGuidListFromString( attrib.Value ) );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//VisitsForRenderingProviders" );
            if ( node != null )
            {
                this.RenderingProviderType = XmlUtil.GetAttributeValue<ProviderListType>( ( System.Xml.XmlElement )node, "Type", ProviderListType.NA );

                if ( this.RenderingProviderType == ProviderListType.NA )
                {
                    // The rendering fallback reads an element named VisitsForAllRenderProviders.
                    // This differs from the billing pattern, and stored XML must use exactly this
                    // name.
                    bool wasAllChecked = XmlUtil.GetAttributeValue<bool>( ( System.Xml.XmlElement )document.SelectSingleNode( "//RPNOptions//VisitsForAllRenderProviders" ), "Checked", false );
                    this.RenderingProviderType = ( wasAllChecked ? ProviderListType.All : ProviderListType.List );
                }

                if ( this.RenderingProviderType == ProviderListType.List )
                {
                    attrib = node.Attributes[ "Value" ];
                    this.RenderingProvidersFilterList.AddRange( CreateGuidListFromString( attrib.Value ) );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowAddendumNotesInTerseMode" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    // The setter stores the raw flag, so reading this before or after UseTerseMode
                    // gives the same result.
                    this.ShowAddendumNotesInTerseMode = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//IncludeInactiveDxInCategory" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.IncludeInactiveDxInCategory = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//IncludeArchiveNotesInAttachmentsCategory" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.IncludeArchiveNotesInAttachmentsCategory = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//IncludeConfidentialComments" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    this.IncludeConfidentialComments = ( attrib.Value.ToLower() == "true" );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//NoteFormatTemplateUid" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Guid" ];
                if ( attrib != null )
                {
                    this.NoteFormatTemplateUid = new Guid( attrib.Value );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ProblemHxFilterUid" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Guid" ];
                if ( attrib != null )
                {
                    this.ProblemHxFilterUid = new Guid( attrib.Value );
                }
            }

            node = document.SelectSingleNode( "//RPNOptions//ShowAllMessages" );
            if ( node != null )
            {
                attrib = node.Attributes[ "Checked" ];
                if ( attrib != null )
                {
                    // Writes the field directly instead of using the ShowAllMessages setter, so
                    // the message lists are not cleared here.
                    this.showAllMessageTypes = ( attrib.Value.ToLower() == "true" );
                }
            }

            // Runs when no ShowAllMessages element exists or it says false. With no such element
            // and a ShowMessageTypes element present, show-all becomes false and the types are
            // loaded. With neither element present, show-all is forced to true. If ShowAllMessages
            // says false but ShowMessageTypes is absent, the flag also ends up true.
            if ( (node == null) ||
                 (this.showAllMessageTypes == false) )
            {
                node = document.SelectSingleNode( "//RPNOptions//ShowMessageTypes" );
                if ( node != null )
                {
                    this.showAllMessageTypes = false;
                    attrib = node.Attributes[ "Value" ];

                    if ( attrib != null )
                    {
                        this.MessageTypesFilterList.AddRange( CreateGuidListFromString( attrib.Value ) );
                    }
                }
                else
                {
                    this.showAllMessageTypes = true;
                }

                // Subtypes are loaded whenever this block runs, even if show-all has just been set
                // back to true.
                node = document.SelectSingleNode( "//RPNOptions//ShowMessageSubtypes" );
                if ( node != null )
                {
                    attrib = node.Attributes[ "Value" ];

                    if ( attrib != null )
                    {
                        this.MessageSubtypesFilterList.AddRange( this.CreateGuidListFromString( attrib.Value ) );
                    }
                }
            }
        }

        /// <summary>
        /// Splits a comma-separated list by hand. For two 36-character GUIDs joined as "g1,g2" (73
        /// characters), the first comma is at 36, so Substring(0, 36) is parsed and start becomes
        /// 37. No comma is found after that, so comma becomes 73, Substring(37, 36) is parsed, and
        /// start becomes 74, which ends the loop. An empty string gives an empty list, a trailing
        /// comma is ignored, and two commas in a row give an empty piece, which makes new Guid
        /// throw. A null value throws at Length.
        /// </summary>
        private List<Guid> CreateGuidListFromString( string value )
        {
            List<Guid> tempList = new List<Guid>();
            int start = 0;
            int comma = 0;

            while ( start < value.Length )
            {
                comma = value.IndexOf( ',', start );

                if ( comma < 0 )
                {
                    comma = value.Length;
                }

                Guid guid = new Guid( value.Substring( start, comma - start ) );
                tempList.Add( guid );
                start = comma + 1;
            }

            return tempList;
        }

        /// <summary>
        /// The encoding writes no byte-order mark and throws on invalid characters. The root
        /// RPNOptions element is left open for FormatSettingsAsXml and is closed in
        /// TerminateOutput.
        /// </summary>
        private void InitializeOutput()
        {
            this.stream = new System.IO.MemoryStream();
            this.writer = new XmlTextWriter( stream, new UTF8Encoding( false, true ) );

            this.writer.WriteStartDocument();
            this.writer.WriteStartElement( "RPNOptions" );
        }

        /// <summary>
        /// Writes each setting as an empty element with one attribute. Booleans come from
        /// bool.ToString as "True" or "False", which FromXml accepts because it lowercases. Guids
        /// use the default hyphenated 36-character form that CreateGuidListFromString can parse
        /// back.
        /// </summary>
        private void FormatSettingsAsXml()
        {           
            this.writer.WriteStartElement( "UseTerseMode" );
            this.writer.WriteAttributeString( "Checked", this.UseTerseMode.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "VitalsAsMetrics" );
            this.writer.WriteAttributeString( "Checked", this.VitalsAsMetrics.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "RPNInitialCategory" );
            this.writer.WriteAttributeString( "Value", this.RPNInitialCategory.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowPrivateVisits" );
            this.writer.WriteAttributeString( "Checked", this.ShowPrivateVisits.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowStruckOutVisits" );
            this.writer.WriteAttributeString( "Checked", this.ShowStruckOutVisits.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowLabVisits" );
            this.writer.WriteAttributeString( "Checked", this.ShowLabVisits.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowRefillVisits" );
            this.writer.WriteAttributeString( "Checked", this.ShowRefillVisits.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowDisplayPdfVisits" );
            this.writer.WriteAttributeString( "Checked", this.ShowDisplayPdfVisits.ToString() );
            this.writer.WriteEndElement();
            
            this.writer.WriteStartElement( "MedicationHxFilterUid" );
            this.writer.WriteAttributeString( "Guid", this.MedicationHxFilterUid.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "VisitsForBillingProviders" );
            this.writer.WriteAttributeString( "Type", ( (int)this.BillingProviderType ).ToString() );
            // The Value attribute is written only for List. For example, two ids give
            // Value="g1,g2" with no spaces.
            if ( this.BillingProviderType == ProviderListType.List )
            {
                StringBuilder tempString = new StringBuilder();
                foreach ( Guid guid in this.billingProviderList )
                {
                    if ( tempString.Length > 0 )
                    {
                        tempString.Append( "," );
                    }

                    tempString.Append( guid.ToString() );
                }

                this.writer.WriteAttributeString( "Value", tempString.ToString() );
            }

            this.writer.WriteEndElement();
            
            this.writer.WriteStartElement( "VisitsForRenderingProviders" );
            this.writer.WriteAttributeString( "Type", ( (int)this.RenderingProviderType ).ToString() );
            if ( this.RenderingProviderType == ProviderListType.List )
            {
                StringBuilder tempString = new StringBuilder();
                foreach ( Guid guid in this.renderingProviderList )
                {
                    if ( tempString.Length > 0 )
                    {
                        tempString.Append( "," );
                    }

                    tempString.Append( guid.ToString() );
                }

                this.writer.WriteAttributeString( "Value", tempString.ToString() );
            }

            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "ShowAddendumNotesInTerseMode" );
            // Writes the raw fields instead of the terse-gated getters, so these preferences are
            // kept while terse mode is off.
            this.writer.WriteAttributeString( "Checked", this.showAddendumInTerse.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "IncludeInactiveDxInCategory" );
            this.writer.WriteAttributeString( "Checked", this.includeInactiveDxInCategory.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "IncludeArchiveNotesInAttachmentsCategory" );
            this.writer.WriteAttributeString( "Checked", this.includeArchiveNotesInAttachmentsCategory.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "IncludeConfidentialComments" );
            this.writer.WriteAttributeString( "Checked", this.includeConfidentialComments.ToString() );
            this.writer.WriteEndElement();

            this.writer.WriteStartElement( "NoteFormatTemplateUid" );
            this.writer.WriteAttributeString( "Guid", this.NoteFormatTemplateUid.ToString() );
            this.writer.WriteEndElement();
            
            this.writer.WriteStartElement( "ProblemHxFilterUid" );
            this.writer.WriteAttributeString( "Guid", this.ProblemHxFilterUid.ToString() );
            this.writer.WriteEndElement();

            // FromXml does not look for this element name. On reload, the flag is rebuilt from
            // whether a ShowMessageTypes element is present.
            this.writer.WriteStartElement( "ShowAllMessageTypes" );
            this.writer.WriteAttributeString( "Checked", this.showAllMessageTypes.ToString() );
            this.writer.WriteEndElement();

            // When filtering, both lists are always written, even if empty. An empty list gives
            // Value="", which CreateGuidListFromString reads back as an empty list.
            if ( this.ShowAllMessages == false )
            {
                this.writer.WriteStartElement( "ShowMessageTypes" );
                StringBuilder tempString = new StringBuilder();
                foreach ( Guid guid in this.messageTypesList )
                {
                    if ( tempString.Length > 0 )
                    {
                        tempString.Append( "," );
                    }

                    tempString.Append( guid.ToString() );
                }

                this.writer.WriteAttributeString( "Value", tempString.ToString() );
                this.writer.WriteEndElement();

                this.writer.WriteStartElement( "ShowMessageSubtypes" );
                tempString = new StringBuilder();
                foreach ( Guid guid in this.messageSubtypesList )
                {
                    if ( tempString.Length > 0 )
                    {
                        tempString.Append( "," );
                    }

                    tempString.Append( guid.ToString() );
                }

                this.writer.WriteAttributeString( "Value", tempString.ToString() );
                this.writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Closes the root element and the document, then flushes so all bytes reach the stream. It
        /// rewinds the stream, copies the bytes into an array, decodes them as UTF-8 into the
        /// returned string, and then releases the writer and stream.
        /// </summary>
        private string TerminateOutput()
        {
            int count;
            byte[] byteData;
            char[] charData;

            UTF8Encoding encoding = new UTF8Encoding();

            this.writer.WriteEndElement();
            this.writer.WriteEndDocument();

            this.writer.Flush();

            stream.Seek( 0, SeekOrigin.Begin );
            byteData = new byte[stream.Length];
            // Read may return fewer bytes than requested. The loop below fills the rest of the
            // array one byte at a time until count equals the stream length.
            count = stream.Read( byteData, 0, 20 );

            while( count < stream.Length )
            {
                byteData[ count++ ] = System.Convert.ToByte( stream.ReadByte() );
            }

            // GetCharCount sizes the char array exactly for the bytes read. Because the writer
            // emitted no byte-order mark, the string starts directly with the XML declaration.
            charData = new char[ encoding.GetCharCount( byteData, 0, count ) ];
            encoding.GetDecoder().GetChars( byteData, 0, count, charData, 0 );
            string value = new string( charData );
            // Done only after decoding. The next AsXml call creates its own stream and writer.
            this.writer.Close();
            this.stream.Dispose();
            return value;
        }

	}
}
