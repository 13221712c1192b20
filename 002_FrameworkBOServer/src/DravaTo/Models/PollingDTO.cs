/*
 * Polling results: each identifier pairs an update type with its validation result, and
 * PollingDetails sorts these pairs into a success list and a failure list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PollingUpdateIdentifier
    {
        public PollingDetailsUpdateType Type { get; set; }
        public UpdateValidationResult Result { get; set; }
    }

    public class PollingDetails
    {
        /// <summary>
        /// Both lists start empty, so callers can Add without a null check unless someone assigns
        /// null.
        /// </summary>
        public IList<PollingUpdateIdentifier> SuccessIdentifiers { get; set; } = new List<PollingUpdateIdentifier>();
        public IList<PollingUpdateIdentifier> FailureIdentifiers { get; set; } = new List<PollingUpdateIdentifier>();
    }
}
