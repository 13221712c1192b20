using AppService.Core.Models.FND.DPN;

namespace AppService.Core.Models.FND
{
    public class IplCategories
    {
        public string Name { get; set; }
        public object Problems { get; set; }
        public VisitProcedureOrderAction SortOrder { get; set; }
    }
}
