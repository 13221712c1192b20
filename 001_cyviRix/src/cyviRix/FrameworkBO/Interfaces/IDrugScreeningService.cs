/*
 * Declares the screening call that turns DrugScreeningParameters into DrugScreeningResults. It
 * also declares a dosing lookup by drug, dose type, icd_Code and age in days through an
 * IDBContext.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Util.RxFDB;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDrugScreeningService
    {
        DrugScreeningResults PerformDrugScreening(ObjectContext objectContext, DrugScreeningParameters parameters);
        DosingOrderInformation[] DosingOrderInformationList(IDBContext dbContext, DrugItem drugItem, string doseType, string icd_Code, int ageInDays);
    }
}
