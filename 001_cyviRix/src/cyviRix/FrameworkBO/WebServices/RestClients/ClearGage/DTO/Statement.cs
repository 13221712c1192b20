/*
 * Holds a statement's PDF and XML text and a responsible party identifier as strings, settable
 * through a constructor or the properties.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.ClearGage.DTO
{
    public class Statement
    {
        public Statement()
        {
        }

        public Statement( string pdf, string xml )
        {
            this.pdf = pdf;
            this.xml = xml;
        }

        public string responsiblePartyUid { get; set; }
        public string pdf { get; set; }
        public string xml { get; set; }
    }
}
