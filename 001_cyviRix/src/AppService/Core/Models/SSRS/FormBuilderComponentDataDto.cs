/*
 * Pairs a layout string with a nested list of form builder components.
 */
namespace AppService.Core.Models.SSRS
{
    public class FormBuilderComponentDataDto
    {
        public SerializableDynamicColumnListDto ComponentList { get; set; }
        public string Layout { get; set; }
    }
}
