/*
 * Checks a database's usage against the XML license stored in its RegistrationCustomerLicense
 * product parameter and can bring the database back within that license. ValidateDatabase is the
 * entry point: it loads the license with GetLicense, then runs the provider, per-user asset,
 * add-in and licensed-table checks in turn. Each check counts usage with the SQL count methods and
 * writes an HTML table into its own buffer, which it copies into the shared StringBuilder only
 * when a limit is exceeded. When fixLicense is true, the checks inactivate providers, clear user
 * license flags, turn off EPCS, or change and inactivate rows so usage fits the license. A static
 * dictionary, locked during validation, records for each server/database the time of the last
 * validation that produced no messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;

using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

using iM = cyviRix;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;

using FrameworkBO.WebServices;

namespace FrameworkBO.Util
{

    /// <summary>
    /// Validates a database against its license.
    /// </summary>
    public class LicenseVerification
    {
        #region Public Members
        /// <summary>
        /// Returns the Count attribute of the license Asset whose Name equals productCode, or 0
        /// when the license cannot be loaded, has no such asset, or the asset has no Count. For
        /// example, &lt;Asset Name="EPCS" Count="5"/&gt; with productCode "EPCS" gives 5.
        /// </summary>
        public int GetLicenseCount(IDBContext dbContext, string productCode)
        {
            using (ObjectContext context = dbContext.GetObjectContext(productCode + "LicenseCounts"))
            {
                // GetLicense writes its messages into sb, but this method never reads them, so a
                // missing or unreadable license simply yields 0.
                StringBuilder sb = new StringBuilder();
                XmlDocument license = GetLicense(context, sb);
                if (license == null)
                {
                    return 0;
                }
                // The XPath match on Name is exact and case-sensitive, and productCode is used as
                // given, whereas ValidateUserAssetCount upper-cases the asset name before looking
                // it up.
                XmlElement element = (XmlElement)license.SelectSingleNode("/License/Asset[@Name=\"" + productCode + "\"]");
                if (element == null)
                {
                    return 0;
                }
                // When the element has no Count attribute, the default of 0 is returned.
                return XmlUtil.GetAttributeValue<int>(element, "Count", 0);
            }
        }

        /// <summary>
        /// Counts active UserPRM rows whose per-feature license column equals 1, leaving out the
        /// row for personUid. Passing Guid.Empty leaves out only a row whose PersonUid is the empty
        /// Guid, so in practice it counts every active holder.
        /// </summary>
        public int GetLicenseCounts(string featureName, IDBContext dbContext, Guid personUid)
        {
            using (ObjectContext context = dbContext.GetObjectContext(featureName + "LicenseCounts"))
            {
                // A column name cannot be passed as a SQL parameter, so it is built into the text
                // in brackets, with any ']' doubled. For example, "ICSSig" gives [ICSSigLicense]
                // and "a]b" gives [a]]bLicense]. A null featureName gives [License].
                string column = "[" + (featureName ?? string.Empty).Replace("]", "]]") + "License]";
                string sqlFormat = "SELECT COUNT(" + column + ") FROM UserPRM WHERE Inactive = 0 AND PersonUid <> @personUid AND " + column + " = 1";
                List<IDataParameter> parameters = new List<IDataParameter>();
                // Only the person id is parameterized. Callers pass the user being edited so that
                // the count covers everyone else.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@personUid", personUid));
                object o = context.ExecuteScalar(sqlFormat, parameters);
                // The scalar is cast straight to int, which matches what SQL COUNT returns. A
                // DBNull result becomes 0.
                return (o == System.DBNull.Value) ? 0 : (int)o;
            }
        }

        /// <summary>
        /// Same count as GetLicenseCounts for the ICSSig feature, read from the ICSSigLicense
        /// column.
        /// </summary>
        public int ICSSigLicenseCounts(IDBContext dbContext, Guid personUid)
        {
            return GetLicenseCounts("ICSSig", dbContext, personUid);
        }

        /// <summary>
        /// The iM alias names the cyviRix namespace, so this IDBContext is the same interface as in
        /// the other methods. The count comes from the DralanoMobileLicense column.
        /// </summary>
        public int DralanoMobileLicenseCounts(iM.Framework.Interfaces.IDBContext dbContext, System.Guid personUid)
        {
            return GetLicenseCounts("DralanoMobile", dbContext, personUid); 
        }

        /// <summary>
        /// Counts distinct NPIs (grouped inside the subquery, then counted outside) among active
        /// provider directory entries whose user and ProviderEPCS rows are also active and whose
        /// ServiceLevelList contains 'ControlledSubstance'. An entry also needs either a
        /// &lt;ProviderSignature&gt; element in its signature XML or its own NPI listed as ENROLLED
        /// in the EPCSGold NPI list. Two directory entries that share one NPI count once.
        /// </summary>
        public int EPCSLicenseCounts(IDBContext dbContext, string npi)
        {
            string featureName = "EPCS";
            using (ObjectContext context = dbContext.GetObjectContext(featureName + "LicenseCounts"))
            {
                const string sqlFormat = "SELECT COUNT(*) FROM (SELECT pd.NPI FROM ProviderDirectory pd INNER JOIN UserPRM usr ON usr.PersonUid = pd.ProviderUid INNER JOIN ProviderEPCS cs ON cs.ProviderUid = pd.ProviderUid OUTER APPLY cs.DigitalSignatureXML.nodes('/EnableEPCSSignature/EPCSGold/NPIList/NPI[PrescriberStatus=\"ENROLLED\" and DEA=\"ACTIVE\"]') AS csx(CSItem) WHERE pd.Inactive = 0 AND cs.Inactive = 0 AND usr.Inactive = 0 AND pd.NPI != @npi AND CHARINDEX('ControlledSubstance', pd.ServiceLevelList) > 0 AND (CONVERT(VARCHAR(MAX), cs.DigitalSignatureXML) LIKE '%<ProviderSignature>%' OR (csx.CSItem.value('@value', 'VARCHAR(50)') = pd.NPI AND csx.CSItem.value('PrescriberStatus[1]', 'VARCHAR(50)') = 'ENROLLED')) GROUP BY pd.NPI) AS tab";

                List<IDataParameter> parameters = new List<IDataParameter>();
                // A null or empty npi is sent as an empty string. The filter pd.NPI != '' then
                // excludes only entries whose NPI is empty, which is how ValidateEPCSAssetCount
                // counts everyone.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@npi", string.IsNullOrEmpty(npi) ? "" : npi));
                object o = context.ExecuteScalar(sqlFormat, parameters);
                return (o == System.DBNull.Value) ? 0 : (int)o;
            }
        }

        /// <summary>
        /// Counts active providers in the given role who have active users, leaving out
        /// providerUid. For the Test role, fte and providerLicense are ignored. For other roles,
        /// fte chooses FTE IS NOT NULL or FTE IS NULL, and providerLicense None matches a NULL or 0
        /// ProviderLicense. Any other value matches rows that have every bit of that value set in
        /// ProviderLicense.
        /// </summary>
        public int ProviderCounts(IDBContext dbContext, Guid providerUid, bool fte, ProviderBase.ProviderRoleIDs providerRoleID, ProviderBase.ProviderLicenses providerLicense)
        {
            using (ObjectContext context = dbContext.GetObjectContext("ProviderCounts"))
            {
                string sqlFormat;
                List<IDataParameter> parameters = new List<IDataParameter>();
                parameters.Add(new System.Data.SqlClient.SqlParameter("@providerUid", providerUid));
                // Both enums are sent to SQL as short values.
                parameters.Add(new System.Data.SqlClient.SqlParameter("@providerRoleID", (short)providerRoleID));
                if (providerRoleID == ProviderBase.ProviderRoleIDs.Test)
                {
                    sqlFormat = "SELECT COUNT(*) FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid WHERE p.PersonUid <> @providerUid AND p.ProviderRoleID = @providerRoleID AND p.Inactive = 0 AND u.Inactive = 0";
                }
                else
                {
                    // None cannot be used as a bit mask, because x & 0 = 0 holds for every row. So
                    // it is matched explicitly as an unset or zero license.
                    if (providerLicense == ProviderBase.ProviderLicenses.None)
                    {
                        if (fte == false)
                        {
                            sqlFormat = "SELECT COUNT(*) FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid WHERE p.PersonUid <> @providerUid AND p.ProviderRoleID = @providerRoleID AND ISNULL(p.ProviderLicense, 0) = 0 AND p.FTE IS NULL AND p.Inactive = 0 AND u.Inactive = 0";
                        }
                        else
                        {
                            sqlFormat = "SELECT COUNT(*) FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid WHERE p.PersonUid <> @providerUid AND p.ProviderRoleID = @providerRoleID AND ISNULL(p.ProviderLicense, 0) = 0 AND p.FTE IS NOT NULL AND p.Inactive = 0 AND u.Inactive = 0";
                        }
                    }
                    else
                    {
                        if (fte == false)
                        {
                            sqlFormat = "SELECT COUNT(*) FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid WHERE p.PersonUid <> @providerUid AND p.ProviderRoleID = @providerRoleID AND p.ProviderLicense & @providerLicense = @providerLicense AND p.FTE IS NULL AND p.Inactive = 0 AND u.Inactive = 0";
                        }
                        else
                        {
                            sqlFormat = "SELECT COUNT(*) FROM Provider p INNER JOIN UserPRM u ON p.PersonUid = u.PersonUid WHERE p.PersonUid <> @providerUid AND p.ProviderRoleID = @providerRoleID AND p.ProviderLicense & @providerLicense = @providerLicense AND p.FTE IS NOT NULL AND p.Inactive = 0 AND u.Inactive = 0";
                        }
                        // @providerLicense is added only on this branch, because only these two
                        // queries refer to it.
                        parameters.Add(new System.Data.SqlClient.SqlParameter("@providerLicense", (short)providerLicense));
                    }
                }

                object o = context.ExecuteScalar(sqlFormat, parameters);
                // COUNT(*) returns an int. The DBNull guard maps a null result to 0.
                return (o == System.DBNull.Value) ? 0 : (int)o;
            }
        }

        /// <summary>
        /// Calls the Registration WebService to assert the Registration Information
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <returns></returns>
        public bool Relicense(IDBContext dbContext)
        {
            // Makes the same CallRegistration(dbContext, false) call as RegisterDatabase and
            // returns its result.
            return RegistrationSvc.CallRegistration(dbContext, false); 
        }

        /// <summary>
        /// Returns null when license validation is turned off or this database passed within the
        /// last hour. Returns "&lt;nolicense /&gt;" plus GetLicense's messages when no license can
        /// be loaded. Otherwise returns the HTML reports from every failing check, and an empty
        /// string means the database is within its license.
        /// </summary>
        public string ValidateDatabase(IDBContext dbContext, bool fixLicense)
        {
            //Only validate when in server mode
            ServerRuntimeContext runtimeContext = (ServerRuntimeContext)AppDomain.CurrentDomain.GetData("RuntimeContext");
            // The runtime context is read from the AppDomain slot "RuntimeContext", and its
            // ValidateLicense flag decides whether any checking happens.
            if (!runtimeContext.ValidateLicense)
            {
                return null;
            }

            // Track the last time that a successful validation occurred for the database
            string key = string.Format("{0}/{1}", dbContext.Server, dbContext.Database);
            DateTime lastValidateDate;
            StringBuilder sb = new StringBuilder();
            // The lock covers the whole read–validate–record sequence, so two callers cannot
            // validate the same database at once or both add the same key. The key has the form
            // "server/database", for example "SQL1/Clinic". Because the dictionary is static,
            // validations of different databases also wait for each other.
            lock (validationList)
            {
                if (validationList.TryGetValue(key, out lastValidateDate))
                {
                    // Cache window example: a clean run at 10:00 gives a test time of 11:00. A
                    // call at 10:30 returns null, while a call at 11:05 drops the entry and
                    // validates again. Times are local DateTime.Now values.
                    DateTime test = lastValidateDate.AddHours(1);
                    if (test.CompareTo(DateTime.Now) > 0)
                    {
                        //A previous successful validation occurred less than one hour ago, no further validation is needed.
                        return null;
                    }
                    // The stale entry is removed so that the Add after a clean run does not fail
                    // on a duplicate key.
                    validationList.Remove(key);
                }

                using (ObjectContext objectContext = dbContext.GetObjectContext("ValidateDatabase"))
                {
                    XmlDocument license = GetLicense(objectContext, sb);
                    if (license == null)
                    {
                        // No time is recorded here, so the next call tries to load the license
                        // again.
                        return "<nolicense />" + sb.ToString();
                    }

                    //Any of these can cause the license to fail
                    ValidateProviders(dbContext, sb, license, fixLicense);
                    // All four checks always run, so one report can list every failing area. The
                    // provider and user-asset checks open their own object contexts from
                    // dbContext. The add-in and table checks work in objectContext, which is
                    // disposed when this using block ends.
                    ValidateLicenseCounts(dbContext, sb, license, fixLicense);
                    ValidateAddIns(objectContext, sb, license, fixLicense);
                    ValidateLicensedTables(objectContext, sb, license, fixLicense);

                }
                // Only a run that wrote no messages is cached. A run that fixed problems still
                // wrote its report, so the next call validates again.
                if (sb.Length == 0)
                {
                    //Log the last time a successful validation occurred for this database
                    validationList.Add(key, DateTime.Now);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Registers the database.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        /// <returns></returns>
        public bool RegisterDatabase(IDBContext dbContext)
        {
            // Same call as Relicense: CallRegistration with false, returning its result.
            return RegistrationSvc.CallRegistration(dbContext, false); 
        }


        /// <summary>
        /// Registers the appserver.
        /// </summary>
        /// <param name="DBContext">The database context.</param>
        public bool RegisterAppserver(iM.Framework.Interfaces.IDBContext DBContext)
        {
            // Records this application server as a "Client" row in ListAppServer, found by server
            // name and port from the current runtime context. A new row also gets the database
            // server and name. An existing row has its service name, install path and version
            // refreshed and LastConnectedDate set to UTC now. The method returns true whenever it
            // completes.
            using (ObjectContext context = DBContext.GetObjectContext(this.GetType().ToString()))
            {
                string server = ServerRuntimeContext.CurrentRuntimeContext.Server;
                int port = ServerRuntimeContext.CurrentRuntimeContext.Port;
                string type = "Client";

                ListAppServerFactory appServerFactory = new ListAppServerFactory(context);
                // Type, server name and port together identify the row, so the same server on
                // another port gets its own row.
                ListAppServer appServer = appServerFactory.FindFirst("Type={0} AND AppServerName={1} AND Port={2}", type, server, port);

                if (appServer == null)
                {
                    appServer = appServerFactory.CreateObject();
                    appServer.Type = type;
                    appServer.AppServerName = ServerRuntimeContext.CurrentRuntimeContext.Server;
                    appServer.Port = ServerRuntimeContext.CurrentRuntimeContext.Port;
                    appServer.DBServerName = DBContext.Server;
                    appServer.DBName = DBContext.Database;
                    appServer.AppServiceName = iM.Framework.Context.ServerRuntimeContext.CurrentRuntimeContext.ServiceName;
                    appServer.InstallPath = AppDomain.CurrentDomain.BaseDirectory;
                    // The version recorded is that of the assembly holding this class, not of the
                    // calling application.
                    appServer.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                }
                else
                {
                    appServer.AppServiceName = iM.Framework.Context.ServerRuntimeContext.CurrentRuntimeContext.ServiceName;
                    appServer.InstallPath = AppDomain.CurrentDomain.BaseDirectory;
                    appServer.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    // Only the update path sets LastConnectedDate, so a newly created row leaves
                    // it at its default until the next registration.
                    appServer.LastConnectedDate = DateTime.Now.ToUniversalTime();
                }

                // One SaveChanges writes the new or updated row.
                context.SaveChanges();
            }
            return true;
        }

        #endregion //Public Members

        #region Protected Members

        /// <summary>
        /// Validate RC test
        /// </summary>
        /// <param name="sb">output deficient license information</param>
        /// <param name="license">license</param>
        /// <returns></returns>
        private bool ValidateRCTest(StringBuilder sb, XmlDocument license)
        {
            // Succeeds only when the license has an Asset whose Name is exactly this key.
            // Otherwise it appends a message followed by "<BR>" and returns false.
            string key = "PRM 2016 Test"; //don't translate
            XmlElement productNode = (XmlElement)license.SelectSingleNode("License/Asset[@Name='" + key + "']");

            if (productNode == null)
            {
                sb.AppendLine("This database is not properly licensed for use as a PRM 2016 Release Candidate").AppendLine("<BR>");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Gets the client license document
        /// </summary>
        /// <param name="context">The context used to load the license</param>
        /// <param name="sb">the error message stream that accumulates any problems with the license</param>
        /// <returns>The license from the database</returns>
        protected XmlDocument GetLicense(ObjectContext context, StringBuilder sb)
        {
            // Reads the license XML from the product parameter named RegistrationCustomerLicense.
            // There are three failure cases: the parameter is missing, its XMLValue is empty, or
            // its XML does not parse. Each one appends a line to sb and returns null, so callers
            // need only test for null.
            ListProductParameter parameter = new ListProductParameterFactory(context).FindFirst("ParameterName={0}", "RegistrationCustomerLicense");

            // Check if the license key exists
            if (parameter == null)
            {
                sb.AppendLine("The License Key is missing from the database");
                return null;
            }
            // Check of the license key value exists
            if (String.IsNullOrEmpty(parameter.XMLValue))
            {
                sb.AppendLine("The License Key in the database is blank");
                return null;
            }
            XmlDocument license = new XmlDocument();
            try
            {
                license.LoadXml(parameter.XMLValue);
            }
            catch (Exception e)
            {
                // The parser's message is kept in the text returned to the caller.
                sb.AppendLine("The License Key is not valid because of " + e.Message);
                return null;
            }
            return license;
        }

        /// <summary>
        /// Walks the embedded WebServices.LicenseVerification.xml, whose table elements give a
        /// table name, the column to check and a display-name column, with row elements giving a
        /// uid and an expected value. Each listed row that exists must hold the expected value. If
        /// the table has an Inactive column, the row must also be inactive unless the license has a
        /// nonzero Count for the asset named by that value. A violation is reported and, with
        /// fixLicense, corrected.
        /// </summary>
        protected void ValidateLicensedTables(ObjectContext objectContext, StringBuilder sb, XmlDocument license, bool fixLicense)
        {
            StringBuilder sbtemp = new StringBuilder();
            CreateHTMLTable(sbtemp, "The license was invalid because of an data configuration error or item active but not licensed");
            bool licensed = true;
            XmlDocument compatibilityDocument = ResourceLoader.GetEmbeddedXmlDocument(GetType(), "WebServices.LicenseVerification.xml");

            foreach (XmlElement tableElement in compatibilityDocument.SelectNodes("tables/table"))
            {
                string table = XmlUtil.GetAttributeValue<string>(tableElement, "name", null);
                string pkColumn = XmlUtil.GetAttributeValue<string>(tableElement, "primaryKey", null);
                string column = XmlUtil.GetAttributeValue<string>(tableElement, "column", null);
                string displayMemberColumn = XmlUtil.GetAttributeValue<string>(tableElement, "nameColumn", null);
                List<Guid> uids = new List<Guid>();

                foreach (XmlElement rowElement in tableElement.SelectNodes("row"))
                {
                    Guid uid = XmlUtil.GetAttributeValue<Guid>(rowElement, "uid", Guid.Empty);
                    uids.Add(uid);
                }
                // The entity map supplies the primary key column, and all uids listed for the
                // table are fetched in one IN query before the per-row lookups below. The returned
                // list itself is not kept.
                IEntityMap map = ObjectContext.EntityMapFactory.GetMap(table);
                DynamicQualifier qualifier = new DynamicQualifier();
                qualifier.AppendInCondition(map.PrimaryKeyColumn, uids.ToArray());
                FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(table));
                fetchSpec.Qualifier = qualifier.Qualifer;
                objectContext.GetObjects(fetchSpec, false);

                foreach (XmlElement rowElement in tableElement.SelectNodes("row"))
                {
                    Guid uid = XmlUtil.GetAttributeValue<Guid>(rowElement, "uid", Guid.Empty);
                    string value = XmlUtil.GetAttributeValue<string>(rowElement, "value", null);

                    // Uids that are not present in the database give null and are skipped without
                    // a report.
                    IEntityObject eObject = objectContext.GetObjectFromTable(table, uid);
                    if (eObject != null)
                    {
                        // A plain string comparison. A null column matches a row whose value
                        // attribute is absent.
                        if (eObject.GetProperty<string>(column) != value)
                        {
                            sbtemp.AppendFormat("<tr><td colspan=\"2\">{0} has misconfigured row</td><td>{1}</td></tr>", table, uid);

                            licensed = false;
                            if (fixLicense)
                            {
                                // The correct value is written in memory and saved only by the
                                // SaveChanges at the end, once every table has been processed.
                                eObject.SetProperty(column, value);
                            }
                        }

                        // Are we still licensed or did a user inactivate the entity
                        if (eObject.EntityMap.HasColumn("Inactive"))
                        {
                            bool inactive = eObject.GetProperty<bool>("Inactive");
                            // The asset name comes from the expected value, not from the column's
                            // current contents. For example, a row expecting "X" against a license
                            // with no Asset Name='X' gives a count of 0, so an active row is
                            // reported as licensed 0, used 1.
                            XmlElement productNode = (XmlElement)license.SelectSingleNode("License/Asset[@Name='" + value + "']");
                            int licenseCount = XmlUtil.GetAttributeValue<int>(productNode, "Count", 0);
                            if (licenseCount == 0 &&
                                inactive == false)
                            {
                                CreateHTMLRow(sbtemp, table + " " + eObject.GetProperty<string>(displayMemberColumn), licenseCount, 1);
                                licensed = false;
                                if (fixLicense)
                                {
                                    // With fixLicense, the row is inactivated instead of being
                                    // licensed.
                                    eObject.SetProperty("Inactive", true);
                                }
                            }
                        }
                    }
                }
            }

            // Changes are saved only when something failed and fixLicense is set.
            if (licensed == false)
            {
                sb.AppendLine(sbtemp.ToString());
                if (fixLicense)
                {
                    objectContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Compares eight usage counts (EMR and PM, each for Physician and OtherProvider, each
        /// non-FTE and FTE) with the matching attributes of License/EMRProviderCounts and
        /// License/PMProviderCounts, then allows at most one Test provider. Every row goes into the
        /// table, but the table reaches sb only if some count was exceeded. For example,
        /// Physician="3" with 5 active non-FTE EMR physicians gives a red row, and with fixLicense,
        /// 2 providers are inactivated.
        /// </summary>
        protected void ValidateProviders(IDBContext dbContext, StringBuilder sb, XmlDocument license, bool fixLicense)
        {
            StringBuilder sbtemp = new StringBuilder();
            XmlElement emrElement = (XmlElement)license.SelectSingleNode("License/EMRProviderCounts");
            XmlElement pmElement = (XmlElement)license.SelectSingleNode("License/PMProviderCounts");
            bool licensed = true;

            CreateHTMLTable(sbtemp, "The license was invalid because of a provider violation");

            // A missing attribute counts as a licensed limit of 0, so any matching provider
            // exceeds it. Guid.Empty keeps every provider in the count.
            int licenseCount = XmlUtil.GetAttributeValue<int>(emrElement, "Physician", 0);
            int actualCount = this.ProviderCounts(dbContext, Guid.Empty, false, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.EMR);
            CreateHTMLRow(sbtemp, "EMR Physician", licenseCount, actualCount);
            // The excess, actualCount − licenseCount, is exactly how many providers
            // FixProviderLicense inactivates.
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, false, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.EMR, actualCount - licenseCount);
                }
                licensed = false;
            }

            // FTE providers are counted and limited apart from non-FTE ones, through the FTE IS
            // NOT NULL branch of ProviderCounts.
            licenseCount = XmlUtil.GetAttributeValue<int>(emrElement, "PhysicianFTE", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, true, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.EMR);
            CreateHTMLRow(sbtemp, "EMR Physician FTE", licenseCount, actualCount);
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, true, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.EMR, actualCount - licenseCount);
                }
                licensed = false;
            }

            licenseCount = XmlUtil.GetAttributeValue<int>(emrElement, "OtherProvider", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, false, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.EMR);
            CreateHTMLRow(sbtemp, "EMR Other Provider", licenseCount, actualCount);
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, false, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.EMR, actualCount - licenseCount);
                }
                licensed = false;
            }

            licenseCount = XmlUtil.GetAttributeValue<int>(emrElement, "OtherProviderFTE", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, true, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.EMR);
            CreateHTMLRow(sbtemp, "EMR Other Provider FTE", licenseCount, actualCount);
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, true, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.EMR, actualCount - licenseCount);
                }
                licensed = false;
            }

            // The PM block repeats the EMR pattern against the PMProviderCounts element and the PM
            // license flag.
            licenseCount = XmlUtil.GetAttributeValue<int>(pmElement, "Physician", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, false, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.PM);
            CreateHTMLRow(sbtemp, "PM Physician", licenseCount, actualCount);

            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, false, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.PM, actualCount - licenseCount);
                }
                licensed = false;
            }

            licenseCount = XmlUtil.GetAttributeValue<int>(pmElement, "PhysicianFTE", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, true, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.PM);
            CreateHTMLRow(sbtemp, "PM Physician FTE", licenseCount, actualCount);
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, true, ProviderBase.ProviderRoleIDs.Physician, ProviderBase.ProviderLicenses.PM, actualCount - licenseCount);
                }
                licensed = false;
            }

            licenseCount = XmlUtil.GetAttributeValue<int>(pmElement, "OtherProvider", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, false, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.PM);
            CreateHTMLRow(sbtemp, "PM Other Provider", licenseCount, actualCount);

            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, false, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.PM, actualCount - licenseCount);
                }
                licensed = false;
            }

            licenseCount = XmlUtil.GetAttributeValue<int>(pmElement, "OtherProviderFTE", 0);
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, true, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.PM);
            CreateHTMLRow(sbtemp, "PM Other Provider FTE", licenseCount, actualCount);
            if (actualCount > licenseCount)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, true, ProviderBase.ProviderRoleIDs.OtherProvider, ProviderBase.ProviderLicenses.PM, actualCount - licenseCount);
                }
                licensed = false;
            }

            // Test providers can be only one
            actualCount = this.ProviderCounts(dbContext, Guid.Empty, true, ProviderBase.ProviderRoleIDs.Test, ProviderBase.ProviderLicenses.PMEMR);
            // For the Test role, ProviderCounts ignores its fte and license arguments, so this
            // counts every active Test provider against a fixed limit of 1. FixProviderLicense,
            // however, applies the FTE and license filters when it picks which ones to inactivate.
            CreateHTMLRow(sbtemp, "Test Provider", 1, actualCount);
            if (actualCount > 1)
            {
                if (fixLicense)
                {
                    FixProviderLicense(dbContext, true, ProviderBase.ProviderRoleIDs.Test, ProviderBase.ProviderLicenses.PMEMR, actualCount - 1);
                }
                licensed = false;
            }

            // The caller builds the table and must close it here.
            sbtemp.AppendLine("</table>");

            if (licensed == false)
            {
                sb.AppendLine(sbtemp.ToString());
            }
        }

        /// <summary>
        /// Runs the DralanoMobile, ICSSig and EPCS checks into one table. Each result is tested
        /// separately, so a failure does not skip the checks after it, and the table is appended to
        /// sb only if any of them failed.
        /// </summary>
        protected void ValidateLicenseCounts(IDBContext dbContext, StringBuilder sb, XmlDocument license, bool fixLicense)
        {
            StringBuilder sbtemp = new StringBuilder();
            bool licensed = true;


            CreateHTMLTable(sbtemp, "The license was invalid because of a user based asset violation");
            if (ValidateUserAssetCount(dbContext, sbtemp, license, "DralanoMobile", fixLicense) == false)
            {
                licensed = false;
            }
            if (ValidateUserAssetCount(dbContext, sbtemp, license, "ICSSig", fixLicense) == false)
            {
                licensed = false;
            }
            if (ValidateEPCSAssetCount(dbContext, sbtemp, license, "EPCS", fixLicense) == false)
            {
                licensed = false;
            }
            sbtemp.AppendLine("</table>");

            if (licensed == false)
            {
                sb.AppendLine(sbtemp.ToString());
            }
        }

        protected bool ValidateUserAssetCount(IDBContext dbContext, StringBuilder sbtemp, XmlDocument license, string assetName, bool fixLicense)
        {
            // The license lookup uses the upper-cased name, while the column uses the name as
            // given. For example, "ICSSig" looks up Asset Name='ICSSIG' and counts the
            // ICSSigLicense column.
            XmlElement productNode = (XmlElement)license.SelectSingleNode("License/Asset[@Name='" + assetName.ToUpper() + "']");
            int licenseCount = XmlUtil.GetAttributeValue<int>(productNode, "Count", 0);
            // Guid.Empty counts every active holder of the flag.
            int actualCount = GetLicenseCounts(assetName, dbContext, Guid.Empty);

            if (actualCount > licenseCount &&
                fixLicense)
            {
                using (ObjectContext objectContext = dbContext.GetObjectContext(assetName + "LicenseCounts"))
                {
                    FetchSpecification<UserPRM> fetchSpec = new FetchSpecification<UserPRM>(objectContext);
                    DynamicQualifier qualifier = new DynamicQualifier();
                    qualifier.AppendCondition("Inactive", false);
                    qualifier.AppendCondition(assetName + "License", 1);
                    fetchSpec.Qualifier = qualifier.Qualifer;
                    // With fixLicense and an overage, active users holding the flag are fetched,
                    // and the first (actual − licensed) in the order returned lose it. For
                    // example, licensed 2 and actual 5 clears the flag on the first 3 users.
                    IEntityObjectList<UserPRM> list = fetchSpec.GetObjects(false);
                    // We must deal with licenses being shared off.
                    for (int i = 0; i < (actualCount - licenseCount); i++)
                    {
                        UserPRM user = list[i];
                        user.SetProperty(assetName + "License", 0);
                    }
                    objectContext.SaveChanges();
                }
            }

            CreateHTMLRow(sbtemp, assetName, licenseCount, actualCount);
            // Both the row and the result use the counts from before any fix, so a run that
            // corrected the overage still reports it.
            return licenseCount >= actualCount;
        }

        protected bool ValidateEPCSAssetCount(IDBContext dbContext, StringBuilder sbtemp, XmlDocument license, string assetName, bool fixLicense)
        {
            XmlElement productNode = (XmlElement)license.SelectSingleNode("License/Asset[@Name='" + assetName.ToUpper() + "']");
            int licenseCount = XmlUtil.GetAttributeValue<int>(productNode, "Count", 0);
            // A null npi counts distinct NPIs across all qualifying providers.
            int actualCount = EPCSLicenseCounts(dbContext, null);

            if (actualCount > licenseCount &&
                fixLicense)
            {
                using (ObjectContext objectContext = dbContext.GetObjectContext(assetName + "LicenseCounts"))
                {
                    FetchSpecification<ProviderDirectory> fetchSpec = new FetchSpecification<ProviderDirectory>(objectContext);
                    DynamicQualifier qualifier = new DynamicQualifier();
                    qualifier.AppendCondition("Inactive", false);
                    qualifier.AppendCondition("BusinessObject.IsEPCSEnabled", true);
                    qualifier.AppendCondition("Provider.Person.UserPRMPerson.Inactive", false);
                    qualifier.AppendCondition("Provider.ProviderEPCSProvider.Inactive", false);
                    fetchSpec.Qualifier = qualifier.Qualifer;
                    // With fixLicense and an overage, this fetches active directory entries with
                    // EPCS enabled whose provider, user and EPCS rows are active.
                    IEntityObjectList<ProviderDirectory> list = fetchSpec.GetObjects(false);
                    List<string> npilist = new List<string>();
                    // We must deal with licenses being shared off.
                    foreach (ProviderDirectory provider in list)
                    {
                        // Keeps EPCS for the first licenseCount distinct NPIs seen and turns it
                        // off for entries whose NPI appears only after the limit is reached. For
                        // example, with a limit of 2 and NPIs A, B, A, C, entries A, B and the
                        // second A stay enabled, and C is turned off.
                        if (npilist.Contains(provider.NPI) == false)
                        {
                            if (npilist.Count < licenseCount)
                            {
                                npilist.Add(provider.NPI);
                            }
                            else
                            {
                                provider.IsEPCSEnabled = false;
                            }
                        }
                    }
                    // Saves the IsEPCSEnabled changes. The row and result below still use the
                    // counts from before the fix.
                    objectContext.SaveChanges();
                }
            }

            CreateHTMLRow(sbtemp, assetName, licenseCount, actualCount);
            return licenseCount >= actualCount;
        }

        /// <summary>
        /// Walks the productcode entries of the embedded WebServices.LicensedProducts.xml. Each
        /// entry gives a license asset name in its value attribute and an add-in uid. An active
        /// add-in whose asset has no nonzero Count in the license is a violation.
        /// </summary>
        protected void ValidateAddIns(ObjectContext objectContext, StringBuilder sb, XmlDocument license, bool fixLicense)
        {
            StringBuilder sbtemp = new StringBuilder();
            CreateHTMLTable(sbtemp, "The license was invalid because an Add In was active but not licensed");
            bool licensed = true;
            XmlDocument compatibilityDocument = ResourceLoader.GetEmbeddedXmlDocument(GetType(), "WebServices.LicensedProducts.xml");

            foreach (XmlElement productElement in compatibilityDocument.SelectNodes("LicenseProducts/AddIns/productcode"))
            {
                string productCode = XmlUtil.GetAttributeValue<string>(productElement, "value", null);
                XmlElement productNode = (XmlElement)license.SelectSingleNode("License/Asset[@Name='" + productCode + "']");
                // Only whether Count is zero matters here; any positive count licenses the add-in.
                int licenseCount = XmlUtil.GetAttributeValue<int>(productNode, "Count", 0);
                Guid addInUid = XmlUtil.GetAttributeValue<Guid>(productElement, "uid", Guid.Empty);
                ListAddIn addIn = objectContext.GetObjectFromTable<ListAddIn>(addInUid);

                if (!addIn.Inactive &&
                    licenseCount == 0 &&
                    fixLicense)
                {
                    // The in-memory add-in is inactivated when it is active, unlicensed and
                    // fixLicense is set.
                    addIn.Inactive = true;
                }

                // The Used column shows 1 when the add-in is active at this point and 0 when it is
                // inactive.
                CreateHTMLRow(sbtemp, productCode, licenseCount, addIn.Inactive ? 0 : 1);
                if (!addIn.Inactive &&
                    licenseCount == 0)
                {
                    licensed = false;
                }
            }
            sbtemp.AppendLine("</table>");

            if (licensed == false)
            {
                sb.AppendLine(sbtemp.ToString());
                if (fixLicense)
                {
                    objectContext.SaveChanges();
                }
            }
        }

        #endregion //Protected Members

        #region Private Members

        /// <summary>
        /// Writes the reason line, a "&lt;BR&gt;" and the header row, but leaves the table open for
        /// the caller to add rows and close it.
        /// </summary>
        protected void CreateHTMLTable(StringBuilder sb, string reason)
        {
            sb.AppendLine(reason).AppendLine("<BR>");
            sb.AppendLine("<table><tr><td>Type</td><td>Licensed</td><td>Used</td></tr>");
        }

        /// <summary>
        /// Writes one table row and marks it red when usage exceeds the license. For example, (3,
        /// 5) gives a red row, while (3, 3) and (3, 1) give plain rows.
        /// </summary>
        protected void CreateHTMLRow(StringBuilder sb, string assetName, int licenseCount, int actualCount)
        {
            if (actualCount > licenseCount)
            {
                sb.AppendFormat("<tr color=\"red\">");
            }
            else
            {
                sb.AppendFormat("<tr>");
            }
            sb.AppendFormat("<td>{0}</td><td>{1}</td><td>{2}</td>", assetName, licenseCount, actualCount);
            sb.AppendLine("</tr>");
        }

        /// <summary>
        /// Inactivates numberToInactivate active providers of the given role who have an active
        /// user and match the FTE setting. It selects rows whose ProviderLicense equals the
        /// requested value or PMEMR. This is an equality test, while ProviderCounts tests license
        /// bits.
        /// </summary>
        protected void FixProviderLicense(IDBContext dbContext, bool fte, ProviderBase.ProviderRoleIDs providerRoleID, ProviderBase.ProviderLicenses providerLicense, int numberToInactivate)
        {
            using (ObjectContext context = dbContext.GetObjectContext("ProviderCounts"))
            {
                FetchSpecification<ViewProvider> fetchSpec = new FetchSpecification<ViewProvider>(context);
                DynamicQualifier qualifier = new DynamicQualifier();
                qualifier.AppendCondition("Inactive", false);
                qualifier.AppendCondition("ProviderRoleID", (int)providerRoleID);
                qualifier.AppendCondition("IsActiveUser", true);
                if (fte)
                {
                    // For fte, FTE must be non-null; otherwise FTE must be null. This matches the
                    // FTE split in ProviderCounts.
                    qualifier.AppendCondition("FTE", DynamicQualifier.ComparisonType.NotEqual, null);
                }
                else
                {
                    qualifier.AppendCondition("FTE", null);
                }
                // The two license conditions are grouped with OR, so either license value
                // qualifies a provider.
                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.OR);
                qualifier.AppendCondition("ProviderLicense", (int)providerLicense);
                qualifier.AppendCondition("ProviderLicense", ProviderBase.ProviderLicenses.PMEMR);
                qualifier.EndGroupCondition();
                fetchSpec.Qualifier = qualifier.Qualifer;
                // Rows are taken in the order the fetch returns them, so that order decides which
                // providers are inactivated.
                IEntityObjectList<ViewProvider> list = fetchSpec.GetObjects(false);
                for (int i = 0; i < numberToInactivate; i++)
                {
                    // The view row is used only to find its Provider entity by primary key.
                    // Setting Inactive on that entity is what SaveChanges writes.
                    Provider provider = context.GetObjectFromTable<Provider>(list[i].PrimaryKeyValues);
                    provider.Inactive = true;
                }
                context.SaveChanges();
            }
        }

        #endregion //Private Members

        #region Members

        /// <summary>
        /// Static, so every instance in the process shares it. It maps "server/database" to the
        /// local time of that database's last validation with no messages, and ValidateDatabase
        /// reads and changes it only while holding a lock on it.
        /// </summary>
        static protected Dictionary<string, DateTime> validationList = new Dictionary<string, DateTime>();

        #endregion
    }
}
