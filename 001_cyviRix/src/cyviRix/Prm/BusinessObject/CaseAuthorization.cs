/*
 * Maps an authorization on a patient case: its name, notes, expiration date and initial visit
 * number, and three authorization codes as strings. It also reaches the account period and patient
 * case through their key columns, and the RelCaseAuthorizationCodeSet rows that point back to it
 * by CaseAuthorizationUid. A factory creates and loads authorizations in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CaseAuthorization : EntityObject
    {
        public Guid CaseAuthorizationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public AccountPeriod AccountPeriod { get { return GetRelatedObject<AccountPeriod>("AccountPeriodUid"); } set { SetRelatedObject("AccountPeriodUid", value); } }
        public Guid AccountPeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime AuthorizationExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int InitialVisitNum { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public PatientCase PatientCase { get { return GetRelatedObject<PatientCase>("PatientCaseUid"); } set { SetRelatedObject("PatientCaseUid", value); } }
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Primary, secondary and tertiary codes are three independent string columns; nothing here
        /// orders or checks them.
        /// </summary>
        public string PrimaryAuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SecondaryAuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TertiaryAuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only list of the RelCaseAuthorizationCodeSet rows whose CaseAuthorizationUid equals
        /// this authorization's key.
        /// </summary>
        public IEntityObjectList<RelCaseAuthorizationCodeSet> RelCaseAuthorizationCodeSetCaseAuthorization { get { return GetRelatedObjects<RelCaseAuthorizationCodeSet>("CaseAuthorizationUid"); } }
    }

    public class CaseAuthorizationFactory : ObjectFactory<CaseAuthorization>
    {
        public CaseAuthorizationFactory(ObjectContext context) : base(context) { }
    }
}
