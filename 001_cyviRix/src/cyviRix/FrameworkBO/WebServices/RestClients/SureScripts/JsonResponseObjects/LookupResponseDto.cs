using cyviRix.FrameworkBO.WebServices.RestClients.SureScripts.JsonObjects;

namespace cyviRix.FrameworkBO.WebServices.RestClients.SureScripts.JsonResponseObjects

{
    /// <summary>
    /// Lookup result; it echoes the request codes and adds the specialty flag.
    /// </summary>
    public class LookupResponseDto : LookupDto
    {
        public bool IsSpecialty { get; set; }
    }
}
