using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.DravaTo.Models
{
    /// <summary>
    /// A class for storing diagnostic details regarding a save chart update action
    /// </summary>
    public class DiagnosticDetails
    {
        /// <summary>
        /// The Message object identifier to add as a document reference
        /// </summary>
        public string MessageObjectId { get; set; }

        /// <summary>
        /// The object owning the ids in the message object.
        /// </summary>
        public IcTransactedIdentifierParameters IcTransactedIdentifierParameters { get; set; }

        /// <summary>
        /// The diagnostic message describing anything about the save update chart actions.
        /// </summary>
        public string DiagnosticMessage { get; set; }
    }
}
