namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects
{
    /// <summary>
    /// Base of the EKOS objects sent to and read from the EKOS service.
    /// </summary>
    public abstract class EKOSObject
    {
    }
}
