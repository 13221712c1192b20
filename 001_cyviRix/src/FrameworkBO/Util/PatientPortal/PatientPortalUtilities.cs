/*
 * Deletes or replaces a client's portal background image through a job server web API, and offers
 * static helpers that map message subtype GUIDs to reason text, turn an education form attachment
 * into HTML with an embedded XSL stylesheet, and UTF-8 encode strings. The two instance methods
 * open an object context from the given database context. They take the client id and job server
 * base URL from the mobile utility and put the auth token and the runtime context's mobile API key
 * in the query string. They report success only on HTTP 200. The parameterless constructor wires
 * default implementations, while the other lets callers inject them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using AppService.Core.Models.PatientPortal;
using BackgroundUpdateRequestDto = cyviRix.FrameworkBO.Util.PatientPortal.PatientPortalUtilities.BackgroundUpdateRequestDto;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util;
using ErrorReport = cyviRix.FrameworkBO.Util.ErrorReport;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.PatientPortal
{
    public class PatientPortalUtilities
    {
        /// <summary>
        /// Resolves the client id and the job server base URL for a given object context.
        /// </summary>
        private readonly IMobileUtil _mobileUtil;
        /// <summary>
        /// Supplies the current runtime context, whose mobile API key is appended to both
        /// portal-background requests.
        /// </summary>
        private readonly IServerRuntimeContextRepository _serverRuntimeContextRepository;

        public PatientPortalUtilities() : this(new MobileUtil(), new ServerRuntimeContextRepository()) { }
        
        public PatientPortalUtilities(IMobileUtil mobileUtil, IServerRuntimeContextRepository serverRuntimeContextRepository)
        {
            _mobileUtil = mobileUtil;
            _serverRuntimeContextRepository = serverRuntimeContextRepository;
        }

        /// <summary>
        /// The client id goes in the URL path. Only status 200 counts as success, so any other
        /// code, including other 2xx codes such as 204, yields false.
        /// </summary>
        public bool DeletePatientPortalBackground(IDBContext dbContext, string authToken)
        {
            using (var objectContext = dbContext.GetObjectContext("DeletePatientPortalBackground"))
            {
                var clientId = _mobileUtil.GetClientId(objectContext);
                var jobServerWebApiBaseUrl = _mobileUtil.GetJobServerWebApiBaseUrl(objectContext);
                
                var patientPortalUrl = $"{jobServerWebApiBaseUrl}/api/v1/portal-background/{clientId}/?Auth-Token={authToken}&ApiKey={_serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPIKey}";
                
                using (var client = new System.Net.Http.HttpClient())
                {
                    var task = client.DeleteAsync(patientPortalUrl);
                    // Blocks the calling thread until the response arrives.
                    var result = task.Result;

                    return result.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
        }
        
        /// <summary>
        /// Unlike the delete, the client id travels in the JSON body rather than the path. Nothing
        /// here is saved through the object context; it is only used to read client settings.
        /// </summary>
        public bool UpdatePatientPortalBackground(IDBContext dbContext, string authToken, byte[] imageBytes)
        {
            using (var objectContext = dbContext.GetObjectContext("DeletePatientPortalBackground"))
            {
                // Base64 output is 4 × ceil(n / 3) characters, so a 3,000,000-byte image becomes a
                // 4,000,000-character string before JSON wrapping.
                var base64ImageString = Convert.ToBase64String(imageBytes);
                var clientId = _mobileUtil.GetClientId(objectContext);
                var jobServerWebApiBaseUrl = _mobileUtil.GetJobServerWebApiBaseUrl(objectContext);

                var patientPortalUrl = $"{jobServerWebApiBaseUrl}/api/v1/portal-background/?Auth-Token={authToken}&ApiKey={_serverRuntimeContextRepository.CurrentRuntimeContext.MobileAPIKey}";

                var sendObject = new BackgroundUpdateRequestDto
                {
                    ClientId = clientId,
                    Base64Image = base64ImageString
                };

                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Raises the serializer's length limit to 10,000,000 characters, so images up to
                // roughly 7.5 MB of raw bytes still serialize; the serializer throws for anything
                // larger.
                serializer.MaxJsonLength = 10000000;
                var serializedSendObject = serializer.Serialize(sendObject);

                using (var client = new System.Net.Http.HttpClient())
                {
                    // The body is UTF-8 JSON whose property names come from the DTO, ClientId and
                    // Base64Image.
                    var httpContent = new System.Net.Http.StringContent(serializedSendObject, Encoding.UTF8, "application/json");

                    var task = client.PutAsync(patientPortalUrl, httpContent);
                    var result = task.Result;

                    return result.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
        }

        /// <summary>
        /// Generate a patient portal message subtype reason text.
        /// </summary>
        /// <returns>Subtype reason text.</returns>
        public static string GeneratePatientReasonText(Guid guidMessageSubType, string strDefaultReasonText)
        {
            // Each known subtype GUID maps to a fixed label. Any other GUID falls back to the
            // caller's default text.
            var strTemp = new StringBuilder();

            if (guidMessageSubType == SystemGuid.PatientEmailNewPatientAccountSubMessageType)
            {
                strTemp.AppendFormat("Patient Internet Email - New Patient Account");
            }
            else if (guidMessageSubType == SystemGuid.PatientEmailNewPortalAccountSubMessageType)
            {
                strTemp.AppendFormat("Patient Internet Email - New Portal Account");
            }
            else if (guidMessageSubType == SystemGuid.PatientGeneralQuestionSubMessageType)
            {
                strTemp.AppendFormat("Patient Message - General Question");
            }
            else if (guidMessageSubType == SystemGuid.PatientAppointmentQuestionSubMessageType)
            {
                strTemp.AppendFormat("Patient Message - Appointment Question");
            }
            else if (guidMessageSubType == SystemGuid.PatientRxQuestionSubMessageType)
            {
                strTemp.AppendFormat("Patient Message - Prescription Rx Question");
            }
            else if (guidMessageSubType == SystemGuid.PatientDemographicsQuestionSubMessageType)
            {
                strTemp.AppendFormat("Patient Message - Demographics Question");
            }
            else if (guidMessageSubType == SystemGuid.PatientBillingQuestionSubMessageType)
            {
                strTemp.AppendFormat("Patient Message - Billing Question");
            }
            else
            {
                // With a null default, AppendFormat inserts nothing, so the method returns an
                // empty string rather than null.
                strTemp.AppendFormat("{0}", strDefaultReasonText);
            }
            
            return strTemp.ToString();
        }

        /// <summary>
        ///   Get McKesson Education Form HTML
        /// </summary>
        /// <returns>The McKesson Education Form HTML.</returns>
        public static string GetMcKessonEduForm(ListEduForm eduForm, Attachment attachment)
        {
            // Result cases: a null form gives null, and a missing attachment gives a small HTML
            // notice naming the form. A form with no XSL file name gives the raw stored XML. A
            // stylesheet missing from the assembly resources gives an empty string. Otherwise the
            // result is the transformed output.
            if (eduForm == null)
            {
                return null;
            }

            var doc = new XmlDocument();

            // Null-conditional access treats a null attachment, raw attachment or content the same
            // way. Content that is present must be well-formed XML, or Load throws.
            var attachmentContent = attachment?.RawAttachment?.AttachmentContent;

            if (attachmentContent != null)
            {
                var ms = new MemoryStream(attachmentContent);
                doc.Load(ms);
                ms.Close();
            }
            else
            {
                return "<html>The attachment for this education form is missing from the database." +
                       "<p/>Education Form Name: " + eduForm.Name + "<br/>Guid: " + eduForm.EduFormUid +
                       "</html>";
            }

            // The XSL file name is checked as a database null, not as an empty string.
            if (eduForm.IsDBNullValue("XSLFileName"))
            {
                return doc.OuterXml;
            }

            var objXslTrans = new XslCompiledTransform();
            // Builds the manifest resource name by prefixing the namespace. For example,
            // "Form.xsl" becomes "cyviRix.FrameworkBO.Util.Form.xsl", which is searched for in the
            // assembly that contains ErrorReport.
            var assemblyPath = $"cyviRix.FrameworkBO.Util.{eduForm.XSLFileName}";
            var strXHtml = string.Empty;

            using (var stream = Assembly.GetAssembly(typeof(ErrorReport)).GetManifestResourceStream(assemblyPath))
            {
                if (stream == null)
                {
                    return strXHtml;
                }

                using (var styleReader = XmlReader.Create(stream))
                {
                    objXslTrans.Load(styleReader);
                }
            }

            using (var ms = new MemoryStream())
            {
                using (var objXmlRslt = new XmlTextWriter(ms, Encoding.UTF8))
                {
                    objXslTrans.Transform(doc, objXmlRslt);

                    // Rewinds the memory stream so the reader starts at the beginning of the
                    // transform output rather than at its end.
                    ms.Position = 0L;

                    using (var objStreamReader = new StreamReader(ms))
                    {
                        strXHtml = objStreamReader.ReadToEnd();
                    }
                }
            }

            return strXHtml;
        }

        /// <summary>
        ///   Converting a string to a byte array
        /// </summary>
        /// <param name="sMyString">The string to convert</param>
        /// <returns>Byte     Converted byte array</returns>
        public static byte[] ConvertStringToByteArray(string sMyString)
        {
            // Null and empty input both return null, not an empty array, so callers must handle a
            // null result.
            if (string.IsNullOrEmpty(sMyString))
            {
                return null;
            }

            var encoding = new UTF8Encoding();
            var bytes = encoding.GetBytes(sMyString);

            return bytes;
        }
    }
}
