/*
 * Ties a case authorization to a code set, with an authorization code, units text and an
 * expiration date. CaseAuthorizationCodeSet navigates over CaseAuthorizationCodeSetUid. The two
 * collections list the diagnosis code set rows and procedure link rows that refer back through
 * RelCaseAuthorizationCodeSetUid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCaseAuthorizationCodeSet : EntityObject
    {
        public string AuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public CaseAuthorizationCodeSet CaseAuthorizationCodeSet { get { return GetRelatedObject<CaseAuthorizationCodeSet>("CaseAuthorizationCodeSetUid"); } set { SetRelatedObject("CaseAuthorizationCodeSetUid", value); } }
        public Guid CaseAuthorizationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CaseAuthorizationCodeSetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Non-nullable, so every row carries some expiration DateTime.
        /// </summary>
        public DateTime ExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid RelCaseAuthorizationCodeSetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Units is stored as a string, not a number, so any arithmetic on it needs parsing first.
        /// </summary>
        public string Units { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<RelCaseAuthorizationDxCodeSet> RelCaseAuthorizationDxCodeSetRelCaseAuthorizationCodeSet { get { return GetRelatedObjects<RelCaseAuthorizationDxCodeSet>("RelCaseAuthorizationCodeSetUid"); } }
        public IEntityObjectList<RelProcedureCaseAuthorizationCodeSet> RelProcedureCaseAuthorizationCodeSetRelCaseAuthorizationCodeSet { get { return GetRelatedObjects<RelProcedureCaseAuthorizationCodeSet>("RelCaseAuthorizationCodeSetUid"); } }
    }
}
