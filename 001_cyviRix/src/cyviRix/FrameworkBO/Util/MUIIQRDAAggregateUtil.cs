/*
 * Builds an XML string of aggregate measure data for one or more providers over a date range.
 * GenerateDocument loads provider, claim format and measure list objects into a named object
 * context, then walks the section nodes of a field-mapping XML file. FillValue recurses through
 * each mapping node, repeating over fetched business objects, and assignValues turns each leaf
 * into an element via getObjectValue, ApplyFormatting and getCodeSystemValue. All output is
 * appended to the shared xmlCCD string, while missing required values and unparseable dates pile
 * up in error fields. LoadMeasures then adds per-measure rows and rule configuration, and
 * GenerateDocument throws if any error was recorded.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Context;

using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;


namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Holds per-run state in fields, so one instance serves one GenerateDocument call; the error
    /// accumulators start empty only when the instance is created and are appended to, never
    /// cleared.
    /// </summary>
    public class MUIIQRDAAggregateUtil
    {
        /// <summary>
        /// Comma-separated list of messages for required mapping nodes that produced no value; any
        /// non-empty content makes GenerateDocument throw.
        /// </summary>
        private string missingRequiredfields = "";
        /// <summary>
        /// Incremented alongside missingRequiredfields; read nowhere in this class.
        /// </summary>
        int missingValueCount = 0;
        /// <summary>
        /// HTML table rows, one per value that failed DateTime.Parse in validateDate; any non-empty
        /// content makes GenerateDocument throw.
        /// </summary>
        private string errors = "";
        /// <summary>
        /// Running row number written into each error row, so rows are numbered 1, 2, 3 in the
        /// order failures occur.
        /// </summary>
        int errorCount = 0;
        private IDBContext dbContext;
        /// <summary>
        /// Named "QRDA" context from the practice database; every factory, fetch and
        /// stored-procedure call in this class goes through it, and Dispose releases it.
        /// </summary>
        private ObjectContext objectContext;
        /// <summary>
        /// Output buffer built by string concatenation; GenerateDocument, FillValue, assignValues
        /// and LoadMeasures all append to it in document order.
        /// </summary>
        private string xmlCCD = "";
        private const string STANDARD_DATE_FORMAT = "yyyyMMddHHmmss";
        private const string STANDARD_DATE_ONLY_FORMAT = "yyyyMMdd";
        /// <summary>
        /// Filter attribute of the most recent repeat node that had both Filter and Field;
        /// getCodeSystemValue uses it as the mapping Name, so code lookups depend on which repeat
        /// node ran last.
        /// </summary>
        private string NodeFilter;

        /// <summary>
        /// Mapping document whose section nodes drive the element tree; its attributes
        /// (RepeatBusinessObject, Filter, Field, Condition, Format, codeSystem, Required and
        /// others) select data and formatting.
        /// </summary>
        private XmlDocument _fieldMapping = new XmlDocument();
        private DateTime measureStartDate;
        private DateTime measureEndDate;
        /// <summary>
        /// Comma-separated measure values matched against DisplayOrder in LoadObjects and
        /// FillValue.
        /// </summary>
        private string measureIDs;
        /// <summary>
        /// Comma-separated person uids; LoadObjects uses it whole, while FillValue splits it for
        /// ProviderFilter clauses.
        /// </summary>
        private string providerUid;

        /// <summary>
        /// Returns the finished XML only when no required field was missing and no date failed to
        /// parse; otherwise throws an Exception whose message joins both lists. Fields must be set
        /// before LoadObjects runs, because it reads measureIDs and providerUid rather than
        /// parameters.
        /// </summary>
        public string GenerateDocument(DateTime startDate, DateTime endDate, string MeasureID, string measureUID, string provider)
        {
            // These fields feed later steps: measure dates go to the count and smoking procedures,
            // measureIDs and providerUid to the fetch filters.
            measureStartDate = startDate;
            measureEndDate = endDate;
            measureIDs = MeasureID;
            providerUid = provider;

            dbContext = PRMServerContext.CurrentMaster.PrmDatabase;
            objectContext = dbContext.GetObjectContext("QRDA");

            // Looked up only to name the provider in the error message; when not found the raw uid
            // is used instead.
            Provider oProvider = new ProviderFactory(objectContext).FindUnique("PersonUid = {0}", provider);

            // Loaded from a relative file name, so the file must be reachable from the process
            // working directory; reloading replaces any previous mapping content.
            _fieldMapping.Load("MUIIQRDAAggregateFieldMapping.xml");
            // Must run before the section walk, since FillValue and getObjectValue read objects
            // already placed in the context.
            LoadObjects(objectContext, startDate, endDate);

            // Find document node in fieldmapping
            XmlNode document = _fieldMapping.DocumentElement;
            // The descendant axis picks up section elements at any depth, in document order.
            XmlNodeList sections = document.SelectNodes("//section");

            // Create Header of CCD.
            xmlCCD = "<CCD>";
            xmlCCD += CreateNode("purpose", "Element", "string", "");
            xmlCCD += CreateNode("messageuid", "Element", "string", Guid.NewGuid().ToString());
            xmlCCD += CreateNode("messagename", "Element", "string", "HITSP C32 document using CCD R2");
            xmlCCD += CreateNode("DocumentDateTime", "Element", "string", DateTime.Now.ToString(STANDARD_DATE_FORMAT));

            xmlCCD += CreateNode("messageStartDate", "Element", "string", startDate.ToString(STANDARD_DATE_ONLY_FORMAT));
            xmlCCD += CreateNode("messageEndDate", "Element", "string", endDate.ToString(STANDARD_DATE_ONLY_FORMAT));


            // Each section is wrapped in an element named by its type attribute, so every section
            // node needs a type attribute or the Value access fails.
            for (int sectionIndex = 0; sectionIndex < sections.Count; sectionIndex++)
            {
                // Create the parent component
                xmlCCD += OpenParentNode(sections[sectionIndex].Attributes["type"].Value, "Component");

                // Only the section typed exactly "Header" (ordinal, case-sensitive) gets a
                // date-only DocumentDateTime in addition to the full timestamp written in the
                // document header.
                if (sections[sectionIndex].Attributes["type"].Value.CompareTo("Header") == 0)
                {
                    xmlCCD += CreateNode("DocumentDateTime", "Element", "string", DateTime.Now.ToString(STANDARD_DATE_ONLY_FORMAT));
                }

                GenerateSection(sections[sectionIndex]);

                // Close the parent component
                xmlCCD += CloseParentNode(sections[sectionIndex].Attributes["type"].Value);
            }

            // Called before the closing tag because it appends rule and measure details directly
            // onto xmlCCD; its return value is not used here.
            LoadMeasures(startDate, endDate, measureUID, provider);

            xmlCCD += "</CCD>";

            string retval = null;

            // Errors are checked only after the whole document is built, so every missing field
            // and bad date is reported in one message.
            if (missingRequiredfields != "" || errors != "")
            {
                var errStr = new System.Text.StringBuilder(string.Format("Error while creating QRDA for the Patient {0} ", oProvider != null && oProvider.Person != null ? oProvider.Person.FullName : provider));
                if (!string.IsNullOrEmpty(missingRequiredfields))
                {
                    errStr.Append(string.Format("Value for the below required fields are missing. Field name: {0} ", missingRequiredfields));
                }
                if (!string.IsNullOrEmpty(errors))
                {
                    errStr.Append(string.Format("Invalid data found for the below fields. Field name: {0} ", errors));
                }
                throw new Exception(errStr.ToString());
            }
            else
            {
                retval = xmlCCD;
            }

            return retval;
        }

        /// <summary>
        /// Reloads the types this generator reads from: the provider matching providerUid, all
        /// claim format values and the measure list entries whose DisplayOrder is in measureIDs.
        /// Each type is unmarked, refetched with ReplaceObjects and marked loaded again, so later
        /// ObjectTable and GetLocalObjects reads in FillValue and getObjectValue see these rows.
        /// </summary>
        private void LoadObjects(ObjectContext objectContext, DateTime startDate, DateTime endDate)
        {
            FetchSpecification fs = null;

            objectContext.UnMarkAsLoaded(typeof(Provider));
            objectContext.UnMarkAsLoaded(typeof(PracticeSettings));
            objectContext.UnMarkAsLoaded(typeof(ClaimFormatValue));

            objectContext.UnMarkAsLoaded(typeof(ListUserDefinedData));

            // The result is not kept; only the fetch through the factory takes effect.
            PracticeSettings practiceSettings = new PracticeSettingsFactory(objectContext).FindFirst("Name != {0}", null);

            fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("Provider"));
            fs.Qualifier = Qualifier.Format("PersonUid = {0}", providerUid);
            objectContext.ReplaceObjects(fs);

            fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ClaimFormatValue"));
            objectContext.ReplaceObjects(fs);

            string selectedFilters = "";
            // Split always yields at least one entry, so an empty measureIDs gives one empty
            // parameter rather than no clause.
            string[] measures = measureIDs.Split(',');
            object[] measureParams = new object[measures.Length];

            for (int measureIndex = 0; measureIndex < measures.Length; measureIndex++)
            {
                // Builds numbered placeholders, one per measure. For "5,7" the text becomes "
                // DisplayOrder = {0} OR  DisplayOrder = {1} OR " with parameters "5" and "7".
                selectedFilters += string.Format(" {0} = {{{1}}} OR ", "DisplayOrder", measureIndex);
                measureParams[measureIndex] = measures[measureIndex];
            }
            if (selectedFilters.Length > 3)
            {
                // Dropping the last three characters removes the trailing "OR " and leaves a
                // harmless trailing space before the qualifier is parsed.
                selectedFilters = selectedFilters.Substring(0, selectedFilters.Length - 3);

                fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap("ListUserDefinedData"));
                fs.Qualifier = Qualifier.Format(selectedFilters, measureParams);
                objectContext.ReplaceObjects(fs);
            }

            objectContext.MarkAsLoaded(typeof(Provider));
            objectContext.MarkAsLoaded(typeof(PracticeSettings));
            objectContext.MarkAsLoaded(typeof(ClaimFormatValue));

            objectContext.MarkAsLoaded(typeof(ListUserDefinedData));
        }




        /// Generate a section within a C32 document.
        private void GenerateSection(XmlNode sectionNode)
        {
            foreach (XmlNode childNode in sectionNode.ChildNodes)
            {
                if (string.Compare(childNode.Name, "#comment", true) != 0)
                {
                    FillValue(childNode, null);
                }
            }
        }

        /// Fills the value.
        private void FillValue(XmlNode childNode, IEntityObject entityObject)
        {
            if (childNode.ChildNodes.Count == 0)
            {
                assignValues(childNode, entityObject);
            }
            else if (childNode.Attributes["RepeatBusinessObject"] != null)
            {
                System.Collections.IList detailObjects = null;

                // With a Filter attribute, the query is composed from up to three parts: codes
                // mapped for the measures (when Field is present), a provider clause (when
                // ProviderFilter is present) and a Condition, joined with AND.
                if (childNode.Attributes["Filter"] != null)
                {
                    FetchSpecification fs = null;

                    fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                    string filter = "";
                    List<object> filterParams = new List<object>();

                    if (childNode.Attributes["Field"] != null)
                    {
                        string selectedFilters = "";
                        string[] measures = measureIDs.Split(',');
                        List<object> measureParams = new List<object>();
                        // Parameter 0 is the section name, so measure placeholders start at index
                        // 1.
                        measureParams.Add(childNode.Attributes["Filter"].Value);

                        foreach (string measure in measures)
                        {
                            // Index comes from the growing parameter count. For Filter "Problems"
                            // and measures "5,7" the query below becomes "QRDASection = {0} AND (
                            // DisplayOrder = {1} OR  DisplayOrder = {2}  ) " with parameters
                            // "Problems", "5", "7".
                            selectedFilters += string.Format(" {0} = {{{1}}} OR ", "DisplayOrder", measureParams.Count);
                            measureParams.Add(measure);
                        }
                        if (selectedFilters.Length > 3)
                        {
                            selectedFilters = selectedFilters.Substring(0, selectedFilters.Length - 3);
                        }

                        // The doubled braces survive string.Format as a literal {0}, which the
                        // factory then binds to the section name.
                        string mu2Filter = string.Format("QRDASection = {{0}} AND ( {0} ) ", selectedFilters);
                        IEntityObjectList<MU2_InterfaceDataMapping> mu2Filters = new MU2_InterfaceDataMappingFactory(objectContext).Find(mu2Filter, measureParams.ToArray());
                        NodeFilter = childNode.Attributes["Filter"].Value;

                        foreach (MU2_InterfaceDataMapping mu2InterfaceDataMapping in mu2Filters)
                        {
                            // One OR clause per mapped PRMCode against the node's Field column,
                            // with indexes continuing from filterParams so they line up with later
                            // provider parameters.
                            filter += string.Format("{0} = {{{1}}} OR ", childNode.Attributes["Field"].Value, filterParams.Count);
                            filterParams.Add(mu2InterfaceDataMapping.PRMCode);
                        }
                        // With no mapped codes, the sentinel "QRDA Empty" is written so the check
                        // further down skips the fetch entirely instead of querying without a code
                        // restriction.
                        if (filter.Length <= 3)
                        {
                            filter = string.Format("QRDA Empty OR ");
                        }
                    }
                    if (filter.Length > 3)
                    {
                        filter = filter.Substring(0, filter.Length - 3);
                    }

                    if (childNode.Attributes["ProviderFilter"] != null)
                    {
                        string selectedFilters = "";
                        string[] providers = providerUid.Split(',');

                        if (providers.Length > 0)
                        {
                            foreach (string provider in providers)
                            {
                                // Provider placeholders continue numbering after any code
                                // parameters; for two codes and providers "a,b" they become {2}
                                // and {3}.
                                selectedFilters += string.Format(" {0} = {{{1}}} OR ", childNode.Attributes["ProviderFilter"].Value, filterParams.Count);
                                filterParams.Add(provider);
                            }
                            if (selectedFilters.Length > 3)
                            {
                                selectedFilters = selectedFilters.Substring(0, selectedFilters.Length - 3);
                            }
                        }
                        // When no code filter exists, the provider clause stands alone.
                        if (filter.Length > 0)
                            filter = "(" + filter + ") AND (" + selectedFilters + ")";
                        else
                            filter = selectedFilters;
                    }

                    string condition = null;
                    if (childNode.Attributes["Condition"] != null)
                    {
                        condition = childNode.Attributes["Condition"].Value;
                    }
                    // The sentinel can come from the empty code list or be written directly in the
                    // mapping's Condition; either way no objects are fetched and the node counts
                    // as empty.
                    if (filter.Contains("QRDA Empty") || (condition != null && condition.Contains("QRDA Empty")))
                    {
                        detailObjects = null;
                    }
                    else
                    {
                        if (condition != null)
                        {
                            if (childNode.Attributes["BaseColumn"] != null)
                            {
                                // The Condition is a format string whose {0} receives the parent
                                // entity's BaseColumn value, so this needs the entity passed down
                                // by an enclosing repeat.
                                condition = string.Format(condition, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value, false));
                            }

                            if (filter.Length > 0)
                                filter = "(" + filter + ") AND " + condition;
                            else
                                filter = condition;
                        }

                        if (filter.Length > 0)
                        {
                            fs.Qualifier = Qualifier.Format(filter, filterParams.ToArray());
                        }

                        try
                        {
                            // GetLocalObjects queries objects already held by the context rather
                            // than the database, so the types involved must have been loaded
                            // beforehand.
                            detailObjects = objectContext.GetLocalObjects(fs);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }
                else if (childNode.Attributes["Condition"] != null)
                {
                    FetchSpecification fs = null;

                    fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(childNode.Attributes["RepeatBusinessObject"].Value));
                    string filter;
                    if (childNode.Attributes["BaseColumn"] != null)
                    {
                        filter = string.Format(childNode.Attributes["Condition"].Value, entityObject.GetPropertyPath(childNode.Attributes["BaseColumn"].Value, false));
                    }
                    else
                    {
                        filter = childNode.Attributes["Condition"].Value;
                    }


                    if (filter.Length > 0)
                    {
                        fs.Qualifier = Qualifier.Format(filter);
                    }

                    detailObjects = objectContext.GetLocalObjects(fs);
                }
                else
                {
                    // No filter attributes: every object of that type held in the context's object
                    // table is repeated.
                    detailObjects = objectContext.ObjectTable.GetObjects(childNode.Attributes["RepeatBusinessObject"].Value);
                }

                // Each fetched object gets its own wrapper named after the mapping node, and its
                // children are filled with that object as context.
                if (detailObjects != null && detailObjects.Count > 0)
                {
                    foreach (IEntityObject detailEntityObject in detailObjects)
                    {
                        // Create the parent component
                        xmlCCD += OpenParentNode(childNode.Name, "Component");

                        foreach (XmlNode detailChildNode in childNode)
                        {
                            if (string.Compare(detailChildNode.Name, "#comment", true) != 0)
                            {
                                FillValue(detailChildNode, detailEntityObject);
                            }
                        }

                        // Close the parent component
                        xmlCCD += CloseParentNode(childNode.Name);
                    }
                }
                else if (childNode.Attributes["Required"] != null)
                {
                    missingValueCount++;
                    string errMesg = childNode.Attributes["errMessage"].Value;
                    missingRequiredfields += string.Format("{0}, ", errMesg);
                    return;
                }
            }
            else
            {
                // Create the parent component
                xmlCCD += OpenParentNode(childNode.Name, "Component");

                foreach (XmlNode detailChildNode in childNode)
                {
                    if (string.Compare(detailChildNode.Name, "#comment", true) != 0)
                    {
                        FillValue(detailChildNode, entityObject);
                    }
                }

                // Close the parent component
                xmlCCD += CloseParentNode(childNode.Name);
            }
        }

        /// Assigns the values.
        private void assignValues(XmlNode childNode, IEntityObject entityObject)
        {
            if (childNode.Attributes["PHI"] != null && Convert.ToBoolean(childNode.Attributes["PHI"].Value))
            {
                xmlCCD += CreateNode(childNode.Name, "Element", "string", "");
            }
            else if (childNode.Attributes["Constant"] != null)
            {
                xmlCCD += CreateNode(childNode.Name, "Element", "string", childNode.Attributes["Constant"].Value);
            }
            else if (childNode.Attributes["BusinessObject"] != null || childNode.Attributes["Field"] != null)
            {
                // Both BusinessObject and Field are read, so a node reaching this branch needs
                // both attributes.
                string businessObject = childNode.Attributes["BusinessObject"].Value;
                string field = childNode.Attributes["Field"].Value;
                string value = null;
                string value1 = null;
                string value2 = null;

                string value_Unmodified = null;

                value = getObjectValue(businessObject, field, entityObject);

                if (childNode.Attributes["Field1"] != null)
                {
                    value1 = getObjectValue(businessObject, childNode.Attributes["Field1"].Value, entityObject);
                }

                if (childNode.Attributes["Field2"] != null)
                {
                    value2 = getObjectValue(businessObject, childNode.Attributes["Field2"].Value, entityObject);
                }

                string errMesg = "";
                if (childNode.Attributes["errMessage"] != null)
                {
                    errMesg = childNode.Attributes["errMessage"].Value;
                }

                if (childNode.Attributes["Format"] != null)
                {
                    switch (childNode.Attributes["Format"].Value)
                    {
                        // Both dates are validated so that an unparseable one becomes empty and is
                        // reported instead of failing later in ApplyFormatting.
                        case "##DATEBETWEEN##":
                            value = validateDate(value, businessObject, field, errMesg);
                            value1 = validateDate(value1, businessObject, field, errMesg);
                            break;
                        case "##DATE_ONLY##":
                        case "##DATETIME##":
                            value = validateDate(value, businessObject, field, errMesg);
                            break;
                    }
                    if (childNode.Attributes["Field1"] != null)
                    {
                        // Joined values feed formats that split on "|": "start|end" for
                        // DATEBETWEEN, "number|type" for PHONE, and three parts for PREGNANCY.
                        value = string.Format("{0}|{1}", value, value1);
                    }
                    if (childNode.Attributes["Field2"] != null)
                    {
                        value = string.Format("{0}|{1}", value, value2);
                    }

                    // Kept so a required-field message can quote the raw joined value via its
                    // "[0]" marker.
                    value_Unmodified = value;

                    value = ApplyFormatting(value, childNode.Attributes["Format"].Value);
                }

                if (childNode.Attributes["codeSystem"] != null)
                {
                    // Field1's value is the default display name, which getCodeSystemValue
                    // overwrites only when it finds a mapping.
                    string displayName = value1;
                    value = getCodeSystemValue(value, (string)childNode.Attributes["codeSystem"].Value, ref displayName);
                    // The DisplayName element is written before the value element, even when the
                    // display name is empty.
                    xmlCCD += CreateNode(string.Format("{0}{1}", childNode.Name, "DisplayName"), "Element", "string", displayName);
                }
                xmlCCD += CreateNode(childNode.Name, "Element", "string", value);

                // Unlike the repeat check in FillValue, Required must parse as true here, and the
                // test applies to the final formatted value.
                if (childNode.Attributes["Required"] != null &&
                    Convert.ToBoolean(childNode.Attributes["Required"].Value) && string.IsNullOrEmpty(value))
                {
                    missingValueCount++;
                    errMesg = childNode.Attributes["errMessage"] != null ? childNode.Attributes["errMessage"].Value : "";
                    errMesg = errMesg.Replace("[0]", value_Unmodified);
                    if (string.IsNullOrEmpty(errMesg))
                    {
                        // Without a message the entry falls back to "BusinessObject.Field", such
                        // as "Patient.BirthDate".
                        errMesg = string.Format("{0}.{1}", businessObject, field);
                    }
                    missingRequiredfields += string.Format("{0}, ", errMesg);
                }
            }
        }

        /// <summary>
        /// Calls a stored procedure for the patient within the measure date range; a non-string
        /// result, including null, yields "".
        /// </summary>
        private string getSmokingCessation(string PatientUid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("[IsSmokingCessationPrinted]");
            cmd.AddParameter("@PatientUid", PatientUid);
            cmd.AddParameter("@StartDate", measureStartDate);
            cmd.AddParameter("@EndDate", measureEndDate);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is string)
            {
                str = val.ToString();

            }

            return str;
        }

        /// <summary>
        /// Maps a code through a stored procedure; any non-string result gives "".
        /// </summary>
        private string getSNOMEDCode(string icd9)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetSNOMEDValue");
            cmd.AddParameter("@icd9", icd9);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is string)
            {
                str = val.ToString();

            }

            return str;
            
        }

        /// <summary>
        /// Stored-procedure lookup keyed by an answer uid; any non-string result gives "".
        /// </summary>
        private string getDiseaseCode(string AnserUid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetDiseaseDiagnosisCode");
            cmd.AddParameter("@AnswerUid", (String)AnserUid);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is string)
            {
                str = val.ToString();

            }

            return str;

        }

        private string getDiseaseName(string AnserUid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetDiseaseDiagnosisDesc");
            cmd.AddParameter("@AnswerUid", (String)AnserUid);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is string)
            {
                str = val.ToString();

            }

            return str;

        }

        /// <summary>
        /// Stored-procedure lookup by the given id; any non-string result gives "".
        /// </summary>
        private string getRxNormCode(string mnid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetRxNormValue");
            cmd.AddParameter("@mnid", mnid);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is string)
            {
                str = val.ToString();

            }

            return str;
            
        }
        /// <summary>
        /// Reads the answer of the first Control whose Name starts with "Route" in the given XML,
        /// treats it as a Guid of a list entry, then maps that entry's Name through
        /// MU2_InterfaceDataMapping to its CCDCode. Returns "" when the answer is empty or no
        /// mapping exists.
        /// </summary>
        private string getRoute(string strUserDefinedProcedureNoteXML)
        {
            string str = "";
            string strUid = "";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(strUserDefinedProcedureNoteXML);
            XmlNode node = xmldoc.DocumentElement.SelectSingleNode("//Control[starts-with(Name, 'Route')]");
            strUid = node.SelectSingleNode("./Answer").InnerText;
            if (!string.IsNullOrEmpty(strUid))
            {
                // The answer text must be a valid Guid and a matching ListUserDefinedData must
                // exist.
                ListUserDefinedData lst = new ListUserDefinedDataFactory(objectContext).FindObject(new Guid(strUid));
                str = lst.Name;
            }

            if (!string.IsNullOrEmpty(str))
            {
                MU2_InterfaceDataMapping mu2 = new MU2_InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} and PRMCode={1}", "2.16.840.1.113883.5.112", str);
                str = mu2 != null ? mu2.CCDCode : "";
            }

            return str;

        }

        /// <summary>
        /// Returns the value unchanged when it parses as a date or is empty; otherwise records an
        /// HTML error row and returns "", which later makes GenerateDocument throw.
        /// </summary>
        private string validateDate(string value, string bo, string field, string errMsg)
        {
            if (!string.IsNullOrEmpty(value))
            {
                try
                {
                    DateTime.Parse(value);
                }
                catch (Exception)
                {
                    errorCount++;
				errors += string.Format("<tr bgcolor='#FFFFFF'><td halign='center'>{0}</td><td> {1} </td><td>{2}</td></tr>", errorCount, errMsg, value);
                    value = "";
                }
            }
            return value;
        }


        /// <summary>
        /// Stored procedure count for the patient within the measure date range; the result is
        /// turned into text only when it comes back as an Int32, otherwise "".
        /// </summary>
        private string GetSIGCount(string patientuid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetSIGCount");
            cmd.AddParameter("@patientuid", (String)patientuid);
            cmd.AddParameter("@StartDate", measureStartDate);
            cmd.AddParameter("@EndDate", measureEndDate);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is Int32)
            {
                str = val.ToString();

            }

            return str;
        }

        /// <summary>
        /// Same as GetSIGCount but keyed by visit and without dates; non-Int32 results give "".
        /// </summary>
        private string GetVisitSIGCount(string visituid)
        {
            string str = "";

            DbObjectContextCommand cmd = new DbObjectContextCommand("GetVisitSIGCount");
            cmd.AddParameter("@visituid", (String)visituid);
            object val = objectContext.ExecuteScalar(cmd);

            if (val is Int32)
            {
                str = val.ToString();

            }

            return str;
        }

        /// Applies the formatting
        private string ApplyFormatting(string value, string type)
        {
            string returnValue = "";
            if (!string.IsNullOrEmpty(value))
            {
                switch (type.ToUpper())
                {
                    case "##RESULTLOW##":
                        // Takes the part before the first dash: "3.5-7.0" gives "3.5"; without a
                        // dash the whole value is returned.
                        string[] range1 = value.Split('-');
                        returnValue = range1[0];
                        break;
                    case "##RESULTHIGH##":
                        string[] range = value.Split('-');
                        // "3.5-7.0" gives "7.0"; a value with no dash gives "".
                        if (range.Length > 1)
                        {
                            returnValue = range[1];
                        }
                        break;
                    case "##REMOVESPACE##":
                        returnValue = value.Replace(" ", "");
                        break;
                    case "##PREGNANCY##":
                        returnValue = "";
                        // Expects three "|"-separated parts (Field, Field1, Field2). The second
                        // part is a due date; if empty, the first is XML holding a final due date;
                        // if that is empty too, the third is a last period date. The result is
                        // "Active" when the chosen date is today or later, else "".
                        string[] dueDates = value.Split('|');
                        if (!string.IsNullOrEmpty(dueDates[1]))
                        {
                            DateTime edd = DateTime.Parse(dueDates[1]);
                            if (edd.CompareTo(DateTime.Today) >= 0)
                            {
                                returnValue = "Active";
                            }
                        }
                        else if (!string.IsNullOrEmpty(dueDates[0]))
                        {
                            XmlDocument nameValuePairsXmlDoc = new XmlDocument();
                            nameValuePairsXmlDoc.LoadXml(dueDates[0]);

                            XmlNode node = nameValuePairsXmlDoc.SelectSingleNode("//CaseTypeModule/Control[@Name='prmTextBoxFinalEDD']");

                            string strVal = node.Attributes["Value"].Value;

                            // A final due date of "Undetermined", in any case, leaves the result
                            // empty.
                            if (string.Compare(strVal, "Undetermined", true) == 0)
                                break;

                            var getDate = DateTime.Parse(strVal);

                            if (getDate.CompareTo(DateTime.Today) >= 0)
                            {
                                returnValue = "Active";
                            }
                        }
                        else if (!string.IsNullOrEmpty(dueDates[2]))
                        {
                            // Ten months are added to the last period date, so a date four months
                            // ago lands six months ahead and yields "Active".
                            DateTime lastmentrualDate = DateTime.Parse(dueDates[2]).AddMonths(10);
                            if (lastmentrualDate.CompareTo(DateTime.Today) >= 0)
                            {
                                returnValue = "Active";
                            }

                        }
                        break;
                    case "##DATEBETWEEN##":
                        returnValue = "";
                        // Input is "start|end"; a missing side stays MinValue. "No longer Active"
                        // when the start is after today or the end is before today; otherwise
                        // "Active". For example an empty start with an end of yesterday gives "No
                        // longer Active", while a start last month with no end gives "Active".
                        string[] dates = value.Split('|');
                        DateTime fromDate = DateTime.MinValue;
                        DateTime toDate = DateTime.MinValue;
                        if (!string.IsNullOrEmpty(dates[0]))
                        {
                            fromDate = DateTime.Parse(dates[0]);
                        }
                        if (!string.IsNullOrEmpty(dates[1]))
                        {
                            toDate = DateTime.Parse(dates[1]);
                        }

                        if (fromDate.CompareTo(DateTime.Today) > 0 && toDate == DateTime.MinValue)
                        {
                            returnValue = "No longer Active";
                        }
                        else if (fromDate == DateTime.MinValue && toDate != DateTime.MinValue && toDate.CompareTo(DateTime.Today) < 0)
                        {
                            returnValue = "No longer Active";
                        }
                        else if ((fromDate != DateTime.MinValue && fromDate.CompareTo(DateTime.Today) > 0) || (toDate != DateTime.MinValue && toDate.CompareTo(DateTime.Today) < 0))
                        {
                            returnValue = "No longer Active";
                        }
                        else
                        {
                            returnValue = "Active";
                        }
                        break;

                    case "##DATE_ONLY##":
                        // Reparses the date and rewrites it as yyyyMMdd; validateDate has already
                        // emptied unparseable values, which return "" above.
                        returnValue = DateTime.Parse(value).ToString(STANDARD_DATE_ONLY_FORMAT);
                        break;

                    case "##DATETIME##":
                        returnValue = DateTime.Parse(value).ToString(STANDARD_DATE_FORMAT);
                        break;
                    case "##RXNORM##":
                        returnValue = getRxNormCode(value);
                        break;
                    case "##ROUTE##":
                        returnValue = getRoute(value);
                        break;
                    case "##SNOMED##":
                        returnValue = getSNOMEDCode(value);
                        break;
                    case "##CVXCODE##":
                        // Looks up the vaccine by name and returns its CVX code name; no vaccine
                        // or no code gives "".
                        var ListTypeofVaccine = new ListTypeofVaccineFactory(objectContext).FindFirst("Name={0}", value);
                        if (ListTypeofVaccine == null)
                            break;
                        returnValue = ListTypeofVaccine.CVXCode == null ? "" : ListTypeofVaccine.CVXCode.Name;
                        break;
                    case "##PHONE##":
                        returnValue = "";
                        // Input is "number|type". Type "fax", in any case, gives "fax:number";
                        // anything else, or no type, gives "tel:+1number". An empty number gives
                        // "".
                        string[] phoneDetails = value.Split('|');
                        if (string.IsNullOrEmpty(phoneDetails[0]))
                        {
                            break;
                        }
                        if (phoneDetails.Length > 1)
                        {
                            if (string.Compare(phoneDetails[1], "fax", true) == 0)
                            {
                                returnValue = string.Format("fax:{0}", phoneDetails[0]);
                            }
                            else
                            {
                                returnValue = string.Format("tel:+1{0}", phoneDetails[0]);
                            }
                        }
                        else
                        {
                            returnValue = string.Format("tel:+1{0}", phoneDetails[0]);
                        }
                        break;
                    case "##UPPER##":
                        returnValue = value.ToUpper();
                        break;
                    case "##SSN##":
                        // Removes dashes only, so "123-45-6789" becomes "123456789".
                        returnValue = value.Replace("-", "");
                        break;
                    case "##NPI##":
                        returnValue = value;
                        break;
                    case "##ETIN##":
                        returnValue = value;
                        break;
                    case "##DISEASE_NAME##":
                        returnValue = getDiseaseCode(value);
                        break;
                    case "##DISEASE_DIAG_CODE9##":
                        returnValue = getDiseaseName(value);
                        break;
                    case "##SMOKINGCESSATION##":
                        returnValue = (getSmokingCessation(value.ToString()));
                        break;
                    case "##SIG_COUNT##":
                        returnValue = GetSIGCount(value);
                        break;
                    case "##SIG_COUNT1##":
                        returnValue = GetVisitSIGCount(value);
                        break;
                    default:
                        returnValue = value;
                        break;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Reads a property path from the given entity, or when none is given from the first object
        /// of that type held in the context's object table. A missing object or null property
        /// yields "", since Convert.ToString turns null into an empty string.
        /// </summary>
        private string getObjectValue(string businessObject, string fieldName, IEntityObject entityObject)
        {
            object obj = null;
            if (entityObject == null)
            {
                System.Collections.IList objects = objectContext.ObjectTable.GetObjects(businessObject);
                if (objects.Count > 0)
                {
                    entityObject = (IEntityObject)objects[0];
                }
            }
            if (entityObject != null)
            {
                obj = entityObject.GetPropertyPath(fieldName, false);
            }
            else
            {
                obj = "";
            }

            return Convert.ToString(obj);
        }

        /// <summary>
        /// Looks up the code mapping by system, value and the current NodeFilter; failing that, the
        /// system's default entry for that NodeFilter. With a mapping, sets displayName to its
        /// print name and returns its CCD code; without one, returns the value unchanged and leaves
        /// displayName as passed in.
        /// </summary>
        private string getCodeSystemValue(string value, string codeSystem, ref string displayName)
        {
            MU2_InterfaceDataMapping mu2_Mapping = new MU2_InterfaceDataMappingFactory(objectContext).FindFirst("Rootid={0} AND PRMCode={1} AND Name={2}", codeSystem, value, NodeFilter);
            if (mu2_Mapping == null)
            {
                // FindUnique expects at most one default entry per system and section name.
                mu2_Mapping = new MU2_InterfaceDataMappingFactory(objectContext).FindUnique("Rootid={0} AND IsDefault={1} AND Name={2}", codeSystem, true, NodeFilter);
            }
            if (mu2_Mapping == null)
            {
                return value;
            }
            else
            {
                displayName = mu2_Mapping.CCDPrintName;
                return mu2_Mapping.CCDCode;
            }
        }

        /// <summary>
        /// Overload without the date-only flag; both produce identical output.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value)
        {
            return CreateNode(NodeName, NodeType, ValueType, Value, false);
        }

        /// <summary>
        /// Builds one element as text, "&lt;Name
        /// Type="Element"&gt;&lt;![CDATA[value]]&gt;&lt;/Name&gt;" for the "string" value type, or
        /// with the raw value for any other type. Node names and values are concatenated as given.
        /// </summary>
        private string CreateNode(string NodeName, string NodeType, string ValueType, string Value, bool formatDateOnly)
        {
            string nodeValue = "<" + NodeName + " Type=\"" + NodeType + "\">";
            switch (ValueType.ToLower())
            {
                case "string":
                    nodeValue = nodeValue + "<![CDATA[" + Value + "]]>";
                    break;
                default:
                    nodeValue += Value;
                    break;
            }
            nodeValue = nodeValue + "</" + NodeName + ">";
            return nodeValue;
        }

        /// <summary>
        /// Pairs with OpenParentNode; callers must pass the same name so the tags balance.
        /// </summary>
        protected string CloseParentNode(string NodeName)
        {
            return "</" + NodeName + ">";
        }

        protected string OpenParentNode(string NodeName, string NodeType)
        {
            return "<" + NodeName + " Type=\"" + NodeType + "\">";
        }

        /// <summary>
        /// Appends two blocks to xmlCCD: rulenumberDetails, holding the configured Rule node for
        /// each selected measure's DisplayOrder, then measureDetails, holding one Measure per
        /// report row. Throws ApplicationException when the configuration document is missing or
        /// lacks a rule for any selected measure.
        /// </summary>
        private string LoadMeasures(DateTime startDate, DateTime endDate, string measureUID, string provider)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<measureDetails>");

            DataSet ds;
            using (ds = objectContext.DbDataStore.FetchDataSet("MDOL_RPT2_MU2_QRDAAggregateReport", "@ProviderUid", provider, "@MU2_StartDate", startDate, "@MU2_EndDate", endDate, "@MeasureUid", measureUID, "@includetestpatient", 0))
            {
                if (ds.Tables.Count > 0)
                {
                    // The loop starts at index 1, so the first row of the first table is never
                    // written.
                    for (int i = 1; i < ds.Tables[0].Rows.Count; i++)
                    {
                        sb.Append(OpenParentNode("Measure","Component"));
                        sb.Append(CreateNode("Rulenumber", "Element", "string", ds.Tables[0].Rows[i]["Rulenumber"].ToString()));
                        sb.Append(CreateNode("Title", "Element", "string", ds.Tables[0].Rows[i]["Title"].ToString()));
                        sb.Append(CreateNode("Subtitle", "Element", "string", ds.Tables[0].Rows[i]["Subtitle"].ToString()));
                        sb.Append(CreateNode("Ansicode", "Element", "string", ds.Tables[0].Rows[i]["Ansicode"].ToString()));
                        sb.Append(CreateNode("Heading", "Element", "string", ds.Tables[0].Rows[i]["Heading"].ToString()));
                        sb.Append(CreateNode("SubHeading", "Element", "string", ds.Tables[0].Rows[i]["SubHeading"].ToString()));
                        sb.Append(CreateNode("Totals", "Element", "string", ds.Tables[0].Rows[i]["Totals"].ToString()));
                        // PopulationSelector and StratumSelector are both taken from the sortorder
                        // column, InstanceSelector from NumeratorSlNo.
                        sb.Append(CreateNode("PopulationSelector", "Element", "string", ds.Tables[0].Rows[i]["sortorder"].ToString()));
                        sb.Append(CreateNode("InstanceSelector", "Element", "string", ds.Tables[0].Rows[i]["NumeratorSlNo"].ToString()));
                        sb.Append(CreateNode("StratumSelector", "Element", "string", ds.Tables[0].Rows[i]["sortorder"].ToString()));
                        sb.Append(CloseParentNode("Measure"));
                    }
                }
            }

            sb.Append("</measureDetails>");

            string[] measures = measureUID.Split(',');
            List<string> displayOrder = new List<string>();
            if (measures != null && measures.Length > 0)
            {
                DynamicQualifier qDynamicQualifier = new DynamicQualifier();
                // measureUID is split into uids for an IN condition, unlike measureIDs, which is
                // matched against DisplayOrder.
                qDynamicQualifier.AppendInCondition("UserDefinedDataUid", (System.Collections.IList)measures);
                FetchSpecification<ListUserDefinedData> fetch = new FetchSpecification<ListUserDefinedData>(objectContext);
                fetch.SortOrderings = new PropertyComparer[1] { new PropertyComparer("DisplayOrder", SortDirection.Ascending) };
                fetch.Qualifier = qDynamicQualifier.Qualifer;

                IEntityObjectList<ListUserDefinedData> measuresUid = fetch.GetObjects();
                foreach (ListUserDefinedData measuDisplayOrder in measuresUid)
                {
                    displayOrder.Add(measuDisplayOrder.DisplayOrder.ToString());
                }
                // Sorting is on the text form, so "10" comes before "9"; rule nodes are emitted in
                // that order.
                displayOrder.Sort();
            }

            XmlDocument doc = new XmlDocument();
            FetchSpecification<ListRuleMeasure> fsListRuleMeasure = new FetchSpecification<ListRuleMeasure>(objectContext);
            // Takes a single ListRuleMeasure from the context; its Cat3_Configuration XML supplies
            // the rule nodes.
            ListRuleMeasure rule = fsListRuleMeasure.GetObject();
            if (rule != null && !string.IsNullOrEmpty(rule.Cat3_Configuration))
            {
                doc.LoadXml(rule.Cat3_Configuration);
            }
            else
            {
                throw new ApplicationException("The master MUII QRDA Aggregate configuration document does not exist in the ListRuleMeasure db table.");
            }

            StringBuilder rulenumberDetails = new StringBuilder();
            rulenumberDetails.AppendFormat("<rulenumberDetails>");
            foreach (string displayOrderString in displayOrder)
            {
                // Rule numbers are matched by attribute text, so each DisplayOrder string must
                // equal a Rulenumber attribute exactly.
                string selectString = "//rulenumberDetails//Rule[@Rulenumber=\"" + displayOrderString + "\"]";
                XmlNode ruleNode = doc.SelectSingleNode(selectString);
                if (ruleNode == null || string.IsNullOrEmpty(ruleNode.OuterXml))
                 {
                    throw new ApplicationException("No configuration data was found for rule number '" + displayOrderString + "'.  Please update master MU II QRDA Aggregate configuration document in ListRuleMeasure db table.");
                }
                rulenumberDetails.AppendFormat("{0}", ruleNode.OuterXml);
            }

            rulenumberDetails.AppendFormat("</rulenumberDetails>");

            // Rule details are placed before the measure rows, ahead of the closing tag
            // GenerateDocument adds afterwards.
            xmlCCD = xmlCCD + rulenumberDetails.ToString() + sb.ToString();

            return xmlCCD;
        }

        /// <summary>
        /// Releases the object context obtained in GenerateDocument; after this the instance cannot
        /// generate again without a new context.
        /// </summary>
        public void Dispose()
        {
            if (objectContext != null) objectContext.Dispose();
        }
    }
}
