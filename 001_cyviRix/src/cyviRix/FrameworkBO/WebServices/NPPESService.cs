using cyviRix.FrameworkBO.WebServices.RestClients.NPPES;
using cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonObjects;

namespace cyviRix.FrameworkBO.WebServices
{
    public class NPPESService
    {
        /// <summary>
        /// Builds a new repository for each call, so no state is kept between requests; returns
        /// whatever NorsaviaRequest returns.
        /// </summary>
        public string SendNorsaviaRequest(string url, string norsaviaURL, string environment, Request search)
        {
            NPPESRepository ns = new NPPESRepository(url, norsaviaURL, environment, search);
            return ns.NorsaviaRequest();  
        }
        
    }
}
