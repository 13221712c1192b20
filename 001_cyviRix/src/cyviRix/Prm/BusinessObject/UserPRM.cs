using System;
using Neo.Core;
using Neo.Framework;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    public class UserPRM : UserPRMBase
    {
        XmlDocument settingsXml;

        /// <summary>The Settings XML as a document (parsed on first use; written back by SaveSettingsXml).</summary>
        public XmlDocument SettingsXml
        {
            get
            {
                if (settingsXml == null && !string.IsNullOrEmpty(Settings))
                {
                    settingsXml = new XmlDocument();
                    settingsXml.LoadXml(Settings);
                }
                return settingsXml;
            }
            set { settingsXml = value; }
        }

        public void SaveSettingsXml()
        {
            Settings = SettingsXml?.OuterXml;
        }

        /// <summary>The first element of the name in the user's settings, or null.</summary>
        public XmlElement GetSettingElement(string name)
        {
            return SettingsXml?.SelectSingleNode("//" + name) as XmlElement;
        }

        /// <summary>Whether the user (a person) is a provider; <paramref name="provider"/> gets the provider.</summary>
        public static bool IsProvider(ObjectContext context, Guid userUid, out Provider provider)
        {
            provider = new ProviderFactory(context).FindFirst("PersonUid = {0}", userUid);
            return provider != null;
        }

        public static bool IsProvider(ObjectContext context, Guid userUid)
        {
            Provider provider;
            return IsProvider(context, userUid, out provider);
        }

        public bool IsProvider(out Provider provider)
        {
            return IsProvider(Context, PersonUid, out provider);
        }
    }

    public class UserPRMFactory : ObjectFactory<UserPRM>
    {
        public UserPRMFactory(ObjectContext context) : base(context) { }
    }
}
