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
    /// The epoch fields and number are int, so a registry value above int.MaxValue fails
    /// deserialization.
    /// </summary>
    public class Result
    {
        public List<Address> addresses { get; set; }
        public Basic basic { get; set; }
        public int created_epoch { get; set; }
        public string enumeration_type { get; set; }
        public List<Identifier> identifiers { get; set; }
        public int last_updated_epoch { get; set; }
        public int number { get; set; }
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
