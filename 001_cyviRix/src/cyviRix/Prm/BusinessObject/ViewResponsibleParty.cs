/*
 * Exposes a responsible party view row with person, corporation and account links, name parts, an
 * external ID and a balance, plus a factory for context-bound lookups.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewResponsibleParty : EntityObject
    {
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MiddleName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PersonBalanceAll is typed as a string, not a number, so callers must parse it before
        /// doing arithmetic with it.
        /// </summary>
        public string PersonBalanceAll { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Property holds the column names ExternalID and AccountResponsiblePartyUid as constants,
        /// so query strings can name these columns without repeating literal text.
        /// </summary>
        public static class Property { public const string ExternalID = "ExternalID"; public const string AccountResponsiblePartyUid = "AccountResponsiblePartyUid"; }
    }

    public class ViewResponsiblePartyFactory : ObjectFactory<ViewResponsibleParty>
    {
        public ViewResponsiblePartyFactory(ObjectContext context) : base(context) { }
    }
}
