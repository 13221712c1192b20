namespace AppService.Core.Models.Medication
{
    /// <summary>
    /// Why a screening ran no tests. The RTF report and the plain-text report name the same three cases two ways.
    /// </summary>
    public enum DrugScreeningError
    {
        NoOptionsSelected = 1,
        NoMedicationsToScreen,
        NothingToScreen,
        NoTestsSelected = NoOptionsSelected,
        NoMedications = NoMedicationsToScreen,
        NotEnoughMedicationsToTest = NothingToScreen
    }
}
