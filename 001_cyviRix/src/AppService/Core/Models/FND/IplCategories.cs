namespace AppService.Core.Models.FND
{
    public class IplCategories
    {
        public object Problems { get; set; }
    }
}
