using Neo.Core;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace cyviRix.FrameworkBO.EventDrivenData.Utils
{
    public static class EDDDBUtils
    {
        /// <summary>
        /// Finds a stored procedure in the database by name.
        /// </summary>
        /// <param name="objContext">The object context.</param>
        /// <param name="procedureName">Name of the procedure.</param>
        /// <param name="exactMatch">Whether the procedure name is the exact name or a partial.</param>
        /// <returns></returns>
        public static string FindStoredProcedure(ObjectContext objContext, string procedureName, bool exactMatch = true)
        {
            // Stays empty when no procedure matches, so callers test for an empty string, not
            // null.
            string procedure = string.Empty;
            string commandText = "SELECT name FROM sys.procedures WHERE name LIKE '%' + @procedureName + '%'";
            string exactMatchText = "SELECT name FROM sys.procedures WHERE name = @procedureName";
            // With a partial match the LIKE query can return several rows; ExecuteScalar keeps
            // only the first, so which procedure comes back is not fixed.
            string sql = exactMatch ? exactMatchText : commandText;

            List<IDataParameter> parameters = new List<IDataParameter>
            {
                new SqlParameter("@procedureName", (object)procedureName ?? string.Empty)
            };

            object obj = objContext.ExecuteScalar(sql, parameters);
            if (obj != null)
                procedure = obj as string;

            return procedure;
        }

        /// <summary>
        /// Gets the database context.
        /// </summary>
        /// <param name="dbServerName">Name of the database server.</param>
        /// <param name="dbName">Name of the database.</param>
        /// <returns></returns>
        public static DBContext GetDBContext(string dbServerName, string dbName)
        {
            // Returns null rather than a context when either name is null or empty, so callers
            // must check the result.
            if (!string.IsNullOrEmpty(dbServerName) && !string.IsNullOrEmpty(dbName))
            {
                return new DBContext(dbServerName, dbName);
            }
            return null;
        } 

        /// <summary>
        /// Gets the features.
        /// </summary>
        /// <param name="objContext">The object context.</param>
        /// <param name="features">The features.</param>
        /// <returns></returns>
        public static bool GetActiveFeatures(ObjectContext objContext, out List<string> features)
        {
            // Assigned before the lookup so the out list is empty, never null, when false is
            // returned.
            features = new List<string>();
            ListProductParameterFactory prmFactory = new ListProductParameterFactory(objContext);
            var prm = prmFactory.FindObject(SystemGuid.EDDProductParameter);
            if (prm != null && prm.Inactive == false)
            {
                features = BuildFeatureList(prm.XMLValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether [is feature active] [the specified object context].
        /// </summary>
        /// <param name="objContext">The object context.</param>
        /// <param name="featureName">Name of the feature.</param>
        /// <returns>
        ///   <c>true</c> if [is feature active] [the specified object context]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFeatureActive(ObjectContext objContext, string featureName)
        {
            bool active = false;
            // A null or empty name is never active and skips the parameter lookup.
            if (string.IsNullOrEmpty(featureName) == false)
            {
                List<string> features = new List<string>();
                bool success = GetActiveFeatures(objContext, out features);
                // An inactive or absent product parameter makes every feature inactive, whatever
                // its XML lists.
                active = success && features.Contains(featureName);
            }
            return active;
        }

        /// <summary>
        /// Determines whether [is product active] [the specified object context].
        /// </summary>
        /// <param name="objContext">The object context.</param>
        /// <returns>
        ///   <c>true</c> if [is product active] [the specified object context]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsProductActive(ObjectContext objContext)
        {
            ListProductParameterFactory prmFactory = new ListProductParameterFactory(objContext);
            var prm = prmFactory.FindObject(SystemGuid.EDDProductParameter);
            // Unlike GetActiveFeatures, this also requires BoolValue, so features can be listed
            // while the product itself reports as off.
            return (prm != null && prm.Inactive == false && prm.BoolValue);
        }

        #region Private Functions
        /// <summary>
        /// Gets the feature list.
        /// </summary>
        /// <param name="xmlFeatures">The XML features.</param>
        /// <returns></returns>
        private static List<string> BuildFeatureList(string xmlFeatures)
        {
            //<EventDrivenDataFeatures>
            //    <Feature Name="TrainingGroupInput" Inactive="false"/>
            //    <Feature Name="TrainingGroupInput2" Inactive="true" />
            //</EventDrivenDataFeatures>
            List<string> features = new List<string>();
            if (string.IsNullOrEmpty(xmlFeatures) == false)
            {
                XmlDocument doc = new XmlDocument();
                // Malformed XML throws here and the exception reaches the caller of
                // GetActiveFeatures or IsFeatureActive.
                doc.LoadXml(xmlFeatures);

                // The path is relative to the document, so only Feature elements directly under an
                // EventDrivenDataFeatures root are read.
                XmlNodeList featureNodes = doc.SelectNodes("EventDrivenDataFeatures/Feature");
                foreach (XmlNode node in featureNodes)
                {
                    if (string.IsNullOrEmpty(node.Attributes["Name"]?.Value) == false)
                    {
                        // A feature counts only when Inactive is present and reads "false" in any
                        // case; a missing or empty Inactive attribute leaves the feature out.
                        if (string.IsNullOrEmpty(node.Attributes["Inactive"]?.Value) == false && node.Attributes["Inactive"].Value.ToLower() == "false")
                        {
                            features.Add(node.Attributes["Name"].Value);
                        }
                    }
                }
            }
            return features;
        } 
        #endregion
    }
}
