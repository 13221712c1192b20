/*
 * Maps the party responsible for an account, linked to a person or a corporation and flagged by
 * IsPerson. It carries collection status and dates, dunning settings, statement preferences,
 * payment amounts and stored scheduled-payment card details. A factory finds and creates such
 * parties in a context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AccountResponsibleParty : EntityObject
    {
        public Guid AccountResponsiblePartyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal CalculatedPaymentAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public DateTime CollectionStatusExpirationDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Collection status and its level are mapped only as keys; this class has no navigation
        /// property for either.
        /// </summary>
        public Guid CollectionStatusLevelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CollectionStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Corporation Corporation { get { return GetRelatedObject<Corporation>("CorporationUid"); } set { SetRelatedObject("CorporationUid", value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CycleTrigger { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable, so it can read as null, whereas the plain DateTime fields such as
        /// CollectionStatusExpirationDate and LastStatementDate cannot.
        /// </summary>
        public DateTime? DateEnteredCollections { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        /// <summary>
        /// Held as text, while DateEnteredStatusLevel beside it is an int.
        /// </summary>
        public string DateEnteredStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DateEnteredStatusLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DunningLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool DunningOn { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ExcludeFromAutomatedCollections { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCollectionExpireDayOfMonth { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored separately from the Person and Corporation links, and nothing in this class ties
        /// the flag to which key is set.
        /// </summary>
        public bool IsPerson { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastStatementDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored separately from CalculatedPaymentAmount, and this class does not choose between
        /// the two amounts.
        /// </summary>
        public decimal OverridePaymentAmount { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public bool OverrideSufficient { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable like DateEnteredCollections, so an empty value reads as null.
        /// </summary>
        public DateTime? PaymentsLastProcessed { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ReportCaption { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Card expiry is split into separate month and year integers, and no range is enforced
        /// here.
        /// </summary>
        public int ScheduledPayCardExpirationMonth { get { return GetValue<int>(); } set { SetValue(value); } }
        public int ScheduledPayCardExpirationYear { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ScheduledPayCardholderName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Only a masked card number is mapped, together with the holder name and a card type key.
        /// </summary>
        public string ScheduledPayCardNumberMasked { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ScheduledPayCardTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ScheduledPayFieldOne { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ScheduledPayFieldTwo { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool ScheduledPaymentAllowed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool SendPaperlessStatements { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// A string, not a flag like SendPaperlessStatements beside it.
        /// </summary>
        public string SendStatement { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class AccountResponsiblePartyFactory : ObjectFactory<AccountResponsibleParty>
    {
        public AccountResponsiblePartyFactory(ObjectContext context) : base(context) { }
    }
}
