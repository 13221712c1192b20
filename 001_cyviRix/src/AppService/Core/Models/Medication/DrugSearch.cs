namespace AppService.Core.Models.Medication
{
    public class DrugSearch
    {
        public object ViewSearchDrugsAndSigsProcedureEnum { get; set; }
    }
}
