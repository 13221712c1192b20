/*
 * Supplies SendGrid settings from two lazily loaded caches: the transmission configuration record,
 * read from the repository by a fixed system id, and the email-notification license asset, read
 * from the license service. Each member calls the matching loader before it reads its cached
 * field, so callers need no setup call. Once a cache holds a value, it is not reloaded for the
 * life of the instance. IsLicensed, ApiKey, Metadata and IsDeveloperLicence share the license
 * cache. The Norsavia/Dralano properties and GetIsSetup share the configuration cache.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid {
  public class SendGridConfigurationService : ISendGridConfigurationService {

    /// <summary>
    /// Null here means the license has not been read yet. An empty string means it was read and no
    /// asset exists. This lets the field double as the loaded flag.
    /// </summary>
    private String _cacheApiKey = null;
    private Boolean? _isDeveloperLicence = null;
    private TransmissionConfigurationDto _transmissionConfiguration;
    private readonly IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
    private readonly ITransmissionConfigurationRepository _transmissionConfigurationRepository;

    public SendGridConfigurationService(ITransmissionConfigurationRepository transmissionConfigurationRepository
      , IRegistrationCustomerLicenseService registrationCustomerLicenseService) {
      _registrationCustomerLicenseService = registrationCustomerLicenseService;
      _transmissionConfigurationRepository = transmissionConfigurationRepository;
    }

    public string DralanoVaultSyncUrl {
      get {
        ReadAndSetConfigurationIfNeeded();
        return _transmissionConfiguration.DralanoVaultSyncUrl;
      }
    }
    public String NorsaviaClientId {
      get {
        ReadAndSetConfigurationIfNeeded();
        return _transmissionConfiguration.NorsaviaClientId;
      }
    }
    public String NorsaviaDownloadProcessorAqn {
      get {
        ReadAndSetConfigurationIfNeeded();
        return _transmissionConfiguration.NorsaviaDownloadProcessorAqn;
      }
    }
    public bool IsLicensed {
      get {
        ReadEmailNotificationLicenceForApiKey();
        // A missing asset caches an empty key, so this reports false without a second lookup.
        return !String.IsNullOrEmpty(_cacheApiKey);
      }
    }
    public Dictionary<String, String> Metadata {
      get {
        ReadEmailNotificationLicenceForApiKey();
        Dictionary<String, String> md = new Dictionary<String, String>() {
          { "ApiKey", _cacheApiKey },
          { "Provider", "SendGrid" }
        };
        return md;
      }
    }

    /// <summary>
    /// Setup counts as complete only when the record exists and its client id, user name and
    /// password are all non-empty. The first missing item returns false.
    /// </summary>
    public bool GetIsSetup() {
      ReadAndSetConfigurationIfNeeded();
      if (_transmissionConfiguration == null || String.IsNullOrEmpty(_transmissionConfiguration.NorsaviaClientId)) {
        return false;
      }
      if (String.IsNullOrEmpty(_transmissionConfiguration.NorsaviaUserName)) {
        return false;
      }
      if (String.IsNullOrEmpty(_transmissionConfiguration.NorsaviaPassword)) {
        return false;
      }

      return true;
    }

    public string ApiKey {
      get {
        ReadEmailNotificationLicenceForApiKey();
        return _cacheApiKey;
      }
    }

    /// <summary>
    /// A flag that was never set counts as false.
    /// </summary>
    public Boolean IsDeveloperLicence { get { ReadEmailNotificationLicenceForApiKey(); return _isDeveloperLicence.HasValue && _isDeveloperLicence.Value; } }

    private void ReadEmailNotificationLicenceForApiKey() {
      // Because a missing asset stores String.Empty rather than null, the empty result is cached
      // too and the license service is not asked again.
      if (_cacheApiKey != null) {
        return;
      }
      var response = _registrationCustomerLicenseService.ReadAsset("EMAILNOTIFICATION");
      if (response.LicenseKeyAsset == null) {
        this._cacheApiKey = String.Empty;
        this._isDeveloperLicence = false;
        return;
      }
      this._cacheApiKey = response.LicenseKeyAsset.LicenseKey;
      this._isDeveloperLicence = response.LicenseKeyAsset.IsDeveloperLicense;
    }

    private void ReadAndSetConfigurationIfNeeded() {
      // If the repository returns null, this check passes again on the next access, so the read
      // repeats until a record is found.
      if (_transmissionConfiguration == null) {
        this._transmissionConfiguration = _transmissionConfigurationRepository.Read(SystemGuid.TransmissionConfigurationSendGridUid);
      }
    }
  }
}
