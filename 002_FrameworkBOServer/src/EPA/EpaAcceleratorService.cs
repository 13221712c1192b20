/*
 * Prepares what the client needs to open the ePA accelerator. LoadEpaAccelerator first reads the
 * user's saved provider list from settings. In patient-only mode it then builds a patient-specific
 * URL and token; otherwise it returns LoadProvider's result. LoadPatient gathers patient
 * identifiers and a prescriber SPI, asks the accelerator for post data and rewrites the route in
 * the returned URL. GetProviderSPI falls back from the chosen provider, to the patient's own
 * provider, to an EPA-enabled directory entry with a valid SPI.
 */
using System;
using AppService.Core.Models.EPA;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.EPA;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.EPA;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace FrameworkBO.Server.EPA
{
    public partial class EpaAcceleratorService : IEpaAcceleratorService
    {
        private readonly IEpaAccelerator _epaAccelerator;
        private readonly IEpaCommonService _epaCommonService;
        private readonly IAppServerDbContext _dbContextProvider;

        public EpaAcceleratorService(IEpaAccelerator epaAccelerator, IAppServerDbContext dbContextProvider, IEpaCommonService epaCommonService)
        {
            _epaAccelerator = epaAccelerator;
            _dbContextProvider = dbContextProvider;
            _epaCommonService = epaCommonService;
        }

        public CommandResult<InitEpaAcceleratorDto> LoadEpaAccelerator(ICurrentUserBase currentUser, bool patientOnlyMode, Guid? providerUid, Guid? patientUid, bool showPDC, string taskID)
        {
            // SavePatientOnlyProviders starts true; GetProviderSPI clears it only when the SPI
            // comes from the patient's own provider.
            var initEpaAcceleratorDto = new InitEpaAcceleratorDto { SavePatientOnlyProviders = true };

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("EpaAcceleratorService", null))
            {
                // The settings section depends on the mode; the value is a semicolon-separated
                // list of Guids.
                var providersXML = currentUser.GetSetting(patientOnlyMode ? "epaproviderspatientonly" : "epaproviders", "ProviderUids", default(string));
                if (!String.IsNullOrEmpty(providersXML))
                {
                    // For example, "a;b" gives two ids. An empty entry, such as the one after a
                    // trailing semicolon, or any malformed entry makes new Guid throw, and nothing
                    // here catches it.
                    var stringIds = providersXML.Split(';');
                    var ids = new Guid[stringIds.Length];
                    for (var i = 0; i < stringIds.Length; i++)
                    {
                        ids[i] = new Guid(stringIds[i]);
                    }

                    initEpaAcceleratorDto.ProviderIds = ids;
                }

                if (patientOnlyMode)
                {
                    // Patient-only mode cannot proceed without a patient id, so a missing one
                    // fails before any lookup.
                    if (!patientUid.HasValue)
                    {
                        return CommandResult.Failure<InitEpaAcceleratorDto>("Invalid Patient Id");
                    }
                    // Called inside the using block, so LoadPatient and its lookups use the
                    // still-open context.
                    return LoadPatient(currentUser, objectContext, patientUid.Value, providerUid, showPDC, taskID, initEpaAcceleratorDto);
                }
                return LoadProvider(initEpaAcceleratorDto);
            }
        }

        private CommandResult<InitEpaAcceleratorDto> LoadPatient(ICurrentUserBase currentUser, ObjectContext objectContext, Guid patientUid, Guid? providerUid, bool showPDC, string taskID, InitEpaAcceleratorDto initEpaAcceleratorDto, AcceleratorTypes acceleratorType = AcceleratorTypes.Worklist)
        {
            // GetProviderSPI runs before the null check on patient. A null patient only skips the
            // patient-provider fallback there, and the "Invalid patient" failure comes later.
            var patient = new PatientFactory(objectContext).FindObject(patientUid);
            Provider provider = null;
            if (providerUid.HasValue)
            {
                // An id that finds no provider leaves provider null, which is handled the same as
                // no id.
                provider = new ProviderFactory(objectContext).FindObject(providerUid);
            }
            var providerSPI = GetProviderSPI(objectContext, provider, patient, ref initEpaAcceleratorDto);

            if (patient != null)
            {
                var errorMessages = string.Empty;
                var token = string.Empty;
                var url = string.Empty;
                var patientExternalId = string.Empty;
                var beneficiaryCardId = string.Empty;
                var patientpbmPayorId = string.Empty;

                // Each identifier stays an empty string when its column is DB null, so the
                // accelerator always receives non-null strings.
                if (!patient.IsDBNullValue("ExternalID"))
                {
                    patientExternalId = patient.ExternalID;
                }
                // Only the first eligibility record supplies the subscriber and payor ids.
                if (patient.PatienteRxEligibilityPatient.Count > 0)
                {
                    if (!patient.PatienteRxEligibilityPatient[0].IsDBNullValue("SubscriberID"))
                    {
                        beneficiaryCardId = patient.PatienteRxEligibilityPatient[0].SubscriberID;
                    }
                    if (!patient.PatienteRxEligibilityPatient[0].IsDBNullValue("PayorID"))
                    {
                        patientpbmPayorId = patient.PatienteRxEligibilityPatient[0].PayorID;
                    }
                }

                // The accelerator fills token, url and errorMessages through the ref arguments;
                // errorMessages is used only when it returns false.
                var blResult = _epaAccelerator.GetPatientAcceleratorPostData(currentUser, objectContext, acceleratorType, patientExternalId, beneficiaryCardId, patientpbmPayorId, providerSPI, ref token, ref url, ref errorMessages);

                if (blResult)
                {
                    // For example, a URL ending #/worklist becomes #/mmpoc/taskorpdc. A taskID is
                    // ignored in this branch.
                    if (showPDC)
                    {
                        url = url.Replace("#/worklist", "#/mmpoc/taskorpdc");
                    }
                    else
                    {
                        // For example, taskID T1 with the Worklist type turns #/worklist into
                        // #/process/T1. Other accelerator types only append /T1.
                        if (!string.IsNullOrEmpty(taskID))
                        {
                            if (acceleratorType == AcceleratorTypes.Worklist)
                            {
                                url = url.Replace("#/worklist", "#/process");
                            }
                            url += $"/{taskID}";
                        }
                    }

                    initEpaAcceleratorDto.Url = url;
                    initEpaAcceleratorDto.AuthToken = token;

                    return CommandResult.Success(initEpaAcceleratorDto);
                }

                return CommandResult.Failure<InitEpaAcceleratorDto>(errorMessages);
            }
            return CommandResult.Failure<InitEpaAcceleratorDto>("Invalid patient");
        }

        private string GetProviderSPI(ObjectContext objectContext, Provider provider, Patient patient, ref InitEpaAcceleratorDto initEpaAcceleratorDto)
        {
            var providerSPI = string.Empty;
            if (provider != null)
            {
                providerSPI = _epaCommonService.GetSureScriptsProviderID(provider);
            }

            // Falls back to the patient's assigned provider when no provider was given or it
            // yielded no SPI.
            if (string.IsNullOrEmpty(providerSPI) && patient != null && patient.ProviderUid != Guid.Empty)
            {
                providerSPI = _epaCommonService.GetSureScriptsProviderID(patient.Provider);
                if (!String.IsNullOrEmpty(providerSPI))
                {
                    initEpaAcceleratorDto.SavePatientOnlyProviders = false;
                }
            }

            if (string.IsNullOrEmpty(providerSPI))
            {
                // Scans directory entries that have a provider and takes the first, in Find order,
                // whose SPI is valid and EPA is enabled. If none qualifies, an empty SPI is
                // returned.
                var facProviders = new ProviderDirectoryFactory(objectContext).Find("ProviderUid != null");

                foreach (var p in facProviders)
                {
                    if (ProviderDirectory.IsSPIValid(p.SPI) && p.IsEPAEnabled)
                    {
                        providerSPI = p.SPI;
                    }

                    if (!String.IsNullOrEmpty(providerSPI))
                    {
                        break;
                    }
                }
            }

            return providerSPI;
        }
    }
}
