/*
 * Exposes the columns of an integration partner row through the entity's GetValue/SetValue, and
 * answers which licence product code a partner needs. The static TryGetProductCode opens its own
 * context, finds the partner row by uid and hands off to the instance overload, which reads
 * ProductCode.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class ListIntegrationPartnerBase : EntityObject
    {
        public string ActivationHandlerAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AdditionalOutboundXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool ConsentRequired { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ConsentSharingProtection { get { return GetValue<bool>(); } set { SetValue(value); } }
        public int ConsentStatus { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FieldsEditorControlAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool TestMode { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>The licence product code the partner needs, null when it needs none.</summary>
        public string ProductCode { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The licence product code the partner needs; false when it needs none.</summary>
        public bool TryGetProductCode(out string productCode)
        {
            productCode = ProductCode;
            // Null and the empty string both count as no code, so on false productCode may still
            // hold an empty string.
            return !string.IsNullOrEmpty(productCode);
        }

        /// <summary>The licence product code the partner <paramref name="integrationPartnerUid"/> needs, read from its row; false when it needs none or has no row.</summary>
        public static bool TryGetProductCode(Guid integrationPartnerUid, out string productCode)
        {
            // Assigned before the lookup so that productCode is null whenever no row is found.
            productCode = null;
            // The context is created and disposed within this call, so the read does not touch any
            // context the caller holds.
            using (var context = new ObjectContext())
            {
                var partner = new ListIntegrationPartnerFactory(context).FindObject(integrationPartnerUid);
                // A missing row gives false without calling the instance overload, and productCode
                // stays null.
                return partner != null && partner.TryGetProductCode(out productCode);
            }
        }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
        public const string InactiveColumn = "Inactive";
    }
}
