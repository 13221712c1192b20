/*
 * Holds one row of a patient search result. The row carries identity, dates, condition, phone and
 * provider values, all kept in the EntityObject store. ViewFindPatientFactory creates rows bound
 * to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPatient : EntityObject
    {
        /// <summary>
        /// Birthdate and Deathdate use NeoDate rather than DateTime, the same date type the other
        /// patient views use.
        /// </summary>
        public NeoDate Birthdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate Deathdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Gender { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PatientCondition { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The int colour goes with the PatientCondition text above and with PatientConditionUid
        /// below. All three describe the same condition, so change them together.
        /// </summary>
        public int PatientConditionColor { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PatientConditionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int PhoneNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public string PhoneTypeName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PhotoAttachmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int SocialSecurityNumber { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Passes the ObjectContext straight to the base ObjectFactory. Rows made here belong to that
    /// context.
    /// </summary>
    public class ViewFindPatientFactory : ObjectFactory<ViewFindPatient>
    {
        public ViewFindPatientFactory(ObjectContext context) : base(context) { }
    }
}
