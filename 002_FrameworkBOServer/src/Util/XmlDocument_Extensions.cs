using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace FrameworkBO.Server.Util
{
    public static class XmlDocument_Extensions
    {
        /// <summary>
        /// Appends an attribute or replaces the attribute if already found
        /// </summary>
        /// <param name="element">Target</param>
        /// <param name="Name">Name of the attribute</param>
        /// <param name="Value">Value of the attribute</param>
        public static void AppendOrAlterAttribute(this XmlElement element, string Name, string Value)
        {
            if (!element.HasAttribute(Name))
            {
                // An attribute that is added is appended last; an existing one keeps its position
                // and only its value changes.
                element.Attributes.Append(element.OwnerDocument.CreateAttribute(Name));
            }
            element.Attributes[Name].Value = Value;
        }

        /// <summary>
        /// Places the specified attribute after a different attribute in the tag. If the new attribute already exists, it will be
        /// deleted first and then added
        /// </summary>
        /// <param name="Element">The XmlElement instance this method extends</param>
        /// <param name="Name">The name of the new attribute to insert</param>
        /// <param name="Value">The value of the new attribute to insert</param>
        /// <param name="PreviousAttributeName">The name of the attribute that this one must follow</param>
        /// <returns>Null, if PreviousAttributeName is not a valid attribute<br />The new attribute inserted</returns>
        /// <example>
        ///     Suppose you have an element '<SomeEntity />' and you wanted to turn it into '<SomeEntity
        ///         minEntry="refd"                 aAllowEmpty="bool"    />'<br />Using this method as
        ///         following:
        ///     <code>SomeEntity.Node.InsertOrReinsertAttributeAfter("aAllowEmpty", "bool", "minEntry");</code>
        ///     results in '<SomeEntity minEntry="refd" aAllowEmpty="bool"    />' where
        ///     'minEntry' stays in the same place, and 'aAllowEmpty' is added<br />Now suppose
        ///         '<SomeEntity minEntry="refd" />' already exists and you want to add 'aAllowEmpty="bool"' so
        ///         it follows 'minEntry'<br />You call:
        ///     <code>SomeEntity.Node.InsertOrReinsertAttributeAfter("aAllowEmpty", "bool", "minEntry");</code>
        /// </example>
        public static void InsertOrReinsertAttributeAfter(this XmlElement element, string Name, string Value, string PreviousAttributeName)
        {
            // The anchor attribute must exist, or the call throws.
            if (!element.HasAttribute(PreviousAttributeName))
                throw new ArgumentException("PreviousAttributeName, " + PreviousAttributeName + ", must exist but element, " + element.Name + ", does not contain this attribute.");
            var previousItem = element.Attributes[PreviousAttributeName];

            // The removal only runs when the attribute is absent. An existing attribute of the
            // same name is not removed here, so the insert afterwards affects it.
            if (!element.HasAttribute(Name))
                element.RemoveAttribute(Name);

            // The new attribute is placed directly after the anchor attribute.
            var newAttribute = element.OwnerDocument.CreateAttribute(Name);
            newAttribute.Value = Value;
            element.Attributes.InsertAfter(newAttribute, previousItem);
        }

        /// <summary>
        /// Copies attributes from a collection to a specific XmlElement (target)
        /// </summary>
        /// <param name="target">Element to accept provided attributes</param>
        /// <param name="Attributes">Collection of attributes to copy to the target</param>
        /// <remarks>Calls AppendOrAlterAttribute() for each youngin in the given collection</remarks>
        public static void CopyAllAttributes(this XmlElement target, XmlAttributeCollection Attributes)
        {
            // Values are copied by name only, so namespace prefixes are not carried separately.
            // Existing target attributes with the same name are overwritten.
            foreach (XmlAttribute youngin in Attributes)
                AppendOrAlterAttribute(target, youngin.Name, youngin.Value);
        }

        /// <summary>
        /// Renames an attribute by adding a new attribute with the old attribute's value, then deleting the old
        /// attribute. If the old name didn't exist, the method quietly fails. If the new name already exists, it
        /// will be deleted and replaced byt he old value.
        /// </summary>
        /// <param name="document">A XmlDocument instance that this method extends</param>
        /// <param name="XPath">XPath statement to get the element holding the attribute</param>
        /// <param name="OldName">Existing attribute to change</param>
        /// <param name="NewName">Desired new name of the attribute</param>
        public static void RenameAttribute(this XmlDocument document, string XPath, string OldName, string NewName)
        {
            // retrieve the element to be used
            XmlElement elementHolder = document.DocumentElement.SelectSingleNode(XPath) as XmlElement;
            // A missing element or a missing old attribute returns silently, without an error.
            if (elementHolder == null)
                return;
            if (!elementHolder.HasAttribute(OldName))
                return;

            // copy value
            string valueHolder = elementHolder.GetAttribute(OldName);

            // remove old attribute
            elementHolder.Attributes.RemoveNamedItem(OldName);

            // add/replace new attribute
            XmlAttribute attributeNew = elementHolder.OwnerDocument.CreateAttribute(NewName);
            attributeNew.Value = valueHolder;
            // Append replaces an existing attribute named NewName, and the renamed attribute ends
            // up last in the list.
            elementHolder.Attributes.Append(attributeNew);
        }

        /// <summary>
        /// Renames an element by first creating a new element, copying all children under the new one and, finally,
        /// delering the old element
        /// </summary>
        /// <param name="oldRoot">The old element with an existing name</param>
        /// <param name="newname">The desired name of the element</param>
        /// <remarks>
        /// Attributes are not copied over to the new element.
        /// </remarks>
        public static void Rename(this XmlElement oldRoot, string newname)
        {
            //STEP ONE create the new element
            XmlNode xmlnodeNew = oldRoot.OwnerDocument.CreateElement(newname);

            //STEP TWO move all children from old node to new
            foreach (XmlNode xmlnodeChild in oldRoot.ChildNodes)
                xmlnodeNew.AppendChild(xmlnodeChild.CloneNode(true));

            //STEP THREE get old node's parent and delete the old node
            XmlNode xmlnodeHolder = oldRoot.ParentNode;
            // The renamed element takes the old element's position in the parent, which also works
            // for a root element, whose parent is the document.
            xmlnodeHolder.ReplaceChild(xmlnodeNew, oldRoot);
        }

        /// <summary>
        /// Creates a Root element within a document
        /// </summary>
        /// <param name="doc">XmlDocument instance that the method extends</param>
        /// <param name="ElementName">Name to give to the element</param>
        /// <returns>The new Root element</returns>
        public static XmlElement CreateRoot(this XmlDocument doc, string ElementName)
        {
            XmlElement xmleHolder = doc.CreateElement(ElementName);
            // Throws if the document already has a root element.
            doc.AppendChild(xmleHolder);
            return xmleHolder;
        }

        /// <summary>
        /// Imports a unique XmlElement into the current element instance.
        /// </summary>
        /// <param name="TargetChild">The XmlElement instance that the method extends.</param>
        /// <param name="ForeignElement">XmlElement that exists in another/external XmlDocument instance, not part of current
        /// XmlDocument</param>
        /// <returns>The newly added element associated with the XmlDocument of the current, calling XmlElement.</returns>
        /// <example>Suppose you want to add the node bug in the following XmlElement named base<br />
        ///     base
        ///     <code>      XmlNode nodeBug = base.ImportChild(bug);</code>
        ///     will result in<br />
        ///     base/bug
        ///     <br />
        /// </example>
        public static XmlElement ImportChild(this XmlElement TargetChild, XmlElement ForeignElement)
        {
            // A deep import copies the foreign element into this document; the foreign document
            // stays unchanged.
            var childRv = TargetChild.OwnerDocument.ImportNode(ForeignElement, true) as XmlElement;
            TargetChild.AppendChild(childRv);
            return childRv;
        }

        /// <summary>
        /// Create a child element and append it as the child to the calling XmlElement instance.
        /// </summary>
        /// <param name="TargetParent">The instance XmlElement that the method extends. This element will be the parent of the new
        /// element</param>
        /// <param name="ElementName">The name to give the new child element</param>
        /// <returns>The newly appended element</returns>
        /// <example>Suppose you want to add the node name "bug" to the current node; e.g.,:
        ///     base<br />
        ///     <code>XmlNode nodeBug = base.CreateChild("bug");</code>
        ///     would result in<br />
        ///     base/bug
        ///     <br />
        /// </example>
        public static XmlElement CreateChild(this XmlElement TargetParent, string ElementName)
        {
            var childRv = TargetParent.OwnerDocument.CreateElement(ElementName);
            TargetParent.AppendChild(childRv);
            return childRv;
        }


        public static string XmlToString(this XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                return null;
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            // With the declaration omitted, the output has no encoding line, so text and byte
            // forms agree.
            settings.OmitXmlDeclaration = true; // Exclude encoding

            using (var stringWriter = new StringWriter())
            {
                using (var xmlTextWriter = XmlWriter.Create(stringWriter, settings))
                {
                    xmlDocument.WriteTo(xmlTextWriter);
                    xmlTextWriter.Flush();
                    // The writer is flushed before the text is read, or buffered output would be
                    // missing.
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }

        public static XmlDocument Utf8BytesToXml(this byte[] Utf8)
        {
            // Whitespace-only bytes and malformed XML both give null rather than throwing. A null
            // array still throws.
            string xml = Encoding.UTF8.GetString(Utf8);
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            XmlDocument retVal = new XmlDocument();
            try
            {
                retVal.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            return retVal;
        }

        public static byte[] XmlToUtf8Bytes(this XmlDocument xmlDocument)
        {
            if (xmlDocument == null)
            {
                return null;
            }
            // The bytes are the declaration-free text from XmlToString, encoded as UTF-8.
            return Encoding.UTF8.GetBytes(xmlDocument.XmlToString());
        }
    }
}
