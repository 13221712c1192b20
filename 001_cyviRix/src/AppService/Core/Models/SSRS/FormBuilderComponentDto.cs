/*
 * A form component with type and id strings. Config is dynamic, so access to its members is
 * checked only at run time.
 */
namespace AppService.Core.Models.SSRS
{
    public class FormBuilderComponentDto
    {
        public string ComponentType { get; set; }
        public dynamic Config { get; set; }
        public string Id { get; set; }
    }
}
