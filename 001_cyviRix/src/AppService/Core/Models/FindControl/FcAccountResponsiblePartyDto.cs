using System;
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FcAccountResponsiblePartyDto
    {
        public string AccountResponsiblePartyUid { get; set; }
        public object CalculatedPaymentAmount { get; set; }
        public DateTime? CollectionStatusExpirationDate { get; set; }
        public Guid CollectionStatusLevelUid { get; set; }
        public Guid CollectionStatusUid { get; set; }
        public FcCorporationDto Corporation { get; set; }
        public Guid CorporationUid { get; set; }
        public object CycleTrigger { get; set; }
        public object DateEnteredCollections { get; set; }
        public string DateEnteredStatus { get; set; }
        public int DateEnteredStatusLevel { get; set; }
        public int DunningLevel { get; set; }
        public object DunningOn { get; set; }
        public object ExcludeFromAutomatedCollections { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public bool IsCollectionExpireDayOfMonth { get; set; }
        public object OverridePaymentAmount { get; set; }
        public object OverrideSufficient { get; set; }
        public object PaymentsLastProcessed { get; set; }
        public FcPersonDto Person { get; set; }
        public List<FcPersonEmployerDto> PersonEmployerRelation { get; set; }
        public Guid PersonUid { get; set; }
        public object ScheduledPayCardExpirationMonth { get; set; }
        public int ScheduledPayCardExpirationYear { get; set; }
        public object ScheduledPayCardNumberMasked { get; set; }
        public Guid ScheduledPayCardTypeUid { get; set; }
        public string ScheduledPayCardholderName { get; set; }
        public object ScheduledPayFieldOne { get; set; }
        public object ScheduledPayFieldTwo { get; set; }
        public object ScheduledPaymentAllowed { get; set; }
        public object SendPaperlessStatements { get; set; }
        public object SendStatement { get; set; }
    }
}
