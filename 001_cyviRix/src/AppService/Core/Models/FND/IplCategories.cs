/*
 * A named group of IplProblem entries with its own sort order.
 */
namespace AppService.Core.Models.FND
{
    public class IplCategories
    {
        public string Name { get; set; }
        public IplProblem[] Problems { get; set; }
        public IplSortOrder SortOrder { get; set; }
    }
}
