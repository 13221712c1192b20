/*
 * Static helpers and string constants for reading control-layout XML. The helpers pull attribute
 * values from raw strings, XmlNode and XElement inputs, recognise control kinds by their type or
 * ControlType attribute, and build group-box identifiers from field parameters. FieldConstants and
 * ControlTypes hold the attribute names and type names these lookups compare against. Several
 * lookups return null or an empty string when an input or attribute is missing.
 */
using System;
using cyviRix.Framework.Xml;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;

namespace FrameworkBO.Util.DataFormatters.ContentSourceUtils
{
    /// <summary>
    /// Glyphs that stand for selected and unselected checkboxes and radio buttons.
    /// </summary>
    public static class SpecialCharacters
    {
        public static readonly string SelectedRadioButton = "◉";
        public static readonly string SelectedCheckbox = "☑";
        public static readonly string UnselectedRadioButton = "○";
        public static readonly string UnselectedCheckbox = "☐";
    }

    /// <summary>
    /// nameof makes each value equal its member name, so Label is "Label"; only Xpath and Current
    /// are lowercase literals.
    /// </summary>
    public static class FieldConstants
    {
        public static readonly string UseCheckboxStyle = nameof(UseCheckboxStyle);
        public static readonly string Label = nameof(Label);
        public static readonly string Checked = nameof(Checked);
        public static readonly string Name = nameof(Name);
        public static readonly string Value = nameof(Value);
        public static readonly string ControlType = nameof(ControlType);
        public static readonly string ParentName = nameof(ParentName);
        public static readonly string Layout = nameof(Layout);
        public static readonly string ControlsToPrint = nameof(ControlsToPrint);
        public static readonly string TextOnly = nameof(TextOnly);
        public static readonly string Xpath = "xpath";
        public static readonly string Current = "current";
        public static readonly string ButtonValue = nameof(ButtonValue);
    }

    public static class ContentSourceUtil
    {
        /// <summary>
        /// Accepts either a complete XML element or a bare attribute list, and reads the attribute
        /// from the first node; returns null for empty input or a missing attribute.
        /// </summary>
        public static string GetXmlAttributeValue(string data, string attr)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            var xmlDoc = new XmlDocument();
            // Example: 'Name="a" Value="1"' becomes '<data Name="a" Value="1" />', so asking for
            // "Value" returns "1". The check looks only at the first character, so leading
            // whitespace also takes the wrapping path.
            if (data[0] != '<')
            {
                data = $"<data {data} />";
            }
            xmlDoc.LoadXml(data);
            var firstNode = xmlDoc.FirstChild;
            if (firstNode != null)
            {
                var anAttribute = firstNode.Attributes[attr];
                if (anAttribute != null)
                {
                    return anAttribute.Value;
                }
            }

            return null;
        }
        /// <summary>
        /// Unlike GetXmlAttributeValue, a missing attribute yields string.Empty rather than null.
        /// </summary>
        public static string GetAttribute(XElement xele, string attrName)
        {
            var att = xele.Attribute(attrName);
            if (att == null)
            {
                return string.Empty;
            }

            return att.Value;
        }

        /// <summary>
        /// Parses everything from the first "&lt;Format" in the field's inner XML to the end as one
        /// document. The inner XML must contain "&lt;Format", and that remainder must form a single
        /// root element, or the call throws. A missing attribute gives "".
        /// </summary>
        public static string GetFormatAttributeFromField(XmlNode field, string attributeName)
        {
            var a = field.InnerXml.IndexOf("<Format");
            var stringBuilderTest = field.InnerXml.Substring(a);
            var document = new XmlDocument();
            document.LoadXml(stringBuilderTest);
            XmlElement root = document.DocumentElement;
            var formatAttribute = root.Attributes[attributeName] != null ? root.Attributes[attributeName].Value : "";
            return formatAttribute;
        }

        /// <summary>
        /// A null DTO leaves ele unchanged.
        /// </summary>
        public static void AddXElementIfNotNull(ref XElement ele, IFormattingModelDto formattingModelDto)
        {
            if (formattingModelDto != null)
            {
                ele.Add(formattingModelDto.ToXElement());
            }
        }

        public static string GetPropertyValueByName(XmlElement root, string name)
        {
            // Searches descendants only, not the root itself, for the first Property element whose
            // name attribute matches; that element's text is returned, or empty if none matches.
            var node = root.ToXElement().Descendants().FirstOrDefault(x => x.Name == "Property" && (x.Attribute("name") != null ? x.Attribute("name").Value : "") == name);
            if (node == null)
            {
                return string.Empty;
            }

            return node.Value;
        }

        /// <summary>
        /// Uses a substring match on the type attribute, so any type name containing this namespace
        /// counts. A missing attribute reads as an empty string and gives false.
        /// </summary>
        public static bool IsControlProcedureUnit(this XmlElement xele)
        {
            if (xele == null)
            {
                return false;
            }
            var attribute = xele.GetAttribute("type");
            return attribute.Contains("cyviRix.Prm.Client.UI.BaseControls.ControlProcedureUnits");
        }

        public static bool IsGroupBox(this XmlElement xele)
        {
            if (xele == null)
            {
                return false;
            }
            var attribute = xele.GetAttribute("type");
            return attribute.Contains("cyviRix.Prm.Client.UI.BaseControls.PrmGroupBox") || attribute.Contains("System.Windows.Forms.GroupBox");
        }
        
        /// <summary>
        /// Compares the ControlType attribute exactly and case-sensitively; a missing attribute
        /// gives false.
        /// </summary>
        public static bool IsControlType(this XmlNode node, string type)
        {
            return node.Attributes["ControlType"] != null && node.Attributes["ControlType"].Value == type;
        }

        /// <summary>
        /// Example: "Ctl1,Ctl2" with textOnly true gives "Ctl1,Ctl2.true", because bool.ToString
        /// yields "True" and is lowercased here.
        /// </summary>
        public static string GenerateGroupBoxDynamicId(string controlsToPrint, bool textOnly)
        {
            if (string.IsNullOrEmpty(controlsToPrint))
            {
                return null;
            }
            return $"{controlsToPrint}.{textOnly.ToString().ToLower()}";
        }

        /// <summary>
        /// Returns null for null parameters or when Layout is not exactly "GroupBox".
        /// </summary>
        public static string GenerateGroupBoxDynamicId(XElement fieldParameters)
        {
            if (fieldParameters == null)
            {
                return null;
            }
            var layout = fieldParameters.GetAttributeValue(FieldConstants.Layout);

            if (layout != ControlTypes.GroupBox)
            {
                return null;
            }
            // Counts as true only when TextOnly equals "true" ignoring case; any other value or a
            // missing attribute gives false.
            var textOnly = fieldParameters.GetAttributeValue(FieldConstants.TextOnly)?.ToLower() == true.ToString().ToLower();
            var controlsToPrint = fieldParameters.GetAttributeValue(FieldConstants.ControlsToPrint);

            return GenerateGroupBoxDynamicId(controlsToPrint, textOnly);
        }

        public static bool IsNullOrEmtpy(XmlAttribute attr)
        {
            return attr == null || string.IsNullOrEmpty(attr.Value);
        }
    }

    /// <summary>
    /// Control type names; GroupBox is the Layout value that GenerateGroupBoxDynamicId requires.
    /// </summary>
    public static class ControlTypes
    {
        public static readonly string ControlProcedureUnits = "ControlProcedureUnits";
        public static readonly string PrmGroupBox = "PrmGroupBox";
        public static readonly string PrmCheckBox = "PrmCheckBox";
        public static readonly string PrmRadioButton = "PrmRadioButton";
        public static readonly string GroupBox = "GroupBox";
        public static readonly string RadioButton = "RadioButton";
        public static readonly string CheckBox = "CheckBox";
        public static readonly string FullPrmCheckbox = "cyviRix.Prm.Client.UI.BaseControls.PrmCheckBox";
    }
}
