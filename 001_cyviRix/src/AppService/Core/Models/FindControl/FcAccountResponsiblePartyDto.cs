/*
 * Describes an account responsible party: the person and optional corporation behind the account,
 * the person's employers, collection status and dunning settings, statement preferences and a
 * stored card for scheduled payments. Related records appear both as Guid keys and as nested
 * objects, such as PersonUid beside Person, and nothing here keeps the two in agreement.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcAccountResponsiblePartyDto
    {
        public Guid AccountResponsiblePartyUid { get; set; }
        public decimal CalculatedPaymentAmount { get; set; }
        public DateTime CollectionStatusExpirationDate { get; set; }
        public Guid CollectionStatusLevelUid { get; set; }
        public Guid CollectionStatusUid { get; set; }
        public FcCorporationDto Corporation { get; set; }
        public Guid CorporationUid { get; set; }
        public string CycleTrigger { get; set; }
        public DateTime? DateEnteredCollections { get; set; }
        /// <summary>
        /// DateEnteredStatus is a string, while DateEnteredStatusLevel is an int.
        /// </summary>
        public string DateEnteredStatus { get; set; }
        public int DateEnteredStatusLevel { get; set; }
        public int DunningLevel { get; set; }
        public bool DunningOn { get; set; }
        public bool ExcludeFromAutomatedCollections { get; set; }
        public string ExternalID { get; set; }
        public Guid Id { get; set; }
        public bool Inactive { get; set; }
        public bool IsCollectionExpireDayOfMonth { get; set; }
        /// <summary>
        /// The override amount sits beside CalculatedPaymentAmount, and OverrideSufficient is a
        /// separate flag; this type chooses between neither.
        /// </summary>
        public decimal OverridePaymentAmount { get; set; }
        public bool OverrideSufficient { get; set; }
        public DateTime? PaymentsLastProcessed { get; set; }
        public FcPersonDto Person { get; set; }
        public List<FcPersonEmployerDto> PersonEmployerRelation { get; set; }
        public Guid PersonUid { get; set; }
        public int ScheduledPayCardExpirationMonth { get; set; }
        public int ScheduledPayCardExpirationYear { get; set; }
        /// <summary>
        /// The card number is held only in masked form, and its expiration is split into separate
        /// month and year ints.
        /// </summary>
        public string ScheduledPayCardNumberMasked { get; set; }
        public Guid ScheduledPayCardTypeUid { get; set; }
        public string ScheduledPayCardholderName { get; set; }
        public string ScheduledPayFieldOne { get; set; }
        public string ScheduledPayFieldTwo { get; set; }
        public bool ScheduledPaymentAllowed { get; set; }
        public bool SendPaperlessStatements { get; set; }
        public string SendStatement { get; set; }
    }
}
