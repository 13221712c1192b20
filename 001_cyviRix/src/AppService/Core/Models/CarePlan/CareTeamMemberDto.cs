namespace AppService.Core.Models.CarePlan
{
    public class CareTeamMemberDto
    {
        public string Address { get; set; }
        public string FullName { get; set; }
        public string Notes { get; set; }
        public object Relationship { get; set; }
    }
}
