/*
 * Summarizes a customer's license state from two optional license assets, one customer and one
 * developer. IsLicenced is true if either asset exists, and IsLDeveloperLicence only if the
 * developer asset exists. LicenseKeyAsset picks the key to use and records whether it came from
 * the developer asset.
 */
namespace cyviRix.FrameworkBO.Services.License.Models {
  public class RegistrationCustomerLicenseResponse {
    private readonly RegistrationCustomerLicenseAsset _customerAsset;
    private readonly RegistrationCustomerLicenseAsset _developerAsset;

    public RegistrationCustomerLicenseResponse(RegistrationCustomerLicenseAsset customerAsset, RegistrationCustomerLicenseAsset developerAsset) {
      _customerAsset = customerAsset;
      _developerAsset = developerAsset;
    }

    /// <summary>
    /// Check if any license has been licensed
    /// </summary>
    public bool IsLicenced {
      get {
        return _customerAsset != null || _developerAsset != null;
      }
    }

    /// <summary>
    /// Check if customer is licensed with a developer license
    /// </summary>
    public bool IsLDeveloperLicence {
      get {
        return _developerAsset != null;
      }
    }

    public LicenseKeyAsset LicenseKeyAsset {
      get {
        // The developer key wins over the customer key, and an asset whose key is null or empty is
        // skipped. For example, with customer key "A" and a developer asset with an empty key, the
        // result is "A" flagged as not a developer license.
        if (_developerAsset != null && !string.IsNullOrEmpty(_developerAsset.LicenseKey))
          return new LicenseKeyAsset(_developerAsset.LicenseKey, true);

        if (_customerAsset != null && !string.IsNullOrEmpty(_customerAsset.LicenseKey))
          return new LicenseKeyAsset(_customerAsset.LicenseKey, false);

        // Null when neither asset has a non-empty key, even if IsLicenced is true.
        return null;
      }
    }
  }

  public class RegistrationCustomerLicenseAsset {
    public RegistrationCustomerLicenseAsset(string name, int count, string description, string licenseKey) {
      Name = name;
      Count = count;
      Description = description;
      LicenseKey = licenseKey;
    }

    public string Name { get; }

    public int Count { get; }

    public string Description { get; }

    public string LicenseKey { get; }
  }

  public class LicenseKeyAsset {
    public LicenseKeyAsset(string licenseKey, bool isDeveloperLicense) {
      LicenseKey = licenseKey;
      IsDeveloperLicense = isDeveloperLicense;
    }

    public string LicenseKey { get; }
    public bool IsDeveloperLicense { get; }
  }
}
