/*
 * Plain data classes for XmlSerializer that describe a parameter control and its child controls.
 * ParametersControl maps its scalar settings to XML attributes and its children to repeated
 * Control elements, each read into a ParametersControlControl. Every parent attribute is kept as a
 * string, so values such as Guid, FindTableUid and ForeignKeyIndex are not checked when the XML is
 * read. The child's Value is a byte and must parse as a whole number. The properties only store
 * and return their backing fields.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    /// <summary>
    /// AnonymousType=true marks this as the type of an inline, unnamed element in an XML schema
    /// rather than a named schema type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ParametersControl
    {
        /// <summary>
        /// Receives one entry per child Control element, in document order.
        /// </summary>
        private ParametersControlControl[] controlField;

        private string nameField;

        private string controlTypeField;

        /// <summary>
        /// Kept as text; nothing here checks that it is a well-formed GUID.
        /// </summary>
        private string guidField;

        private string valueField;

        private string tagField;

        private string foreignKeyIndexField;

        private string findTableUidField;

        private string externalIdField;

        private string labelField;

        private string columnNameField;

        /// <summary>
        /// XmlElement on an array puts each child directly under this element as a repeated Control
        /// element, with no wrapping element around the list.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Control")]
        public ParametersControlControl[] Control
        {
            get
            {
                return this.controlField;
            }
            set
            {
                this.controlField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControlType
        {
            get
            {
                return this.controlTypeField;
            }
            set
            {
                this.controlTypeField = value;
            }
        }

        /// <summary>
        /// Typed string, so any attribute text round-trips unchanged.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Guid
        {
            get
            {
                return this.guidField;
            }
            set
            {
                this.guidField = value;
            }
        }

        /// <summary>
        /// Free text here, unlike the byte-typed Value of child controls.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Tag
        {
            get
            {
                return this.tagField;
            }
            set
            {
                this.tagField = value;
            }
        }

        /// <summary>
        /// A string rather than a number, so no range check happens when it is read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ForeignKeyIndex
        {
            get
            {
                return this.foreignKeyIndexField;
            }
            set
            {
                this.foreignKeyIndexField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FindTableUid
        {
            get
            {
                return this.findTableUidField;
            }
            set
            {
                this.findTableUidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ExternalId
        {
            get
            {
                return this.externalIdField;
            }
            set
            {
                this.externalIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label
        {
            get
            {
                return this.labelField;
            }
            set
            {
                this.labelField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ColumnName
        {
            get
            {
                return this.columnNameField;
            }
            set
            {
                this.columnNameField = value;
            }
        }
    }

    /// <summary>
    /// Describes one child Control element of a ParametersControl.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ParametersControlControl
    {

        private string nameField;

        private string controlTypeField;

        /// <summary>
        /// Stays 0 when the Value attribute is absent.
        /// </summary>
        private byte valueField;

        private string labelField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ControlType
        {
            get
            {
                return this.controlTypeField;
            }
            set
            {
                this.controlTypeField = value;
            }
        }

        /// <summary>
        /// Read as a byte, so the attribute text must be a whole number from 0 to 255; anything
        /// else makes XmlSerializer fail during deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Label
        {
            get
            {
                return this.labelField;
            }
            set
            {
                this.labelField = value;
            }
        }
    }


}
