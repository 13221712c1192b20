using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
    public class Identifier
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string identifier { get; set; }
        public string issuer { get; set; }
        public string state { get; set; }
    }

    /// <summary>
    /// One provider of a registry search. The epoch fields and number are long, so millisecond
    /// epochs and ten-digit provider numbers above int.MaxValue deserialize.
    /// </summary>
    public class Result
    {
        public List<Address> addresses { get; set; }
        public Basic basic { get; set; }
        public long created_epoch { get; set; }
        public string enumeration_type { get; set; }
        public List<Identifier> identifiers { get; set; }
        public long last_updated_epoch { get; set; }
        public long number { get; set; }
        public List<object> other_names { get; set; }
        public List<Taxonomy> taxonomies { get; set; }
    }

    /// <summary>
    /// Holds the error fields the registry may return in place of results.
    /// </summary>
    public class Errors
    {
        public string generic { get; set; }
        public string number { get; set; }
    }
}
