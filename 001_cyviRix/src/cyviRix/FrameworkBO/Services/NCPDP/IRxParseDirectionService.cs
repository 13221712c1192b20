/*
 * Declares direction parsing for prescriptions. Free directions or a medication's structured sig
 * become an RxParseDirectionDto. Such a dto can be applied to a MedicationSIG or a
 * SigwriterResultsDto for history import, and sig text can be rendered back from it.
 */
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public interface IRxParseDirectionService
    {
        RxParseDirectionDto InstructionPrnRouteFromParser(ObjectContext oc, string directions);
        RxParseDirectionDto InstructionStructuredSIGFromParser(ObjectContext oc, RxMedication rxMedication);
        RxParseDirectionDto InstructionStructuredSIGFromMedHx(ObjectContext oc, string directions);
        void UpdateMedicationSIGForHxImport(MedicationSIG medication, RxParseDirectionDto dto, string directions);
        AppService.Core.Models.Medication.SigwriterResultsDto UpdateSigwriterResultsDtoForLegacyHxImport(AppService.Core.Models.Medication.SigwriterResultsDto dto, MedicationSIG medication, bool isAdded);

        string SigTextFromDto(ObjectContext oc, RxParseDirectionDto dto);
        /// <summary>
        /// This overload also returns the sig as XML through an out parameter, which every
        /// implementation must assign before returning normally.
        /// </summary>
        string SigTextFromDto(ObjectContext oc, RxParseDirectionDto dto, out string sigXml);
    }
}
