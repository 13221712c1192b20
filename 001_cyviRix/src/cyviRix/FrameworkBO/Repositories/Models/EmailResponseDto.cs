/*
 * Ties a response's content text to its own key and to an email tracking key.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class EmailResponseDto
    {
        public Guid EmailResponseUid { get; set; }
        public Guid EmailTrackingUid { get; set; }
        public string ResponseContent { get; set; }
    }
}
