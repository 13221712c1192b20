namespace AppService.Core.Models.Medication
{
    /// <summary>
    /// The answer to an ePA status poll, as the ePA service returns it in JSON.
    /// </summary>
    public class EpaPollResponse
    {
        /// <summary>The prior authorization number of an approved request; empty until approval.</summary>
        public string AuthorizationNumber { get; set; }

        public string GetAuthorizationNumber()
        {
            return AuthorizationNumber;
        }
    }
}
