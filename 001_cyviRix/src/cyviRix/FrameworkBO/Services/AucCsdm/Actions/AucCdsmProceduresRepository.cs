/*
 * Reads and changes visit procedures, procedure list entries and procedure modifiers inside a
 * caller-supplied ObjectContext, for AUC imaging results. Lookups use fetch specifications with
 * spans, so related visit, patient, provider and diagnosis data comes back in the same fetch.
 * Creation runs in two steps: IsCreateAllowed first rejects duplicates, and only then does the
 * injected creation service build the procedure, with the visit's rendering provider as the
 * provider. Deletion is handed straight to the injected deletion service. Nothing here commits the
 * context, so saving is left to the caller.
 */
using Ardalis.GuardClauses;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.FNC;
using static cyviRix.FrameworkBO.Services.Cdsm.Models.CdsmReports;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Core.Models.VisitProcedures;
using AppService.Core.Models.Visits;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using AppService.Core.Models.Users.Settings;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    /// <summary>
    /// The are specific one-off behaviors for AUC (Imaging auth company) integration
    /// these behaviors can easily be moved to shared/general implementation if the 
    /// behaviors are deemed not to be imaging specific. 
    /// </summary>
    public class AucCdsmProceduresRepository : IAucCdsmProceduresRepository
    {
        /// <summary>
        /// Upper bound on characters kept from the selected service text when a list procedure is
        /// created in AddSelectedProcedureIfNotDefined.
        /// </summary>
        private const int MaxProcedureShortDescriptionLength = 750;

        /// <summary>
        /// Injected services that do the actual creation and deletion work; this class only checks
        /// requests and converts their results.
        /// </summary>
        private readonly IVisitProcedureCreation _visitProcedureCreation;
        private readonly IVisitProcedureDeletion _visitProcedureDeletion;

        public AucCdsmProceduresRepository(IVisitProcedureCreation visitProcedureCreation,
            IVisitProcedureDeletion visitProcedureDeletion)
        {
            _visitProcedureCreation = visitProcedureCreation;
            _visitProcedureDeletion = visitProcedureDeletion;
        }

        /// <summary>
        /// Stores the modifier in the first empty of the four modifier slots. It returns true when
        /// the modifier is placed or was already present, and false only when all four slots hold
        /// other modifiers. Example: slots 1 and 2 filled and 3 empty, so the modifier lands in
        /// slot 3.
        /// </summary>
        public bool AddModifier(VisitProcedure vp, Guid procedureModifierUid)
        {
            // Checked first so the same modifier is never written into two slots.
            if (HasModifierAlreadyBeenAdded(vp, procedureModifierUid))
            {
                return true;
            }

            if (vp.ProcedureModifier1Uid == Guid.Empty)
            {
                vp.ProcedureModifier1Uid = procedureModifierUid;
                return true;
            }
            if (vp.ProcedureModifier2Uid == Guid.Empty)
            {
                vp.ProcedureModifier2Uid = procedureModifierUid;
                return true;
            }
            if (vp.ProcedureModifier3Uid == Guid.Empty)
            {
                vp.ProcedureModifier3Uid = procedureModifierUid;
                return true;
            }
            if (vp.ProcedureModifier4Uid == Guid.Empty)
            {
                vp.ProcedureModifier4Uid = procedureModifierUid;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the active list procedure whose Code matches the report's selected service code,
        /// or else builds a new radiology procedure from the report in the given context. The new
        /// object is not saved here.
        /// </summary>
        public ListProcedure AddSelectedProcedureIfNotDefined(ObjectContext objectContext, CdsmReport report)
        {
            ListProcedure procedure = GetListProcedure(objectContext, report.SelectedServiceCode);

            if (procedure != null)
            {
                return procedure;
            }

            ListProcedureFactory factory = new ListProcedureFactory(objectContext);

            // Code and ExternalID both take the service code, so later GetListProcedure calls on
            // that code can find this entry once it is stored.
            procedure = factory.CreateObject();
            procedure.ExternalID = report.SelectedServiceCode;
            procedure.Inactive = false;
            procedure.Code = report.SelectedServiceCode;
            // Truncation keeps long service text within MaxProcedureShortDescriptionLength (750);
            // the indication text goes into LongDescription in full.
            procedure.ShortDescription = report.SelectedServiceText.Truncate(MaxProcedureShortDescriptionLength);
            procedure.LongDescription = report.SelectedIndicationText;
            procedure.ProcedureCodeTypeUid = SystemGuid.ProcedureCodeType_Radiology;

            return procedure;
        }

        /// <summary>
        /// Runs the duplicate check first; OnSuccess calls the copy step only when that check
        /// passes, and otherwise the failure is handed back to the caller.
        /// </summary>
        public CommandResult<VisitProcedure> CreateFromExistingVisitProcedure(
            ObjectContext objectContext, 
            AucCdsmVisitProcedureCreateRequest vpcr,
            VisitProcedure origVisitProcedure)
        {
            return IsCreateAllowed(vpcr.Visit, vpcr.CreateRequest)
                .OnSuccess(() => CreateNewVisitProcedureFromExistingProcedure(
                    objectContext,
                    vpcr.CurrentUser, 
                    vpcr.CurrentUserSettings, 
                    vpcr.Visit,
                    vpcr.CreateRequest, 
                    origVisitProcedure));
        }

        /// <summary>
        /// Same flow as CreateFromExistingVisitProcedure, but it builds the procedure from the
        /// request alone rather than copying an existing one.
        /// </summary>
        public CommandResult<VisitProcedure> CreateVisitProcedure(ObjectContext objectContext,
            AucCdsmVisitProcedureCreateRequest vpcr)
        {
            return IsCreateAllowed(vpcr.Visit, vpcr.CreateRequest)
                .OnSuccess(() => CreateNewVisitProcedure(
                    objectContext,
                    vpcr.CurrentUser, 
                    vpcr.CurrentUserSettings, 
                    vpcr.Visit,
                    vpcr.CreateRequest));
        }

        /// <summary>
        /// Passes the request straight to the deletion service, with no duplicate or existence
        /// checks of its own.
        /// </summary>
        public void DeleteVisitProcedure(ObjectContext objectContext, AucCdsmVisitProcedureDeleteRequest vpdr)
        {
            _visitProcedureDeletion.DeleteVisitProcedure(objectContext,
                vpdr.CurrentUser,
                vpdr.Visit,
                vpdr.VisitProcedure,
                vpdr.DeleteRequest);
        }

        /// <summary>
        /// Finds one active list procedure by exact code, or returns null when none matches.
        /// </summary>
        public ListProcedure GetListProcedure(
            ObjectContext objectContext, 
            string code)
        {
            // The loaded mark for ListProcedure is cleared before querying, so that a procedure
            // just created is picked up.
            objectContext.UnMarkAsLoaded(typeof(ListProcedure));

            Qualifier qualifier = Qualifier.Format("Inactive = 0 and Code = {0} ",
                code);

            // With FetchLimit 1 and a descending LastModifiedDate sort, the most recently modified
            // row wins when several active rows share a code.
            FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListProcedure), true))
            {
                Qualifier = qualifier,
                FetchLimit = 1,
                SortOrderings = new PropertyComparer[]
                {
                    new PropertyComparer("LastModifiedDate", SortDirection.Descending)
                },
            };

            var result = (ListProcedure)objectContext.GetObject(fs);

            return result;
        }

        /// <summary>
        /// Matches the modifier text against ExternalID rather than Code. Null or whitespace input
        /// returns null without querying.
        /// </summary>
        public ListProcedureModifier GetListProcedureModifier(
            ObjectContext objectContext, 
            string modifier)
        {
            if (String.IsNullOrWhiteSpace(modifier))
            {
                return null;
            }

            ListProcedureModifier procedureModifier =
                new ListProcedureModifierFactory(objectContext)
                    .FindFirst("ExternalID={0}", modifier);

            return procedureModifier;
        }

        /// <summary>
        /// Loads a visit by uid together with its patient, rendering provider, provider, their
        /// persons and its visit procedures, and returns null when none is found.
        /// </summary>
        public Visit GetVisit(ObjectContext objectContext, Guid visitUid)
        {
            FetchSpecification<Visit> fetchSpecification = new FetchSpecification<Visit>(objectContext)
            {
                Qualifier = Qualifier.Format("VisitUid = {0}", visitUid),
                Spans = new[]
                {
                    "Visit",
                    "Visit.Patient",
                    "Visit.Patient.Person",
                    "Visit.RenderingProvider",
                    "Visit.RenderingProvider.Person",
                    "Visit.Provider",
                    "Visit.Provider.Person",
                    "Visit.VisitProcedureVisit",
                    "Visit.VisitProcedureVisit.VisitProcedure",
                }
            };

            IEntityObjectList<Visit> objectList = fetchSpecification.GetObjects();
            Visit visit = objectList.FirstOrDefault();


            return visit;
        }

        /// <summary>
        /// Fetches the visit by the procedure's VisitUid key; no related spans are requested.
        /// </summary>
        public Visit GetVisit(ObjectContext objectContext, VisitProcedure visitProcedure)
        {
            return objectContext.GetObject<Visit>(visitProcedure.VisitUid);
        }

        /// <summary>
        /// Loads one visit procedure by uid with its list procedure, visit, patient gender,
        /// providers, diagnoses, sibling procedures and observation orders, so callers can read
        /// them without further fetches. Returns null when not found.
        /// </summary>
        public VisitProcedure GetVisitProcedure(ObjectContext objectContext, Guid visitProcedureUid)
        {
            FetchSpecification<VisitProcedure> fetchSpecification = new FetchSpecification<VisitProcedure>(objectContext)
            {
                Qualifier = Qualifier.Format("VisitProcedureUid = {0}", visitProcedureUid),
                Spans = new[]
                {
                    "ListProcedure",
                    "Visit",
                    "Visit.Patient",
                    "Visit.Patient.Person",
                    "Visit.Patient.Person.ListGender",
                    "Visit.RenderingProvider",
                    "Visit.RenderingProvider.Person",
                    "Visit.Provider",
                    "Visit.Provider.Person",
                    "VisitProcedureDiagnosisVisitProcedure",
                    "VisitProcedureDiagnosisVisitProcedure.VisitDiagnosis",
                    "Visit.VisitProcedureVisit",
                    "Visit.VisitProcedureVisit.VisitProcedure",
                    "ObservationOrderVisitProcedure",
                    "ObservationOrderVisitProcedure.ObservationOrder",
                }
            };

            IEntityObjectList<VisitProcedure> objectList = fetchSpecification.GetObjects();
            VisitProcedure visitProcedure = objectList.FirstOrDefault();
            
            return visitProcedure;
        }

        /// <summary>
        /// Returns the first undeleted procedure on the visit with this code and performed flag, or
        /// null. A blank code returns null without a query.
        /// </summary>
        public VisitProcedure GetVisitProcedureByCode(ObjectContext objectContext, Guid visitUid, string code, bool isPerformed)
        {
            if (String.IsNullOrWhiteSpace(code))
            {
                return null;
            }

            FetchSpecification<VisitProcedure> fetchSpecification = new FetchSpecification<VisitProcedure>(objectContext)
            {
                Qualifier = Qualifier.Format("VisitUid = {0} AND Code = {1} AND IsPerformed = {2} AND IsDelete=0", visitUid, code, isPerformed ? 1 : 0)
            };

            var visitProcedure = new VisitProcedureFactory(objectContext).FindFirst(fetchSpecification);

            return visitProcedure;
        }

        /// <summary>
        /// Compares against all four slots, so a modifier in any slot counts as present.
        /// </summary>
        public bool HasModifierAlreadyBeenAdded(VisitProcedure vp, Guid procedureModifierUid)
        {
            return vp.ProcedureModifier1Uid == procedureModifierUid ||
                   vp.ProcedureModifier2Uid == procedureModifierUid ||
                   vp.ProcedureModifier3Uid == procedureModifierUid ||
                   vp.ProcedureModifier4Uid == procedureModifierUid;
        }

        /// <summary>
        /// Copies an existing procedure through the creation service and reduces its result to the
        /// new VisitProcedure. A failure carries the validation messages instead.
        /// </summary>
        private CommandResult<VisitProcedure> CreateNewVisitProcedureFromExistingProcedure(
            ObjectContext objectContext,
            CurrentUserDto currentUser,
            CurrentUserSettingsDto currentUserSettings, 
            Visit visit,
            VisitProcedureCreateRequestDto createRequest, 
            VisitProcedure origVisitProcedure)
        {
            var result = _visitProcedureCreation
                .CreateVisitProcedureFromExistingProcedure(objectContext,
                    currentUser, 
                    currentUserSettings, 
                    visit,
                    createRequest,
                    visit.RenderingProviderUid,
                    origVisitProcedure);

            if (!result.IsSuccess)
            {
                return CommandResult.Failure<VisitProcedure>(result.GetValidationResultErrorMessages());
            }

            return CommandResult.Success(result.Result.VisitProcedure);
        }

        /// <summary>
        /// Same result conversion as CreateNewVisitProcedureFromExistingProcedure, for a procedure
        /// built only from the request.
        /// </summary>
        private CommandResult<VisitProcedure> CreateNewVisitProcedure(
            ObjectContext objectContext,
            CurrentUserDto currentUser,
            CurrentUserSettingsDto currentUserSettings, 
            Visit visit,
            VisitProcedureCreateRequestDto createRequest)
        {
            var result = _visitProcedureCreation.CreateVisitProcedure(objectContext,
                currentUser, 
                currentUserSettings, 
                visit,
                createRequest,
                visit.RenderingProviderUid);

            if (!result.IsSuccess)
            {
                return CommandResult.Failure<VisitProcedure>(result.GetValidationResultErrorMessages());
            }

            return CommandResult.Success(result.Result.VisitProcedure);
        }

        /// <summary>
        /// Guard clauses throw when the visit, the request or its procedure is null, so these cases
        /// never come back as a failure result. A duplicate passes only when the request allows
        /// duplicates. Example: the procedure is already on the visit as performed, IsPerformed is
        /// true and IsAllowDuplicates is false, so the result is the failure below.
        /// </summary>
        private CommandResult<bool> IsCreateAllowed(Visit visit, VisitProcedureCreateRequestDto createRequest)
        {
            Guard.Against.Null(visit, nameof(visit));
            Guard.Against.Null(createRequest, nameof(createRequest));
            Guard.Against.Null(createRequest.Procedure, nameof(createRequest.Procedure));

            // Business logic checks

            ProcedureDto procedure = createRequest.Procedure;
            // Only procedures with the same performed flag count, so an ordered copy does not
            // block adding a performed one.
            bool isProcedureAlreadyAdded = IsProcedureAlreadyAdded(
                visit,
                procedure.ProcedureId,
                createRequest.CreateDto.IsPerformed);

            if (!isProcedureAlreadyAdded || createRequest.CreateDto.IsAllowDuplicates)
            {
                return true;
            }

            return CommandResult.Failure<bool>("Duplicate Visit Procedure add not allowed.");
        }

        private bool IsProcedureAlreadyAdded(Visit visit, Guid procedureUid, bool isServicePerformed)
        {
            // Searches the visit's loaded procedures, skipping deleted ones and those whose
            // performed flag differs.
            foreach (VisitProcedure vp in visit.VisitProcedureVisit.Find("IsPerformed={0} AND IsDelete=0",
                isServicePerformed ? 1 : 0))
            {
                // A match on either the procedure uid or the panel uid counts as already added.
                if (vp.ProcedureUid == procedureUid || vp.ProcedurePanelUid == procedureUid)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads with the same spans as GetVisitProcedure and returns the first match, or null when
        /// there is none.
        /// </summary>
        public VisitProcedure GetVisitProcedureCareTrak(ObjectContext objectContext, Guid visitProcedureUid)
        {
            FetchSpecification<VisitProcedure> fetchSpecification = new FetchSpecification<VisitProcedure>(objectContext)
            {
                Qualifier = Qualifier.Format("VisitUid = {0}", visitProcedureUid),
                Spans = new[]
                {
                    "ListProcedure",
                    "Visit",
                    "Visit.Patient",
                    "Visit.Patient.Person",
                    "Visit.Patient.Person.ListGender",
                    "Visit.RenderingProvider",
                    "Visit.RenderingProvider.Person",
                    "Visit.Provider",
                    "Visit.Provider.Person",
                    "VisitProcedureDiagnosisVisitProcedure",
                    "VisitProcedureDiagnosisVisitProcedure.VisitDiagnosis",
                    "Visit.VisitProcedureVisit",
                    "Visit.VisitProcedureVisit.VisitProcedure",
                    "ObservationOrderVisitProcedure",
                    "ObservationOrderVisitProcedure.ObservationOrder",
                }
            };

            IEntityObjectList<VisitProcedure> objectList = fetchSpecification.GetObjects();
            VisitProcedure visitProcedure = objectList.FirstOrDefault();

            return visitProcedure;
        }
    }
}
