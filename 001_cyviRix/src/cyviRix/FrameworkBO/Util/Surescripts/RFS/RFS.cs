/*
 * Asks Surescripts formulary (RFS) and patient benefit (PMBC) services about one proposed
 * medication, and orders the returned medication alternatives. RestSurescriptsService is built
 * either from raw identifiers, from which the first constructor assembles a new medication SIG and
 * detail, or from already loaded provider and visit-medication objects. Each Get method copies the
 * provider, visit and SIG values into an options object on the calling thread, then builds the
 * matching service on a worker thread and returns its Response. MedicationDtoComparer ranks
 * alternatives by preference level, then formulary status, strength and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.RFS;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using DTOs = AppService.Core.Models.Surescripts.RFS;
using System.Threading.Tasks;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    /// <summary>
    /// Sorts medication alternatives so the most preferred come first; each rule returns as soon as
    /// it decides, and later rules only break ties.
    /// </summary>
    public class MedicationDtoComparer<T1> : IComparer<MedicationDto>
    {
        /// <summary>
        /// Strength of the prescribed SIG; when non-empty, a drug with exactly this strength text
        /// sorts ahead of one with another strength.
        /// </summary>
        private string _medicationSIG_Strength = string.Empty;

        public MedicationDtoComparer(string MedicationSIG_Strength)
        {
            _medicationSIG_Strength = MedicationSIG_Strength;                        
        }

        /// <summary>
        /// Negative puts x first, positive puts y first.
        /// </summary>
        int IComparer<MedicationDto>.Compare(MedicationDto x, MedicationDto y)
        {
            // PreferenceLevel is a integer string
            if (x.PreferenceLevel != y.PreferenceLevel)
            {
                int xPreferenceLevel;
                if (int.TryParse(x.PreferenceLevel, out xPreferenceLevel))
                {
                    int yPreferenceLevel;
                    if (int.TryParse(y.PreferenceLevel, out yPreferenceLevel))
                    {
                        // Arguments are reversed so higher levels sort first: x "3" against y "1"
                        // gives 1.CompareTo(3) = -1, so x leads.
                        return yPreferenceLevel.CompareTo(xPreferenceLevel);
                    }
                    else
                    {
                        // Only x parsed, so the numeric value is placed ahead of the non-numeric
                        // one.
                        return -1;
                    }
                }
                else
                {
                    // x did not parse, so it goes after y whether or not y parses.
                    return 1;
                }
            }

            // FormularyStatusCode is a string containing an integer
            if (x.FormularyStatusCode != y.FormularyStatusCode)
            {
                int xFormularStatusCode;
                if (int.TryParse(x.FormularyStatusCode, out xFormularStatusCode))
                {
                    int yFormularStatusCode;
                    if (int.TryParse(y.FormularyStatusCode, out yFormularStatusCode))
                    {
                        // Descending again: codes "2" and "1" put the "2" entry first.
                        return yFormularStatusCode.CompareTo(xFormularStatusCode);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return 1;
                }
            }

            // Strength rules only apply when both drugs exist; otherwise the branches below put
            // the entry with a null Drug first.
            if (x.Drug != null && y.Drug != null)
            {
                // Prefer the selected Strength
                if (!string.IsNullOrEmpty(_medicationSIG_Strength))
                {
                    if (x.Drug.Strength != y.Drug.Strength)
                    {
                        // Text match only: "10" will not match "10.0" or "10 mg".
                        if (x.Drug.Strength == _medicationSIG_Strength) { return -1; }
                        if (y.Drug.Strength == _medicationSIG_Strength) { return 1; }
                    }
                }

                // Prefer lowest strength 
                if ((x.Drug.Name == y.Drug.Name)
                    && !string.IsNullOrEmpty(x.Drug.Strength) && !string.IsNullOrEmpty(y.Drug.Strength)
                    && x.Drug.Strength != y.Drug.Strength)
                {
                    double xStrength;
                    double yStrength;
                    // Strengths such as "5 mg" fail to parse, and ties fall through to the
                    // description.
                    if (double.TryParse(x.Drug.Strength, out xStrength) && double.TryParse(y.Drug.Strength, out yStrength))
                    {
                        if (xStrength != yStrength)
                        {
                            // Ascending, so for the same drug name "5" sorts before "10".
                            return xStrength.CompareTo(yStrength);
                        }
                    }
                }
            }
            else if (x.Drug == null && y.Drug != null) { return -1; }
            else if (x.Drug != null && y.Drug == null) { return 1; }

            // By Description
            if (x == null || x.Description == null) { return -1; }
            // Culture-aware string comparison; a null y.Description sorts before any non-null
            // x.Description.
            return x.Description.CompareTo(y.Description);
        }
    }

    /// <summary>
    /// Snapshots a proposed prescription and runs formulary and benefit requests for it without
    /// blocking the caller.
    /// </summary>
    public class RestSurescriptsService
    {
        #region Fields
        /// <summary>
        /// Passed unchanged to each service built in the Get methods.
        /// </summary>
        private PRMServerContext _serverContext;
        private ObjectContext _objectContext;
        /// <summary>
        /// Sent only with the benefit check, not the formulary request.
        /// </summary>
        private Guid? _pharmacyUid = null;
        /// <summary>
        /// May stay null when no active directory entry is found; the Get methods then send
        /// Guid.Empty.
        /// </summary>
        private ProviderDirectory _providerDirectory = null;
        /// <summary>
        /// Source of every medication value the Get methods send; both constructors must set it
        /// with a MedicationSIG attached.
        /// </summary>
        private RelVisitMedication _relVisitMedication = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a new SIG for the drug identified by medid and attaches it to the visit
        /// medication loaded from relVisitMedicationUid.
        /// </summary>
        public RestSurescriptsService(PRMServerContext serverContext, ObjectContext objectContext,
            short? days, int medid, Guid? eRxEligibilityUid, Guid? pharmacyUid, Guid providerUid,
            Guid? relVisitMedicationUid, string quantity, Guid? unitOfMeasureUid, bool? dispenseAsWritten)
        {
            _serverContext = serverContext;
            _objectContext = objectContext;
            _pharmacyUid = pharmacyUid;

            ProviderDirectoryFactory providerDirectoryFactory = new ProviderDirectoryFactory(objectContext);
            // Only an active directory row counts; when several match, the first one returned is
            // used.
            string providerFilter = string.Format("ProviderUid = '{0}' AND Inactive = 0", providerUid);
            IEntityObjectList<ProviderDirectory> listProvider = providerDirectoryFactory.Find(providerFilter);
            _providerDirectory = listProvider.Cast<ProviderDirectory>().FirstOrDefault();

            ViewFindDispensableFactory viewFindDispensableFactory = new ViewFindDispensableFactory(objectContext);

            // Looks up the dispensable drug for medid through the named view; the first row is
            // read, so at least one row must come back.
            var medAffectedByBrandDrugTable = viewFindDispensableFactory.FetchEntityList(
                        "LoadViewFindDispensable",
                        "@viewName", "FindDispensableDrug",
                        "@medid", medid);
            var medAffectedByBrandDrug = medAffectedByBrandDrugTable[0];

            RelVisitMedicationFactory relVisitMedicationFactory = new RelVisitMedicationFactory(objectContext);
            _relVisitMedication = relVisitMedicationFactory.CreateObject(relVisitMedicationUid);

            MedicationSIGFactory medicationSIGFactory = new MedicationSIGFactory(objectContext);

            // A fresh SIG with a single detail, which GetPMBCData later reads as FirstSIGDetail.
            var medicationSIG = medicationSIGFactory.CreateObject();
            _relVisitMedication.MedicationSIG = medicationSIG;
            SIGDetailFactory siGDetailFactory = new SIGDetailFactory(objectContext);
            var siGDetail = siGDetailFactory.CreateObject();
            medicationSIG.SIGDetailMedicationSIG.Add(siGDetail);

            // Drug identity fields come from the view row, not from the caller.
            medicationSIG.FDB_MEDID = medAffectedByBrandDrug.MEDID;
            medicationSIG.Name = medAffectedByBrandDrug.DescDisplay;
            medicationSIG.NDC = medAffectedByBrandDrug.NDC;

            PatienteRxEligibilityFactory patienteRxEligibilityFactory = new PatienteRxEligibilityFactory(objectContext);
            medicationSIG.PatienteRxEligibility = patienteRxEligibilityFactory.FindObject(eRxEligibilityUid);
            // Optional inputs are applied only when supplied, so the SIG's own defaults are kept
            // otherwise.
            if (unitOfMeasureUid.HasValue) medicationSIG.SIGQuantityUnitOfMeasureUid = unitOfMeasureUid.Value;
            if (dispenseAsWritten.HasValue) medicationSIG.DispenseAsWritten = dispenseAsWritten.Value;

            // days may be null, leaving the duration unset.
            siGDetail.DurationNull = days;
            siGDetail.Quantity = quantity;
        }

        /// <summary>
        /// Uses objects the caller has already loaded; no lookups happen here.
        /// </summary>
        public RestSurescriptsService(PRMServerContext serverContext, ObjectContext objectContext,
            Guid? pharmacyUid, ProviderDirectory providerDirectory, RelVisitMedication relVisitMedication)
        {
            _serverContext = serverContext;
            _objectContext = objectContext;
            _pharmacyUid = pharmacyUid;
            _providerDirectory = providerDirectory;
            _relVisitMedication = relVisitMedication;
        }

        #endregion


        /// <summary>
        /// previousParameters is passed through to the service, presumably to resume an earlier
        /// exchange.
        /// </summary>
        public Task<DTOs.ResponseDto> GetRFSData(string previousParameters = null)
        {
            // All values are read now, on the caller's thread, so later changes to the SIG do not
            // affect this request.
            var optionsDto = new RepresentativeFormularyService.OptionsDto()
            {
                PatienteRxEligibilityUid = _relVisitMedication.MedicationSIG.PatienteRxEligibilityUid,

                ProviderDirectoryUid = _providerDirectory?.ProviderDirectoryUid ?? Guid.Empty,
                Proposed_RelVisitMedicationUid = _relVisitMedication.RelVisitMedicationUid,
                VisitDate = _relVisitMedication.Visit != null ? _relVisitMedication.Visit.VisitDate : Neo.Core.NeoDate.Null,
                MedicationSIG_Name = _relVisitMedication.MedicationSIG.Name,
                MedicationSIG_DispenseAsWritten = _relVisitMedication.MedicationSIG.DispenseAsWritten,
                MedicationSIG_RefillQuantity = (_relVisitMedication.MedicationSIG.RefillQuantityNull.HasValue) ? _relVisitMedication.MedicationSIG.RefillQuantity : 0,
                MedicationSIG_FDB_MEDID = _relVisitMedication.MedicationSIG.FDB_MEDID,
                MedicationSIG_NDC = _relVisitMedication.MedicationSIG.NDC,
                MedicationSIG_Strength = _relVisitMedication.MedicationSIG.Strength,
                MedicationSIG_ControlledScheduleTag = _relVisitMedication.MedicationSIG.ControlledScheduleTag,
                MedicationSIG_PotencyUnitCode = _relVisitMedication.MedicationSIG.PotencyUnitCode,
                MedicationSIG_CreatedDateTime = _relVisitMedication.MedicationSIG.CreatedDateTime,
                MedicationSIG_WritenDate = _relVisitMedication.MedicationSIG.WrittenDate,
                MedicationSIG_EarliestFillDate = _relVisitMedication.MedicationSIG.EarliestFillDate,
                PreviousParameters = previousParameters
            };



            // The service does its work while being constructed, so building it on a worker thread
            // keeps the caller from waiting.
            return Task.Run(() =>
            {
                try
                {
                    var sendAndReceiver = new RepresentativeFormularyService(_serverContext, _objectContext, optionsDto, new NorsaviaDirectClientUtil());
                    
                    return sendAndReceiver.Response;

                }
                catch (Exception ex)
                {
                    // Any failure comes back as a response with Exception status instead of a
                    // faulted task, so callers must check Status.
                    return CreateRFSResponse(StatusEnum.Exception);
                }
            });

        }

        /// <summary>
        /// Copies the status into TransmitStatus as text, e.g. Exception becomes "Exception", with
        /// the reason as DenyStatus (empty by default).
        /// </summary>
        private static AppService.Core.Models.Surescripts.RFS.ResponseDto CreateRFSResponse(StatusEnum status, string reason = "")
        {
            return new DTOs.ResponseDto() { Status = status, TransmitStatus = new TransmitStatusDto() { Status = status.ToString(), DenyStatus = reason } };
        }

        public System.Threading.Tasks.Task<AppService.Core.Models.Surescripts.PMBC.ResponseDto> GetPMBCData(string previousParameters = null)
        {
            // Same snapshot as the formulary request plus pharmacy, author and first-detail
            // fields.
            var optionsDto = new PatientMedicationBenefitCheck.OptionsDto()
            {
                PharmacyUid = _pharmacyUid,
                PatienteRxEligibilityUid = _relVisitMedication.MedicationSIG.PatienteRxEligibilityUid,

                ProviderDirectoryUid = _providerDirectory?.ProviderDirectoryUid ?? Guid.Empty,
                Proposed_RelVisitMedicationUid = _relVisitMedication.RelVisitMedicationUid,
                VisitDate = _relVisitMedication.Visit != null ? _relVisitMedication.Visit.VisitDate : Neo.Core.NeoDate.Null,
                MedicationSIG_AuthorCode = _relVisitMedication.MedicationSIG.AuthorCode,
                MedicationSIG_Name = _relVisitMedication.MedicationSIG.Name,
                MedicationSIG_DispenseAsWritten = _relVisitMedication.MedicationSIG.DispenseAsWritten,
                MedicationSIG_RefillQuantity = (_relVisitMedication.MedicationSIG.RefillQuantityNull.HasValue) ? _relVisitMedication.MedicationSIG.RefillQuantity : 0,
                MedicationSIG_FDB_MEDID = _relVisitMedication.MedicationSIG.FDB_MEDID,
                MedicationSIG_NDC = _relVisitMedication.MedicationSIG.NDC,
                MedicationSIG_Strength = _relVisitMedication.MedicationSIG.Strength,
                MedicationSIG_ControlledScheduleTag = _relVisitMedication.MedicationSIG.ControlledScheduleTag,
                MedicationSIG_PotencyUnitCode = _relVisitMedication.MedicationSIG.PotencyUnitCode,
                MedicationSIG_CreatedDateTime = _relVisitMedication.MedicationSIG.CreatedDateTime,
                MedicationSIG_WritenDate = _relVisitMedication.MedicationSIG.WrittenDate,
                MedicationSIG_EarliestFillDate = _relVisitMedication.MedicationSIG.EarliestFillDate,
                SIGDetail_DirectionEPrescribe = (_relVisitMedication.MedicationSIG.FirstSIGDetail != null) ? _relVisitMedication.MedicationSIG.FirstSIGDetail.DirectionEPrescribe : string.Empty,
                SIGDetail_QuantityTrim = (_relVisitMedication.MedicationSIG.FirstSIGDetail != null) ? _relVisitMedication.MedicationSIG.FirstSIGDetail.QuantityTrim : string.Empty,
                SIGDetail_CommentEPrescribe = (_relVisitMedication.MedicationSIG.FirstSIGDetail != null) ? _relVisitMedication.MedicationSIG.FirstSIGDetail.CommentEPrescribe : string.Empty,
                SIGDetail_DurationNull = (_relVisitMedication.MedicationSIG.FirstSIGDetail != null) ? _relVisitMedication.MedicationSIG.FirstSIGDetail.DurationNull : null,
                PreviousParameters = previousParameters
            };



            return Task.Run(() =>
            {
                try
                {
                    // Like GetRFSData, the request runs during construction on a worker thread.
                    var sendAndReceiver = new PatientMedicationBenefitCheck(_serverContext, _objectContext, optionsDto, new NorsaviaDirectClientUtil());

                    return sendAndReceiver.Response;

                }
                catch (Exception ex)
                {
                    // Errors become an Exception-status PMBC response, mirroring the formulary
                    // path.
                    return CreatePMBCResponse(StatusEnum.Exception);
                }
            });

        }

        /// <summary>
        /// Same shape as CreateRFSResponse, but builds the PMBC response type.
        /// </summary>
        private static AppService.Core.Models.Surescripts.PMBC.ResponseDto CreatePMBCResponse(StatusEnum status, string reason = "")
        {
            return new AppService.Core.Models.Surescripts.PMBC.ResponseDto() { Status = status, TransmitStatus = new TransmitStatusDto() { Status = status.ToString(), DenyStatus = reason } };
        }
    }
}
