/*
 * A tutorial metric entry: id, name and text, all strings.
 */
namespace AppService.Core.Models.FND.Metric
{
    public class PostTutorialMetricDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
    }
}
