/*
 * One procedure's code, description, units and amounts; the amounts are ints, so they hold whole
 * numbers only.
 */
namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class ProcedureCode
    {
        public int AllowedAmount { get; set; }
        public int ChargeAmount { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public int Units { get; set; }
    }
}
