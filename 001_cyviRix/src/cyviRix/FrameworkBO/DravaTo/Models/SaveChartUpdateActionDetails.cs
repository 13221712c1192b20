using System;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
    /// <summary>
    /// The details of a chart update save action.
    /// </summary>
    public class SaveChartUpdateActionDetails
    {
        /// <summary>
        /// The type of entity being updated.
        /// </summary>
        public ChartUpdateEntityType UpdateType { get; set; }

        /// <summary>
        /// The small summary for the chart update action e.g. "Add Allergy, Remove Allergy or Update Problem"
        /// </summary>
        public ChartUpdateAction Action { get; set; }

        /// <summary>
        /// The identifier of the updated entity.
        /// </summary>
        public string EntityId { get; set; }

        /// <summary>
        /// The content related to the chart update action.
        /// </summary>
        public string UpdateContent { get; set; }

        /// <summary>
        /// Metadata regarding the Fulfillment or Diagnostics of the chart actions.
        /// </summary>
        public DiagnosticDetails DiagnosticDetails { get; set; }

        /// <summary>
        /// The Intellichart message queue identifier for the callback.
        /// </summary>
        public Guid IcMessageQueueUid { get; set; }
    }
}
