/*
 * Searches persons for a client request. A last name, an optional first name and an optional
 * inactive flag are read from the request XML and turned into a qualifier. Each matching Person,
 * ordered by last name and then first name, is written as a PersonResult element. The shared
 * output document is opened before writing and closed to produce the response, and any exception
 * yields an error response instead.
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
	public class ProcessPersonsRequest : ClientRequestBase
	{
		public ProcessPersonsRequest()
		{
		}

		public string GetPerson(IDBContext idbContext, XmlDocument xActionAndParams)
		{
			string Results = string.Empty;

			try 
			{
				InitialOutputDocument();
				ResultsDocument.WriteStartElement(ElementName_Response);
				ResultsDocument.WriteStartElement(ElementName_Response_Results);
			
				string sLastName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/LastName");
				string sFirstName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/FirstName");
				string sInactive = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Inactive");
				// An unparsable flag such as yes makes Convert.ToBoolean throw. The inner catch
				// treats it as false instead of failing the request.
				bool Inactive = false;
				if (!string.IsNullOrEmpty(sInactive))
				{
					try 
					{
						Inactive = Convert.ToBoolean(sInactive);
					}
					catch{
						Inactive = false;
					}
				}

				DynamicQualifier qual = new DynamicQualifier();
				// The last name condition is always appended, even when LastName is empty, while
				// the first name condition is added only when one is given.
				qual.AppendConditionLike("LastName", sLastName, false, true);
				if (!string.IsNullOrEmpty(sFirstName))
				{
					qual.AppendConditionLike("FirstName", sFirstName, false, true);
				}
				// Only a true flag filters, to inactive persons. False adds no condition, so
				// active and inactive persons both match.
				if (Inactive)
				{
					qual.AppendCondition("Inactive", Inactive);
				}

				using (ObjectContext oc = idbContext.GetObjectContext("PatientPortal_PersonSearchPerform", true)) 
				{
					PersonFactory fact = new PersonFactory(oc);
					IEntityMap map = ObjectContext.EntityMapFactory.GetMap(typeof(Person), true);
					FetchSpecification fs = new FetchSpecification(map);
					fs.Qualifier = qual.Qualifer;
					fs.SortOrderings = new PropertyComparer[]{new PropertyComparer("LastName", SortDirection.Ascending), new PropertyComparer("FirstName", SortDirection.Ascending)};
					
					IEntityObjectList<Person> oResults = fact.Find(fs);
					foreach(Person o in oResults) 
					{
						ResultsDocument.WriteStartElement("PersonResult");

						ResultsDocument.WriteElementString("LastName", o.LastName);
						ResultsDocument.WriteElementString("FirstName", o.FirstName);
						// A missing birthdate is written as an empty element, so every
						// PersonResult has the same set of children.
						if (o.Birthdate.HasValue)
						{
							ResultsDocument.WriteElementString("Birthdate", o.Birthdate.ToString("MM/dd/yyyy"));
						}
						else 
						{
							ResultsDocument.WriteElementString("Birthdate", string.Empty);
						}
						
						ResultsDocument.WriteElementString("SSN", o.SocialSecurityNumber);
						ResultsDocument.WriteElementString("Email", o.Email1);
						ResultsDocument.WriteEndElement();
					}
				}
				ResultsDocument.WriteEndElement();
				ResultsDocument.WriteEndElement();
				Results = CloseOutputDocument();
			}
			catch(System.Exception ex)
			{
				CloseOutputDocument();
				Results = BuildPatientPortalErrorResponse("ProcessPersonRequest.GetPerson", new List<string>(){ex.Message});
			}

			return Results;
		}
	}
}
