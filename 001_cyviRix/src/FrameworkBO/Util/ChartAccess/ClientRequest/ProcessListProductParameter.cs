/*
 * Answers a client request for product parameters. It reads filter values from the request XML and
 * turns them into a query qualifier, then fetches the matching ListProductParameter rows sorted by
 * ParameterName. Each row is written as one result element into the shared ResultsDocument. The
 * output document must be opened with InitialOutputDocument before any write and closed with
 * CloseOutputDocument, which returns the response text. On any exception the document is still
 * closed, and the error response from BuildPatientPortalErrorResponse is returned instead.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Audit;
using Neo.Core;
using Neo.Framework;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
	public class ProcessListProductParameter : ClientRequestBase
	{
		public ProcessListProductParameter()
		{
		}

		public string GetListProductParameter(IDBContext idbContext, XmlDocument xActionAndParams)
		{
			string Results = string.Empty;

			try {
				InitialOutputDocument();

				ResultsDocument.WriteStartElement(ElementName_Response);
				ResultsDocument.WriteStartElement(ElementName_Response_Results);

				List<string> oProductParameterUids = new List<string>();
				List<string> oParameterNames = new List<string>();
				// If the request has no InputArguments node, this is null and the loop below
				// throws, which the catch turns into an error response.
				XmlNode inputNode = xActionAndParams.SelectSingleNode("//ClientRequest/InputArguments");
				foreach (XmlNode n in inputNode.ChildNodes)
				{
					// Element names are matched ignoring case. Every child of ProductParameterUids
					// becomes one uid, while ParameterName may appear several times and each
					// occurrence adds one name.
					if (string.Compare(n.Name, "ProductParameterUids", true) == 0)
					{
						foreach (XmlNode c in n.ChildNodes) 
						{
							oProductParameterUids.Add(c.InnerText);
						}
					}else if (string.Compare(n.Name, "ParameterName", true) == 0)
					{
						oParameterNames.Add(n.InnerText);
					}
				}

				DynamicQualifier qual = new DynamicQualifier();
				// Uids take priority: when any uid is given the names are ignored, and when
				// neither is given no condition is appended to the qualifier.
				if (oProductParameterUids.Count > 0)
				{
					qual.AppendInCondition("ProductParameterUid", oProductParameterUids);
				}
				else if (oParameterNames.Count > 0)
				{
					qual.AppendConditionMultiLike("ParameterName", oParameterNames.ToArray(), false, true);
				}

				using (ObjectContext oc = idbContext.GetObjectContext("PatientPortal_GetListProductParameters", true)) {
					ListProductParameterFactory fact = new ListProductParameterFactory(oc);
					IEntityMap map = ObjectContext.EntityMapFactory.GetMap(typeof(ListProductParameter), true);
					FetchSpecification fs = new FetchSpecification(map);
					fs.Qualifier = qual.Qualifer;
					fs.SortOrderings = new PropertyComparer[]{new PropertyComparer("ParameterName", SortDirection.Ascending)};

					IEntityObjectList<ListProductParameter> oResults = fact.Find(fs);
					foreach (ListProductParameter o in oResults)
					{
						// Only the uid is always written. Each typed value column is written only
						// when it is not null in the database, so a row that carries just a string
						// value yields ProductParameterUid and StringValue and nothing else.
						ResultsDocument.WriteStartElement("ProductParameterResult");

						ResultsDocument.WriteElementString("ProductParameterUid", o.ProductParameterUid.ToString());
						if (!o.IsDBNullValue("StringValue"))
						{
							ResultsDocument.WriteElementString("StringValue", o.StringValue);
						}
						if (!o.IsDBNullValue("GuidValue"))
						{
							ResultsDocument.WriteElementString("GuidValue", o.GuidValue.ToString());
						}
						if (!o.IsDBNullValue("BoolValue"))
						{
							ResultsDocument.WriteElementString("BoolValue", o.BoolValue.ToString());
						}
						if (!o.IsDBNullValue("IntegerValue"))
						{
							ResultsDocument.WriteElementString("IntegerValue", o.IntegerValue.ToString());
						}
						if (!o.IsDBNullValue("DateValue"))
						{
							ResultsDocument.WriteElementString("DateValue", o.DateValue.ToString());
						}
						if (!o.IsDBNullValue("DateTimeValue"))
						{
							ResultsDocument.WriteElementString("DateTimeValue", o.DateTimeValue.ToString());
						}
						if (!o.IsDBNullValue("DecimalValue"))
						{
							ResultsDocument.WriteElementString("DecimalValue", o.DecimalValue.ToString());
						}
						if (!o.IsDBNullValue("RealValue"))
						{
							ResultsDocument.WriteElementString("RealValue", o.RealValue.ToString());
						}
						if (!o.IsDBNullValue("XMLValue"))
						{
							ResultsDocument.WriteElementString("XMLValue", o.XMLValue);
						}

						ResultsDocument.WriteEndElement();
					}
				}
				// These two closes match the Response and Results elements opened at the start,
				// and they must run before CloseOutputDocument.
				ResultsDocument.WriteEndElement();
				ResultsDocument.WriteEndElement();
				Results = CloseOutputDocument();
			}catch(System.Exception ex){
				// Closing here releases the writer even though its partial content is discarded in
				// favour of the error response.
				CloseOutputDocument();
				Results = BuildPatientPortalErrorResponse("ProcessListProductParameter.GetListProductParameter", new List<string>(){ex.Message});
			}

			return Results;
		}
	}
}
