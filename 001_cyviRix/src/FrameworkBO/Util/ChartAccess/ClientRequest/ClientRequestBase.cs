/*
 * Serves as the base for patient-portal request handlers. It owns one in-memory XML writer that
 * subclasses fill between InitialOutputDocument and CloseOutputDocument, and it offers XPath
 * helpers that read the ClientRequest input document. A handler calls InitialOutputDocument,
 * writes elements through ResultsDocument using the element-name constants, then calls
 * CloseOutputDocument to get the finished XML as a string. BuildPatientPortalErrorResponse works
 * apart from that shared writer and builds its own ServerResponse/Errors document, so it can still
 * be used after the shared one has failed or been closed.
 */
namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    public abstract class ClientRequestBase : IDisposable
    {
        #region Member Vars
        /// <summary>
        /// Both fields stay null until InitialOutputDocument runs; CloseOutputDocument and Dispose
        /// check for null before touching them.
        /// </summary>
        protected XmlTextWriter _xmlWriter;
        protected MemoryStream _memoryStream;
        public XmlTextWriter ResultsDocument
        {
            get
            {
                return _xmlWriter;
            }
        }
        #endregion

        #region XML Results Constants
        /// <summary>
        /// These names form the response shape: ServerResponse/Results on success, and
        /// ServerResponse/Errors/Error with Message and Module children on failure.
        /// </summary>
        protected readonly string ElementName_Response = "ServerResponse";
        protected readonly string ElementName_Response_Results = "Results";
        protected readonly string ElementName_Response_Errors = "Errors";
        protected readonly string ElementName_Response_Errors_Error = "Error";
        protected readonly string ElementName_Response_Errors_Error_Message = "Message";
        protected readonly string ElementName_Response_Errors_Error_Module = "Module";
        #endregion

        #region Common Methods
        public ClientRequestBase()
        {
        }

        /// <summary>
        /// Releases the writer before the stream it writes into, and does nothing for a field that
        /// is still null, for example when no output document was ever started.
        /// </summary>
        public void Dispose()
        {
            if (_xmlWriter != null)
            {
                _xmlWriter.Dispose();
            }
            if (_memoryStream != null)
            {
                _memoryStream.Dispose();
            }
        }

        protected void InitialOutputDocument()
        {
            _memoryStream = new MemoryStream();
            // UTF8Encoding(false, true) writes no byte order mark and throws on characters it
            // cannot encode rather than replacing them.
            _xmlWriter = new XmlTextWriter(_memoryStream, new UTF8Encoding(false, true));
            _xmlWriter.WriteStartDocument();
        }

        /// <summary>
        /// Returns an empty string when InitialOutputDocument was never called. Otherwise it ends
        /// any still-open elements, flushes, rewinds the stream to position 0 so XmlDocument.Load
        /// reads from the start, and re-parses the output, so malformed output throws here instead
        /// of being returned.
        /// </summary>
        protected string CloseOutputDocument()
        {
            string sXmlDocument = string.Empty;
            if (_xmlWriter != null && _memoryStream != null)
            {
                _xmlWriter.WriteEndDocument();
                _xmlWriter.Flush();
                _memoryStream.Flush();
                _memoryStream.Position = 0;
                XmlDocument outDocument = new XmlDocument();
                outDocument.Load(_memoryStream);
                // The writer and stream are closed once the document is loaded, so a handler
                // cannot write more after this call.
                _xmlWriter.Close();
                _memoryStream.Dispose();

                sXmlDocument = outDocument.InnerXml;
            }
            else
            {
                sXmlDocument = string.Empty;
            }

            return sXmlDocument;
        }

        protected string GetClientRequestActionName(XmlDocument xActionAndParams)
        {
            string sActionName = string.Empty;
            // The leading // finds a ClientRequest element at any depth; only the first match is
            // used, and a missing node yields an empty string.
            XmlNode xnActionName = xActionAndParams.SelectSingleNode("//ClientRequest/ActionName");
            if (xnActionName != null)
            {
                sActionName = xnActionName.InnerText;
            }
            return sActionName;
        }

        /// <summary>
        /// Returns null when the document has no InputArguments element under ClientRequest.
        /// </summary>
        protected XmlNode GetClientRequestInputArguments(XmlDocument xActionAndParams)
        {
            XmlNode xnInputArguments = xActionAndParams.SelectSingleNode("//ClientRequest/InputArguments");
            return xnInputArguments;
        }

        protected string GetNodeValue(XmlDocument xActionAndParams, string sXPath)
        {
            string sResult = string.Empty;
            XmlNode xnNode = xActionAndParams.SelectSingleNode(sXPath);
            if (xnNode != null)
            {
                sResult = xnNode.InnerText;
            }
            return sResult;
        }

        protected string GetNodeValue(XmlNode xnSource, string sXPath)
        {
            string sResult = string.Empty;
            XmlNode xnNode = xnSource.SelectSingleNode(sXPath);
            if (xnNode != null)
            {
                sResult = xnNode.InnerText;
            }
            return sResult;
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false" in any letter case, with surrounding
        /// whitespace allowed. A missing node or an empty value gives false, and so does text such
        /// as "1" or "yes", through the caught FormatException.
        /// </summary>
        protected bool GetNodeValueBool(XmlDocument xActionAndParams, string sXPath)
        {
            bool bResult = false;
            try
            {
                string sResult = GetNodeValue(xActionAndParams, sXPath);
                if (!string.IsNullOrEmpty(sResult))
                {
                    bResult = Convert.ToBoolean(sResult);
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        protected string BuildPatientPortalErrorResponse(string sModuleExceptionWasThrownIn, List<string> errorMessages)
        {
            XmlDocument outDocument = null;
            XmlTextWriter xmlWriter = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // This document is written as UTF-16, unlike the UTF-8 output of
                // InitialOutputDocument; either way the caller receives it as a string.
                xmlWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.Unicode);
                xmlWriter.WriteStartDocument();

                xmlWriter.WriteStartElement(ElementName_Response);
                xmlWriter.WriteStartElement(ElementName_Response_Errors);
                // Each message becomes its own Error element repeating the same Module text, so
                // two messages give two Error elements, and an empty list gives an empty Errors
                // element.
                foreach (string errorMessage in errorMessages)
                {
                    xmlWriter.WriteStartElement(ElementName_Response_Errors_Error);
                    xmlWriter.WriteElementString(ElementName_Response_Errors_Error_Message, errorMessage);
                    xmlWriter.WriteElementString(ElementName_Response_Errors_Error_Module, sModuleExceptionWasThrownIn);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                memoryStream.Flush();
                memoryStream.Position = 0;
                outDocument = new XmlDocument();
                outDocument.Load(memoryStream);
                xmlWriter.Close();
            }

            return outDocument.InnerXml;
        }
        #endregion
    }
}
