/*
 * Entity object for a candidate direct-address recipient. It holds the address, the friendly and
 * full names, the provider and medical services provider uids, a row uid, and five bool flags
 * classifying the entry. No factory is declared, and no member does anything beyond GetValue and
 * SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindDirectAddressTo : EntityObject
    {
        public string DirectAddress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FriendlyName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// All five flags are bool here, unlike ViewFindDirectMailAddress, where IsOrganization and
        /// IsProvider are ints.
        /// </summary>
        public bool IsDefault { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDirectMailUser { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsMedicalServiceProvider { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsProvider { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsToAddress { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid MedicalServicesProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ViewFindDirectAddressToUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
