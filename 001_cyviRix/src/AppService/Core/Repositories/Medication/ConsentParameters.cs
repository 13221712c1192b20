using System;
using System.Collections.Generic;
using AppService.Core.Models.Users.Settings;

namespace AppService.Core.Repositories.Medication
{
    /// <summary>
    /// What prescribing needs to know about medication consent: the medications that need one and the consent form's template.
    /// </summary>
    public class ConsentParameters
    {
        public HashSet<ConsentMedicationSettingDto> ConsentMeds { get; set; } = new HashSet<ConsentMedicationSettingDto>();
        public Guid RxConsentFormattingTemplateUid { get; set; }
    }
}
