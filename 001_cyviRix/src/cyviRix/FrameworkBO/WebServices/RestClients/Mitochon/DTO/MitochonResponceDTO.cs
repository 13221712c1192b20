/*
 * Holds a response status with a list of entries, each carrying location_tag, kegid, markup and
 * html strings.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Mitochon.DTO
{
    public class MitochonResponseDTO
    {
        public string status { get; set; }

        public List<Array> array { get; set; }
    }

    /// <summary>
    /// Inside this namespace the name Array means this class, not System.Array.
    /// </summary>
    public class Array
    {
        public string location_tag { get; set; }
        public string kegid { get; set; }
        public string markup { get; set; }
        public string html { get; set; }
    }
}
