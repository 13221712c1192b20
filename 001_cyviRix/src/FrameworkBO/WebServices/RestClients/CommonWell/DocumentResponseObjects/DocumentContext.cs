/*
 * Holds the context part of a document reference: a list of coded events, a period and a facility
 * type.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using System.Collections.Generic;

namespace FrameworkBO.WebServices.RestClients.CommonWell.DocumentResponseObjects
{
    public class DocumentContext
    {
        /// <summary>
        /// The @ prefix lets the C# keyword event serve as the property name.
        /// </summary>
        public List<Coding> @event { get; set; }
        public Period period { get; set; }
        public FacilityType facilityType { get; set; }
    }
}
