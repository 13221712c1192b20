/*
 * Holds a person's name parts as strings, parsed from a name XML fragment or set directly, and
 * joins them into one display string.
 */
using System;
using cyviRix.Framework;
using System.Xml;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class ChartDocument_Person
	{
		private string _prefix = "";
		public string Prefix
		{
			get { return _prefix; }
			set { _prefix = value; }
		}

		private string _given = "";
		public string Given
		{
			get { return _given; }
			set { _given = value; }
		}

		private string _family = "";
		public string Family
		{
			get { return _family; }
			set { _family = value; }
		}

		private string _suffix = "";
		public string Suffix
		{
			get { return _suffix; }
			set { _suffix = value; }
		}

		/// <summary>
		/// Builds 'Prefix Family, Given, Suffix', skipping empty parts. For example, prefix P,
		/// family F, given G and suffix S give 'P F, G, S'. Family F alone gives 'F, ', with the
		/// trailing separator.
		/// </summary>
		public string FormattedName
		{
			get
			{
				string sName = "";
				if (!string.IsNullOrEmpty(Prefix))
				{
					sName += (Prefix + " ");
				}
				if (!string.IsNullOrEmpty(Family))
				{
					sName += (Family + ", ");
				}
				if (!string.IsNullOrEmpty(Given))
				{
					sName += Given;
				}
				if (!string.IsNullOrEmpty(Suffix))
				{
					sName += (", " + Suffix);
				}
				return sName;
			}
		}

		public ChartDocument_Person()
		{
		}

		/// <summary>
		/// The root must be the name element because the XPaths are absolute, and only the first
		/// element of each part is read. A parse error goes to the console and leaves unset parts
		/// empty.
		/// </summary>
		public ChartDocument_Person(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);

				XmlNamespaceManager myNamespaceManager = new XmlNamespaceManager(doc.NameTable);
				myNamespaceManager.AddNamespace("df", doc.DocumentElement.NamespaceURI);

				Prefix = CDUtil.GetXmlNodeValue(myNamespaceManager, doc.DocumentElement, "/df:name/df:prefix", "");
				Given = CDUtil.GetXmlNodeValue(myNamespaceManager, doc.DocumentElement, "/df:name/df:given", "");
				Family = CDUtil.GetXmlNodeValue(myNamespaceManager, doc.DocumentElement, "/df:name/df:family", "");
				Suffix = CDUtil.GetXmlNodeValue(myNamespaceManager, doc.DocumentElement, "/df:name/df:suffix", "");
			}
			catch (Exception ex)
			{
				Console.WriteLine("XML Parsing Failed. Error: " + ex.Message);
			}
		}
	}
}
