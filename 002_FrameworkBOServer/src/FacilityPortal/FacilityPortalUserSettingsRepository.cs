/*
 * Loads the facility portal's clinical note types and their formatting templates from
 * configuration, keeps them in a shared cache, and answers which formatting template a visit or
 * note type should use. Init must run first. It reads the list product parameter's XML to find a
 * user setting uid, then reads that user setting's note-type list and parses each item into DTOs.
 * It stores the result in the shared cache for five minutes and in an instance field. The lookup
 * methods read only that instance field, so until Init succeeds they fall back to the default
 * visit template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Caching.InMemory;
using AppService.Core.Models.FacilityPortal;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.Interfaces.FacilityPortal;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Microsoft.Extensions.Caching.Memory;
using Neo;
using Neo.Core;

namespace FrameworkBO.Server.FacilityPortal
{
    public class FacilityPortalUserSettingsRepository : IFacilityPortalUserSettingsRepository
    {
        /// <summary>
        /// Snapshot set by Init and read by GetFormattingTemplateByClinicalNoteTypeId; it stays in
        /// place after the cache entry expires, until Init runs again.
        /// </summary>
        protected FacilityPortalClinicalNoteTypesDto _cachedFacilityPortalClinicalNoteTypes;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IDralanoCache _dralanoCache;
        /// <summary>
        /// Absolute lifetime of the cache entry written by Init, counted from the moment of the
        /// load.
        /// </summary>
        private readonly TimeSpan _currentClinicalNoteTypesExpiration = TimeSpan.FromMinutes(5.0);
        /// <summary>
        /// Serialises Init calls on this instance so two callers don't read the cache and rebuild
        /// the list at the same time.
        /// </summary>
        private object _loading = new object();
        private const string FacilityPortalClinicalNoteTypesCacheKey = "FacilityPortalClinicalNoteTypes";
        private readonly IMobileLog _logger = MobileLogger.Current;

        public FacilityPortalUserSettingsRepository(IAppServerDbContext dbContextProvider, IDralanoCache dralanoCache)
        {
            _dbContextProvider = dbContextProvider;
            _dralanoCache = dralanoCache;
        }

        private string CacheKey => FacilityPortalClinicalNoteTypesCacheKey;

        public bool Init(out string msg)
        {
            // Uses the cached list whenever one is present, and discards the loadedFromCache flag.
            return Init(out msg, out _, false);
        }

        public bool Init(out string msg, out bool loadedFromCache, bool ignoreCache)
        {
            loadedFromCache = false;

            try
            {
                lock (_loading)
                {
                    // The cache is always read first; with ignoreCache set, the value fetched here
                    // is then replaced by a fresh load from the database below.
                    _cachedFacilityPortalClinicalNoteTypes =
                        _dralanoCache.Get<FacilityPortalClinicalNoteTypesDto>(CacheKey);

                    // A cache hit ends here without touching the database; a miss or ignoreCache
                    // falls through to the load.
                    if (ignoreCache == false && _cachedFacilityPortalClinicalNoteTypes != null)
                    {
                        {
                            msg = "Clinical Note Types Loaded from cache";
                            loadedFromCache = true;
                            return true;
                        }
                    }


                    // The object context is opened under this class's name and disposed once
                    // parsing and caching are done.
                    using (ObjectContext objectContext =
                           _dbContextProvider.GetDefaultObjectContext(nameof(FacilityPortalUserSettingsRepository)))
                    {
                        // Step one: the product parameter holds the uid of the user setting that
                        // lists the note types; null means the parameter is missing, empty, or has
                        // no parseable uid.
                        var userSettingDto = GetUserSettingFromListProductParameter(objectContext);

                        if (userSettingDto == null)
                        {
                            msg = "ListProductParameter name FacilityPortal.Configuration.UserSetting is not defined.";
                            _logger.Error(
                                $"Issues getting Clinical Note Types for Facility Portal.  {msg}");                            
                            return false;
                        }

                        // Step two: the user setting's ClinicalNoteTypes list; a missing setting
                        // or an empty list stops the load.
                        var sourceDb = GetClinicalNoteTypesFromListUserSetting(objectContext, userSettingDto.UserSettingUid);

                        if (sourceDb == null || sourceDb.Items.Count == 0)
                        {
                            msg = $"ListUserSetting entry is not defined UserSettingUid {userSettingDto.UserSettingUid}.";
                            
                            _logger.Error(
                                $"Issues getting Clinical Note Types for Facility Portal.  {msg}");
                            return false;
                        }
                        
                        // Each note type is an item element under items, with Name and Uid
                        // attributes and an optional facilityportal child for its template.
                        var clinicalNoteTypes = sourceDb.Document.SelectNodes("items/item");
                        if (clinicalNoteTypes == null || clinicalNoteTypes.Count == 0)
                        {
                            msg =
                                $"ClinicalNoteTypes is empty for FacilityPortal ListUserSetting.  UserSettingUid is {userSettingDto.UserSettingUid}.";
                            
                            _logger.Error(
                                $"Issues getting Clinical Note Types for Facility Portal.  {msg}");
                            return false;
                        }

                        // A new DTO replaces the field, so entries from an earlier load don't
                        // survive a reload.
                        _cachedFacilityPortalClinicalNoteTypes = new FacilityPortalClinicalNoteTypesDto
                        {
                            ClinicalNoteTypes = new List<FacilityPortalClinicalNoteTypesDto.ClinicalNoteTypeDto>()
                        };

                        foreach (XmlNode clinicalNoteType in clinicalNoteTypes)
                        {
                            var nameAttr = clinicalNoteType.Attributes?["Name"];
                            var uidAttr = clinicalNoteType.Attributes?["Uid"];

                            // Items missing either attribute are skipped silently; if every item
                            // is skipped, an empty list is still cached and Init returns true.
                            if (nameAttr != null && uidAttr != null)
                            {
                                // A Uid that isn't a valid GUID makes Guid.Parse throw, and the
                                // catch below turns that into a false result carrying the
                                // exception message.
                                var facilityPortalClinicalNoteType =
                                    new FacilityPortalClinicalNoteTypesDto.ClinicalNoteTypeDto()
                                    {
                                        ClinicalNoteTypeUid = Guid.Parse(uidAttr.Value),
                                        Name = nameAttr.Value
                                    };

                                // The template is optional: with no facilityportal child, or one
                                // lacking Name or Uid, FormattingModel stays null and lookups for
                                // this type use the Guid.Empty fallback entry or the default
                                // template.
                                var formatting = clinicalNoteType.SelectSingleNode("facilityportal");
                                if (formatting != null)
                                {
                                    var formattingNameAttr = formatting.Attributes?["Name"];
                                    var formattingUidAttr = formatting.Attributes?["Uid"];

                                    if (formattingNameAttr != null && formattingUidAttr != null)
                                    {
                                        facilityPortalClinicalNoteType.FormattingModel =
                                            new FacilityPortalClinicalNoteTypesDto.FormattingTemplateDto
                                            {
                                                FormattingTemplateUid = Guid.Parse(formattingUidAttr.Value),
                                                Name = formattingNameAttr.Value
                                            };
                                    }
                                }


                                _cachedFacilityPortalClinicalNoteTypes.ClinicalNoteTypes.Add(
                                    facilityPortalClinicalNoteType);
                            }
                        }

                        // The entry expires at an absolute time, now plus five minutes; after
                        // that, an Init call without ignoreCache goes back to the database.
                        _dralanoCache.Add(CacheKey, _cachedFacilityPortalClinicalNoteTypes,
                            new MemoryCacheEntryOptions()
                            {
                                AbsoluteExpiration =
                                    DateTime.UtcNow.Add(_currentClinicalNoteTypesExpiration)
                            });

                        msg = "Facility Portal Clinical Note Types Loaded";
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                // Any exception, including malformed XML or an invalid GUID, is logged and
                // reported through msg instead of being rethrown.
                _logger.Error("Error loading Facility Portal Clinical Note Types", exception);
                msg = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// Shape held in the cache: a list of note types, each with its uid, its name and an
        /// optional formatting template.
        /// </summary>
        public class FacilityPortalClinicalNoteTypesDto
        {
            public IList<ClinicalNoteTypeDto> ClinicalNoteTypes { get; set; }

            public class ClinicalNoteTypeDto
            {
                public Guid ClinicalNoteTypeUid { get; set; }
                public string Name { get; set; }
                public FormattingTemplateDto FormattingModel { get; set; }
            }

            public class FormattingTemplateDto
            {
                public Guid FormattingTemplateUid { get; set; }
                public string Name { get; set; }
            }
        }

        /// <summary>
        /// Builds one identifier for each visit that exists and belongs to patientId, in input
        /// order. Unknown visits and visits of other patients are left out, and a repeated visit id
        /// yields a repeated entry. Each template comes from the in-memory note-type list through
        /// GetFormattingTemplateByClinicalNoteTypeId.
        /// </summary>
        public IList<FormattingTemplateIdentifier> GetTemplateIdsByVisits(IEnumerable<Guid> visitIds, Guid patientId)
        {
            var result = new List<FormattingTemplateIdentifier>();
            using (ObjectContext objectContext =
                   _dbContextProvider.GetDefaultObjectContext(nameof(FacilityPortalUserSettingsRepository)))
            {
                VisitFactory visitFactory = new VisitFactory(objectContext);

                foreach (var visitId in visitIds)
                {
                    var visit = visitFactory.FindObject(visitId);

                    if (visit != null && visit.PersonUid == patientId)
                    {
                        result.Add(
                            new FormattingTemplateIdentifier()
                            {
                                RootObjectUid = visitId,
                                FormattingTemplateUid = GetFormattingTemplateByClinicalNoteTypeId(visit.ClinicalNoteTypeUid)
                            });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns Guid.Empty when the visit isn't found, whereas a found visit always gets a
        /// template, at worst the system default.
        /// </summary>
        public Guid GetFormattingTemplateByVisitId(Guid visitId)
        {
            using (ObjectContext objectContext =
                   _dbContextProvider.GetDefaultObjectContext(nameof(FacilityPortalUserSettingsRepository)))
            {
                VisitFactory visitFactory = new VisitFactory(objectContext);
                var visit = visitFactory.FindObject(visitId);

                if (visit != null)
                {
                    return GetFormattingTemplateByClinicalNoteTypeId(visit.ClinicalNoteTypeUid);
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Resolution order: first the entry whose uid matches and has a template, then the entry
        /// with uid Guid.Empty as a catch-all, then SystemGuid.DefaultFacilityPortalVisitTemplate.
        /// For example, if note type A has no entry but the Guid.Empty entry points to template T,
        /// A resolves to T. With no such entry, or before Init has loaded anything, A resolves to
        /// the default.
        /// </summary>
        public Guid GetFormattingTemplateByClinicalNoteTypeId(Guid clinicalNoteTypeUid)
        {
            if (_cachedFacilityPortalClinicalNoteTypes != null)
            {
                var clinicalNoteType = _cachedFacilityPortalClinicalNoteTypes.ClinicalNoteTypes.FirstOrDefault(x =>
                    x.ClinicalNoteTypeUid == clinicalNoteTypeUid);
                if (clinicalNoteType?.FormattingModel != null)
                {
                    return clinicalNoteType.FormattingModel.FormattingTemplateUid;
                }

                clinicalNoteType = _cachedFacilityPortalClinicalNoteTypes.ClinicalNoteTypes.FirstOrDefault(x =>
                    x.ClinicalNoteTypeUid == Guid.Empty);
                if (clinicalNoteType?.FormattingModel != null)
                {
                    return clinicalNoteType.FormattingModel.FormattingTemplateUid;
                }
            }

            return SystemGuid.DefaultFacilityPortalVisitTemplate;
        }

        /// <summary>
        /// Parses the product parameter's XMLValue and reads its UserSettingUid and Name child
        /// elements; XElement.Parse throws on malformed XML, which reaches Init's catch.
        /// </summary>
        private FacilityPortalConfigurationsDto.UserSettingDto GetUserSettingFromListProductParameter(ObjectContext objectContext)
        {
            var listProductParameterBase = new ListProductParameterFactory(objectContext)
                .FindObject(SystemGuid.ProductParameter_FacilityPortal_UserSetting);
            string values = listProductParameterBase?.XMLValue;
            if (string.IsNullOrEmpty(values))
            {
                return null;
            }

            var xElement = XElement.Parse(values);

            XElement userSettingUidElement = xElement.XPathSelectElement($"./UserSettingUid");
            XElement userSetNameElement = xElement.XPathSelectElement($"./Name");
            Guid userSettinguUid;
            // TryParse leaves Guid.Empty when the element is missing or isn't a GUID, so both
            // cases return null below.
            Guid.TryParse(userSettingUidElement?.Value, out userSettinguUid);

            if (userSettinguUid != Guid.Empty)
            {
                return new FacilityPortalConfigurationsDto.UserSettingDto()
                {
                    UserSettingUid = userSettinguUid,
                    Name = userSetNameElement?.Value
                };
            }

            return null;
        }

        private UidList GetClinicalNoteTypesFromListUserSetting(ObjectContext objectContext,
            Guid userSettingUid)
        {
            // Returns null when the user setting doesn't exist or has no ClinicalNoteTypes value.
            var listUserSettingBase = new ListUserSettingFactory(objectContext).FindObject(userSettingUid);
            return listUserSettingBase?.ClinicalNoteTypes;
        }
    }
}
