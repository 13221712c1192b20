namespace AppService.Core.Models.CarePlan
{
    public class CareTeamMemberDto
    {
        public AddressType Address { get; set; }
        public string FullName { get; set; }
        public string Notes { get; set; }
        public object Relationship { get; set; }
    }
}
