using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using Neo.Core;
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Support
{
    /// <summary>
    /// CDA telecoms (TEL): phones as tel: and e-mail addresses as mailto: values, and the HL7 telecom use of
    /// the product's phone types.
    /// </summary>
    public class TelecomHelper
    {
        private static readonly string[] hl7Uses = { "HP", "HV", "WP", "MC", "PG", "EC", "AS", "H", "TMP" };

        public IEnumerable<TEL> CreateTEL(IEnumerable<PhoneData> phones)
        {
            return (phones ?? Enumerable.Empty<PhoneData>()).Select(p => new TEL { use = p.Use, value = "tel:" + p.Number });
        }

        public IEnumerable<TEL> CreateTelecom(IEnumerable<PhoneData> phones, IEnumerable<EmailData> emails)
        {
            return CreateTEL(phones).Concat((emails ?? Enumerable.Empty<EmailData>()).Select(e => new TEL { value = "mailto:" + e.Address }));
        }

        /// <summary>
        /// The phone type's external id when it is an HL7 telecom use; otherwise from its name: home "HP",
        /// work/office/business "WP", cell/mobile "MC", pager "PG", emergency "EC", anything else null.
        /// </summary>
        public string MapFromDralanoPhoneType(ObjectContext objectContext, string phoneType)
        {
            if (string.IsNullOrEmpty(phoneType))
            {
                return null;
            }
            ListPhoneType listPhoneType = new ListPhoneTypeFactory(objectContext).FindFirst("Name = {0}", phoneType);
            if (listPhoneType != null && hl7Uses.Contains(listPhoneType.ExternalID))
            {
                return listPhoneType.ExternalID;
            }
            string name = phoneType.ToLowerInvariant();
            if (name.Contains("home")) return "HP";
            if (name.Contains("work") || name.Contains("office") || name.Contains("business")) return "WP";
            if (name.Contains("cell") || name.Contains("mobile")) return "MC";
            if (name.Contains("pager")) return "PG";
            if (name.Contains("emergency")) return "EC";
            return null;
        }
    }
}
