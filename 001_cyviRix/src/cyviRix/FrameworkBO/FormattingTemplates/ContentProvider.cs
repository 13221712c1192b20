/*
 * Builds, for each data formatter, an XML catalogue of the fields it defines plus a separate set
 * of template fields recorded for a document. GetOrAdd finds a provider in a list by name, or
 * loads the formatter record, creates a provider, and appends it to the list. It then copies the
 * formatter's Field elements into that provider under an element named after the formatter. Each
 * CalledDataFormatter child is followed: the nested formatter gets its own provider, and its
 * fields are also copied into the parent with the given prefix. AddTemplateField then adds Field
 * elements to the template set unless a matching one is already there; both trees are mutated in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Org.BouncyCastle.Security;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// This class contains the field definitions (deduced from a specific DataFormatter's fieldDefinition tag)
    /// that a dataFormatter allows to be taggable in a document. 
    /// </summary>
    [Serializable]
    public class ContentProvider
    {
        private string name;
        private string contentSourceAssemblyQualifiedName;
        private string rootObjectType;
        private Guid dataFormatterUid;
        /// <summary>
        /// Root "fieldDefinition" element holding one child per formatter (the provider's own plus
        /// any nested ones), each containing that formatter's Field elements.
        /// </summary>
        private XElement contentProviderFieldDefinition;
        /// <summary>
        /// Root "Fields" element collecting the fields recorded through AddTemplateField.
        /// </summary>
        private XElement templateFields;

        /// <summary>
        /// Element name used both to read source field definitions and to create template fields.
        /// </summary>
        private readonly string Field = "Field";

        #region CONSTRUCTOR

        public ContentProvider(string name, Guid dataFormatterUid
            , string contentSourceAssemblyQualifiedName, string rootObjectType)
        {
            this.name = name;
            this.dataFormatterUid = dataFormatterUid;
            this.contentSourceAssemblyQualifiedName = contentSourceAssemblyQualifiedName;
            this.rootObjectType = rootObjectType;
            this.templateFields = new XElement("Fields");
            this.contentProviderFieldDefinition = new XElement("fieldDefinition");
        }

        #endregion

        #region METHODS
        
        public void AddFieldDefinitions(string name, string prefix, XElement fieldDefinitions)
        {
            // Formatter names can contain characters not allowed in XML element names, so they are
            // encoded first, e.g. "My List" becomes "My_x0020_List".
            string encodedName = XmlConvert.EncodeName(name);
            XElement newRootFieldDefinitions = new XElement(encodedName);
            // Check if the field already has a prefix (indicates nested data formatter/sql query)
            if (!string.IsNullOrEmpty(prefix))
                newRootFieldDefinitions.SetAttributeValue("Prefix", prefix);
            this.contentProviderFieldDefinition.Add(newRootFieldDefinitions);

            // The Name attribute is changed on the source element before it is added, so the
            // caller's XML is altered as well; e.g. prefix "Ord." and Name "Total" give
            // "Ord.Total".
            foreach (XElement fieldDefinition in fieldDefinitions.Elements(Field))
            {
                // Append the prefix to the existing prefix
                if (!string.IsNullOrEmpty(prefix))
                    fieldDefinition.SetAttributeValue("Name", prefix + XUtil.GetAttributeValue(fieldDefinition, "Name"));
                newRootFieldDefinitions.Add(fieldDefinition);
            }
        }


        /// <summary>
        /// Add template field to document template of type list of KeyValuePair{'Name',FieldName}, KeyValuePair{'DynamicId',dynamicId}
        /// </summary>
        /// <param name="attributes"> </param>
        public void AddTemplateField(IEnumerable<KeyValuePair<string, string>> attributes)
        {
            // Materialises the sequence once, because it is searched several times below.
            var kvparray = attributes as KeyValuePair<string, string>[] ?? attributes.ToArray();
            // A missing key yields a default pair whose Value is null, so an entry without a Name
            // is ignored.
            string fieldName = kvparray.FirstOrDefault(x => x.Key == ContentSourceFormatterBase.Name).Value;
            if (string.IsNullOrEmpty(fieldName))
                return;
            string dynamicId = kvparray.FirstOrDefault(x => x.Key == ContentSourceFormatterBase.DynamicId).Value;

            List<XElement> existingField = templateFields.GetElementsWithAttribute(ContentSourceFormatterBase.Name, fieldName).ToList();

            if (!string.IsNullOrEmpty(dynamicId))
            {
                // With a DynamicId, only a field with the same name and id counts as existing;
                // without one, any field with that name blocks the add.
                existingField = existingField.Where(x => x.GetAttributeValue<string>(ContentSourceFormatterBase.DynamicId, null) == dynamicId).ToList();
            }
            if (existingField.Any())
                return;

            // The Select is an identity projection; the next line searches the Field children of
            // every per-formatter element.
            var fieldDefinitions = contentProviderFieldDefinition.Elements().Select(efieldDefinitions => efieldDefinitions);
            XElement field = fieldDefinitions.Elements(Field).Where(fd => XUtil.GetAttributeValue(fd, ContentSourceFormatterBase.Name) == fieldName
                && XUtil.GetAttributeValue(fd, ContentSourceFormatterBase.DynamicId) == dynamicId).FirstOrDefault();

            if (field != null)
                return;
            // The element is attached before its attributes are set; later changes still show in
            // the tree because it is the same instance.
            field = new XElement("Field");
            templateFields.Add(field);
            string additionalAttributesValue = kvparray.FirstOrDefault(x => x.Key == ContentSourceFormatterBase.AdditionalAttributes).Value;
            // Because ?? binds tighter than ?:, a missing value gives an empty list; e.g.
            // "Format,Width" becomes [Format, Width], then DynamicId and Name are appended.
            var attributeList = additionalAttributesValue != null ? additionalAttributesValue.Split(',').ToList() : null ?? new List<string>();
            attributeList.Add(ContentSourceFormatterBase.DynamicId);
            attributeList.Add(ContentSourceFormatterBase.Name);
            // Removes duplicates when the additional attributes already name DynamicId or Name.
            attributeList = attributeList.Distinct().ToList();
            attributeList.ForEach(attributeName =>
            {
                string value = kvparray.FirstOrDefault(x => x.Key == attributeName).Value;
                // Keys that are absent or empty leave the attribute unset.
                if (!string.IsNullOrEmpty(value))
                    field.SetAttributeValue(attributeName, value);
            });
        }
        #endregion


        #region PROPERTIES

        public string Name
        {
            get { return this.name; }
        }

        public string RootObjectType
        {
            get { return this.rootObjectType; }
        }

        public Guid DataFormatterUid
        {
            get { return this.dataFormatterUid; }
        }

        public string ContentSourceAssemblyQualifiedName
        {
            get { return this.contentSourceAssemblyQualifiedName; }
        }

        public XElement ContentProviderFieldDefinition
        {
            get { return this.contentProviderFieldDefinition; }
        }


        public XElement TemplateFields
        {
            get { return this.templateFields; }
        }


        #endregion
    }


    public static class ContentProviderExtension
    {
        /// <summary>
        /// Get the Content provider by name if found in the list, otherwise create a new one
        /// </summary>
        /// <param name="contentProviders"></param>
        /// <param name="name"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static ContentProvider GetOrAdd(this List<ContentProvider> contentProviders, string name, ObjectContext context)
        {
            // Providers are matched by Name, first match wins.
            ContentProvider contentProvider = contentProviders.FirstOrDefault(cf => cf.Name == name);

            if (contentProvider != null) return contentProvider;
            // Looked up by name in the data formatter table; an unknown name throws below.
            var dataFormatter = new ListDataFormatterFactory(context).FindFirst("Name={0}", name);
            if (dataFormatter == null)
                throw new InvalidParameterException(name + " could not be found in ListDataFormatter");
            contentProvider = new ContentProvider(dataFormatter.Name, dataFormatter.DataFormatterUid
                                                        , dataFormatter.ContentSourceAssemblyQualifiedName
                                                        , dataFormatter.RootObjectType
                );
            // Added to the list before nested formatters are processed, so a formatter chain that
            // refers back to an earlier one finds it at the lookup above instead of recursing
            // again.
            contentProviders.Add(contentProvider);
            // FieldDefinition holds the formatter's field definitions as an XML string.
            XElement fd = XElement.Parse(dataFormatter.FieldDefinition);
            contentProvider.AddFieldDefinitions(dataFormatter.Name, null, fd);
            // fetch any nested fields
            IEnumerable<XElement> prefixedFieldDefinitions = fd.Elements("CalledDataFormatter");
            foreach (XElement prefixedFieldDefinition in prefixedFieldDefinitions)
            {
                // Falls back to Guid.Empty when the element has no Uid attribute.
                Guid uid = prefixedFieldDefinition.GetAttributeValue<Guid>("Uid", default(Guid));
                string prefix = XUtil.GetAttributeValue(prefixedFieldDefinition, "Prefix");
                dataFormatter = context.GetObjectFromTable<ListDataFormatter>(uid);
                // Gives the nested formatter its own provider in the list; the returned instance
                // is not needed here.
                GetOrAdd(contentProviders, dataFormatter.Name, context);
                // Reassigning fd does not affect the loop, which still enumerates the
                // CalledDataFormatter elements of the outer definition.
                fd = XElement.Parse(dataFormatter.FieldDefinition);
                // Only one level of nesting is copied into this provider; deeper nested formatters
                // appear in their own providers.
                contentProvider.AddFieldDefinitions(dataFormatter.Name, prefix, fd);
            }
            return contentProvider;
        }
    }
}
