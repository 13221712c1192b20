namespace AppService.Core.Models.Medication
{
    public enum DrugScreeningError
    {
        NoMedications,
        NoMedicationsToScreen,
        NoOptionsSelected,
        NoTestsSelected,
        NotEnoughMedicationsToTest,
        NothingToScreen
    }
}
