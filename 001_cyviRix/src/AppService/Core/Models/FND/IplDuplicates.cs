namespace AppService.Core.Models.FND
{
    public class IplDuplicates
    {
        public object Problems { get; set; }
    }
}
