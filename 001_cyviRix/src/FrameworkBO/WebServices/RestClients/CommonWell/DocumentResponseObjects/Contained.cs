/*
 * Holds the data for one item in a document reference's contained array. It has a resource type,
 * an id, a name of any JSON shape, telecom, organization, roles and specialties.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.DocumentResponseObjects
{
    public class Contained
    {
        public string resourceType { get; set; }
        public string _id { get; set; }
        public object name { get; set; }
        public Telecom telecom { get; set; }
        public Organization organization { get; set; }
        public Role[] role { get; set; }
        public Specialty[] specialty { get; set; }
    }
}
