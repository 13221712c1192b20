using System;
using System.Linq;
using System.Xml;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Provider : ProviderBase
    {
        /// <summary>The &lt;prescriber&gt; node of an outgoing eRx message for the service site.</summary>
        public XmlElement CreateProviderERxNode(XmlDocument doc, ListServiceSite serviceSite)
        {
            return CreateERxNode(doc, "prescriber", serviceSite == null ? Guid.Empty : serviceSite.ServiceSiteUid);
        }

        /// <summary>The &lt;supervisor&gt; node of the provider's first supervisor; null when there is none.</summary>
        public XmlNode CreateSupervisorERxNode(XmlDocument doc, ListServiceSite serviceSite)
        {
            RelProviderSupervisor rel = RelProviderSupervisorProvider.FirstOrDefault();
            return rel == null ? null : CreateSupervisorERxNode(doc, rel.SupervisorUid, serviceSite);
        }

        /// <summary>The &lt;supervisor&gt; node of the given provider; null when it is not found.</summary>
        public XmlNode CreateSupervisorERxNode(XmlDocument doc, Guid supervisorUid, ListServiceSite serviceSite)
        {
            Provider supervisor = new ProviderFactory(Context).FindObject(supervisorUid);
            return supervisor == null ? null : supervisor.CreateERxNode(doc, "supervisor", serviceSite == null ? Guid.Empty : serviceSite.ServiceSiteUid);
        }

        /// <summary>Name and identifiers of the provider; SPI from the provider's directory entry for the site.</summary>
        XmlElement CreateERxNode(XmlDocument doc, string name, Guid serviceSiteUid)
        {
            ProviderDirectory directory = ProviderDirectory.GetProviderDirectory(this, serviceSiteUid);
            XmlElement node = doc.CreateElement(name);
            node.SetAttribute("uid", ProviderUid.ToString());
            node.SetAttribute("lastName", Person.LastName);
            node.SetAttribute("firstName", Person.FirstName);
            node.SetAttribute("middleName", Person.MiddleName);
            node.SetAttribute("prefix", Person.Prefix);
            node.SetAttribute("suffix", Person.Suffix);
            node.SetAttribute("SPI", directory == null ? SPI : directory.SPI);
            node.SetAttribute("NPI", NPI);
            node.SetAttribute("DEA", DEA);
            node.SetAttribute("UPIN", UPIN);
            if (serviceSiteUid != Guid.Empty)
                node.SetAttribute("serviceSiteUid", serviceSiteUid.ToString());
            return node;
        }
    }

    public class ProviderFactory : ObjectFactory<Provider>
    {
        public ProviderFactory(ObjectContext context) : base(context) { }
    }
}
