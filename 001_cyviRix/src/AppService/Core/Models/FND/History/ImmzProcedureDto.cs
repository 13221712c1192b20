/*
 * A procedure for immunization use: nullable id, code, short description, and integer MedId.
 */
namespace AppService.Core.Models.FND.History
{
    public class ImmzProcedureDto
    {
        public string Code { get; set; }
        public int MedId { get; set; }
        public System.Guid? ProcedureId { get; set; }
        public string ShortDescription { get; set; }
    }
}
