/*
 * Declares drug lookups for prescribing: searches that return drug results, conversion of a
 * medication sig or a selected drug into a DrugDto, package sizes, info-button data, and consent
 * checks against a set of consent medication settings. Every search and conversion member takes
 * ConsentParameters, so consent data travels with each lookup.
 */
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IRxDrugService
    {
        /// <summary>
        /// Returns an int rank for each DrugResultType, for ordering search results by their type.
        /// </summary>
        IDictionary<DrugResultDto.DrugResultType, int> ResultSortOrder();
        DrugDto GetDrugFromMedicationSig(ConsentParameters consentParameters, MedicationSIG medication);
        DrugDto GetDrugFromSelectedDrug(ObjectContext context, ConsentParameters consentParameters, DrugDto selected);
        IEnumerable<DrugDto> GetDrugsFromSelectedDrugs(ObjectContext context, ConsentParameters consentParameters, IEnumerable<DrugDto> selected);
        IEnumerable<DrugResultDto> FetchViewSearchDrugsAndSigsByUids(ObjectContext context, ConsentParameters consentParameters, IEnumerable<Guid> uids);
        /// <summary>
        /// Runs the stored procedure chosen by the enum, with searchArgs as its untyped argument
        /// list.
        /// </summary>
        IEnumerable<DrugResultDto> FetchViewSearchDrugsAndSigs(ObjectContext context, ConsentParameters consentParameters,
            DrugSearch.ViewSearchDrugsAndSigsProcedureEnum storedProcEnum, object[] searchArgs);
        GroupedPatientMedicationList.InfoButtonData GetInfoButtonData(string infoButtonBaseUrl, MedicationSIG medicationSig);
        List<DrugPackageSizeDto> GetPackageSizes(ObjectContext context, int medId);
        bool GetRequiresConsent(DrugDto drug, HashSet<AppService.Core.Models.Users.Settings.ConsentMedicationSettingDto> consentMeds);
        bool GetDrugRequiresPatientConsent(DrugPatientConsentQueryDto query, HashSet<AppService.Core.Models.Users.Settings.ConsentMedicationSettingDto> consentMeds);
    }
}
