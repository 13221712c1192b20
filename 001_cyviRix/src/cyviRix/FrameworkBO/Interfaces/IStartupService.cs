namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// A service the server sets up when it starts; IHttpStartupService is the kind set up with
    /// the service configuration of an HTTP endpoint.
    /// </summary>
    public interface IStartupService
    {
    }
}
