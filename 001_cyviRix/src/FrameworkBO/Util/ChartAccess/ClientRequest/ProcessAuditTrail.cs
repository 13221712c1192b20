/*
 * Records an audit entry from an XML client request and answers with an XML response document.
 * PutAuditTrail opens the response and results elements, reads the audit fields from
 * InputArguments, creates an Audit in a new object context and saves it, then closes both elements
 * and returns the finished document. On any exception it closes the output and returns an error
 * response built from the exception message instead.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Xml;

namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
	public class ProcessAuditTrail : ClientRequestBase
	{
		public string PutAuditTrail(IDBContext idbContext, XmlDocument xActionAndParams)
		{
			string retVal = string.Empty;
			try
			{
				InitialOutputDocument();
				ResultsDocument.WriteStartElement(ElementName_Response);
				ResultsDocument.WriteStartElement(ElementName_Response_Results);

                using (ObjectContext ctxt = idbContext.GetObjectContext("ProcessAuditTrail_PutAuditTrail", true))
                {
                    AuditFactory factory = new AuditFactory(ctxt);
                    Audit audit = factory.CreateObject();
                    audit.Description = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Description");
                    audit.Type = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Type");
                    audit.Workstation = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Workstation");

                    // PatientUid and UserUid are set only when present; a non-empty value that is
                    // not a valid Guid throws FormatException and ends in the error response.
                    string patientUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientUid");
                    if (!string.IsNullOrEmpty(patientUid))
                    {
                        audit.PatientUid = new Guid(patientUid);
                    }

                    string userUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/UserUid");
                    if (!string.IsNullOrEmpty(userUid))
                    {
                        audit.UserUid = new Guid(userUid);
                    }

                    string changes = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Changes");
                    if (!string.IsNullOrEmpty(changes))
                    {
                        audit.Changes = changes;
                    }

                    ctxt.SaveChanges(true, 30);
                }

                ResultsDocument.WriteEndElement();
				ResultsDocument.WriteEndElement();

				retVal = CloseOutputDocument();
			}
			catch (Exception ex)
			{
				// Closes the partly written output; its return value is dropped in favour of the
				// error response.
				CloseOutputDocument();
				retVal = BuildPatientPortalErrorResponse("ProcessAuditTrail.PutAuditTrail", new List<string>() { ex.Message });
			}

			return retVal;
		}
	}
}
