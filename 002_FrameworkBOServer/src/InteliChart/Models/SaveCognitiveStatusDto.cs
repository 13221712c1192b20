/*
 * Cognitive status payload. It has the same fields as SaveFunctionalStatusDto, with the condition
 * given both as a coded value and as text.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveCognitiveStatusDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public SystemCodeDto ConditionCode;
        public string EffectiveTime;
        public string EndDate;
        public string VendorModifyDate;
        public string VendorCognitiveStatusId;
        public string VendorEncounterId;
        public string Condition;
    }
}
