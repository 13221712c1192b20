namespace cyviRix.FrameworkBO.WebServices.RestClients.NPPES.JsonResponseObjects
{
    /// <summary>
    /// The registry's Basic block of a result; nothing reads its fields.
    /// </summary>
    public class Basic
    {
    }
}
