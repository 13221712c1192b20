namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
    /// <summary>
    /// The registry's Taxonomy block of a result; nothing reads its fields.
    /// </summary>
    public class Taxonomy
    {
    }
}
