/*
 * Keeps the signed-in user's settings as one XML document rooted at CurrentUser and reads typed
 * values out of it. The protected loaders each append one child element under the node they are
 * given. The public getters query fixed paths and turn text into T through ConvertValue, falling
 * back to a default when the node, the attribute or the text is missing. Settings reads and writes
 * share the loading lock, and the lazily created ObjectContext belongs to this object and is
 * released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyviRix.Framework.Xml;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>
    /// The signed-in user's settings document (CurrentUser: the licence, Properties, the lists, PracticeSettings,
    /// RequiredFields and Settings) and the loaders that build it; a subclass reads the user and fills it in Init.
    /// </summary>
    public abstract class CurrentUserBase : ICurrentUserBase
    {
        /// <summary>
        /// GetSetting and SetSetting take this lock, so a read never sees a settings element while
        /// it is being created; subclasses can take the same lock.
        /// </summary>
        protected object loading = new object();
        /// <summary>
        /// Null until a subclass assigns it. While it is null the getters return defaults, but
        /// SetSetting, GetSettingElement and the loaders need it to be set.
        /// </summary>
        protected PartialThreadSafeXmlDocument document;
        private ObjectContext context;

        public XmlDocument Xml { get { return document; } }
        /// <summary>
        /// Created on first use; Dispose releases only this lazily created context, not a context
        /// supplied by an override.
        /// </summary>
        public virtual ObjectContext Context { get { return context ?? (context = new ObjectContext()); } }

        /// <summary>
        /// CurrentUserUid and PersonUid both read the same PersonUid property, so they always
        /// agree.
        /// </summary>
        public Guid CurrentUserUid { get { return GetProperty<Guid>("PersonUid"); } }
        public Guid PersonUid { get { return GetProperty<Guid>("PersonUid"); } }
        public string CustomerNumber { get { return GetLicenseAttribute("CustomerNumber"); } }
        /// <summary>
        /// True only for the exact text "1"; "true" or a missing node gives false.
        /// </summary>
        public bool IsProvider { get { return GetProperty<string>("IsProvider") == "1"; } }
        public Guid UserSettingUid { get { return GetProperty<Guid>("UserSettingUid"); } }
        public Guid PrintSetUid { get { return GetSetting("PrintSet", "PrintSetUid", Guid.Empty); } }
        /// <summary>
        /// Guid.Empty, which also results from a missing or unparsable node, is mapped to null.
        /// </summary>
        public Guid? KdbConfigurationUid { get { Guid uid = GetProperty<Guid>("KdbConfigurationUid"); return uid == Guid.Empty ? (Guid?)null : uid; } }
        public Guid ARBatchUid { get { return GetSetting("ARBatch", "ARBatchUid", Guid.Empty); } }
        public string ARBatchName { get { return GetSetting("ARBatch", "Name", string.Empty); } }
        public bool ARBatchRequired { get { return GetPracticeSetting<bool>("ARBatchRequired"); } }

        public abstract bool Init(Guid userUid, out string msg);

        public virtual void Dispose()
        {
            context?.Dispose();
        }

        /// <summary>The text of CurrentUser/Properties/name converted to T; default when missing.</summary>
        public T GetProperty<T>(string name)
        {
            XmlNode node = document?.SelectSingleNode("./CurrentUser/Properties/" + name);
            // default(T) is the fallback here too, so an unparsable Guid also comes back as
            // Guid.Empty.
            return node == null ? default(T) : ConvertValue(node.InnerText, default(T));
        }

        public T GetSetting<T>(SettingType settingType, string name, T defaultValue = default(T))
        {
            // The enum member's name becomes the element name under CurrentUser/Settings.
            return GetSetting(GetSettingType(settingType), name, defaultValue);
        }

        /// <summary>The attribute name of the stored setting element CurrentUser/Settings/settingType.</summary>
        public T GetSetting<T>(string settingType, string name, T defaultValue = default(T))
        {
            lock (loading)
            {
                XmlElement setting = document?.SelectSingleNode("./CurrentUser/Settings/" + settingType) as XmlElement;
                // An attribute that is present but empty also yields defaultValue, through
                // ConvertValue.
                return setting == null || !setting.HasAttribute(name) ? defaultValue : ConvertValue(setting.GetAttribute(name), defaultValue);
            }
        }

        public void SetSetting<T>(SettingType settingType, string name, T value)
        {
            SetSetting(GetSettingType(settingType), name, value);
        }

        /// <summary>Stores the value as the attribute name of CurrentUser/Settings/settingType.</summary>
        public void SetSetting<T>(string settingType, string name, T value)
        {
            lock (loading)
            {
                // The Settings and setting elements are created as needed. Values are written in
                // the invariant culture, so a decimal 1.5 is stored as "1.5" under any thread
                // culture, and a bool becomes "True", which ConvertValue reads back through its
                // case-insensitive "true" check.
                GetSettingElement(settingType).SetAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The attribute name of CurrentUser/Properties/OtherSettings.</summary>
        public T GetOtherSettings<T>(string name, T defaultValue = default(T))
        {
            XmlElement other = document?.SelectSingleNode("./CurrentUser/Properties/OtherSettings") as XmlElement;
            return other == null || !other.HasAttribute(name) ? defaultValue : ConvertValue(other.GetAttribute(name), defaultValue);
        }

        public T GetOtherSettings<T>(OtherSettings.Setting<T> setting)
        {
            return GetOtherSettings(setting.Name, setting.DefaultValue);
        }

        /// <summary>The attribute name of CurrentUser/PracticeSettings.</summary>
        public T GetPracticeSetting<T>(string name)
        {
            XmlElement practice = document?.SelectSingleNode("./CurrentUser/PracticeSettings") as XmlElement;
            // There is no caller default here: a missing attribute gives default(T), so
            // ARBatchRequired is false when it is absent.
            return practice == null || !practice.HasAttribute(name) ? default(T) : ConvertValue(practice.GetAttribute(name), default(T));
        }

        /// <summary>The child elements of CurrentUser/path.</summary>
        public IEnumerable<XElement> GetItems(string path)
        {
            // A path with no matches gives an empty node list; null comes only when no document is
            // loaded.
            XmlNodeList nodes = document?.SelectNodes("./CurrentUser/" + path + "/*");
            if (nodes == null)
            {
                return Enumerable.Empty<XElement>();
            }
            // Each node is parsed again into a detached XElement and collected with ToList, so
            // callers get a snapshot that later changes to the document do not affect.
            return nodes.Cast<XmlNode>().Select(x => XElement.Parse(x.OuterXml)).ToList();
        }

        public IEnumerable<ClinicalNoteTypeSetting> GetClinicalNoteTypes()
        {
            // Missing attributes fall back to defaults: Uid to Guid.Empty, DisplayOrder to 0 and
            // IncludeInCreate to false, while Name stays null.
            return GetItems("clinicalnotetypes").Select(x => new ClinicalNoteTypeSetting
            {
                Uid = ConvertValue((string)x.Attribute("Uid"), Guid.Empty),
                Name = (string)x.Attribute("Name"),
                DisplayOrder = ConvertValue((string)x.Attribute("DisplayOrder"), 0),
                IncludeInCreate = ConvertValue((string)x.Attribute("IncludeInCreate"), false),
            });
        }

        public bool HasLicense(string productCode)
        {
            // Any positive Count counts as licensed; a missing asset or a negative count does not.
            return GetLicenseCount(productCode) > 0;
        }

        /// <summary>The Count of the licence's Asset named productCode; 0 when absent or negative.</summary>
        public int GetLicenseCount(string productCode)
        {
            XmlElement asset = document?.SelectSingleNode("./CurrentUser/License/Asset[@Name=\"" + productCode + "\"]") as XmlElement;
            // A missing Count is read with a default of 0, and a negative count is clamped.
            // Example: Count="-1" gives 0, and Count="5" gives 5.
            int count = asset == null ? 0 : XmlUtil.GetAttributeValue<int>(asset, "Count", 0);
            return count >= 0 ? count : 0;
        }

        /// <summary>The UsageEndDate of the licence's Asset named productCode; DateTime.MinValue (no end date) when absent.</summary>
        public DateTime GetUsageEndDate(string productCode)
        {
            XmlElement asset = document?.SelectSingleNode("./CurrentUser/License/Asset[@Name=\"" + productCode + "\"]") as XmlElement;
            return asset == null ? DateTime.MinValue : XmlUtil.GetAttributeValue(asset, "UsageEndDate", DateTime.MinValue);
        }

        public ARBatch GetAutoAssignedBatchForNewSuperbillProcedure(ObjectContext objectContext, FinancialCenter financialCenter)
        {
            bool didCreateBatch = false;
            // Passes the user's Uid and the stored ARBatchUid; whether a batch was created is not
            // reported to the caller.
            return SuperbillProcedure.GetAutoAssignedBatchForNewSuperbillProcedure(objectContext, CurrentUserUid, ARBatchUid, financialCenter, ref didCreateBatch, true);
        }

        protected string GetSettingType(SettingType settingType)
        {
            return settingType.ToString();
        }

        /// <summary>CurrentUser/Settings/settingType, created when missing.</summary>
        protected XmlElement GetSettingElement(string settingType)
        {
            // Settings is appended to the document element when it is missing, so the path that
            // GetSetting reads exists afterwards.
            XmlElement settings = (XmlElement)document.SelectSingleNode("./CurrentUser/Settings");
            if (settings == null)
            {
                settings = document.CreateElement("Settings");
                document.DocumentElement.AppendChild(settings);
            }
            // settingType serves both as an XPath step and as an element name, so it must be a
            // valid XML name for CreateElement.
            XmlElement setting = settings.SelectSingleNode(settingType) as XmlElement;
            if (setting == null)
            {
                setting = document.CreateElement(settingType);
                settings.AppendChild(setting);
            }
            return setting;
        }

        /// <summary>Adds the element propertyName holding the value of that column; colours are written as their ARGB number.</summary>
        protected void AddProperty(XmlElement propertiesNode, IEntityObject entity, string propertyName, bool isColor = false)
        {
            // A null entity adds nothing, so the element is absent and GetProperty returns
            // default(T) for it.
            if (entity == null)
            {
                return;
            }
            object value = entity.GetProperty(propertyName);
            XmlElement element = document.CreateElement(propertyName);
            // Null or DBNull still adds the element, but empty, and ConvertValue reads that as the
            // default.
            if (value != null && value != DBNull.Value)
            {
                // Colour text such as "#FF0000" goes through ColorTranslator.FromHtml and is
                // stored as its ARGB integer, here -65536; a value that is already an int is
                // stored unchanged.
                element.InnerText = isColor && !(value is int) ? Convert.ToString(System.Drawing.ColorTranslator.FromHtml(Convert.ToString(value)).ToArgb(), CultureInfo.InvariantCulture)
                                                                : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            propertiesNode.AppendChild(element);
        }

        /// <summary>Adds CurrentUser/name with Uid and Active of the add-in, when the add-in exists.</summary>
        protected void SetAddIn(ObjectContext objectContext, string name, XmlElement node, Guid addInUid)
        {
            // The element is written even when the add-in row is not found; Active is then "0",
            // the same as for an inactive add-in.
            ListAddIn addIn = new ListAddInFactory(objectContext).FindObject(addInUid);
            XmlElement element = document.CreateElement(name);
            element.SetAttribute("Uid", addInUid.ToString());
            element.SetAttribute("Active", addIn != null && !addIn.Inactive ? "1" : "0");
            node.AppendChild(element);
        }

        /// <summary>
        /// Adds CurrentUser/name with one item per stored item whose row of the type is found: Uid, Name and DisplayOrder,
        /// then the setter's own attributes (an item the setter refuses is left out). With activeOnly inactive rows are left out.
        /// </summary>
        protected void AddGenericItem(ObjectContext objectContext, XmlElement node, XmlElement source, string name, Type type,
            Func<XmlElement, IListGeneric, XmlElement, bool> setter, bool activeOnly = true)
        {
            XmlElement list = document.CreateElement(name);
            node.AppendChild(list);
            // The list element is appended before the null check, so a missing source still leaves
            // an empty list for readers.
            if (source == null)
            {
                return;
            }
            int order = 0;
            foreach (XmlElement item in source.SelectNodes("item").Cast<XmlNode>().OfType<XmlElement>())
            {
                Guid uid = XmlUtil.GetAttributeValue<Guid>(item, "Uid", Guid.Empty);
                // Items with no Uid, or whose row of that type is not found in the context, are
                // skipped.
                IEntityObject row = uid == Guid.Empty ? null : objectContext.GetObject(type, uid);
                if (row == null)
                {
                    continue;
                }
                IListGeneric generic = row as IListGeneric;
                if (activeOnly && generic != null && generic.Inactive)
                {
                    continue;
                }
                XmlElement element = document.CreateElement("item");
                element.SetAttribute("Uid", uid.ToString());
                // A Name stored on the item wins over the row's current name.
                element.SetAttribute("Name", item.HasAttribute("Name") ? item.GetAttribute("Name") : generic?.Name);
                // A stored DisplayOrder is kept; otherwise the counter supplies one. Skipped and
                // inactive rows do not advance the counter. Example: rows A, inactive B and C with
                // no stored order get 0 and 1. The counter does advance before the setter runs, so
                // an item the setter refuses still uses up a number.
                element.SetAttribute("DisplayOrder", XmlUtil.GetAttributeValue<int>(item, "DisplayOrder", order).ToString(CultureInfo.InvariantCulture));
                order++;
                // The setter can add attributes to element, and it leaves the item out by
                // returning false.
                if (setter != null && !setter(item, generic, element))
                {
                    continue;
                }
                list.AppendChild(element);
            }
        }

        /// <summary>Adds CurrentUser/name with a copy of each stored item; with activeOnly items marked Inactive="1" are left out.</summary>
        protected void AddXmlListItem(ObjectContext objectContext, XmlElement node, XmlElement source, string name, bool activeOnly = true)
        {
            XmlElement list = document.CreateElement(name);
            node.AppendChild(list);
            if (source == null)
            {
                return;
            }
            foreach (XmlElement item in source.SelectNodes("item").Cast<XmlNode>().OfType<XmlElement>())
            {
                // Only the exact text "1" counts as inactive.
                if (activeOnly && item.GetAttribute("Inactive") == "1")
                {
                    continue;
                }
                // A deep ImportNode is needed because the source belongs to another document; the
                // item is copied whole, with its children.
                list.AppendChild(document.ImportNode(item, true));
            }
        }

        /// <summary>The clinical note type's IncludeInCreate goes with its item.</summary>
        protected bool SetClinicalNoteType(XmlElement item, IListGeneric generic, XmlElement element)
        {
            // A missing IncludeInCreate defaults to "1" here, whereas GetClinicalNoteTypes reads a
            // missing attribute as false.
            element.SetAttribute("IncludeInCreate", item.HasAttribute("IncludeInCreate") ? item.GetAttribute("IncludeInCreate") : "1");
            return true;
        }

        /// <summary>Adds CurrentUser/PracticeSettings with every column of the practice settings row as an attribute.</summary>
        protected void LoadPracticeSettings(XmlElement node, ObjectContext objectContext)
        {
            XmlElement element = document.CreateElement("PracticeSettings");
            node.AppendChild(element);
            PracticeSettings settings = PracticeSettings.GetPracticeSettings(objectContext, false);
            if (settings == null)
            {
                return;
            }
            // Each non-null column becomes an attribute named after the column, in the invariant
            // culture, for GetPracticeSetting to read by column name; DBNull columns are left out
            // and so read as default(T).
            foreach (System.Data.DataColumn column in settings.Row.Table.Columns)
            {
                object value = settings.Row[column];
                if (value != DBNull.Value)
                {
                    element.SetAttribute(column.ColumnName, Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>Adds CurrentUser/fndconfigurations from the user setting's stored configurations.</summary>
        protected void LoadFndConfigurations(XmlElement node, ObjectContext objectContext)
        {
            // Depends on Properties/UserSettingUid already being in the document, so Properties
            // must be loaded before this runs.
            Guid userSettingUid = GetProperty<Guid>("UserSettingUid");
            ListUserSetting setting = userSettingUid == Guid.Empty ? null : new ListUserSettingFactory(objectContext).FindObject(userSettingUid);
            XmlElement source = null;
            // The column check lets this run against a schema without FndConfigurations, which
            // gives an empty list.
            if (setting != null && setting.EntityMap.HasColumn("FndConfigurations"))
            {
                string xml = setting.GetProperty<string>("FndConfigurations");
                if (!string.IsNullOrEmpty(xml))
                {
                    XmlDocument stored = new XmlDocument();
                    stored.LoadXml(xml);
                    source = stored.DocumentElement;
                }
            }
            // With activeOnly false, every stored item is copied, including items marked Inactive.
            AddXmlListItem(objectContext, node, source, "fndconfigurations", false);
        }

        /// <summary>Adds CurrentUser/ProviderSignature with the provider's signature rows (Uid and Name).</summary>
        protected void LoadProviderSignature(Provider provider, XmlElement node, ObjectContext objectContext)
        {
            XmlElement element = document.CreateElement("ProviderSignature");
            // The ProviderUid attribute holds the provider's PersonUid.
            element.SetAttribute("ProviderUid", provider.PersonUid.ToString());
            node.AppendChild(element);
            foreach (ProviderSignature signature in new Neo.Framework.ObjectFactory<ProviderSignature>(objectContext).Find("ProviderUid = {0}", provider.PersonUid))
            {
                XmlElement item = document.CreateElement("item");
                // Each signature item carries only its Uid.
                item.SetAttribute("Uid", signature.ProviderSignatureUid.ToString());
                element.AppendChild(item);
            }
        }

        /// <summary>Adds CurrentUser/RequiredFields with the RequiredFields product parameter.</summary>
        protected void LoadRequiredFields(ObjectContext objectContext)
        {
            XmlElement element = document.CreateElement("RequiredFields");
            document.DocumentElement.AppendChild(element);
            // A missing parameter row or an empty XMLValue leaves RequiredFields empty. The
            // element is appended straight to the document element rather than to a given node,
            // and the stored root element is imported as its single child.
            string xml = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", "RequiredFields")?.XMLValue;
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument stored = new XmlDocument();
                stored.LoadXml(xml);
                element.AppendChild(document.ImportNode(stored.DocumentElement, true));
            }
        }

        /// <summary>Writes the desktop add-in list back to the user setting row.</summary>
        protected void SaveDesktopData(ObjectContext objectContext)
        {
            // Nothing is written when the desktopaddins list was never loaded or there is no user
            // setting Uid.
            XmlElement addIns = document.SelectSingleNode("./CurrentUser/desktopaddins") as XmlElement;
            Guid userSettingUid = GetProperty<Guid>("UserSettingUid");
            if (addIns == null || userSettingUid == Guid.Empty)
            {
                return;
            }
            ListUserSetting setting = new ListUserSettingFactory(objectContext).FindObject(userSettingUid);
            if (setting != null)
            {
                // The children are wrapped in an items root so the stored value is a single XML
                // element; the change is made only on the row in objectContext, and no save call
                // is made here.
                setting.SetProperty("DesktopAddIns", "<items>" + addIns.InnerXml + "</items>");
            }
        }

        private string GetLicenseAttribute(string name)
        {
            XmlElement license = document?.SelectSingleNode("./CurrentUser/License") as XmlElement;
            // Null when the document or the License element is missing; an absent attribute gives
            // an empty string.
            return license?.GetAttribute(name);
        }

        private static T ConvertValue<T>(string text, T defaultValue)
        {
            // Null or empty text gives defaultValue for every T.
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            // Nullable targets convert through their underlying type, so Guid? and int? parse like
            // Guid and int.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(Guid))
            {
                Guid guid;
                // An unparsable Guid gives defaultValue instead of throwing.
                return Guid.TryParse(text, out guid) ? (T)(object)guid : defaultValue;
            }
            if (type == typeof(bool))
            {
                // Only "1" or "true", in any letter case, is true; "0", "yes" or any other text is
                // false and never the default.
                return (T)(object)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase));
            }
            if (type.IsEnum)
            {
                // Enum names match case-insensitively and numeric text also parses; an unknown
                // name throws.
                return (T)Enum.Parse(type, text, true);
            }
            // Every other type goes through Convert.ChangeType in the invariant culture, so "1.5"
            // parses as 1.5 for a double, and text that does not fit the type throws instead of
            // falling back.
            return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
