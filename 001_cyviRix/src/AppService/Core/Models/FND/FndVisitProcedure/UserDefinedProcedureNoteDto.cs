namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class UserDefinedProcedureNoteDto
    {
        public ParametersControlControl[] Control { get; set; }
        public object Controls { get; set; }
    }
}
