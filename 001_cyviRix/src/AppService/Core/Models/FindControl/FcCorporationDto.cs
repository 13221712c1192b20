namespace AppService.Core.Models.FindControl
{
    public class FcCorporationDto
    {
        public string Address { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public bool Inactive { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Phone4 { get; set; }
        public object PrimaryContact { get; set; }
        public object SecondaryContact { get; set; }
        public object UserDefined { get; set; }
    }
}
