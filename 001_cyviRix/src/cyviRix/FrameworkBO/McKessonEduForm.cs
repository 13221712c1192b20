/*
 * Wraps a ListEduForm record and turns the XML stored in its attachment into HTML. The constructor
 * parses the attachment bytes into the shared _xml document, leaving it null when the attachment
 * chain is incomplete. GetHTML either returns a fallback page naming the form, or applies the XSL
 * stylesheet named by the form's XSLFileName. HasXsl reports whether that name is set, and XmlDoc
 * exposes the parsed document.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO
{
    public class McKessonEduForm
    {
        ListEduForm _eduForm;
        /// <summary>
        /// Stays null when the form has no attachment content, which GetHTML checks and XmlDoc
        /// passes on to callers.
        /// </summary>
        XmlDocument _xml = null;

        /// <summary>
        /// Wraps an education form and loads the XML held in its attachment, if any.
        /// </summary>
        public McKessonEduForm(ListEduForm eduForm)
        {
            _eduForm = eduForm;
            // Each link is tested in order, so a missing attachment leaves _xml null instead of
            // throwing.
            if (_eduForm.Attachment != null &&
                _eduForm.Attachment.RawAttachment != null &&
                _eduForm.Attachment.RawAttachment.AttachmentContent != null)
            {
                _xml = new XmlDocument();
                MemoryStream ms = new MemoryStream(_eduForm.Attachment.RawAttachment.AttachmentContent);
                _xml.Load(ms);
                ms.Close();
            }
        }

        /// <summary>
        /// Transforms the XML in the attachment to HTML using the form's xsl.
        /// </summary>
        /// <returns></returns>
        public string GetHTML()
        {
            // Without parsed XML, a readable page naming the form and its Guid is returned rather
            // than failing.
            if (_xml == null)
            {
                return
@"<html>The attachment for this education form is missing from the database.<p/>" +
"Education Form Name: " + _eduForm.Name + "<br/>" +
"Guid: " + _eduForm.EduFormUid.ToString() + @"</html>";
            }

            // The stylesheet is loaded through ResourceLoader using this type and the form's
            // XSLFileName.
            using (XmlReader xsl = XmlReader.Create(ResourceLoader.GetEmbeddedResource(this.GetType(), _eduForm.XSLFileName)))
            {
                XslCompiledTransform myXslTrans = new XslCompiledTransform();
                myXslTrans.Load(xsl);
                using (MemoryStream ms = new MemoryStream())
                {
                    XmlTextWriter myWriter = new XmlTextWriter(ms, Encoding.UTF8);
                    myXslTrans.Transform(_xml, myWriter);
                    // Rewinds the stream so the reader starts at the beginning of the transformed
                    // output.
                    ms.Position = 0;
                    using (StreamReader sr = new StreamReader(ms))
                    {
                        string html = sr.ReadToEnd();
                        myWriter.Close();
                        ms.Close();
                        sr.Close();
                        return html;
                    }
                }
            }
        }
  
        /// <summary>
        /// Returns true if the education form as an associated XSL file
        /// </summary>
        public bool HasXsl
        {
            get
            {
                // True when the XSLFileName field holds a value rather than a database null.
                return !_eduForm.IsDBNullValue("XSLFileName");
            }
        }

        /// <summary>
        /// Returns the XML documentg
        /// </summary>
        public XmlDocument XmlDoc
        {
            get
            {
                return _xml;
            }
        }
    }
}
