using System;
using System.Xml;
using cyviRix.Framework.Context;
using Neo.Core;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.WebServices
{
    /// <summary>
    /// Reconciles the Inactive flags of stored rows with the change from a current license to a new
    /// one, where each license is XML whose root holds Asset elements with Name and Count
    /// attributes.
    /// </summary>
    public class LicensedProducts
    {
        /// <summary>
        /// Embedded product list read at construction; ProcessAddIns reads its
        /// LicensedProducts/AddIns/productcode entries.
        /// </summary>
        protected XmlDocument xmlLicensedProducts;
        /// <summary>
        /// Combined document built by ProcessLicense: a root element with currentlicense and
        /// newlicense children holding each license's child nodes. GetLicenseCount queries it, so
        /// it must be built before any count is read.
        /// </summary>
        protected XmlDocument xmlLicense;
        /// <summary>
        /// Source of the ObjectContext opened for each ProcessLicense call.
        /// </summary>
        protected IDBContext dbContext;
        protected static PrmTracing trace = new PrmTracing("LicensedProducts");

        public LicensedProducts(IDBContext dbContext)
        {
            this.dbContext = dbContext;
            xmlLicensedProducts = ResourceLoader.GetEmbeddedXmlDocument(GetType(), @"WebServices.LicensedProducts.xml");
            if (trace.IsTraceInformationEnabled)
            {
                trace.TraceInformation("Licensed Products: " + xmlLicensedProducts.OuterXml);
            }
        }

        /// <summary>
        /// Called by appserver
        /// </summary>
        public static bool CallProcessLicense(string dbContextString, string newlicense, string currentlicense)
        {
            // A new context and instance are made on every call, so each call gets its own
            // combined license document.
            DBContext db = new DBContext(dbContextString);
            LicensedProducts test = new LicensedProducts(db);
            // The two methods take the licenses in opposite order; the current license is passed
            // first here.
            return test.ProcessLicense(currentlicense, newlicense);
        }

        /// <summary>
        /// Reads the appropriate in Trak license value from the resource file based on the current license document
        /// </summary>
        public static string GetControlFromLicense(string controlName, XmlElement license, bool throwOnNotFound = true)
        {
            // Each child of controls is a group named after an asset, except one named default,
            // which applies without any license check.
            XmlDocument licenseForms = ResourceLoader.GetEmbeddedXmlDocument(typeof(LicensedProducts), @"WebServices.LicenseAqnControls.xml");
            // Groups are tried in document order and the first one that qualifies returns. For
            // example, if default comes before a group X, the default value is always returned.
            foreach (XmlElement ctlGroup in licenseForms.SelectNodes("controls/*"))
            {
                string groupName = ctlGroup.Name;
                int count = 0;
                // A non-default group counts only when the license has an asset of that name with
                // a nonzero Count; otherwise the loop moves on to the next group.
                if (groupName != "default")
                {
                    // The group name goes into the XPath inside double quotes.
                    XmlElement assetNode = (XmlElement)license.SelectSingleNode("Asset[@Name=\"" + groupName + "\"]");
                    count = XmlUtil.GetAttributeValue<int>(assetNode, "Count", 0);
                    if (count == 0)
                        continue;
                }

                XmlElement ctlNode = (XmlElement)ctlGroup.SelectSingleNode(controlName);
                if (ctlNode == null & throwOnNotFound)
                    throw new ApplicationException("The standard control " + controlName + " could not be found in the resource file");

                // Returns the control's value attribute, or null when that attribute is absent.
                return XmlUtil.GetAttributeValue<string>(ctlNode, "value", null);
            }

            // Reached when no group qualifies, including when the controls list is empty.
            return null;
        }

        public bool ProcessLicense(string currentlicense, string newlicense)
        {
            try
            {
                if (trace.IsTraceInformationEnabled)
                {
                    trace.TraceInformation("Current License " + currentlicense);
                    trace.TraceInformation("New License " + newlicense);
                }

                // The new license is parsed separately because its root element, not the combined
                // document, goes to ProcessLicensedTables. Malformed XML throws into the catch and
                // yields false.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newlicense);


                // Rebuilt on every call so counts from an earlier call cannot carry over.
                xmlLicense = new XmlDocument();
                XmlElement elem;
                elem = xmlLicense.CreateElement("root");
                xmlLicense.AppendChild(elem);

                // A null or empty current license adds no currentlicense child, so every current
                // count reads 0 and any product in the new license counts as newly added.
                ImportLicense("currentlicense", currentlicense);
                ImportLicense("newlicense", newlicense);

                // All row changes are saved together after the table pass; an exception before
                // SaveChanges skips the save and the method returns false.
                using (ObjectContext objectContext = dbContext.GetObjectContext("ProcessLicense"))
                {
                    ProcessLicensedTables(objectContext, doc.DocumentElement);
                    objectContext.SaveChanges();
                }
            }
            catch (Exception e)
            {
                // Errors go to both the system trace and the class trace, then become a false
                // result instead of being rethrown.
                System.Diagnostics.Trace.WriteLine("ProcessLicense error: " + e.Message);
                trace.TraceError(e, "An error occurred while trying to process the license ");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the license's root children under a new element with the given name in the
        /// combined document; the root element itself is not kept.
        /// </summary>
        protected void ImportLicense(string name, string license)
        {
            if (string.IsNullOrEmpty(license))
                return;
            XmlDocument doc = new XmlDocument();

            doc.LoadXml(license);

            // The deep ImportNode gives xmlLicense ownership of the copied nodes, which is needed
            // before they can be appended there.
            XmlNode elem = xmlLicense.ImportNode(doc.DocumentElement, true);
            XmlElement child = xmlLicense.CreateElement(name);
            xmlLicense.DocumentElement.AppendChild(child);
            // Appending a node moves it out of elem, so ChildNodes shrinks on each pass and index
            // 0 always holds the next child.
            while (elem.ChildNodes.Count > 0)
                child.AppendChild(elem.ChildNodes[0]);
        }

        /// <summary>
        /// Walks the tables listed in the embedded verification resource and sets each listed row's
        /// Inactive property from its product's counts in the two licenses.
        /// </summary>
        protected void ProcessLicensedTables(ObjectContext objectContext, XmlElement license)
        {
            XmlDocument doc = ResourceLoader.GetEmbeddedXmlDocument(GetType(), @"WebServices.LicenseVerification.xml");
            foreach (XmlElement elem in doc.SelectNodes("tables/table"))
            {
                string tableName = XmlUtil.GetAttributeValue<string>(elem, "name", null);
                string primaryKey = XmlUtil.GetAttributeValue<string>(elem, "primaryKey", null);
                string column = XmlUtil.GetAttributeValue<string>(elem, "column", null);
                string nameColumn = XmlUtil.GetAttributeValue<string>(elem, "nameColumn", null);

                foreach (XmlElement rowElem in elem.SelectNodes("row"))
                {
                    // find the row in the database that matches this primaryKey value
                    Guid uid = XmlUtil.GetAttributeValue<Guid>(rowElem, "uid", Guid.Empty);
                    string value = XmlUtil.GetAttributeValue<string>(rowElem, "value", null);

                    // in the neo architecture we need to look at the Entity(s) involved and make sure that it has inactive property
                    // another option would be to have the xml specify the type of entity it wants returned
                    IEntityObject dbRow = objectContext.GetObjectFromTable(tableName, uid, null, ObjectContext.LoadRules.Strict);
                    // A row that is not found, or whose entity has no Inactive column, is left
                    // unchanged.
                    if (dbRow != null && dbRow.EntityMap.HasColumn("Inactive"))
                    {
                        bool inactive = dbRow.GetProperty<bool>("Inactive");

                        int currentCount = GetLicenseCount("currentlicense", value);
                        int newCount = GetLicenseCount("newlicense", value);

                        XmlElement assetNode = (XmlElement)license.SelectSingleNode("Asset[@Name='" + value + "']");

                        // Example: current 2, new 0 turns an active row inactive; current 0, new 3
                        // reactivates an inactive row; current 1, new 3 leaves an inactive row
                        // inactive, because only products absent from the current license are
                        // reactivated.
                        if (newCount == 0 && !inactive)	// for when license removes a component
                        {
                            dbRow.SetProperty("Inactive", true);
                        }
                        else if (currentCount == 0 && newCount > 0 && inactive)	// when license changes to add a component that wasn't there previously (old customer)
                        {
                            dbRow.SetProperty("Inactive", false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same toggling rule to the add-in records listed in the embedded product
        /// list, looking each one up by uid.
        /// </summary>
        protected void ProcessAddIns(ObjectContext objectContext)
        {
            XmlNodeList addInElem = xmlLicensedProducts.SelectNodes(@"./LicensedProducts/AddIns/productcode");
            foreach (XmlElement elem in addInElem)
            {
                string value = elem.GetAttribute("value");
                int currentCount = GetLicenseCount("currentlicense", value);
                int newCount = GetLicenseCount("newlicense", value);
                Guid addInUID = XmlUtil.GetAttributeValue<Guid>(elem, "uid", Guid.Empty);
                ListAddIn addIn = objectContext.GetObjectFromTable<ListAddIn>(addInUID, ObjectContext.LoadRules.Strict);
                // A missing add-in is traced and skipped, and the pass does not fail.
                if (addIn == null)
                {
                    if (trace.IsTraceInformationEnabled)
                        trace.TraceInformation("AddIn " + elem.GetAttribute("name") + "(" + addInUID.ToString() + ") was not found");
                    continue;
                }

                if (addIn.Inactive && newCount > 0 && currentCount == 0)	// for when license adds an add-in
                {
                    addIn.Inactive = false;
                    if (trace.IsTraceInformationEnabled)
                        trace.TraceInformation("Activting AddIn " + elem.GetAttribute("name") + "(" + addInUID.ToString() + ") was not found");
                }
                else if (!addIn.Inactive && newCount == 0)	// for when license removes an add-in
                {
                    addIn.Inactive = true;
                    if (trace.IsTraceInformationEnabled)
                        trace.TraceInformation("Deactivting AddIn " + elem.GetAttribute("name") + "(" + addInUID.ToString() + ") was not found");
                }
            }
        }

        protected int GetLicenseCount(string licenseType, string productCode)
        {
            // Finds the asset by name under the chosen license child, with the product code placed
            // in the XPath inside double quotes.
            XmlElement assetNode = (XmlElement)xmlLicense.DocumentElement.SelectSingleNode("./" + licenseType + "/Asset[@Name=\"" + productCode + "\"]");
            if (assetNode == null)
                return 0;

            int count = XmlUtil.GetAttributeValue<int>(assetNode, "Count", 0);
            // Negative counts are clamped to 0, so Count="-1" counts as not licensed.
            return count >= 0 ? count : 0;
        }
    }
}
