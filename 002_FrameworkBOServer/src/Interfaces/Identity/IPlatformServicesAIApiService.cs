namespace FrameworkBO.Server.Interfaces.Identity
{
    /// <summary>
    /// The platform's AI services API client (its HTTP client is cached per customer).
    /// </summary>
    public interface IPlatformServicesAIApiService
    {
    }
}
