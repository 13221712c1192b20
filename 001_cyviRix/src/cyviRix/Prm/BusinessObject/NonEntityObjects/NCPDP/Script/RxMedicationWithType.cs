namespace cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script
{
    /// <summary>A medication of a message together with the kind of medication it is there (prescribed, dispensed, ...).</summary>
    public class RxMedicationWithType : RxMedication
    {
        public string MedicationType { get; set; }
    }
}
