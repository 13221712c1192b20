namespace AppService.Core.Models.IMO.Error.Results
{
    public class SessionResult
    {
    }
}
