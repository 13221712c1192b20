/*
 * Search criteria for a provider lookup: first and last name, a provider number held as text, and
 * a result limit.
 */
namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonObjects
{
    public class Request
    {
      public string first_name { get; set; }
      public string last_name { get; set; }
      public  string number { get; set; }
      public int limit { get; set; }
    }
}
