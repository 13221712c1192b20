/*
 * One free-text instruction tied to an encounter by vendor ID.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterInstructionsClinicalDto : VendorIdBase
    {
        public string Instruction;
        public string VendorModifyDate;
        public string VendorModifyUserId;
        public string VendorEncounterId;
        public string VendorEncounterInstructionsId;
    }
}
