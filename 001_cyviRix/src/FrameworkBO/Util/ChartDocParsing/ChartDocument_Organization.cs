/*
 * Holds an organization's name and postal address as strings, filled either through setters or by
 * parsing a representedOrganization XML fragment, and renders them as a multi-line address. String
 * fields start empty and the street line list is created on demand, so readers see null only if a
 * setter stores it.
 */
using System;
using cyviRix.Framework;
using System.Collections.Generic;
using System.Xml;

namespace FrameworkBO.Util.ChartDocParsing
{
	public class ChartDocument_Organization
	{
		private string _name = "";
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		private List<string> _streetAddressLines;
		public List<string> StreetAddressLines
		{
			get
			{
				if (_streetAddressLines == null)
				{
					_streetAddressLines = new List<string>();
				}
				return _streetAddressLines;
			}
			set { _streetAddressLines = value; }
		}

		private string _city = "";
		public string City
		{
			get { return _city; }
			set { _city = value; }
		}

		private string _state = "";
		public string State
		{
			get { return _state; }
			set { _state = value; }
		}

		private string _postalCode = "";
		public string PostalCode
		{
			get { return _postalCode; }
			set { _postalCode = value; }
		}

		private string _country = "";
		public string Country
		{
			get { return _country; }
			set { _country = value; }
		}

		/// <summary>
		/// Each street line is followed by a newline, then comes 'City, State PostalCode', then the
		/// country on its own line when present. For example, lines L1 and L2 with city C, state S,
		/// postal code P and no country give L1, newline, L2, newline, 'C, S P'. With every field
		/// empty, the result is a comma followed by two spaces.
		/// </summary>
		public string FullAddress
		{
			get
			{
				string sAddress = "";
				foreach (string l in StreetAddressLines)
				{
					sAddress += l;
					sAddress += Environment.NewLine;
				}
				sAddress += City + ", " + State + " " + PostalCode;
				if (!string.IsNullOrEmpty(Country))
				{
					sAddress += Environment.NewLine + Country;
				}
				return sAddress;
			}
		}

		public ChartDocument_Organization()
		{
		}

		/// <summary>
		/// The fragment's root must be representedOrganization, because every XPath is absolute
		/// from that element, and df is bound to the root's namespace. Empty street lines are
		/// skipped. Only the first name, city, state, postal code and country element count. A
		/// parse error is written to the console and keeps any fields already set.
		/// </summary>
		public ChartDocument_Organization(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}

			try
			{
				// xml is within representedOrganization
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);

				XmlNamespaceManager myNamespaceManager = new XmlNamespaceManager(doc.NameTable);
				myNamespaceManager.AddNamespace("df", doc.DocumentElement.NamespaceURI);

				Name = CDUtil.GetXmlNodeValue(myNamespaceManager,
					doc.DocumentElement,
					"/df:representedOrganization/df:name",
					"");

				XmlNodeList streetAddressLineList =
					doc.DocumentElement.SelectNodes(
						"/df:representedOrganization/df:addr/df:streetAddressLine",
						myNamespaceManager);
				foreach (XmlNode streetXml in streetAddressLineList)
				{
					if (streetXml.NodeType == XmlNodeType.Element &&
						!string.IsNullOrEmpty(streetXml.InnerText))
					{
						StreetAddressLines.Add(streetXml.InnerText);
					}
				}

				City = CDUtil.GetXmlNodeValue(myNamespaceManager,
					doc.DocumentElement,
					"/df:representedOrganization/df:addr/df:city",
					"");
				State = CDUtil.GetXmlNodeValue(myNamespaceManager,
					doc.DocumentElement,
					"/df:representedOrganization/df:addr/df:state",
					"");
				PostalCode = CDUtil.GetXmlNodeValue(myNamespaceManager,
					doc.DocumentElement,
					"/df:representedOrganization/df:addr/df:postalCode",
					"");
				Country = CDUtil.GetXmlNodeValue(myNamespaceManager,
					doc.DocumentElement,
					"/df:representedOrganization/df:addr/df:country",
					"");
			}
			catch (Exception ex)
			{
				Console.WriteLine("XML Parsing Failed. Error: " + ex.Message);
			}
		}
	}
}
