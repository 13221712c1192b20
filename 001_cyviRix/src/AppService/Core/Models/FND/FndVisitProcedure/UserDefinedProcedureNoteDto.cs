namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class UserDefinedProcedureNoteDto
    {
        public object Control { get; set; }
        public object Controls { get; set; }
    }
}
