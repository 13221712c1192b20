/*
 * Poll result that carries the form submissions found.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class PollFormSubmissionsResponse : PollBaseResponse
    {
        /// <summary>
        /// No initializer, so it is null unless it is assigned.
        /// </summary>
        public List<FormSubmission> FormSubmissions { get; set; }
    }
}
