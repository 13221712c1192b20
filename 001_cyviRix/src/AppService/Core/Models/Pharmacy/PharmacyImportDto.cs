namespace AppService.Core.Models.Pharmacy
{
    public class PharmacyImportDto
    {
        public object AreaCodes { get; set; }
        public object Cities { get; set; }
        public bool MailOrderEnabled { get; set; }
        public object PharmacyIds { get; set; }
        public object ZipCodes { get; set; }
    }
}
