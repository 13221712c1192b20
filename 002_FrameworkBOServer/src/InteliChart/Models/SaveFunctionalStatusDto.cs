/*
 * Functional status payload. It has the same fields as SaveCognitiveStatusDto: a coded condition,
 * text, effective and end dates, and encounter link.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveFunctionalStatusDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public SystemCodeDto ConditionCode;
        public string EffectiveTime;
        public string EndDate;
        public string VendorModifyDate;
        public string VendorFunctionalStatusId;
        public string VendorEncounterId;
        public string Condition;
    }
}
