/*
 * Holds one tracked email's stored request content and its recorded response contents.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailTrackingAndResponseDetail
    {
        public string TrackingRequestContent { get; set; }
        public List<string> ResponseResponseContent { get; set; }
    }
}
