/*
 * Serializes entity objects to XML according to a format element. The format comes from one of
 * three sources: inline XML, a named node in the embedded "InterfaceExport.xml" resource, or a
 * generated default that exports every visible column. GetFormat resolves the format element and
 * records the root name, the default date formats and the root attributes. ExportEntityObject then
 * writes one element per entity, with column values as attributes, and recurses into child format
 * elements whose rows GetRelatedObjects fetches, keeping an ancestor stack for "Parent." paths.
 * The Export overloads wrap that output in a root element, and AddRootAttributes reparses the
 * accumulated text into an XmlDocument. GenerateExportData and the public Export... methods fetch
 * entities from an object context first and hand back error XML instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using cyviRix.Framework.Xml;
using Neo.Core;
using Qualifiers = Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO
{
	/// <summary>
	/// Exports a EntityObject into XML.  This class does not actually write to a stream.
	/// Instead it accumulates all of its content in a string with output in Output
	/// </summary>
	/// <remarks>
	/// This class is not stateful and needs to be reintialized (or a new instance created) each
	/// time a new object needs to be exported.
	/// 
	/// This class is based on the xml FORMAT definition.
	/// 
	/// Values that start with # are special values.  #CONSTANT#value outputs the constant value.
	/// </remarks>
	public class InterfaceExport : IDisposable
	{
		/// <summary>
		/// Single writer that every export call appends to; Output returns its raw text and
		/// AddRootAttributes reparses that same text into a document.
		/// </summary>
		protected XmlWriterStream outputXml;
		/// <summary>
		/// Attributes of the outermost format element, captured by the most recent GetFormat before
		/// it may descend to the child element; AddRootAttributes reads them later, so GetFormat
		/// must run first.
		/// </summary>
		protected XmlAttributeCollection rootAttributes;

		// The StopWatch class measures elapsed time intervals. To measure the elapsed time
		// for a single interval, call the Start method at the beginning of the interval, and 
		// call the Stop method at the end of the interval. Use the Elapsed or ElapsedMilliseconds 
		// property to get the total elapsed time measured by the current instance. 
		Stopwatch sw;

		/// <summary>
		/// Stays null unless the instance was built with generateLog true; every log write and
		/// every read of sw is guarded by a null check on this field, so sw is never touched when
		/// logging is off.
		/// </summary>
		protected XmlWriterStream debugLog;

		public InterfaceExport() 
		{
			InitInstance(false);
		}

		/// <summary>
		/// Passing true starts the stopwatch at construction, so every Duration written to the log
		/// is a difference of milliseconds since that moment.
		/// </summary>
		public InterfaceExport(bool generateLog)
		{
			InitInstance(generateLog);
		}
 
		/// <summary>
		/// Both writers share settings that omit the XML declaration, so the accumulated text is a
		/// bare element that LoadXml can parse directly in AddRootAttributes.
		/// </summary>
		protected void InitInstance(bool generateLog)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			this.outputXml = new XmlWriterStream(settings);
			if (generateLog)
			{
				// The stopwatch is created only together with debugLog, which is why the timing
				// code elsewhere reads sw only inside debugLog null checks.
				this.sw = new Stopwatch();
				sw.Start();
				this.debugLog = new XmlWriterStream(settings);
			}
		}
				
		/// <summary>
		/// Export a list of entity objects into xml
		/// </summary>
		///  /// <param name="format">The XML format to use for export</param>
		/// <param name="eos">The list of entity objects to export</param>
		public XmlDocument Export(string format, IList eos)
		{
            string rootname = null;
            string defaultDateFormat = null;
            string defaultDateTimeFormat = null;
            // A null or empty list still produces a document: GetFormat gets no table name, so its
            // table-match check accepts any child format, and an empty root element is written.
            if (eos == null || eos.Count == 0)
            {
                GetFormat(format, null, out rootname, out defaultDateFormat, out defaultDateTimeFormat);
                outputXml.WriteStartElement(rootname);
                outputXml.WriteEndElement();
                return AddRootAttributes();
            }

			// The first entity's table name selects and validates the format; every entity in the
			// list is then written with that same format element, whatever its own type.
			IEntityObject eo = eos[0] as IEntityObject;

			XmlElement xmlElement = GetFormat(format,
                                              eo.EntityMap.TableName,
                                              out rootname,
                                              out defaultDateFormat,
                                              out defaultDateTimeFormat);

			outputXml.WriteStartElement(rootname);
			foreach (IEntityObject eo1 in eos) 
			{
                // The name argument only labels the debug Output entry; a null ancestor list makes
                // ExportEntityObject start a fresh stack for each top-level entity.
                ExportEntityObject(xmlElement.Name, 
                                   xmlElement,
                                   eo1, 
                                   defaultDateFormat, 
                                   defaultDateTimeFormat, 
                                   null);
			}
			outputXml.WriteEndElement();

			return AddRootAttributes();
		}

		/// <summary>
		/// Exports a single entity object into xml
		/// </summary>
		/// <param name="format">The XML format to use for export</param>
		/// <param name="eo">The instance of the entity object to export</param>
		public XmlDocument Export(string format, IEntityObject eo)
		{
			// Opens the ExportLog entry for this call; each return path below closes it again,
			// either at the null-object branch or at the end.
			if (debugLog != null)
			{
				debugLog.WriteStartElement("ExportLog");
				debugLog.WriteAttributeString("Format", format);
				debugLog.WriteAttributeString("BusinessObject", eo == null ? "NULL" : eo.EntityMap.TableName);
				debugLog.WriteAttributeString("Start", DateTime.Now.ToString());
			}

            string rootname;
            string defaultDateFormat;
            string defaultDateTimeFormat;
            if (eo == null)
            {
                GetFormat(format, null, out rootname, out defaultDateFormat, out defaultDateTimeFormat);
                outputXml.WriteStartElement(rootname);
                outputXml.WriteEndElement();
                if (debugLog != null)
                {
                    this.debugLog.WriteEndElement();
                }

                return AddRootAttributes();
            }
            // For a non-null entity, its table name must match the format's entity element,
            // otherwise GetFormat throws before anything is written.
            XmlElement xmlElement = GetFormat(format,
                                              eo.EntityMap.TableName,
                                              out rootname,
                                              out defaultDateFormat,
                                              out defaultDateTimeFormat);

			if (debugLog != null)
			{
				// WriteString escapes markup, so the resolved format appears in the log as text
				// rather than as nested elements.
				debugLog.WriteString(xmlElement.OuterXml);
			}

			// GetFormat falls back to the format element's own name, so rootname is normally set
			// and the entity element ends up nested inside a root element.
			if (!string.IsNullOrEmpty(rootname)) 
			{
				outputXml.WriteStartElement(rootname);
			}
            ExportEntityObject(xmlElement.Name,
                               xmlElement,
                               eo, 
                               defaultDateFormat, 
                               defaultDateTimeFormat, 
                               null);

			if (!string.IsNullOrEmpty(rootname)) 
			{
				outputXml.WriteEndElement();
			}

			if (debugLog != null) 
			{
				this.debugLog.WriteEndElement();
			}

			return AddRootAttributes();
		}

        /// <summary>
        /// Export a list of entity objects into xml
        /// </summary>
        ///  /// <param name="format">The XML format to use for export</param>
        /// <param name="eos">The list of entity objects to export</param>
        /// <param name="rootname">An alternative name to use for the root element</param>
        public XmlDocument Export(string rootname, XmlElement xmlFormat, IList eos, string defaultDateFormat = null, string defaultDateTimeFormat = null)
        {
            // An empty list yields the FormatError document with code "-1" and writes nothing to
            // outputXml, unlike the format-name overload, which writes an empty root.
            if (eos.Count == 0)
                return cyviRix.Framework.Exceptions.InterfaceXmlExceptions.FormatError("-1", "There are no results in the list");

            outputXml.WriteStartElement(rootname);
            foreach (IEntityObject eo1 in eos)
            {
                ExportEntityObject(xmlFormat.Name,
                                   xmlFormat,
                                   eo1,
                                   defaultDateFormat,
                                   defaultDateTimeFormat,
                                   null);
            }
            outputXml.WriteEndElement();

            return AddRootAttributes();
        }

		/// <summary>
		/// Exports a single entity object into xml
		/// </summary>
		/// <param name="format">The XML format to use for export</param>
		/// <param name="eo">The instance of the entity object to export</param>
        /// <param name="rootname">An alternative name to use for the root element</param>
		public XmlDocument Export(string rootname, 
                                  XmlElement xmlFormat, 
                                  IEntityObject eo,
                                  string defaultDateFormat,
                                  string defaultDateTimeFormat)
		{
            // A null entity returns the FormatError document with code "-1" without touching
            // outputXml.
            if (eo == null)
                return cyviRix.Framework.Exceptions.InterfaceXmlExceptions.FormatError("-1", "A null business object cannot be exported");
            
			// When the caller passes no root name, the entity element itself is the top-level
			// element, and AddRootAttributes then sets the root attributes on it.
			if (!string.IsNullOrEmpty(rootname)) 
			{
				outputXml.WriteStartElement(rootname);
			}
            ExportEntityObject(xmlFormat.Name, 
                               xmlFormat, 
                               eo, 
                               defaultDateFormat, 
                               defaultDateTimeFormat,
                               null);

			if (!string.IsNullOrEmpty(rootname)) 
			{
				outputXml.WriteEndElement();
			}

			return AddRootAttributes();
		}

        /// <summary>
        /// Qualifier text is parsed with Qualifier.Format only when it is non-empty, so a null or
        /// empty qualifier fetches every row of the table. The typed Qualifier variable routes the
        /// call to the GenerateExportData overload that skips queryfilter attributes and debug
        /// logging.
        /// </summary>
        public string ExportUsingStringQualifier(Framework.Interfaces.IDBContext dbContext,
                                                string format,
                                                string tableName,
                                                string qualifier,
                                                bool singleResult)
        {
            try
            {
                // The object context is disposed by the using block once the export string has
                // been built, so the entities it fetched are only used inside it.
                using (Neo.Core.ObjectContext oc = dbContext.GetObjectContext("InterfaceExport.Export", true))
                {
                    Qualifier qualifierObject = null;
                    if (!string.IsNullOrEmpty(qualifier))
                    {
                        qualifierObject = Qualifier.Format(qualifier);
                    }

                    // The description string serves only in the "-2" and "-3" error messages; null
                    // text becomes an empty string there.
                    return GenerateExportData(oc, format, tableName, qualifierObject, singleResult, qualifier != null ? qualifier : "");
                }
            }
            catch (Exception ex)
            {
                // Any exception from format loading, fetching or export becomes error XML, so
                // callers of this method receive a string instead of an exception.
                return Framework.Exceptions.InterfaceXmlExceptions.GetException(ex).OuterXml;
            }
        }

        /// <summary>
        /// Returns the export data based on the booleans
        /// </summary>
        /// <param name="oc">An open Neo object context</param>
        /// <param name="format">The format to use for the export data or null for the format on the business object</param>
        /// <param name="tableName">The BO table object.  This must be specified by this method and the qualifier</param>
        /// <param name="qualifier">A qualifier used to select the business objects</param>
        /// <param name="singleResult">True if a single record is expected to be returned.</param>
        /// <returns>
        /// The exported xml, or an error xml when the records found don't match what was expected.
        /// </returns>
        protected string GenerateExportData(Neo.Core.ObjectContext oc, 
                                            string format,
                                            string tableName,
                                            Qualifiers.DynamicQualifier qualifier,
                                            bool singleResult,
                                            string qualifierDescription) 
        {
            string rootname;
            string defaultDateFormat;
            string defaultDateTimeFormat;
            // GetFormat runs first because the resolved element carries the queryfilter and sort
            // attributes used below. GetFilters may create the qualifier when none was passed,
            // which is why it takes the qualifier by ref.
            XmlElement xmlFormat = GetFormat(format, tableName, out rootname, out defaultDateFormat, out defaultDateTimeFormat);
            GetFilters(xmlFormat, ref qualifier);

            // The entity map comes from the table name argument, which GetFormat has already
            // checked against the format's entity element.
            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(tableName));
            if (qualifier != null)
            {
                fetchSpec.Qualifier = qualifier.Qualifer;
            }
            // Sort attributes on the entity format element become the fetch ordering; with none,
            // the order is left to the fetch.
            List<PropertyComparer> sorts = GetSorts(xmlFormat);
            if (sorts.Count > 0)
            {
                fetchSpec.SortOrderings = sorts.ToArray();
            }

            long currentMs = -1;
            if (debugLog != null)
            {
                debugLog.WriteStartElement("GenerateExportData");
                debugLog.WriteAttributeString("Format", format);
                debugLog.WriteAttributeString("TableName", tableName);
                // The Duration written after the fetch is the fetch time alone, measured from this
                // snapshot.
                currentMs = sw.ElapsedMilliseconds;
            }
            IList eos = oc.GetObjects(fetchSpec);

            if (debugLog != null)
            {
                debugLog.WriteAttributeString("Duration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
                if(fetchSpec.Qualifier != null)
                debugLog.WriteString(fetchSpec.Qualifier.ToString());
            }

            // Checks run in this order: more than one row with singleResult set returns code "-2",
            // and zero rows returns code "-3" whichever mode is used. For example, singleResult
            // with 3 rows yields "A single result was expected but 3 was returned ...", while a
            // multi-row request with 5 rows goes on to export all 5.
            if (singleResult && eos.Count > 1)
            {
                return Framework.Exceptions.InterfaceXmlExceptions.FormatError("-2", "A single result was expected but " +
                    eos.Count.ToString() + " was returned for table " +
                    tableName + " with qualifier of " + qualifierDescription).OuterXml;
            }
            else if (eos.Count == 0)
            {
                return cyviRix.Framework.Exceptions.InterfaceXmlExceptions.FormatError("-3",
                    "No records matched for table " + tableName + " with qualifier of " + qualifierDescription).OuterXml;
            }

            XmlDocument document;
            // After the checks, singleResult means exactly one row, which is exported without a
            // list wrapper loop; otherwise every row is written under rootname.
            if (singleResult)
            {
                document = this.Export(rootname, xmlFormat, eos[0] as IEntityObject, defaultDateFormat, defaultDateTimeFormat);
            }
            else
            {
                document = this.Export(rootname, xmlFormat, eos, defaultDateFormat, defaultDateTimeFormat);
            }

            if (debugLog != null)
            {
                debugLog.WriteEndElement();
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Returns the export data based on the booleans.  This version does not include the export format.
        /// </summary>
        /// <param name="oc">An open Neo object context</param>
        /// <param name="format">The format to use for the export data or null for the format on the business object</param>
        /// <param name="tableName">The BO table object.  This must be specified by this method and the qualifier</param>
        /// <param name="qualifier">A qualifier used to select the business objects</param>
        /// <param name="singleResult">True if a single record is expected to be returned.</param>
        /// <returns>
        /// The exported xml, or an error xml when the records found don't match what was expected.
        /// </returns>
        protected string GenerateExportData(Neo.Core.ObjectContext oc,
                                            string format,
                                            string tableName,
                                            Qualifier qualifier,
                                            bool singleResult,
                                            string qualifierDescription)
        {
            string rootname;
            string defaultDateFormat;
            string defaultDateTimeFormat;
            // This variant uses a plain Qualifier as given: the format's queryfilter attributes
            // are not added, and nothing is written to the debug log, though the format's sorts
            // still apply.
            XmlElement formatElement = GetFormat(format, tableName, out rootname, out defaultDateFormat, out defaultDateTimeFormat);

            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(tableName));
            if (qualifier != null)
            {
                fetchSpec.Qualifier = qualifier;
            }
            List<PropertyComparer> sorts = GetSorts(formatElement);
            if (sorts.Count > 0)
            {
                fetchSpec.SortOrderings = sorts.ToArray();
            }
            IList eos = oc.GetObjects(fetchSpec);

            // Same result rules as the DynamicQualifier variant: "-2" for several rows when one
            // was expected, and "-3" for none.
            if (singleResult && eos.Count > 1)
            {
                return Framework.Exceptions.InterfaceXmlExceptions.FormatError("-2", "A single result was expected but " +
                    eos.Count.ToString() + " was returned for table " +
                    tableName + " with qualifier of " + qualifierDescription).OuterXml;
            }
            else if (eos.Count == 0)
            {
                return cyviRix.Framework.Exceptions.InterfaceXmlExceptions.FormatError("-3",
                    "No records matched for table " + tableName + " with qualifier of " + qualifierDescription).OuterXml;
            }

            XmlDocument document;
            if (singleResult)
            {
                document = this.Export(rootname, formatElement, eos[0] as IEntityObject, defaultDateFormat, defaultDateTimeFormat);
            }
            else
            {
                document = this.Export(rootname, formatElement, eos, defaultDateFormat, defaultDateTimeFormat);
            }

            return document.OuterXml;
        }

        /// <summary>
        /// Returns the default export data based on the business object type name, key, and foreign key values
        /// </summary>
        /// <param name="dbContext">An active db context.</param>
        /// <returns></returns>
        public string ExportQualifier(Framework.Interfaces.IDBContext dbContext,
                                      string format,
                                      string tableName,
                                      Qualifiers.DynamicQualifier qualifier, 
                                      bool singleResult)
        {
            try
            {
                using (Neo.Core.ObjectContext oc = dbContext.GetObjectContext("InterfaceExport.Export", true))
                {
                    // Takes the DynamicQualifier overload, so queryfilter attributes on the format
                    // are appended to this qualifier, and its ToString text appears in the error
                    // messages.
                    return GenerateExportData(oc, format, tableName, qualifier, singleResult, qualifier != null ? qualifier.ToString() : "");
                }
            }
            catch (Exception ex)
            {
                return Framework.Exceptions.InterfaceXmlExceptions.GetException(ex).OuterXml;
            }
        }

        protected XmlDocument AddRootAttributes()
        {
            XmlDocument doc = new XmlDocument();
            // Output is reparsed so root attributes can be added; this needs a single top-level
            // element. Root attributes come from an earlier GetFormat; without one there are none.
            doc.LoadXml(this.outputXml.Value);
            XmlElement rootNode = doc.DocumentElement;
            // The three control attributes consumed by GetFormat are skipped. A value starting
            // with "#" is resolved by GetSpecialValue: for example, version="#CONSTANT#2" sets
            // version="2" on the root, and an unknown command resolves to null and is written as
            // an empty value.
            foreach (XmlAttribute attribute in (IEnumerable)this.rootAttributes ?? new XmlAttribute[0])
            {
                string name = attribute.Name;
                if (name != "rootname" && name != "dateFormat" && name != "dateTimeFormat")
                {
                    string newValue = "";
                    if (attribute.Value.StartsWith("#"))
                    {
                        newValue = GetSpecialValue(null, attribute.Value);
                        if (newValue == null) newValue = "";
                    }
                    rootNode.SetAttribute(name, newValue);
                }
            }
            return doc;
        }

        #region Protected methods

        /// <summary>
        /// Retreives the format node specified
        /// </summary>
        /// <param name="format">The name of the format to return or null if the default is desirec</param>
        /// <returns>The format XML</returns>
        protected XmlElement GetFormat(string format, string tableName, out string rootname,
            out string defaultDateFormat, out string defaultDateTimeFormat)
        {
            // Load the format xml from the export framework document or use the specified xml
            this.rootAttributes = null;
            // Every call clears and then resets rootAttributes, so the attributes copied onto the
            // root always come from the last format resolved.
            XmlDocument xdoc = new XmlDocument();
            XmlElement xmlOut;
            string formatName;
            bool loaded = false;
            // Text that XmlUtil.IsXml accepts is used as the format itself. An empty format gets
            // the generated default. Any other text is treated as an element name and searched
            // anywhere in the embedded resource with "//" + format, where SelectSingleNode returns
            // the first match in document order.
            if (cyviRix.Framework.Xml.XmlUtil.IsXml(format))
            {
                xdoc.LoadXml(format);
                xmlOut = xdoc.DocumentElement;
            }
            else if (string.IsNullOrEmpty(format))
            {
                // With no format, builds a wrapper named "bo" around an element named after the
                // table (or "bo" when no table is given) with all="true", so every visible column
                // is exported under root "bo".
                xdoc.LoadXml(String.Format("<{0}><{1} all=\"true\" /></{0}>", "bo", string.IsNullOrEmpty(tableName) ? "bo" : tableName));
                xmlOut = xdoc.DocumentElement;
            }
            else
            {
                using (Stream sm = Framework.Util.ResourceLoader.GetEmbeddedResource(typeof(InterfaceExport), "InterfaceExport.xml"))
                {
                    // Marks a resource format, so the step below always descends into its single
                    // child element.
                    loaded = true;
                    xdoc.Load(sm);
                }

                // Default format is to use the same or all attributes of the business object
                xmlOut = (XmlElement)xdoc.SelectSingleNode("//" + format);
            }
            if (xmlOut == null)
            {
                throw new ApplicationException("The format was not found: " + format);
            }
            // ChildNodes counts nodes of any kind, so a comment placed inside the outer format
            // element also breaks this rule.
            if (xmlOut.ChildNodes.Count != 1)
            {
                throw new ApplicationException("The format " + format + " must only have a single root node.");
            }

            // check root name to see if an override is specified
            rootname = xmlOut.GetAttribute("rootname");
            if (string.IsNullOrEmpty(rootname))
            {
                rootname = xmlOut.Name;
            }

            this.rootAttributes = xmlOut.Attributes;
            // Either the element name or its name attribute identifies the format, and it is
            // compared with the table name below to decide whether the outer element is a wrapper.
            formatName = xmlOut.Name;
            if (!string.IsNullOrEmpty(xmlOut.GetAttribute("name")))
            {
                formatName = xmlOut.GetAttribute("name");
            }

            // check root name to see if an date format override is specified
            if (!string.IsNullOrEmpty(xmlOut.GetAttribute("dateFormat")))
            {
                // Each date default is null when its attribute is missing or empty, and
                // ValueToString then falls back to the value type's own ToString.
                defaultDateFormat = xmlOut.GetAttribute("dateFormat");
            }
            else
            {
                defaultDateFormat = null;
            }

            // check root name to see if an date format override is specified
            if (!string.IsNullOrEmpty(xmlOut.GetAttribute("dateTimeFormat")))
            {
                defaultDateTimeFormat = xmlOut.GetAttribute("dateTimeFormat");
            }
            else
            {
                defaultDateTimeFormat = null;
            }
            // if we based the format on the business object, then use the child of the format
            if (loaded || formatName != tableName)
            {
                // The outer element is treated as a wrapper whenever it came from the resource or
                // its name differs from the table name. For the generated default with table
                // "Order", "<bo><Order all=\"true\" /></bo>" has formatName "bo", so its child
                // "Order" is selected. An inline format whose outer element is itself named after
                // the table is returned as it is.
                formatName = xmlOut.ChildNodes[0].Name;
                if (!string.IsNullOrEmpty(((XmlElement)xmlOut.ChildNodes[0]).GetAttribute("name")))
                {
                    formatName = ((XmlElement)xmlOut.ChildNodes[0]).GetAttribute("name");
                }
                // With no table name, as in the empty-list and null-entity exports, any child is
                // accepted; otherwise the child's name or name attribute must equal the table
                // name.
                if (string.IsNullOrEmpty(tableName) || formatName == tableName)
                {
                    xmlOut = (XmlElement)xmlOut.ChildNodes[0];
                }
                else
                {
                    throw new ApplicationException("The format " + format + " business object of " + xmlOut.Name + " doesn't match the entity object name of + " + tableName);
                }
            }

            return xmlOut;
        }

		protected void ExportEntityObject(string name, 
                                          XmlElement format, 
                                          IEntityObject eo, 
                                          string defaultDateFormat,
                                          string defaultDateTimeFormat,
                                          List<IEntityObject> parentEoList = null)
		{
            // parentEoList is the ancestor stack shared across the recursion. While eo's columns
            // are evaluated, eo has not been pushed yet, so the last item is its direct parent;
            // this is what GetTargetEo relies on.
            if(parentEoList == null)
			    parentEoList = new List<IEntityObject>();
			
            long currentMs = -1;
			
            if (debugLog != null)
			{
				currentMs = sw.ElapsedMilliseconds;
			}


			// Find the format that these properties should be put into the XML document
			bool bAddedWrite =false;
			int attrCount = 0;
			// The map goes from output attribute name to property path, and a path may carry a
			// trailing ", format" for ValueToString.
			Dictionary<string, string> columns = GetColumnList(format, eo.EntityMap);
            XmlWriterStream rawOutput = null;
			// With no columns, no element is opened for this entity, yet child formats are still
			// exported, so their elements land inside whatever element is currently open;
			// bAddedWrite records whether an end tag is owed.
			if (columns.Count > 0)
			{
				string tablealias = format.GetAttribute("tablealias");
				string tableName = eo.EntityMap.TableName;
				if (!string.IsNullOrEmpty(tablealias))
				{
					tableName = tablealias;
				}
				bAddedWrite = true;
				outputXml.WriteStartElement(tableName);
	
				// Both flags default to false, so by default null values and empty strings produce
				// no attribute.
				bool includenull = cyviRix.Framework.Xml.XmlUtil.GetAttributeValue<bool>(format, "includenull", false);
				bool includeEmptyStr = cyviRix.Framework.Xml.XmlUtil.GetAttributeValue<bool>(format, "includeemptystring", false);

				foreach (string outputName in columns.Keys) 
				{
					string path = columns[outputName];
					string format2 = null;
					// Only the first comma splits the path: "Amount, 0.00" gives path "Amount" and
					// format "0.00".
					int commaIdx = path.IndexOf(',');
					if (commaIdx != -1)
					{
						format2 = path.Substring(commaIdx+1).Trim();
						path = path.Substring(0, commaIdx).Trim();
					}

					object value = null;

                    int xpathIdx = path.IndexOf("/");
                    // A path with no slash, or with a slash only at position 0, is read as a plain
                    // property path.
                    if (xpathIdx <= 0)
                    {
                        //non xpath
                        IEntityObject targetEo = GetTargetEo(ref path, eo, parentEoList);
                        value = GetValue(targetEo, path);

                    }
                    else
                    {
                        // xpath
                        try
                        {
                            // The text before the first slash names a column holding XML, and the
                            // rest is an XPath evaluated against that text. For example,
                            // "Settings/root/item" loads the Settings value and selects root/item.
                            int firstChildIdx = path.IndexOf("/");
                            string xParentPath = path.Substring(0, firstChildIdx);
                            string xPath = path.Substring(firstChildIdx+1);

                            IEntityObject xTargetEo = GetTargetEo(ref xParentPath, eo, parentEoList);
                            value = GetValue(xTargetEo, xParentPath);
                            if (value != null & value != DBNull.Value)
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.LoadXml(value.ToString());
                                XmlNode node = xmlDoc.SelectSingleNode(xPath);
                                if (node != null)
                                {
                                    // For an attribute-predicate form, the name between "@" and
                                    // the first "]" is read from the selected node; "item[@code]"
                                    // returns that item's code attribute.
                                    if(xPath.IndexOf("[@") >= 0)
                                    {
                                        int startNamePos = xPath.IndexOf("@") + 1;
                                        string propName = xPath.Substring(startNamePos, (xPath.IndexOf("]") - startNamePos));
                                        value = node.Attributes[propName].Value;
                                    }
                                    else
                                    {
                                        // XmlNode.Value is text for attribute and text nodes but
                                        // null for elements, so selecting an element yields a null
                                        // value here.
                                        value = node.Value;
                                    }
                                }
                                else
                                    value = DBNull.Value;
                            }
                        }
                        catch (Exception e)
                        {
                            // Any failure while loading or querying the XML is rethrown with the
                            // full column path in the message and the original error as the inner
                            // exception.
                            StringBuilder sbError = new StringBuilder();
                            sbError.AppendFormat("Error trying to extract value from XML column.  XPath expression is {0}.", path.ToString());
                            throw new Exception(sbError.ToString(), e);
                        }
                    }

                    // This reduces to includenull or a non-null value. A null admitted by
                    // includenull becomes "" in ValueToString and is still dropped unless
                    // includeemptystring is set, so both flags are needed to write an empty
                    // attribute for a null.
                    if (includenull || (!includenull && value != null && value != DBNull.Value) )
					{
						string outputValue = ValueToString(value, format2, defaultDateFormat, defaultDateTimeFormat);
                        // Don't write empty attribute values out.
                        if (includeEmptyStr == true || !string.IsNullOrEmpty(outputValue))
                        {
                            // XmlWriter requires every attribute before any child content, so
                            // XML-typed values are buffered as child elements and written only
                            // after the attribute loop.
                            if (value is Neo.Core.IXmlProperty)
                            {
                                // Write raw Xml when column is an Xml Type.
                                if (rawOutput == null)
                                    rawOutput = new XmlWriterStream(true);
                                rawOutput.WriteStartElement(outputName);
                                rawOutput.WriteRaw(outputValue);
                                rawOutput.WriteEndElement();
                            }
                            else
                            {
                                ++attrCount;
                                outputXml.WriteAttributeString(outputName, outputValue);
                            }
                        }
					}
				} // end foreach

			} // endif (columns.Count > 0) {

            if (rawOutput != null)
            {
                // The buffered XML children are appended after all attributes of the open element,
                // inside it.
                outputXml.WriteRaw(rawOutput.Value);
                rawOutput.Dispose();
            }

			if (debugLog != null)
			{
				debugLog.WriteStartElement("Output");
				debugLog.WriteAttributeString("Name", name);
				debugLog.WriteAttributeString("Duration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
				debugLog.WriteAttributeString("AttributeCount", attrCount.ToString());
				debugLog.WriteAttributeString("PrimaryKey", eo.GetPrimaryKeyValue<string>());
			}

			// eo is pushed before its children are exported, so a "Parent." path in a child format
			// resolves to this entity.
			parentEoList.Add(eo);
			foreach (XmlNode childNodeOrig in format.ChildNodes)
			{
				XmlElement childOrigFormat = childNodeOrig as XmlElement;
				// Every child element except "columns" describes a related object set, and each
				// related entity is exported recursively with the same date defaults and ancestor
				// stack.
				if (childOrigFormat != null && childOrigFormat.Name != "columns")
				{
					IList child = GetRelatedObjects(childOrigFormat, eo);
					if (child != null && child.Count > 0)
					{
						foreach (IEntityObject objChild in child)
						{
                            ExportEntityObject(childOrigFormat.Name, childOrigFormat, objChild, defaultDateFormat, defaultDateTimeFormat, parentEoList);
						}
					}
				}
			}

			if (debugLog != null) 
			{
				// The Output log entry closes only after the children, so their entries nest
				// inside it.
				debugLog.WriteEndElement();
			}

			if (parentEoList.Count > 0) 
			{
				// Popping eo restores the stack, so the next sibling sees the same ancestors.
				parentEoList.Remove(eo);
			}
			// Closes the element only when this call opened one, which keeps start and end tags
			// balanced in the entity-without-columns case.
			if (bAddedWrite)
			{
				outputXml.WriteEndElement();
			}
		}

        protected string GetSpecialValue(IEntityObject eo, string path)
        {
            // Splitting "#CONSTANT#abc" on '#' gives "", "CONSTANT" and "abc", so the constant is
            // "abc". Only the third piece is returned, so "#CONSTANT#a#b" yields "a", and every
            // other command returns null.
            string[] pathParts = path.Split('#');
            string command = pathParts[1];
            if (command == "CONSTANT")
            {
                return pathParts[2];
            }

            return null;
        }

        protected object GetValue(IEntityObject eo, string path)
        {
            // Paths starting with "#" never reach the entity; all other paths are dotted property
            // paths read through GetPropertyPath.
            if (path.StartsWith("#"))
            {
                return this.GetSpecialValue(eo, path);
            }

            return eo.GetPropertyPath(path);
        }

        protected IEntityObject GetTargetEo(ref string path, IEntityObject eo, List<IEntityObject> parentEoList)
		{
			// Does the path contain Parent relationships.  This will retreive the child object 
			// from the already retrieved parent objects.  We could inspect the value and then retreive it
			// from the database, but this seems to be more efficient for deep hierarchies.
			IEntityObject targetEo = eo;
			// Each leading "Parent" segment indexes from the end of the ancestor stack rather than
			// chaining. With ancestors [A, B], "Parent.Parent.Name" maps c=0 to B and c=1 to A,
			// stops at "Name", rewrites path to "Name" and returns A.
			string[] pathParts = path.Split('.');
			int c;
			for (c = 0; pathParts[c] == "Parent"; c++)
			{
				targetEo = parentEoList[parentEoList.Count - c - 1];
			}
			string targetPath = "";
			// Rejoins the remaining segments with dots; with no "Parent" prefix, eo is returned
			// and the path is unchanged.
			for (; c < pathParts.Length; c++)
			{
				if (!string.IsNullOrEmpty(targetPath)) targetPath += ".";
				targetPath += pathParts[c];
			}
			path = targetPath;

			return targetEo;
		}

		/// <summary>
		/// Converts a value to a string
		/// </summary>
		/// <param name="value">The value to convert to a string</param>
		/// <param name="format">An optional string format</param>
		/// <returns></returns>
		protected string ValueToString(object value, string format, string defaultDateFormat, string defaultDateTimeFormat)
		{
			// Null, DBNull and an empty Guid all become "", and the caller then drops that
			// attribute unless includeemptystring is set.
			if (value == null) 
			{
				return string.Empty;
			}
			if (value == DBNull.Value) 
			{
				return string.Empty;
			}
			if (value is Guid && ((Guid)value) == Guid.Empty)
			{
				return string.Empty;
			}
			// For DateTime and PrmDateTime, the column's own format comes first, then the root
			// dateTimeFormat, then ToString(); NeoDate uses dateFormat in the same order.
			if (value is DateTime)
			{
				if (!string.IsNullOrEmpty(format))
				{
					return ((DateTime)value).ToString(format);
				}
				else if (!string.IsNullOrEmpty(defaultDateTimeFormat)) 
				{
					return ((DateTime)value).ToString(defaultDateTimeFormat);
				}
				else 
				{
					return ((DateTime)value).ToString();
				}
			}
			if (value is NeoDate)
			{
				if (!string.IsNullOrEmpty(format))
				{
					return ((NeoDate)value).ToString(format);
				}
				else if (!string.IsNullOrEmpty(defaultDateFormat)) 
				{
					return ((NeoDate)value).ToString(defaultDateFormat);
				}
				else 
				{
					return ((NeoDate)value).ToString();
				}
			}
			if (value is Framework.Types.PrmDateTime)
			{
				if (!string.IsNullOrEmpty(format))
				{
					return ((Framework.Types.PrmDateTime)value).ToString(format);
				}
				else if (!string.IsNullOrEmpty(defaultDateTimeFormat)) 
				{
					return ((Framework.Types.PrmDateTime)value).ToString(defaultDateTimeFormat);
				}
				else 
				{
					return ((Framework.Types.PrmDateTime)value).ToString();
				}
			}
			if (value is Double)
			{
                // Double.ToString with a null format uses the general format, so Doubles never
                // reach the check below.
                return ((Double)value).ToString(format);
			}
            // Only dates and Doubles accept a ", format" suffix; a format on any other type, such
            // as an integer column, throws DeveloperException.
            if (!string.IsNullOrEmpty(format))
            {
                throw new Framework.Exceptions.DeveloperException("The type " + value.GetType().Name + " was not designed to handle format " + format);
            }
			
			return value.ToString();
		}

		protected Dictionary<string, string>  GetColumnList(XmlElement format, IEntityMap emap)
		{

			Dictionary<string, string> Columns = new Dictionary<string, string>();

			// The all attribute defaults to true, so a format with only a columns child still
			// exports every visible column unless all="false" is set.
			bool all = cyviRix.Framework.Xml.XmlUtil.GetAttributeValue<bool>(format, "all", true);
			if (all)
			{
				bool includeLastMod = cyviRix.Framework.Xml.XmlUtil.GetAttributeValue<bool>(format, "includelastmodified", false);
				foreach (string outputName in emap.Columns) 
				{
					if (!emap.IsHidden(outputName)) 
					{
						// Four last-modified style columns are left out unless includelastmodified
						// is true.
						if (!includeLastMod && (outputName == "LastModifiedAtLastSync"
							|| outputName == "LastReplicationDate"
							|| outputName == "LastModifiedDate" 
							|| outputName == "LastModifiedByUid")) 
						{
							continue;
						}
						else 
						{
							if (!Columns.ContainsKey(outputName))
							{
								Columns.Add(outputName, outputName);
							}
						}
					}
				}
			}

			// Attributes of the columns child edit the list. An empty value removes a column, and
			// any other value adds or replaces its path. For example, Id="" Total="Amount, 0.00"
			// drops Id and writes a Total attribute from Amount formatted as "0.00".
			XmlElement columnsNode = (XmlElement)format.SelectSingleNode("columns");
			if (columnsNode != null)
			{
				foreach (XmlAttribute attr in columnsNode.Attributes)
				{
					if (string.IsNullOrEmpty(attr.Value))
					{
						if (Columns.ContainsKey(attr.Name))
						{
							Columns.Remove(attr.Name);
						}
					}
					else
					{
						if (Columns.ContainsKey(attr.Name))
						{
							Columns[attr.Name] = attr.Value;
						}
						else
						{
							Columns.Add(attr.Name, attr.Value);
						}
					}
				}
			}

			return Columns;
		}

		protected List<PropertyComparer> GetSorts(XmlElement format)
		{
            List<PropertyComparer> sorts = new List<PropertyComparer>();
			// "sort" and "ascendingsort" are equivalent; since attribute names are unique per
			// element, the list holds at most three orderings, in attribute order.
			foreach (XmlAttribute attr in format.Attributes)
			{
				switch (attr.Name)
				{
					case "ascendingsort":
					case "sort":
						sorts.Add(new PropertyComparer(attr.Value, SortDirection.Ascending));
						break;
					case "descendingsort":
						sorts.Add(new PropertyComparer(attr.Value, SortDirection.Descending));
						break;
				}

			}
			return sorts;
		}

		protected void GetFilters(XmlElement format, ref Qualifiers.DynamicQualifier qualifier)
		{
			// Any attribute whose name starts with "queryfilter" counts, so distinct names such as
			// queryfilter1 and queryfilter2 allow several filters on one element.
			foreach (XmlAttribute attr in format.Attributes)
			{
				if (attr.Name.StartsWith("queryfilter"))
				{
					this.ParseQueryFilter(attr.Value, ref qualifier);
				}
 			}
		}

		protected IList GetRelatedObjects(XmlElement format, IEntityObject eo)
		{
			string foreignKey = string.Empty;
			string key = string.Empty;
			// The element name is the default business object; a name attribute overrides it.
			string businessObject = format.Name;
			string relationName = string.Empty;
            Qualifiers.DynamicQualifier qualifier = new Qualifiers.DynamicQualifier();
            List<PropertyComparer> sorts = GetSorts(format);
            GetFilters(format, ref qualifier);
			int topLimit = -1;
			// Recognized attributes set fetch options, and control attributes already used
			// elsewhere are ignored. Any other attribute becomes an equality condition on the
			// child, so status="A" adds status = "A".
			foreach (XmlAttribute attr in format.Attributes)
			{
				switch (attr.Name)
				{
					case "key":
						key = attr.Value;
						break;
                    case "foreignkey":
						foreignKey = attr.Value;
						break;
					case "name":
						businessObject = attr.Value;
						break;
					case "tablealias":
						break;
					case "all":
						break;
					case "relationname":
						relationName = attr.Value;
						break;
					case "sort":
					case "ascendingsort":
					case "descendingsort":
						break;
					case "includelastmodified":
						break;
					case "includenull":
						break;
					case "includeemptystring":
						break;
					case "period":
                        DateTime reference;
                        // "current" uses today; any other value names a DateTime property on the
                        // parent entity whose date is the reference.
                        if (attr.Value == "current")
                        {
                            reference = DateTime.Today;
                        }
                        else
                        {
                            reference = eo.GetProperty<DateTime>(attr.Value);
                        }
						// The two groups keep rows valid on the reference date: EffectiveDate
						// paired in an OR with a null-value condition and "less than or equal",
						// then ExpirationDate paired with a null-value condition and "greater
						// than".
						qualifier.BeginGroupCondition(Qualifiers.DynamicQualifier.ConjunctorType.Or);
						qualifier.AppendCondition("EffectiveDate", null);
						qualifier.AppendCondition("EffectiveDate", Qualifiers.DynamicQualifier.ComparisonType.LessThanOrEqualTo, reference.Date);
						qualifier.EndGroupCondition();
						qualifier.BeginGroupCondition(Qualifiers.DynamicQualifier.ConjunctorType.Or);
						qualifier.AppendCondition("ExpirationDate", null);
						qualifier.AppendCondition("ExpirationDate", Qualifiers.DynamicQualifier.ComparisonType.GreaterThan, reference.Date);
						qualifier.EndGroupCondition();
						break;
					case "toplimit":
						// Convert.ToInt32 throws on non-numeric text, which aborts the export.
						topLimit = Convert.ToInt32(attr.Value);
						break;
					default:
						if (!attr.Name.StartsWith("queryfilter"))
						{
                            qualifier.AppendCondition(attr.Name, attr.Value);
						}
						break;
				}

			}

            long currentMs = -1;
            // A relation name takes the navigation property from the parent and ignores every
            // condition, key and toplimit built above; only the first sort is applied, and only
            // when the result is an IEntityObjectList.
            if (!string.IsNullOrEmpty(relationName))
            {
                if (debugLog != null)
                {
                    currentMs = sw.ElapsedMilliseconds;
                    debugLog.WriteStartElement("Relation");
                    debugLog.WriteAttributeString("Name", relationName);
                }
				// A null relation value means no children, and the caller skips null results.
				object results = eo.GetProperty(relationName);
				if (results == null)
				{
					if (debugLog != null)
					{
						debugLog.WriteAttributeString("Count", "0");
						debugLog.WriteEndElement();
					}

					return null;
				}
				else if (results is IList)
				{
					// Many relationship
					if (debugLog != null)
					{
						debugLog.WriteAttributeString("Count", ((IList)results).Count.ToString());
						debugLog.WriteAttributeString("FetchDuration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
					}

					IEntityObjectList eol = results as IEntityObjectList;
					if (eol != null && sorts.Count > 0)
					{
						eol.Sort(sorts[0].Property, sorts[0].SortDirection);
					}

					if (debugLog != null)
					{
						debugLog.WriteAttributeString("Duration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
						debugLog.WriteEndElement();
					}

					return (IList)results;
				}
				else
				{
					// A to-one relation is wrapped in a one-item list created from the entity map,
					// so the caller can always iterate.
					IEntityObject eoResult = results as IEntityObject;
					if (eoResult == null)
					{
						throw new ApplicationException("The relation should be of type IEntityObject, it was " + results.GetType().Name);
					}

					// Single relationship
					IList result = eoResult.EntityMap.CreateEntityList(null);
					result.Add(eoResult);
					if (debugLog != null)
					{
						debugLog.WriteAttributeString("Count", "1");
						debugLog.WriteAttributeString("Duration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
						debugLog.WriteEndElement();
					}
					return result;
				}
			}

			// Verify required element
			if (string.IsNullOrEmpty(key) && topLimit < 1)
			{
				throw new ApplicationException("The key was not specified for object " + businessObject);
			}
			if (string.IsNullOrEmpty(foreignKey) && topLimit < 1)
			{
				throw new ApplicationException("The foreign key was not specified for object " + businessObject);
			}
            // The parent link is added only when both names are present: rows whose foreignkey
            // property equals the parent's key property.
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(foreignKey))
            {
                // Fetch using the foreign key
                qualifier.AppendCondition(foreignKey, eo.GetProperty(key));
            }

			FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(businessObject));
			fetchSpec.Qualifier = qualifier.Qualifer;
			if (sorts.Count > 0)
			{
				fetchSpec.SortOrderings = sorts.ToArray();
			}
			if (topLimit > 0)
			{
				fetchSpec.FetchLimit = topLimit;
			}


			if (debugLog != null)
			{
				currentMs = sw.ElapsedMilliseconds;
				debugLog.WriteStartElement("Relation");
				debugLog.WriteAttributeString("Qualifier", fetchSpec.Qualifier.ToString());
			}

			// Children are fetched through the parent entity's own context.
			IList returnValue = eo.Context.GetObjects(fetchSpec);

			if (debugLog != null)
			{
				debugLog.WriteAttributeString("Count", returnValue.Count.ToString());
				debugLog.WriteAttributeString("FetchDuration", Convert.ToString(sw.ElapsedMilliseconds - currentMs));
			}

			if (debugLog != null)
			{
				debugLog.WriteEndElement();
			}

			return returnValue;
		}

		/// <summary>
		/// Parses a single queryfilter value according to format
		/// NotEqual:[includeNull]:[Name]:[Value]
		/// </summary>
		/// <param name="filter"></param>
		protected void ParseQueryFilter(string filter, ref Qualifiers.DynamicQualifier qualifier)
		{
			// Pieces beyond four are ignored, so a value containing ':' is cut at its first colon.
			// For example, "NotEqual:true:Status:X" becomes Status not equal to X, grouped in an
			// OR with Status null.
			string[] pieces = filter.Split(':');
			if (pieces.Length < 4)
			{
				throw new ApplicationException("Improperly formatted 'queryfilter' parameter: " + filter);
			}

			// A new qualifier is created when none exists, which is why it is passed by ref.
			if (qualifier == null)
			{
				qualifier = new Qualifiers.DynamicQualifier();
			}

			switch (pieces[0])
			{
				case "NotEqual":
					// The includeNull flag is compared case-insensitively, so "True" and "TRUE"
					// both add the null alternative.
					if (string.Compare(pieces[1], "true", true) == 0)
					{
						qualifier.BeginGroupCondition(Qualifiers.DynamicQualifier.ConjunctorType.Or);
						qualifier.AppendCondition(pieces[2], Qualifiers.DynamicQualifier.ComparisonType.NotEqualTo, pieces[3]);
						qualifier.AppendCondition(pieces[2], Qualifiers.DynamicQualifier.ComparisonType.Null, null);
						qualifier.EndGroupCondition();
					}
					else
					{
						qualifier.AppendCondition(pieces[2], Qualifiers.DynamicQualifier.ComparisonType.NotEqualTo, pieces[3]);
					}
					break;
				// NotEqual is the only operator accepted; any other keyword throws.
				default:
					throw new ApplicationException("Improperly formatted 'queryfilter' parameter: " + filter);
			}
		}

		public string DebugLog 
		{
			get 
			{ 
				// Returns null when logging is off; otherwise it returns the log text written so
				// far.
				if (this.debugLog == null) 
				{ 
					return null; 
				}
				return this.debugLog.Value; 
			}
		} 

		public string Output 
		{
			get
			{
				// This raw writer text never carries root attributes; those appear only on the
				// XmlDocument returned by the Export methods.
				return this.outputXml.Value;
			}
		}

		/// <summary>
		/// Releases allocated memory
		/// </summary>
		public void Dispose()
		{
			// Disposes both writers.
			if (this.outputXml != null)
			{
				this.outputXml.Dispose();
			}
			if (this.debugLog != null) 
			{
				this.debugLog.Dispose();
			}
		}
		#endregion
	}
}
