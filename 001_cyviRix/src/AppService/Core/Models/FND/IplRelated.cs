namespace AppService.Core.Models.FND
{
    public class IplRelated
    {
        public object Problems { get; set; }
    }
}
