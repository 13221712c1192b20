/*
 * Plain data holder for a license lookup result: whether the customer is licensed, whether it is a
 * developer license, and the API key.
 */
namespace cyviRix.FrameworkBO.Services.License.Models {
  public class LicenseQueryResponse {

    public bool IsLicensed { get; set; }

    public bool IsDeveloperLicense { get; set; }

    public string ApiKey { get; set; }

  }
}
