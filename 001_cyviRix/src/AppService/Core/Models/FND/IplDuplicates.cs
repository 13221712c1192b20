/*
 * Wraps an array of IplProblem entries, null until set.
 */
namespace AppService.Core.Models.FND
{
    public class IplDuplicates
    {
        public IplProblem[] Problems { get; set; }
    }
}
