using System;
using System.Collections;
using System.Xml;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace FrameworkBO.Util
{
    /// <summary>
    /// Knowledge-base rows as one clinic center and one provider see them: the clinic center's override of a row,
    /// with the provider's override laid over it.
    /// </summary>
    public static class KdbUtilities
    {
        /// <summary>
        /// The clinic center's override merged with the provider's (the provider's attributes win); null when neither has one.
        /// </summary>
        public static IKdbOverride GetMergedKdbOverride(IKdb kdb, Guid clinicCenterUid, Guid providerUid)
        {
            IKdbOverride clinicCenterOverride = clinicCenterUid != Guid.Empty ? kdb.GetClinicCenterKdbHide(clinicCenterUid, false) : null;
            IKdbOverride providerOverride = providerUid != Guid.Empty ? kdb.GetProviderKdbHide(providerUid, false) : null;
            if (clinicCenterOverride == null || providerOverride == null)
            {
                return providerOverride ?? clinicCenterOverride;
            }

            var merged = (XmlElement)clinicCenterOverride.Element.CloneNode(true);
            foreach (XmlAttribute attribute in providerOverride.Element.Attributes)
            {
                merged.SetAttribute(attribute.Name, attribute.Value);
            }
            return new MergedKdbOverride(merged);
        }

        /// <summary>The display order of a row for the clinic center and provider: the override's DisplayOrder, else the row's own.</summary>
        private static int GetDisplayOrder(IEntityObject entity, Guid clinicCenterUid, Guid providerUid)
        {
            var kdb = entity as IKdb;
            var kdbOverride = kdb != null ? GetMergedKdbOverride(kdb, clinicCenterUid, providerUid) : null;
            int displayOrder;
            if (kdbOverride != null && int.TryParse(kdbOverride.Element.GetAttribute("DisplayOrder"), out displayOrder))
            {
                return displayOrder;
            }
            return entity.EntityMap.HasColumn("DisplayOrder") ? Convert.ToInt32(entity.GetProperty("DisplayOrder")) : 0;
        }

        private class MergedKdbOverride : IKdbOverride
        {
            public MergedKdbOverride(XmlElement element) { Element = element; }

            public XmlElement Element { get; private set; }
        }

        /// <summary>Orders knowledge-base rows by their display order for one clinic center and provider.</summary>
        public class Comparer : IComparer
        {
            private readonly Guid clinicCenterUid;
            private readonly Guid providerUid;

            public Comparer(Guid clinicCenterUid, Guid providerUid)
            {
                this.clinicCenterUid = clinicCenterUid;
                this.providerUid = providerUid;
            }

            public int Compare(object x, object y)
            {
                return GetDisplayOrder((IEntityObject)x, clinicCenterUid, providerUid).CompareTo(GetDisplayOrder((IEntityObject)y, clinicCenterUid, providerUid));
            }
        }
    }
}
