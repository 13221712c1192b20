namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
    /// <summary>
    /// The registry's Address block of a result; nothing reads its fields.
    /// </summary>
    public class Address
    {
    }
}
