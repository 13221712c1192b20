/*
 * Turns a chart XML document into typed result objects, driven by a second XML document of field
 * mappings. Each public getter selects a mapping element, locates the matching section in the
 * chart with GetSection, then walks the mapping's child elements. Each child element is dispatched
 * to narrative, complex-type or plain-node extraction. Extracted values are written onto result
 * objects by reflection, using property and method names taken from the mapping attributes. XPath
 * queries against the chart share one lazily built namespace manager, and the narrative-table
 * lookups themselves are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Neo.Core;

using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Xml;
using Framework.Activation;

namespace FrameworkBO.Util.ChartDocParsing
{
    /// <summary>
    /// Subclasses supply only the two narrative lookups; all mapping-driven extraction and
    /// reflection-based population lives here.
    /// </summary>
    public abstract class ChartDocumentParserBase : IChartDocumentParser
    {
        /// <summary>
        /// Mapping document whose attributes name XPath expressions into the chart and the
        /// destination properties or methods on result objects.
        /// </summary>
        protected XmlDocument _fieldMapping;
        protected XmlDocument _chartDocument;
        /// <summary>
        /// Built on first use of MyNamespaceManager and then reused for every XPath query against
        /// the chart.
        /// </summary>
        private XmlNamespaceManager _myNamespaceManager = null;

        private const string c_SectionIdentifier = "SectionIdentifier";
        private const string c_SectionIdentifierByChild = "SectionIdentifierByChild";
        private const string c_SectionChildren = "SectionChildren";
        private const string c_NarrativeLookup = "NarrativeLookup";
        private const string c_DataType = "DataType";
        private const string c_DestinationObjectListAddMethod = "DestinationObjectListAddMethod";
        private const string c_NodeName = "NodeName";
        private const string c_AlternateNodeName = "AlternateNodeName";
        private const string c_TertiaryNodeName = "TertiaryNodeName";
        private const string c_SiblingLocatorNode = "SiblingLocatorNode";
        private const string c_DestinationObjectProperty = "DestinationObjectProperty";
        private const string c_CheckNullFlavor = "CheckNullFlavor";
        private const string c_CheckParentNullFlavor = "CheckParentNullFlavor";
        private const string c_NarrativeMatchDestinationProperty = "NarrativeMatchDestinationProperty";
        private const string c_NarrativeMatchNode = "NarrativeMatchNode";
        private const string c_NarrativeMatchAttribute = "NarrativeMatchAttribute";
        private const string c_NodeAttributeName = "NodeAttributeName";
        private const string c_AlternateNodeAttributeName = "AlternateNodeAttributeName";
        private const string c_TertiaryNodeAttributeName = "TertiaryNodeAttributeName";
        private const string c_GetInnerXml = "GetInnerXml";
        private const string c_GetOuterXml = "GetOuterXml";

        protected XmlNamespaceManager MyNamespaceManager
        {
            get
            {
                // The manager is created once from the chart document current at first access;
                // assigning XMLChartDocument later does not rebuild it, so the df prefix stays
                // bound to the first document's root namespace.
                if (_myNamespaceManager == null)
                {
                    _myNamespaceManager = new XmlNamespaceManager(_chartDocument.NameTable);
                    // Binds the prefix df to the root element's namespace, so mapping XPath such
                    // as df:reference can match namespaced chart elements.
                    _myNamespaceManager.AddNamespace("df", _chartDocument.DocumentElement.NamespaceURI);
                }
                return _myNamespaceManager;
            }
        }


        public ChartDocumentParserBase(XmlDocument fieldMapping, XmlDocument chartDocument)
        {
            _fieldMapping = fieldMapping;
            _chartDocument = chartDocument;
        }
        public XmlDocument XMLChartDocument
        {
            get
            {
                return _chartDocument;
            }
            set
            {
                _chartDocument = value;
            }
        }
        public XmlDocument XMLFieldMapping
        {
            get
            {
                return _fieldMapping;
            }
            set
            {
                _fieldMapping = value;
            }
        }

        #region abstract methods
        /// <summary>
        /// Called in two forms: by row position (childNodeIndex set and narrativeIdTag empty), or
        /// by reference id (childNodeIndex -1 and the id in narrativeIdTag).
        /// </summary>
        protected abstract string NarrativeLookup(XmlNode sectionXml, int childNodeIndex, string narrativeColumnName, string narrativeIdTag);
        /// <summary>
        /// Resolves a reference id found in a record to narrative text within the given section.
        /// </summary>
        protected abstract string NarrativeLookupById(XmlNode sectionXml, string narrativeIdTag);
        #endregion

               
        /// <summary>
        /// Returns null when the section is absent or no mapped field yielded anything. Fields here
        /// go straight to PopulateChartDocumentObjectFromNode, so narrative and DataType attributes
        /// on Document mappings are not honoured.
        /// </summary>
        public ChartDocument_DocumentInformation GetDocumentInformation(ObjectContext oc)
        {
            ChartDocument_DocumentInformation ccd = new ChartDocument_DocumentInformation();
            XmlElement sectionMapping = (XmlElement)_fieldMapping.SelectSingleNode("/FieldMapping/Document");
            XmlNode sectionNode = GetSection(sectionMapping);
            if (sectionNode == null)
            {
                return null;
            }
            bool anySuccessfulParses = false;
            foreach (XmlNode fieldMapping in sectionMapping.ChildNodes)
            {
                if (fieldMapping.NodeType == XmlNodeType.Element)
                {
                    // Non-element children of the mapping, such as whitespace or comments, are
                    // skipped by the check above; each element child is one field mapping.
                    if (PopulateChartDocumentObjectFromNode(ccd, sectionNode, fieldMapping))
                    {
                        anySuccessfulParses = true;
                    }
                }
            }
            if (anySuccessfulParses)
            {
                return ccd;
            }
            return null;
        }
        /// <summary>
        /// Unlike GetDocumentInformation, fields go through the full dispatcher, so narrative and
        /// complex-type mappings apply. The section node also acts as the item node, because
        /// demographics form a single record rather than a list.
        /// </summary>
        public ChartDocument_BasicDemographics GetBasicDemographics(ObjectContext oc)
        {
            ChartDocument_BasicDemographics ccd = new ChartDocument_BasicDemographics();
            XmlElement sectionMapping = (XmlElement)_fieldMapping.SelectSingleNode("/FieldMapping/Demographics");
            XmlNode sectionNode = GetSection(sectionMapping);
            if (sectionNode == null)
            {
                return null;
            }
            bool anySuccessfulParses = false;
            foreach (XmlNode fieldMapping in sectionMapping.ChildNodes)
            {
                if (fieldMapping.NodeType == XmlNodeType.Element)
                {
                    // Index -1 marks that there is no row position, so a positional narrative
                    // lookup gets no row number from here.
                    if (PopulateChartDocumentObject(ccd, sectionNode, sectionNode, fieldMapping, -1))
                    {
                        anySuccessfulParses = true;
                    }
                }
            }
            if (anySuccessfulParses)
            {
                return ccd;
            }
            return null;
        }

        /// <summary>
        /// SectionIdentifierByChild takes precedence over SectionIdentifier. When neither attribute
        /// is present, null is returned and callers treat the section as missing.
        /// </summary>
        protected XmlNode GetSection(XmlElement mapping)
        {
            string sectionIdentifier = XmlUtil.GetAttributeValue<string>(mapping, c_SectionIdentifier, null);
            string sectionIdentifierByChild = XmlUtil.GetAttributeValue<string>(mapping, c_SectionIdentifierByChild, null);
            
            // The child-based route returns the parent of the first match, for sections that are
            // easier to find through a distinctive child.
            if (!string.IsNullOrEmpty(sectionIdentifierByChild))
            {
                return GetSectionByChild(sectionIdentifierByChild);
            }
            if (string.IsNullOrEmpty(sectionIdentifier))
            {
                return null;
            }
            XmlNode sectionNode = _chartDocument.SelectSingleNode(sectionIdentifier, MyNamespaceManager);
            return sectionNode;
        }

        /// <summary>
        /// Occasionally a section is really difficult or impossible to find directly.
        /// However there might be a child that is easy to find.
        /// This returns the parent of the child as the section node.
        /// </summary>
        protected XmlNode GetSectionByChild(string sectionIdentifierByChild)
        {
            XmlNode childNode = _chartDocument.SelectSingleNode(sectionIdentifierByChild, MyNamespaceManager);
            if (childNode == null)
            {
                return null;
            }
            return childNode.ParentNode;
        }

        /// <summary>
        /// Returns the converted nullFlavor of the node when CheckNullFlavorOption is set. Only if
        /// that result is empty and CheckParentNullFlavorOption is set is the parent element's
        /// nullFlavor consulted, so the node's own flavor wins over the parent's.
        /// </summary>
        protected string GetNullValues(XmlNode node, bool CheckNullFlavorOption, bool CheckParentNullFlavorOption)
        {
            string NullValue = "";
            if (CheckNullFlavorOption)
            {
                NullValue = XmlUtil.GetAttributeValue<string>((XmlElement)node, "nullFlavor", "");
                NullValue = CDUtil.ConvertNullFlavor(NullValue);
            }
            if (string.IsNullOrEmpty(NullValue) & CheckParentNullFlavorOption)
            {
                XmlNode parent = node.ParentNode;
                if (parent != null && parent is XmlElement)
                {
                    NullValue = XmlUtil.GetAttributeValue<string>((XmlElement)parent, "nullFlavor", "");
                    NullValue = CDUtil.ConvertNullFlavor(NullValue);
                }
            }
            return NullValue;
        }

        /// <summary>
        /// Looks up a public instance property by name and sets it. A missing or read-only property
        /// is skipped silently, so a misspelled DestinationObjectProperty in the mapping yields no
        /// value and raises no error.
        /// </summary>
        protected void PopulateDataObject(object objectToPopulate, string destinationObjectProperty, object value)
        {
            System.Reflection.PropertyInfo dstProperty = objectToPopulate.GetType().GetProperty(destinationObjectProperty, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (null != dstProperty && dstProperty.CanWrite)
            {
                dstProperty.SetValue(objectToPopulate, value, null);
            }
        }
        /// <summary>
        /// Finds a public instance method by name and calls it with the one object. A missing
        /// method is ignored, but because the lookup is by name alone, reflection throws if that
        /// name is overloaded.
        /// </summary>
        protected void AddDataObjectToList(object parentObject, string destinationObjectListAddMethod, object objectToAdd)
        {
            System.Reflection.MethodInfo dstMethod = parentObject.GetType().GetMethod(destinationObjectListAddMethod, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            if (null != dstMethod)
            {
                dstMethod.Invoke(parentObject, new Object[] { objectToAdd });
            }
        }

        /// <summary>
        /// Items without a Description are dropped after parsing by FilterMedications; the same
        /// applies to problems and allergies below.
        /// </summary>
        public List<ChartDocument_Medication> GetMedicationList(ObjectContext oc)
        {
            List<ChartDocument_Medication> medList = GetDataList<ChartDocument_Medication>(oc, "/FieldMapping/Medication");
            return FilterMedications(medList);
        }
        public List<ChartDocument_Problem> GetProblemList(ObjectContext oc)
        {
            List<ChartDocument_Problem> problemList = GetDataList<ChartDocument_Problem>(oc, "/FieldMapping/Problem");
            return FilterProblems(problemList);
        }
        public List<ChartDocument_MedicationAllergy> GetMedicationAllergyList(ObjectContext oc)
        {
            List<ChartDocument_MedicationAllergy> medAllList = GetDataList<ChartDocument_MedicationAllergy>(oc, "/FieldMapping/MedicationAllergy");
            return FilterMdicationAllergies(medAllList);
        }

        /// <summary>
        /// T needs a parameterless constructor because one fresh instance is made per chart entry.
        /// A missing section gives an empty list, never null.
        /// </summary>
        protected List<T> GetDataList<T>(ObjectContext oc, string fieldMappingNodeName) where T : new()
        {
            List<T> dataItemList = new List<T>(); ;


            XmlElement sectionMapping = (XmlElement)_fieldMapping.SelectSingleNode(fieldMappingNodeName);
            string sectionIdentifier = XmlUtil.GetAttributeValue<string>(sectionMapping, c_SectionIdentifier, null);
            string sectionChildren = XmlUtil.GetAttributeValue<string>(sectionMapping, c_SectionChildren, null);
            
            XmlNode sectionNode = GetSection(sectionMapping);

            List<T> emptyList = new List<T>();
            if (sectionNode == null)
            {
                return emptyList;
            }
            
            // SectionChildren is an XPath relative to the section node; each match is one
            // candidate record.
            XmlNodeList dataItemNodeList = sectionNode.SelectNodes(sectionChildren, MyNamespaceManager);

            // Counts element entries including those that yield nothing, so the index stays
            // aligned with the entry's position for positional narrative lookups. Example: with
            // three entries where the second parses nothing, the list holds two objects but the
            // third entry still receives index 2.
            int childNodeIndex = 0;
            foreach (XmlNode dataItemNode in dataItemNodeList)
            {
                if (dataItemNode.NodeType == XmlNodeType.Element)
                {
                    // An object is kept only if at least one field mapping produced a value for
                    // it.
                    T result = new T();
                    bool anySuccessfulParses = false;
                    foreach (XmlNode sectionChild in sectionMapping.ChildNodes)
                    {
                        
                        if (sectionChild.NodeType == XmlNodeType.Element)
                        {
                            if (PopulateChartDocumentObject(result, sectionNode, dataItemNode, sectionChild, childNodeIndex))
                            {
                                anySuccessfulParses = true;
                            }
                        }
                    }
                    if (anySuccessfulParses)
                    {
                        dataItemList.Add(result);
                    }
                    childNodeIndex++;
                }
                
            }
            return dataItemList;
        }

        /// <summary>
        /// Dispatch order: a NarrativeLookup attribute wins over DataType, and DataType wins over
        /// plain node extraction. With DataType, the presence of DestinationObjectListAddMethod
        /// chooses between the list form and the single-object form.
        /// </summary>
        protected bool PopulateChartDocumentObject(object singleResultObject, XmlNode sectionNode, XmlNode itemNode, XmlNode fieldMapping, int childNodeIndex)
        {
            bool successfulParse = false;
            string narrativeLookup = XmlUtil.GetAttributeValue<string>((XmlElement)fieldMapping, c_NarrativeLookup, null);
            string complexDataName = XmlUtil.GetAttributeValue<string>((XmlElement)fieldMapping, c_DataType, null);
            string complexDataAddMethod = XmlUtil.GetAttributeValue<string>((XmlElement)fieldMapping, c_DestinationObjectListAddMethod, null);
            
            if (!string.IsNullOrEmpty(narrativeLookup))
            {
                if (PopulateChartDocumentObjectFromNarrative(singleResultObject, sectionNode, itemNode, narrativeLookup, childNodeIndex, fieldMapping))
                {
                    successfulParse = true;
                }
            }
            else if (!string.IsNullOrEmpty(complexDataName))
            {
                if (!string.IsNullOrEmpty(complexDataAddMethod))
                {
                    if (PopulateChartDocumentObjectComplexDataTypeList(complexDataName, complexDataAddMethod, singleResultObject, itemNode, fieldMapping, sectionNode))
                    {
                        successfulParse = true;
                    }
                }
                else if (PopulateChartDocumentObjectComplexDataType(complexDataName, singleResultObject, itemNode, fieldMapping, sectionNode))
                {
                    successfulParse = true;
                }
            }
            else
            {
                if (PopulateChartDocumentObjectFromNode(singleResultObject, itemNode, fieldMapping))
                {
                    successfulParse = true;
                }
            }
            return successfulParse; 
        }
        /// <summary>
        /// Builds one object of the named type from the first matching record node. Each attribute
        /// on the mapping's child element named dataType maps a property of that object to an
        /// attribute to read in the chart, e.g. &lt;X Code="code"/&gt; copies the record's code
        /// attribute into the Code property.
        /// </summary>
        protected bool PopulateChartDocumentObjectComplexDataType(string dataType, object objectToPopulate, XmlNode dataItemNode, XmlNode myFieldMapping, XmlNode sectionNode)
        {
            bool successfulParse = false;

            // The type is resolved only within this namespace and the FrameworkBO assembly, e.g.
            // DataType "CodedValue" gives "FrameworkBO.Util.ChartDocParsing.CodedValue,
            // FrameworkBO".
            string fullyQualifiedName = "FrameworkBO.Util.ChartDocParsing." + dataType + ", FrameworkBO";
            
            object singleResultObject = TypeResolver.CreateInstance(fullyQualifiedName);

            string sourceNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NodeName, null);
            string sourceAlternateNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_AlternateNodeName, null);
            string sourceTertiaryNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_TertiaryNodeName, null);
            string sourceSibilingNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_SiblingLocatorNode, null);
            string destinationProperty = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_DestinationObjectProperty, null);
            
            bool CheckNullFlavor = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_CheckNullFlavor, false);

            // Without both a source node and a destination property nothing can be mapped, so the
            // field counts as not parsed.
            if (string.IsNullOrEmpty(sourceNodeName) || string.IsNullOrEmpty(destinationProperty))
            {
                return false;
            }

            // Fallback chain: primary, then alternate, then tertiary node name, each tried only
            // while nothing has been found and each using the same sibling locator.
            XmlNode dataRecordNode = FindDataNode(dataItemNode, sourceNodeName, sourceSibilingNodeName);

            if (dataRecordNode == null && !string.IsNullOrEmpty(sourceAlternateNodeName))
            {
                dataRecordNode = FindDataNode(dataItemNode, sourceAlternateNodeName, sourceSibilingNodeName);
            }
            if (dataRecordNode == null && !string.IsNullOrEmpty(sourceTertiaryNodeName))
            {
                dataRecordNode = FindDataNode(dataItemNode, sourceTertiaryNodeName, sourceSibilingNodeName);
            }
            
            // The complex mapping is the child element of this field mapping whose name equals the
            // DataType value.
            XmlNode complexDataMapping = myFieldMapping.SelectSingleNode(dataType);
            string NullValue = "";

            if (CheckNullFlavor)
            {
                NullValue = GetNullValues(dataRecordNode, CheckNullFlavor, false);  
            }
            
            // Every attribute pair is applied independently; only non-empty chart values are
            // copied, so properties without a source value keep their defaults.
            foreach (XmlAttribute field in complexDataMapping.Attributes)
            {
                string name = field.Name;
                string value = field.Value;

                string valueFromChartDocument = XmlUtil.GetAttributeValue<string>((XmlElement)dataRecordNode, value);
                if (!string.IsNullOrEmpty(valueFromChartDocument))
                {
                    PopulateDataObject(singleResultObject, name, valueFromChartDocument);
                    successfulParse = true;
                }
            }
            if (!string.IsNullOrEmpty(NullValue))
            {
                PopulateDataObject(singleResultObject, "NullFlavor", NullValue);
                successfulParse = true;
            }
            if (dataRecordNode != null)
            {
                string narrativeReferenceValue = GetReferencedValueFromNarrativeIfRequested(dataItemNode, myFieldMapping, dataRecordNode, sectionNode);
                if (!string.IsNullOrEmpty(narrativeReferenceValue))
                {
                    string narrativeMatchDestinationProperty = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchDestinationProperty);
                    PopulateDataObject(singleResultObject, narrativeMatchDestinationProperty, narrativeReferenceValue);
                    successfulParse = true;
                }
            }

            // The built object is assigned to the destination property even when no field was
            // found, while the return value reports whether anything was actually extracted.
            PopulateDataObject(objectToPopulate, destinationProperty, singleResultObject);
            return successfulParse;
        }

        /// <summary>
        /// List form of the complex type: one object is created per matching record node, and each
        /// object that yields a value is handed to the parent through the named add method.
        /// </summary>
        protected bool PopulateChartDocumentObjectComplexDataTypeList(string dataType, string destinationObjectListAddMethod, object parentObject, XmlNode dataItemNode, XmlNode myFieldMapping, XmlNode sectionNode)
        {
            bool successfulParse = false;

            string fullyQualifiedName = "FrameworkBO.Util.ChartDocParsing." + dataType + ", FrameworkBO";

            
            string sourceNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NodeName, null);
            string sourceAlternateNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_AlternateNodeName, null);
            string sourceTertiaryNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_TertiaryNodeName, null);
            string sourceSibilingNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_SiblingLocatorNode, null);
            string destinationProperty = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_DestinationObjectProperty, null);

            bool CheckNullFlavor = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_CheckNullFlavor, false);
            
            if (string.IsNullOrEmpty(sourceNodeName) || string.IsNullOrEmpty(destinationProperty))
            {
                return false;
            }

            // The fallback to the alternate and then the tertiary name happens when the previous
            // lookup returned null or an empty list.
            XmlNodeList dataRecordNodes = FindDataNodeList(dataItemNode, sourceNodeName, sourceSibilingNodeName);

            if (dataRecordNodes == null || dataRecordNodes.Count == 0)
            {
                if (!string.IsNullOrEmpty(sourceAlternateNodeName))
                {
                    dataRecordNodes = FindDataNodeList(dataItemNode, sourceAlternateNodeName, sourceSibilingNodeName);
                }
            }
            if (dataRecordNodes == null || dataRecordNodes.Count == 0)
            {
                if (!string.IsNullOrEmpty(sourceTertiaryNodeName))
                {
                    dataRecordNodes = FindDataNodeList(dataItemNode, sourceTertiaryNodeName, sourceSibilingNodeName);
                }
            }
            // Null here means a sibling locator was set but not found under every tried name; an
            // empty list simply skips the loop.
            if (dataRecordNodes == null)
            {
                return successfulParse;
            }
            XmlNode complexDataMapping = myFieldMapping.SelectSingleNode(dataType);
            string NullValue = "";
            foreach (XmlNode dataRecordNode in dataRecordNodes)
            {
                object singleResultObject = TypeResolver.CreateInstance(fullyQualifiedName);
                // successfulParse is reset per record so that the add decision below depends only
                // on this record; parsedBefore carries the earlier outcome.
                bool parsedBefore = successfulParse;
                successfulParse = false;

                NullValue = "";
                if (CheckNullFlavor)
                {
                    NullValue = GetNullValues(dataRecordNode, CheckNullFlavor, false);
                }
                
                foreach (XmlAttribute field in complexDataMapping.Attributes)
                {
                    string name = field.Name;
                    string value = field.Value;

                    string valueFromChartDocument = XmlUtil.GetAttributeValue<string>((XmlElement)dataRecordNode, value);
                    if (!string.IsNullOrEmpty(valueFromChartDocument))
                    {
                        PopulateDataObject(singleResultObject, name, valueFromChartDocument);
                        successfulParse = true;
                    }
                }
                if (!string.IsNullOrEmpty(NullValue))
                {
                    PopulateDataObject(singleResultObject, "NullFlavor", NullValue);
                    successfulParse = true;
                }
                string narrativeReferenceValue = GetReferencedValueFromNarrativeIfRequested(dataItemNode, myFieldMapping, dataRecordNode, sectionNode);
                if (!string.IsNullOrEmpty(narrativeReferenceValue))
                {
                    string narrativeMatchDestinationProperty = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchDestinationProperty);
                    PopulateDataObject(singleResultObject, narrativeMatchDestinationProperty, narrativeReferenceValue);
                    successfulParse = true;
                }
                // Only records that yielded a value are added. The returned flag reports whether
                // any record did.
                if (successfulParse)
                {
                    AddDataObjectToList(parentObject, destinationObjectListAddMethod, singleResultObject);
                }
                // Restores the running result, so one good record makes the method return true.
                // Example: records A (nothing found) and B (code present) add only B and return
                // true.
                successfulParse = successfulParse || parsedBefore;
            }
            return successfulParse;
        }

        /// <summary>
        /// When NarrativeMatchNode is mapped, its text is used directly if non-empty. Otherwise the
        /// df:reference child supplies an id from the NarrativeMatchAttribute attribute, and that
        /// id is resolved through NarrativeLookupById. Returns null when nothing applies.
        /// </summary>
        private string GetReferencedValueFromNarrativeIfRequested(XmlNode dataItemNode, XmlNode myFieldMapping, XmlNode dataNode, XmlNode sectionNode)
        {
            string narrativeReferenceValue = null;

            string narrativeMatchNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchNode);
            string narrativeMatchAttributeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchAttribute);

            if (!string.IsNullOrEmpty(narrativeMatchNodeName))
            {
                XmlNode narrativeMatchNode = FindDataNode(dataNode, narrativeMatchNodeName, null);

                if (narrativeMatchNode != null && !string.IsNullOrEmpty(narrativeMatchNode.InnerText))
                {
                    narrativeReferenceValue = narrativeMatchNode.InnerText;
                }
                else
                {
                    // If the match node itself was not found, FindDataNode receives null and
                    // returns null, so no id lookup happens.
                    XmlNode narrativeMatchRefNode = FindDataNode(narrativeMatchNode, "df:reference", null);
                    if (narrativeMatchRefNode != null)
                    {
                        string narrativeRefID = XmlUtil.GetAttributeValue<string>((XmlElement)narrativeMatchRefNode, narrativeMatchAttributeName);
                        narrativeReferenceValue = NarrativeLookupById(sectionNode, narrativeRefID);
                    }
                }
            }

            return narrativeReferenceValue;
        }

        /// <summary>
        /// Returns null for a null starting node. Without a sibling locator the field path is
        /// evaluated from the item node. With one, the locator is found first and the field path is
        /// evaluated from the locator's parent, which allows picking a sibling of a distinctive
        /// node.
        /// </summary>
        protected XmlNode FindDataNode(XmlNode dataItemNode, string fieldNodeName, string siblingLocatorNode)
        {
            XmlNode dataRecordNode = null;
            if (dataItemNode == null)
            {
                return null;

            }
            if (string.IsNullOrEmpty(siblingLocatorNode))
            {
                dataRecordNode = dataItemNode.SelectSingleNode(fieldNodeName, MyNamespaceManager);
            }
            else
            {
                // Only the first locator match is used; if the locator is absent, the result is
                // null rather than a fallback to the item node.
                XmlNode siblingLocatorNodeNode = dataItemNode.SelectSingleNode(siblingLocatorNode, MyNamespaceManager);
                if (siblingLocatorNodeNode != null && siblingLocatorNodeNode.ParentNode != null)
                {
                    dataRecordNode = siblingLocatorNodeNode.ParentNode.SelectSingleNode(fieldNodeName, MyNamespaceManager);
                }
            }
            return dataRecordNode;
        }

        /// <summary>
        /// Same two routes as FindDataNode but returning every match. It returns null only when a
        /// sibling locator is set and not found.
        /// </summary>
        protected XmlNodeList FindDataNodeList(XmlNode dataItemNode, string fieldNodeName, string siblingLocatorNode)
        {
            XmlNodeList dataRecordNodes = null;
            if (string.IsNullOrEmpty(siblingLocatorNode))
            {
                dataRecordNodes = dataItemNode.SelectNodes(fieldNodeName, MyNamespaceManager);
            }
            else
            {
                XmlNode siblingLocatorNodeNode = dataItemNode.SelectSingleNode(siblingLocatorNode, MyNamespaceManager);
                if (siblingLocatorNodeNode != null && siblingLocatorNodeNode.ParentNode != null)
                {
                    dataRecordNodes = siblingLocatorNodeNode.ParentNode.SelectNodes(fieldNodeName, MyNamespaceManager);
                }
            }
            return dataRecordNodes;
        }

        /// <summary>
        /// Plain field extraction into one property. Returns false when no node is found; once a
        /// node is found, the property is always assigned and true is returned, even if the
        /// assigned value is empty.
        /// </summary>
        protected bool PopulateChartDocumentObjectFromNode(object objectToPopulate, XmlNode dataItemNode, XmlNode myFieldMapping)
        {
            bool successfulParse = false;
            string sourceNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NodeName, null);
            string sourceSibilingNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_SiblingLocatorNode, null);
            string sourceNodeAttributeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NodeAttributeName, null);
            string sourceAlternateNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_AlternateNodeName, null);
            string sourceTertiaryNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_TertiaryNodeName, null);
            string sourceAlternateNodeAttributeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_AlternateNodeAttributeName, null);
            string sourceTertiaryNodeAttributeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_TertiaryNodeAttributeName, null);

            string destinationProperty = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_DestinationObjectProperty, null);

            bool CheckNullFlavor = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_CheckNullFlavor, false);
            bool CheckParentNullFlavor = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_CheckParentNullFlavor, false);
            bool GetInnerXml = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_GetInnerXml, false);
            bool GetOuterXml = XmlUtil.GetAttributeValue<bool>((XmlElement)myFieldMapping, c_GetOuterXml, false);


            // Tracks which attribute to read, because a match through the alternate or tertiary
            // name switches to that name's own attribute setting.
            string sourceNodeAttributeNameActual = sourceNodeAttributeName;
            if (string.IsNullOrEmpty(sourceNodeName) || string.IsNullOrEmpty(destinationProperty))
            {
                return false;
            }
            
            XmlNode dataRecordNode = null;

            dataRecordNode = FindDataNode(dataItemNode, sourceNodeName, sourceSibilingNodeName);

            // Unlike the primary lookup, the alternate and tertiary names are queried directly on
            // the item node, without the sibling locator.
            if (dataRecordNode == null && !string.IsNullOrEmpty(sourceAlternateNodeName))
            {
                dataRecordNode = dataItemNode.SelectSingleNode(sourceAlternateNodeName, MyNamespaceManager);
                if (dataRecordNode != null)
                {
                    sourceNodeAttributeNameActual = sourceAlternateNodeAttributeName;
                }
            }
            if (dataRecordNode == null && !string.IsNullOrEmpty(sourceTertiaryNodeName))
            {
                dataRecordNode = dataItemNode.SelectSingleNode(sourceTertiaryNodeName, MyNamespaceManager);
                if (dataRecordNode != null)
                {
                    sourceNodeAttributeNameActual = sourceTertiaryNodeAttributeName;
                }
            }
            if (dataRecordNode != null)
            {
                string dataValue = "";
                string NullValue = "";

                // A non-empty null flavor replaces any real value, so a node marked with
                // nullFlavor stores the converted flavor instead of its text.
                NullValue = GetNullValues(dataRecordNode, CheckNullFlavor, CheckParentNullFlavor);
                if (string.IsNullOrEmpty(NullValue))
                {

                    // Value precedence: named attribute, then InnerXml, then OuterXml, then
                    // InnerText. The XML options apply only when no attribute name is in effect.
                    if (!string.IsNullOrEmpty(sourceNodeAttributeNameActual))
                    {
                        dataValue = XmlUtil.GetAttributeValue<string>((XmlElement)dataRecordNode, sourceNodeAttributeNameActual, "");
                        if (!string.IsNullOrEmpty(dataValue))
                        {
                            successfulParse = true;
                        }
                    }
                    else
                    {
                        if (GetInnerXml)
                        {
                            if (!string.IsNullOrEmpty(dataRecordNode.InnerXml))
                            {
                                successfulParse = true;
                                dataValue = dataRecordNode.InnerXml;
                            }

                        }
                        else if (GetOuterXml)
                        {
                            if (!string.IsNullOrEmpty(dataRecordNode.OuterXml))
                            {
                                successfulParse = true;
                                dataValue = dataRecordNode.OuterXml;
                            }

                        }
                        else if (!string.IsNullOrEmpty(dataRecordNode.InnerText))
                        {
                            successfulParse = true;
                            dataValue = dataRecordNode.InnerText;
                        }
                    }
                }
                else
                {
                    dataValue = NullValue;
                }
                // The property is set with dataValue even when it stayed empty, so an existing
                // value on the object is overwritten with an empty string.
                PopulateDataObject(objectToPopulate, destinationProperty, dataValue);
                successfulParse = true;
            }   
            return successfulParse;
        }

        /// <summary>
        /// NarrativeLookup, the column name, comes from the mapping; DestinationObjectProperty
        /// names the property to fill. The property is set only with a non-empty value.
        /// </summary>
        protected bool PopulateChartDocumentObjectFromNarrative(object objectToPopulate, XmlNode sectionNode, XmlNode itemNode, string narrativeColumnName, int childNodeIndex, XmlNode myFieldMapping)
        {
            bool successfulParse = false;
            string tableFieldNodePath = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_DestinationObjectProperty, null);
            string narrativeMatchNodeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchNode);
            string narrativeMatchAttributeName = XmlUtil.GetAttributeValue<string>((XmlElement)myFieldMapping, c_NarrativeMatchAttribute);

            string destinationValue = "";
            // Without a match node the lookup is positional, using this entry's row index; with
            // one, a reference id is resolved and the index is passed as -1.
            if (string.IsNullOrEmpty(narrativeMatchNodeName))
            {
                destinationValue = NarrativeLookup(sectionNode, childNodeIndex, narrativeColumnName, "");
            }
            else
            {
                // Non-empty text in the match node is used directly and no table lookup is made.
                XmlNode narrativeMatchNode = itemNode.SelectSingleNode(narrativeMatchNodeName, MyNamespaceManager);
                if (narrativeMatchNode != null)
                {
                    if (!string.IsNullOrEmpty(narrativeMatchNode.InnerText))
                    {
                        destinationValue = narrativeMatchNode.InnerText;
                    }
                    else
                    {
                        XmlNode narrativeMatchRefNode = FindDataNode(narrativeMatchNode, "df:reference", null);
                        if (narrativeMatchRefNode != null)
                        {
                            string narrativeRefID = XmlUtil.GetAttributeValue<string>((XmlElement)narrativeMatchRefNode, narrativeMatchAttributeName);
                            if (!string.IsNullOrEmpty(narrativeRefID))
                            {
                                destinationValue = NarrativeLookup(sectionNode, -1, narrativeColumnName, narrativeRefID);
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(destinationValue))
            {
                PopulateDataObject(objectToPopulate, tableFieldNodePath, destinationValue);
                successfulParse = true;
            }   
            return successfulParse;
        }

        /// <summary>
        /// Keeps only medications with a non-empty Description, so entries parsed without one never
        /// reach callers.
        /// </summary>
        private List<ChartDocument_Medication> FilterMedications(List<ChartDocument_Medication> medicationList)
        {
            return medicationList.Where(medication => !String.IsNullOrEmpty(medication.Description)).ToList();
        }
        private List<ChartDocument_Problem> FilterProblems(List<ChartDocument_Problem> problemList)
        {
            return problemList.Where(problem => !String.IsNullOrEmpty(problem.Description)).ToList();
        }
        private List<ChartDocument_MedicationAllergy> FilterMdicationAllergies(List<ChartDocument_MedicationAllergy> medAllergyList)
        {
            return medAllergyList.Where(cdma => !String.IsNullOrEmpty(cdma.Description)).ToList();
        }
        /// <summary>
        /// Returns the zero-based position, among header th elements under thead, of the first
        /// header whose text contains any of the |-separated names, compared case-insensitively;
        /// returns -1 when none matches.
        /// </summary>
        protected int GetNarrativeColumnNumber(XmlNode narrativeTable, string narrativeColumnName)
        {
            // Example: "Drug|Medication" against headers "Date", "Medication Name" matches at
            // index 1, because "medication name" contains "medication".
            string[] narrativeColumnNames = narrativeColumnName.Split(new char[] { '|' });

            if (!narrativeColumnNames.Any())
            {
                return -1;
            }
            XmlNodeList headerNodes = (XmlNodeList)narrativeTable.SelectNodes("df:thead/df:tr/df:th", MyNamespaceManager);
            if (headerNodes == null)
            {
                return -1;
            }
            int headerNodeIndex = 0;
            // The index counts only element headers, matching how GetNarrativeTextFromColumn
            // counts cells.
            foreach (XmlNode header in headerNodes)
            {
                if (header.NodeType == XmlNodeType.Element)
                {
                    if (!string.IsNullOrEmpty(header.InnerText) 
                        && narrativeColumnNames.Any(s => header.InnerText.ToLower().Contains(s.ToLower())))
                    {
                        return headerNodeIndex;
                    }
                    headerNodeIndex++;
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the text of the td at zero-based position colTarget in the row, or an empty
        /// string if the cell is empty or the row is shorter. Example: colTarget 2 returns the
        /// third cell's text.
        /// </summary>
        protected string GetNarrativeTextFromColumn(XmlNode row, int colTarget)
        {
            XmlNodeList cells = row.SelectNodes("df:td", MyNamespaceManager);
            int colCurrent = 0;
            foreach (XmlNode cell in cells)
            {
                if (cell.NodeType == XmlNodeType.Element)
                {
                    // A negative target such as -1 never matches, so the method falls through and
                    // returns an empty string.
                    if (colCurrent == colTarget)
                    {
                        if (!string.IsNullOrEmpty(cell.InnerText))
                        {
                            return cell.InnerText;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    colCurrent++;
                }
            }
            return "";
        }
    }
}
