/*
 * One bar chart series: an id, a name, a color and a list of int pairs; the list keeps their order
 * and allows repeated keys, unlike a dictionary.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.HomeDashboard.ProviderEAndM
{
    public class EAndMBarChartDto
    {
        public string Color { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public List<KeyValuePair<int, int>> Points { get; set; }
    }
}
