/*
 * Builds, caches and saves an XML snapshot of one user's settings. Init loads the user, the
 * customer license, user-setting fields, add-ins, the provider signature and the stored Settings
 * XML into the inherited document under a CurrentUser root. It then caches that document per user
 * id, and a later Init for the same user reuses the cached document and its loading lock unless
 * told to bypass the cache. SetSetting edits the in-memory Settings section under that lock, and
 * Save writes the section back to the user row and evicts the cached document. Init must run
 * first, because ReloadUser and Save depend on the user id it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AppService.Caching.InMemory;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Microsoft.Extensions.Caching.Memory;
using Neo.Core;
using Neo.Extensions;
using LoadRules = Neo.Core.ObjectContext.LoadRules;

namespace FrameworkBO.Server.UserSettings;

public class PrmCurrentUserSettingsRepository : CurrentUserBase, IPrmCurrentUserSettingsRepository
{
    /// <summary>
    /// Prefix shared by all three cache keys built below, which keeps this repository's entries
    /// apart from other users of the same cache.
    /// </summary>
    private const string CurrentUserXmlCacheKey = "prmCurrentUserXml:";
    private const string RxConsentMedicationsCacheKeyToken = "rxconsentmedications:";
    private const string LicenseCacheKey = "prmcustomerlicense";
    public const string ProductParameterCustomerLicense = "RegistrationCustomerLicense";

    /// <summary>
    /// Not read anywhere in this class; the cached user document is actually stored with a
    /// two-minute absolute expiration inside Init.
    /// </summary>
    private readonly TimeSpan _currentUserExpiration = TimeSpan.FromMinutes(5);
    private readonly TimeSpan _rxConsentMedicationsExpiration = TimeSpan.FromHours(1);
    private readonly TimeSpan _prmLicenseExpiration = TimeSpan.FromMinutes(10);
    
    /// <summary>
    /// Cleared at the start of every Init and set again only on success, so InitIfNeeded reloads
    /// after any failed attempt.
    /// </summary>
    private bool Initialized;
    /// <summary>
    /// Null until the first Init; ReloadUser and Save do nothing useful without it, and it stays
    /// set even when Init fails.
    /// </summary>
    private Guid? _userId;
    private readonly IMobileLog _logger = MobileLogger.Current;

    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IDralanoCache _dralanoCache;
    private readonly ICurrentUserContext _currentUserContext;

    public PrmCurrentUserSettingsRepository(IAppServerDbContext dbContextProvider, IDralanoCache dralanoCache, ICurrentUserContext currentUserContext)
    {
        _dbContextProvider = dbContextProvider;
        _dralanoCache = dralanoCache;
        _currentUserContext = currentUserContext;
    }

    /// <summary>
    /// Per-user key for the cached document, for example "prmCurrentUserXml:" followed by the
    /// user's Guid.
    /// </summary>
    private string CacheKey => $"{CurrentUserXmlCacheKey}{_userId}";
    private string RxConsentCacheKey => $"{CurrentUserXmlCacheKey}{RxConsentMedicationsCacheKeyToken}{_userId}";
    /// <summary>
    /// Holds no user id, so one cached license is shared by every user of this cache.
    /// </summary>
    private static string PrmLicenseCacheKey => $"{CurrentUserXmlCacheKey}{LicenseCacheKey}";

    public bool ReloadUser()
    {
        return ReloadUser(out _);
    }

    /// <summary>
    /// Rebuilds the document for the user from the last Init, bypassing the cache; returns false
    /// with a message if Init was never called.
    /// </summary>
    public bool ReloadUser(out string msg)
    {
        
        if (!_userId.HasValue)
        {
            msg = "Current userId is null";
            _logger.Error("Issues initializing current user settings: " + msg);
            return false;
        }

        var result = Init(_userId.Value, out msg, out _, true);
        if (!result) _logger.Error("Issues initializing current user settings: " + msg);
        return result;
    }

    public bool InitIfNeeded(Guid userUid) 
    {
        // Skips loading only when the same user is already loaded and the last Init succeeded; any
        // other user id forces a full Init through the cache.
        if (_userId == userUid && Initialized) return true;
        return Init(userUid);
    }

    public bool Init(Guid userUid)
    {
       var result = Init(userUid, out var msg, out _, false);
       if (!result) _logger.Error("Issues initializing current user settings: " + msg);
       return result;
    }

    public override bool Init(Guid userUid, out string msg)
    {
        return Init(userUid, out msg, out _, false);
    }
        
    /// <summary>
    /// Returns true with a message on success. On a cache hit, loadedFromCache is true and no
    /// database work is done; ignoreCache forces a rebuild. Any exception is logged and turned into
    /// a false result with its message.
    /// </summary>
    public bool Init(Guid userUid, out string msg, out bool loadedFromCache, bool ignoreCache, bool loginInitialLoad = false)
    {
        loadedFromCache = false;
        Initialized = false;
        try
        {
            lock (loading)
            {
                _userId = userUid;

                // When the key is missing, the default tuple is returned with a null document,
                // which counts as a miss below.
                var (partialXml, _, _) = _dralanoCache.Get<(PartialThreadSafeXmlDocument xml,DateTime userLastModified, DateTime userSettingsLastModified)>(CacheKey);
                var foundCachedUser = !ignoreCache && partialXml != null; 
                if (foundCachedUser)
                {
                    document = partialXml;
                    // Adopts the cached document's lock, so this instance and any other holder of
                    // the same document serialise their edits on one object.
                    loading = document.LoadingLock;
                    msg = "Current User Loaded from cache";
                    loadedFromCache = true;
                    Initialized = true;
                    return true;
                }
            
                using var objectContext = _dbContextProvider.GetDefaultObjectContext("PrmCurrentUser");

                // Loaded before the license check, but it is only used once a license is
                // available.
                var user = objectContext.GetObject<UserPRM>("LoadUserSettings", userUid); 

                // Without a license, Init fails and nothing is built or cached; msg carries the
                // reason from the license loader.
                if(!LoadLicense(objectContext, false, out msg, out var xmlLicense))
                {
                    return false;
                } 
                document = new PartialThreadSafeXmlDocument(loading);
                var node = document.CreateElement("CurrentUser");
                document.AppendChild(node);

                node.AppendDocument(xmlLicense);

                var propertiesNode = document.CreateElement("Properties");
                node.AppendChild(propertiesNode);
            
                AddProperty(propertiesNode, user, nameof(user.InstantMessageStatusUid));
                AddProperty(propertiesNode, user, nameof(user.Login));
                AddProperty(propertiesNode, user, nameof(user.Initials));
                AddProperty(propertiesNode, user, nameof(user.ICSSigLicense));
                AddProperty(propertiesNode, user, nameof(user.DralanoMobileLicense));
                AddProperty(propertiesNode, user, nameof(user.LicensedCPOCCMProfessional));
                AddProperty(propertiesNode, user.Person, nameof(user.Person.FirstName));
                AddProperty(propertiesNode, user.Person, nameof(user.Person.LastName));
                AddProperty(propertiesNode, user.Person, nameof(user.Person.FullName));
                AddProperty(propertiesNode, user.Person, nameof(user.Person.Name));
                AddProperty(propertiesNode, user, nameof(user.PersonUid));
                
                bool isProvider;
                Provider provider;
                isProvider = user.IsProvider(out provider);
                var isProviderNode = document.CreateElement("IsProvider");
                propertiesNode.AppendChild(isProviderNode);
                // Stored as "1" or "0" rather than as a boolean word.
                isProviderNode.InnerText = isProvider ? "1" : "0";

                // Empty means no KDB configuration was found. The value comes from the user
                // setting first and can be overridden by the provider below.
                Guid settingKdbConfigurationUid = Guid.Empty;

                SetAddIn(objectContext, "medicationpdrnetwork", node, SystemGuid.AddIn_PDRNetwork);
                SetAddIn(objectContext, "medicationepasurescript", node, SystemGuid.AddIn_ePASurescripts);
                
                if (user.UserSetting != null)
                {
                    settingKdbConfigurationUid = user.UserSetting.KdbConfigurationUid;
                    AddProperty(propertiesNode, user.UserSetting, "FontSize");
                    AddProperty(propertiesNode, user.UserSetting, "UserSettingUid");
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.ClinicCenterUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.JobEngineStatus));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.MasterServerStatus));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.CacheServerStatus));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.SelectionColor), true);
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.RequiredColor), true);
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.PatientInputColor), true);
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.BorderColor), true);
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.AutoCapitalization));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.AutoComplete));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.TryDelete));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.VoiceRecording));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.InkInput));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.DockingStyle));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.NoteSingleColumn));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.MinWidth));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.VisitSaveAddInUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.WarnOnCancelNote));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.MaximizeForms));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.MultiWindow));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.FormattingTemplateUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.UseNewOPSRPN));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.UseNewOPS));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.DisplayPrinterDialog));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.ProcessHMRulesOnNoteSave));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.CheckoutPlanTemplateUid));

                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.RPNPrintButtonUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.OPSPrintButtonUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.BackgroundSave));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.RxConsentFormattingTemplateUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.RxConsentAttachmentTypeUid));

                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.ShowRVUSearchingCPTUid));
                    AddProperty(propertiesNode, user.UserSetting, nameof(user.UserSetting.IncludeEMInMFU));

                    // The rx consent list uses SetRxConsentMedication as its callback, so each
                    // drug item can also carry its hicl_unique attribute.
                    AddGenericItem(objectContext, node, user.UserSetting.ClinicalNoteTypes.Document.DocumentElement, "clinicalnotetypes", typeof(ListClinicalNoteType), SetClinicalNoteType);
                    AddGenericItem(objectContext, node, user.UserSetting.RxConsentMedication.Document.DocumentElement, "rxconsentmedication", typeof(FDB_DrugName), SetRxConsentMedication, false);
                    AddXmlListItem(objectContext, node, user.UserSetting.DesktopAddIns.Document.DocumentElement, "desktopaddins", false);
                    AddXmlListItem(objectContext, node, user.UserSetting.FHIRClientAddIns.Document.DocumentElement, "fhirclientaddins", false);

                    //Load Practice settings
                    LoadPracticeSettings(node, objectContext);

                    var customNotePrintNode = document.CreateElement("customnoteprints");
                    node.AppendChild(customNotePrintNode);
                    AddGenericItem(objectContext, customNotePrintNode, user.UserSetting.PatientDemographicsPrint.Document.DocumentElement, CustomNotePrint.DemographicsNotePrint.ToString(), typeof(ListCustomNotePrint), null, false);
                    
                    // A stored OtherSettings string is parsed as XML and only its root attributes
                    // are copied. Malformed text throws, which the outer catch turns into a failed
                    // Init.
                    if (!string.IsNullOrEmpty(user.UserSetting.OtherSettings))
                    {
                        var otherSettings = new XmlDocument();
                        otherSettings.LoadXml(user.UserSetting.OtherSettings);
                        var otherSettingsNode = document.CreateElement("OtherSettings");
                        propertiesNode.AppendChild(otherSettingsNode);
                        XmlUtil.CopyAttributes(otherSettings.DocumentElement, otherSettingsNode, true);
                    }
                    else
                    {
                        // Used only when no OtherSettings are stored; it adds just the
                        // InfoButtonURL product parameter as an attribute, and adds no element
                        // when that parameter is absent.
                        var infobuttonlink = new ListProductParameterFactory(objectContext).FindFirst("ParameterName={0}", "InfoButtonURL");
                        if (infobuttonlink != null)
                        {
                            var otherSettingsNode = document.CreateElement("OtherSettings");
                            otherSettingsNode.SetAttribute("InfoButtonURL", infobuttonlink.StringValue);
                            propertiesNode.AppendChild(otherSettingsNode);
                        }
                    }
                    LoadFndConfigurations(node, objectContext);
                }
                if (isProvider) // define as a provider.
                {
                    LoadProviderSignature(provider, node, objectContext);
                    // Example: the user setting gives configuration A and the provider has
                    // Guid.Empty, so A is kept; a provider value B replaces A.
                    if (provider.KdbConfigurationUid != Guid.Empty) settingKdbConfigurationUid = provider.KdbConfigurationUid; // get Kdb from a provider if exists.
                }
                // The KdbConfigurationUid element is written only when one of the two sources gave
                // a non-empty Guid.
                if (settingKdbConfigurationUid != Guid.Empty) // save the Kdb value that's found 
                {
                    var node1 = document.CreateElement("KdbConfigurationUid");
                    propertiesNode.AppendChild(node1);
                    node1.InnerText = settingKdbConfigurationUid.ToString();
                }
                
                if (!string.IsNullOrEmpty(user.Settings))
                {
                    // Appending to InnerXml re-parses the CurrentUser node's whole content with
                    // the stored Settings text added. It has to run after all other children are
                    // added, and malformed text throws into the catch.
                    node.InnerXml += user.Settings;
                }
                else
                {
                    // An empty Settings element keeps the ./CurrentUser/Settings path present for
                    // SetSetting, UpdateDefaultBatch and Save when the user has nothing stored.
                    var settingsNode = document.CreateElement("Settings");
                    node.AppendChild(settingsNode);
                }
                
                LoadRequiredFields(objectContext);
                // This runs after the Settings section exists because it reads the ARBatch element
                // from there. It only runs on the login load, and the cached copy below includes
                // any reset it makes.
                if (loginInitialLoad) UpdateDefaultBatch(objectContext);

                // Users without a UserSetting row record DateTime.MinValue as their settings
                // modification time.
                var lastModifiedSettingsDate = user.UserSetting?.LastModifiedDate ?? DateTime.MinValue;
                // The cache entry holds the document together with both modification times and
                // expires two minutes after it is built.
                _dralanoCache.Add(CacheKey, (document, user.LastModifiedDate, lastModifiedSettingsDate), new MemoryCacheEntryOptions { AbsoluteExpiration = DateTime.UtcNow.AddMinutes(2) });

                msg = "Current User Loaded";
                Initialized = true;
                return true;
            }
        }
        catch (Exception e)
        {
            _logger.Error("Error loading CurrentUser", e);
            msg = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Clears the saved default AR batch in the in-memory Settings when that batch is no longer
    /// usable. The change reaches the database only if Save is called later.
    /// </summary>
    protected void UpdateDefaultBatch(ObjectContext objectContext)
    {
        var currentBatchXml = document.SelectSingleNode("./CurrentUser/Settings/ARBatch") as XmlElement;
        if (currentBatchXml != null)
        {
            var batchId = currentBatchXml.GetAttribute("ARBatchUid");
            if (!IsDefaultBatchCurrentAndOpen(objectContext, batchId))
            {
                // Clearing means an empty Guid and an empty Name; the ARBatch element itself stays
                // in place.
                currentBatchXml.SetAttribute("ARBatchUid", Guid.Empty.ToString());
                currentBatchXml.SetAttribute("Name", string.Empty);
            }
        }
    }

    /// <summary>
    /// Returns false for an empty or non-Guid id, Guid.Empty, a batch not found in the database, a
    /// batch that is not Open, or a GLDate other than today. Example: an Open batch dated yesterday
    /// returns false.
    /// </summary>
    protected bool IsDefaultBatchCurrentAndOpen(ObjectContext objectContext, string batchId)
    {
        if (string.IsNullOrEmpty(batchId)) return false;
        if (!Guid.TryParse(batchId, out var uid)) return false;
        if (uid == Guid.Empty) return false;

        // Read straight from the database, so a batch closed elsewhere is seen at once.
        var batch = objectContext.GetObjectFromTable<ARBatch>(uid, LoadRules.FromDatabase);
        if (batch == null) return false;

        var isOpen = batch is { ARBatchState: ARBatchStateEnum.Open };
        var isCurrent = batch is { GLDate: var d } && d == NeoDate.Today;

        if (!isOpen || !isCurrent) return false;

        return true;
    }

    /// <summary>
    /// Maps the enum to its setting name and delegates. Re-entering the same lock in the string
    /// overload is allowed because Monitor locks are reentrant.
    /// </summary>
    public void SetSetting(SettingType settingType, XmlElement element)
    {
        lock (loading)
        {
            SetSetting(GetSettingType(settingType), element);
        }
    }

    public void SetSetting(String settingType, XmlElement element)
    {
        lock (loading)
        {
            XmlElement setting = GetSettingElement(settingType);
            // XmlElement.RemoveAll drops both the children and the attributes, so the section
            // becomes exactly the children of the incoming element.
            setting.RemoveAll();
            foreach (XmlElement item in element.ChildNodes)
            {
                if (setting.OwnerDocument != null)
                {
                    // Deep-imports each child, because the incoming element belongs to another
                    // document and cannot be appended directly.
                    var node = setting.OwnerDocument.ImportNode(item, true);
                    setting.AppendChild(node);
                }
            }
        }
    }

    /// <summary>
    /// Persists only the Settings section and the desktop data, using the user id from the last
    /// Init. Does nothing if Init was never called.
    /// </summary>
    public void Save()
    {
        if(!_userId.HasValue) return;
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("CurrentUser").AuditDescription("Saving User Settings");
        
        // Evicts the cached document so the next Init rebuilds it from the saved row. The consent
        // medication cache entry is not touched here.
        _dralanoCache.Remove(CacheKey);

        // Loads a fresh copy of the user row from the database rather than reusing the object from
        // Init.
        var user = objectContext.GetObjectFromTable<UserPRM>(_userId.Value, LoadRules.FromDatabase);
        var settings = document.SelectSingleNode("./CurrentUser/Settings");
        if (settings != null) user.Settings = settings.OuterXml;

        SaveDesktopData(objectContext);

        // Stamped in local time, and credited to the user in the request context, which may differ
        // from the user whose settings are saved.
        user.LastModifiedDate = DateTime.Now;
        user.LastModifiedByUid = _currentUserContext.CurrentUser.UserId;
        objectContext.SaveChanges(true);
    }

    /// <summary>
    /// Read-through cache keyed per user with a one-hour lifetime. An empty set is not null, so an
    /// empty result is cached for the full hour too.
    /// </summary>
    public HashSet<ConsentMedicationSettingDto> GetConsentMedications()
    {
        var consentMedications = _dralanoCache.Get<HashSet<ConsentMedicationSettingDto>>(RxConsentCacheKey);
        if (consentMedications != null) return consentMedications;

        consentMedications = FetchConsentMedications();
        _dralanoCache.Add(RxConsentCacheKey, consentMedications, new MemoryCacheEntryOptions { AbsoluteExpiration = DateTime.UtcNow.Add(_rxConsentMedicationsExpiration) });

        return consentMedications;
    }

    private HashSet<ConsentMedicationSettingDto> FetchConsentMedications()
    {
        var consentMedications = new HashSet<ConsentMedicationSettingDto>();
        
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("CurrentUserSettings");
        // Returns an empty set when no document is loaded or no user setting id is known; the list
        // is then read from the database, not from the in-memory document.
        if (Xml == null || UserSettingUid == Guid.Empty) return consentMedications;

        var userListSetting = objectContext.GetObjectFromTable<ListUserSetting>(UserSettingUid, LoadRules.FromDatabase);
        if (userListSetting == null) return consentMedications;

        var doc = userListSetting.RxConsentMedication.Document;
        var itemNodes = doc?.SelectNodes("items/item");
        if (doc == null || itemNodes == null) return consentMedications;

        // Items without a Name attribute are skipped. Duplicate names collapse only as far as
        // ConsentMedicationSettingDto's equality allows.
        return itemNodes.Cast<XmlNode>()
                        .Select(x => x.Attributes?["Name"])
                        .Where(x => x != null)
                        .Select(x => new ConsentMedicationSettingDto() { DrugName = x.Value })
                        .ToHashSet();
    }

    /// <summary>
    /// Nothing is held open between calls, since every object context here is created and disposed
    /// within a single method.
    /// </summary>
    public override void Dispose() { }

    /// <summary>
    /// Callback for AddGenericItem. It adds hicl_unique only when the looked-up record is an
    /// FDB_DrugName with a non-null value, then copies the item's inner XML into the element.
    /// </summary>
    protected bool SetRxConsentMedication(XmlElement item, IListGeneric generic, XmlElement element)
    {
        if (generic is FDB_DrugName drugName && !drugName.IsDBNullValue(nameof(drugName.hicl_unique))) element.SetAttribute("hicl_unique", drugName.hicl_unique.ToString());
        element.InnerXml = item.InnerXml;
        return true;
    }

    public bool ReloadLicense()
    {
        return ReloadLicense(out _);
    }

    /// <summary>
    /// Refreshes only the shared cached license from the database; the current user's document is
    /// not rebuilt.
    /// </summary>
    public bool ReloadLicense(out string msg)
    {
        using var objectContext = _dbContextProvider.GetDefaultObjectContext("CurrentUserSettings");
        return LoadLicense(objectContext, true, out msg, out _);
    }

    /// <summary>
    /// On a cache hit, msg stays null and xmlLicense is the cached document. The || short-circuit
    /// loads from the database only on a miss.
    /// </summary>
    protected bool LoadLicense(ObjectContext objectContext, bool ignoreCache, out string msg, out XmlDocument xmlLicense)
    {
        msg = null;
        if (ignoreCache) return LoadAndCacheLicense(objectContext, out msg, out xmlLicense);

        xmlLicense = _dralanoCache.Get<XmlDocument>(PrmLicenseCacheKey);
        return xmlLicense != null || LoadAndCacheLicense(objectContext, out msg, out xmlLicense);
    }

    private bool LoadAndCacheLicense(ObjectContext objectContext, out string msg, out XmlDocument xmlLicense)
    {
        xmlLicense = LoadLicenseFromDb(objectContext, out msg);
        // Failed loads are not cached, so the next call tries the database again straight away.
        if (xmlLicense == null) return false;
        _dralanoCache.Add(PrmLicenseCacheKey, xmlLicense, new MemoryCacheEntryOptions{ AbsoluteExpiration = DateTime.UtcNow.Add(_prmLicenseExpiration) });
        return true;
    }

    private static XmlDocument LoadLicenseFromDb(ObjectContext objectContext, out string msg)
    {
        msg = null;
        // A missing parameter row and an empty XMLValue are both reported as an unlicensed
        // database.
        var value = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", ProductParameterCustomerLicense)?.XMLValue;

        if (string.IsNullOrEmpty(value))
        {
            msg = "The database is not licensed";
            return null;
        }

        var licence = new XmlDocument();
        try
        {
            // Parse errors are caught here and turned into a null result with a message, so no XML
            // exception leaves this method.
            licence.LoadXml(value);
        }
        catch (Exception e)
        {
            msg = "The PRM License is not valid because of " + e.Message;
            return null;
        }

        return licence;
    }
}
