using System.Collections.Generic;
using System.Xml;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// One data query of a report definition: the result set (RDL DataSet) it fills.
    /// </summary>
    public class ReportQueryInfo
    {
        public string ResultSetName { get; set; }

        /// <summary>The DataSets of an RDL document, in order; none for an empty definition.</summary>
        public static List<ReportQueryInfo> FromRdl(string rdl)
        {
            var infos = new List<ReportQueryInfo>();
            if (string.IsNullOrEmpty(rdl))
            {
                return infos;
            }
            var document = new XmlDocument { XmlResolver = null };
            document.LoadXml(rdl);
            foreach (XmlElement dataSet in document.SelectNodes("//*[local-name()='DataSets']/*[local-name()='DataSet']"))
            {
                infos.Add(new ReportQueryInfo { ResultSetName = dataSet.GetAttribute("Name") });
            }
            return infos;
        }
    }
}
