/*
 * Validates XML, from a file path or an in-memory string, against an XSD registered for a target
 * namespace. Both methods reset the collected errors, attach ValidationHandler_Error to the reader
 * settings and load the whole document so every schema violation is reported. The handler records
 * and counts each violation. The methods return true only when none was reported; a malformed
 * document that raises XmlException is recorded in Errors and returns false.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace FrameworkBO.Util
{
    public class ValidateXml
    {
        /// <summary>
        /// Holds messages from the most recent validation only, since each call clears it.
        /// </summary>
        private readonly List<string> errors = new List<string>();
        private int errorCount;

        public List<string> Errors
        {
            get
            {
                return this.errors;
            }
        }

        public bool ValidateFile(string xmlFile, string xsdFilePath, string targetNamespace)
        {
            try
            {
                XmlSchemaSet sc = new XmlSchemaSet();
                XmlReaderSettings settings = new XmlReaderSettings();

                // Reset before every run so results from an earlier document do not carry into
                // this one.
                this.errors.Clear();
                this.errorCount = 0;

                sc.Add(targetNamespace, xsdFilePath);
                settings.Schemas = sc;
                settings.ValidationType = ValidationType.Schema;

                // With a handler attached, schema violations arrive as events instead of stopping
                // the read with an exception, so all of them are collected.
                settings.ValidationEventHandler += this.ValidationHandler_Error;

                // Loading reads the document to the end, which is what drives validation; the
                // loaded document is not used further.
                XDocument doc = XDocument.Load(XmlReader.Create(xmlFile, settings));
                return this.errorCount <= 0;
            }
            catch (XmlException ex)
            {
                // Well-formedness errors stop the read. Only this message is added and errorCount
                // is not incremented, so false is returned directly.
                string msg = ex.Message;
                this.errors.Add(msg);
                return false;
            }
        }

        public bool Validate(string xml, string xsdFilePath, string targetNamespace)
        {
            try
            {
                XmlSchemaSet sc = new XmlSchemaSet();
                XmlReaderSettings settings = new XmlReaderSettings();

                this.errors.Clear();
                this.errorCount = 0;

                sc.Add(targetNamespace, xsdFilePath);
                settings.Schemas = sc;
                settings.ValidationType = ValidationType.Schema;

                settings.ValidationEventHandler += this.ValidationHandler_Error;

                XDocument doc = XDocument.Load(XmlReader.Create(new StringReader(xml), settings));
                return this.errorCount <= 0;
            }
            catch (XmlException ex)
            {
                string msg = ex.Message;
                this.errors.Add(msg);
                return false;
            }
        }

        /// <summary>
        /// Appends the line and position when available, as in "&lt;message&gt; line number: 3
        /// position: 7". It also increments errorCount, so the calling method returns false.
        /// </summary>
        private void ValidationHandler_Error(object sender, ValidationEventArgs ex)
        {
            string errMsg = ex.Message;
            if (ex.Exception != null)
            {
                errMsg = errMsg + " line number: " + ex.Exception.LineNumber;
                errMsg = errMsg + " position: " + ex.Exception.LinePosition;
            }
            this.errors.Add(errMsg);
            this.errorCount++;
        }
    }
}
