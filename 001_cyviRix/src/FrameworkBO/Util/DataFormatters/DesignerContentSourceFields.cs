/*
 * Reads form designer layout XML, in which each control is an Object element described by Property
 * children. AddFields parses a layout and walks it recursively, adding one Field element per
 * data-bearing control to a container supplied by the caller. Each Field gets a dotted Name built
 * from the nesting path, an xpath of data tag and control name, and a Layout hint.
 * GetElementByControlName finds the first Object whose name attribute matches, which ties a saved
 * data node to its designer control. The protected fields carry controlName and dataTag through
 * the recursion, so one instance should handle one AddFields call at a time.
 */
using ApplicationServer.Interfaces;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace FrameworkBO.Util.DataFormatters
{
    public class DesignerContentSourceFields : IContentSourceFields
    {
        protected XElement fields;
        protected string controlName;
        protected string dataTag;

        public DesignerContentSourceFields()
        {
        }
        /// <summary>
        /// Empty data adds nothing. The walk starts at the root's Object child with an empty parent
        /// path.
        /// </summary>
        public void AddFields(XElement fields, string controlName, string dataTag, string data)
        {
            if (string.IsNullOrEmpty(data))
                return;

            if (string.IsNullOrEmpty(data))
                return;
            XElement root = XElement.Parse(data);
            this.fields = fields;
            this.controlName = controlName;
            this.dataTag = dataTag;
            this.EnumerateFields(root.XPathSelectElement("Object"), "");
        }

        /// <summary>
        /// Returns null for an empty string or XML that fails to load, instead of throwing.
        /// </summary>
        public XmlElement GetElementByControlName(string xmlRoot, string name)
        {
            if (string.IsNullOrEmpty(xmlRoot))
                return null;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlRoot);
                return GetElementByControlName(doc.DocumentElement, name);
            }
            catch
            {
                return null;
            }
        }

        public XmlElement GetElementByControlName(XmlElement root, string name)
        {
            if (root == null)
            {
                return null;
            }

            // Matches the name exactly, or after treating underscores as spaces, so
            // "Blood_Pressure" finds "Blood Pressure". A missing name attribute compares as an
            // empty string, and the root element itself is not searched.
            var element = root.ToXElement().Descendants()
                .FirstOrDefault(x => x.Name == "Object" &&
                                     ((x.Attribute("name") != null ? x.Attribute("name").Value : "") == name ||
                                     (x.Attribute("name") != null ? x.Attribute("name").Value : "").Replace("_", " ") == name.Replace("_", " ")));
            
            return element?.ToXmlElement();
        }
        protected void EnumerateFields(XElement root, string parentName)
        {
            // Only direct child controls are selected here; deeper controls are reached through
            // the recursive calls below.
            IEnumerable<XElement> elements = root.XPathSelectElements("Property[@name='Controls']/Object");
            foreach (XElement element in elements)
            {
                // Get the type of the control, removing the DLL name from the front of FormElements.Template.Template.RadioButton, 8.0.0.0, Neutral, PublicKeyToken=null
                string type = StringLib.GetFirstItem(XUtil.GetAttributeValue(element, "type", (string)null), ',');

                XElement nameElement = element.XPathSelectElement("Property[@name='Name']");
                // A control without a Name property is skipped together with everything nested
                // inside it.
                if (nameElement != null)
                {
                    string name = nameElement.Value;
                    // Labels and dividing lines produce no Field, and their children are not
                    // visited.
                    if (!type.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmLabel") 
                        && !type.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmDividingLine"))
                    {
                        // Containers such as tab controls, tab pages, panels and group boxes get
                        // no ordinary Field, but the recursion below still enters them.
                        if (!type.Contains("System.Windows.Forms.TabControl") 
                            && !type.Contains("System.Windows.Forms.TabPage") 
                            && !type.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmGroupBox") 
                            && !type.Contains("System.Windows.Forms.GroupBox") 
                            && !type.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmPanel"))
                        {
                            XElement field = new XElement("Field");

                            // For example, controlName "Note", parent path "Tab1.Box" and name
                            // "Age" give "Note.Tab1.Box.Age". The xpath uses only the control
                            // name, "Tag/Age", so same-named controls in different containers
                            // share an xpath.
                            if (parentName.Length > 0)
                            {
                                field.SetAttributeValue("Name", string.Format("{0}.{1}.{2}", controlName, parentName, name));
                            }
                            else
                            {
                                field.SetAttributeValue("Name", string.Format("{0}.{1}", controlName, name));
                            }
                            field.SetAttributeValue("xpath", string.Format("{0}/{1}", dataTag, name));

                            // Add the Layout Attribute
                            bool add = AddLayout(field, type, element, root);
                            // AddLayout returns true in every case, so every Field built here is
                            // added.
                            if (add)
                            {
                                fields.Add(field);
                            }
                        }
                        // Handle GroupBox differently
                        else if (type.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmGroupBox")
                            || type.Contains("System.Windows.Forms.GroupBox"))
                        {   
                            // A group box gets a Field whose Name ends with "ButtonValue", for
                            // example "Note.Box1ButtonValue", while its xpath stays data tag/name.
                            XElement field = new XElement("Field");
                            if (parentName.Length > 0)
                            {
                                field.SetAttributeValue("Name", string.Format("{0}.{1}.{2}", controlName, parentName, name + "ButtonValue"));
                            }
                            else
                            {
                                field.SetAttributeValue("Name", string.Format("{0}.{1}", controlName, name + "ButtonValue"));
                            }
                            field.SetAttributeValue("xpath", string.Format("{0}/{1}", dataTag, name));

                            // Add the Layout Attribute
                            AddLayout(field, type, element, root);

                            fields.Add(field);
                        }
                        // Every named control that is not a label or dividing line is walked next,
                        // with its name appended to the dotted parent path.
                        if (parentName.Length > 0)
                        {
                            EnumerateFields(element, parentName + "." + name);
                        }
                        else
                        {
                            EnumerateFields(element, name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the Layout by the last dot-separated segment of the type, so
        /// "System.Windows.Forms.RadioButton" matches "RadioButton". Types not listed get no Layout
        /// attribute.
        /// </summary>
        protected bool AddLayout(XElement field, string type, XElement control, XElement parent)
        {
            switch (StringLib.GetLastItem(type, '.'))
            {
                case "Label":
                case "PrmLabel":
                case "PrmPanel":
                case "Pointer":
                case "PrmGroupBox":
                    field.SetAttributeValue("Layout", ControlTypes.GroupBox);
                    break;
                case "RadioButton":
                case "PrmRadioButton":
                    // A radio button's xpath is moved to the Name of the Object that contains it,
                    // for example "Tag/Sex", so every option of a group points at one data node.
                    // This requires that container to have a Name property.
                    XElement nameElement = parent.XPathSelectElement("Property[@name='Name']");

                    string fieldName = nameElement.Value;
                    field.SetAttributeValue("xpath", string.Format("{0}/{1}", dataTag, fieldName));
                    field.SetAttributeValue("RadioButton", "true");
                    field.SetAttributeValue("Layout", "CheckedBox");
                    break;
                case "FindTextControl":
                    field.SetAttributeValue("Layout", "CheckedBox");
                    // A find-text control records its lookup table name and label text, using
                    // empty strings when either property is absent.
                    XElement tableElement = control.XPathSelectElement("Property[@name='FindTableName']");
                    field.SetAttributeValue("ListTable", tableElement == null ? string.Empty : tableElement.Value);
                    tableElement = control.XPathSelectElement("Property[@name='LabelText']");
                    field.SetAttributeValue("ListTableTitle", tableElement == null ? string.Empty : tableElement.Value);
                    break;
                case "PrmCheckBox":
                    field.SetAttributeValue("Layout", "CheckedBox");
                    break;
            }
            return true;
        }
    }
}
