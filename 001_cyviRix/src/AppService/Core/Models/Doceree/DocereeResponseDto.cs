/*
 * Carries an ad placement id and code, a timeout duration, and the number of seconds before the
 * banner reruns.
 */
namespace AppService.Core.Models.Doceree
{
    public class DocereeResponseDto
    {
        public int AdBannerRerunSeconds { get; set; }
        public string Code { get; set; }
        public int DurationTimeout { get; set; }
        public string PlacementId { get; set; }
    }
}
