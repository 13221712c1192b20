/*
 * Keeps a superbill row: patient, account, visit, providers, site, financial center, batch,
 * status, service dates and notes, with links to its procedures, diagnoses and other related rows.
 * NewVisitSuperbill and NewPatientSuperbill both build through NewSuperbill, which sets the shared
 * fields, the preliminary status and a fresh external number, and each then adds its own fields.
 * Instance methods move procedures, append notes, look up the liable account insurance and
 * validate contents, while RecomputeFinancials runs a database stored procedure for each
 * superbill. EntityCopy copies the columns of any entity into a new one in a given context.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cyviRix.Framework.Reporting;
using Neo.Database;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Columns are read and written through GetValue and SetValue, and related rows come from
    /// GetRelatedObject or GetRelatedObjects keyed by the uid column named in each call.
    /// </summary>
    public class Superbill : EntityObject
    {
        public Guid ARBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Related objects GetAccountInsurance(Association) loads.</summary>
        public enum Association { ClaimingProvider }
        public Guid ClaimingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// This is the position of the insurance now billed, matched against the DisplayOrder of an
        /// account insurance; a null value or one not above 0 counts as none chosen in
        /// GetCurrentLiabilityOwner.
        /// </summary>
        public int? CurrentCarrier { get { return GetValue<int?>(); } set { SetValue(value); } }
        public Guid DefaultBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultClaimingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultFinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultRenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DefaultServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool EPSDT { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Emergency { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime FirstFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool IsCombined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastFiledDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>The ledger sync helper of a financial job working on this superbill (not stored).</summary>
        public NonEntityObjects.Financials.LedgerSyncHelper LedgerSyncHelper { get; set; }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ServiceDateEnd { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ServiceDateStart is a NeoDate while ServiceDateEnd is a DateTime;
        /// GetAccountInsurance(int) passes the start date to pick the account period.
        /// </summary>
        public NeoDate ServiceDateStart { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<AR_ViewSuperbillAggregate> AR_ViewSuperbillAggregateSuperbill { get { return GetRelatedObjects<AR_ViewSuperbillAggregate>("SuperbillUid"); } }
        public Account Account { get { return GetRelatedObject<Account>("AccountUid"); } set { SetRelatedObject("AccountUid", value); } }
        public Provider ClaimingProvider { get { return GetRelatedObject<Provider>("ClaimingProviderUid"); } set { SetRelatedObject("ClaimingProviderUid", value); } }
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        public enum LiabilityOwnerDeterminationEnum { None = 0, CurrentCarrier = 1, PrimaryInsurance = 2 }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public IEntityObjectList<RelSuperbillCombinedServices> RelSuperbillCombinedServicesTargetSuperbill { get { return GetRelatedObjects<RelSuperbillCombinedServices>("TargetSuperbillUid"); } }
        public Superbill SuperbillAggregateSuperbill { get { return GetRelatedObject<Superbill>("SuperbillAggregateSuperbillUid"); } set { SetRelatedObject("SuperbillAggregateSuperbillUid", value); } }
        public IEntityObjectList<SuperbillDiagnosis> SuperbillDiagnosisSuperbill { get { return GetRelatedObjects<SuperbillDiagnosis>("SuperbillUid"); } }
        public IEntityObjectList<SuperbillProcedure> SuperbillProcedureSuperbill { get { return GetRelatedObjects<SuperbillProcedure>("SuperbillUid"); } }
        public ListSuperbillStatus SuperbillStatus { get { return GetRelatedObject<ListSuperbillStatus>("SuperbillStatusUid"); } set { SetRelatedObject("SuperbillStatusUid", value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }

        /// <summary>
        /// Of these uid columns, only VisitUid has a related-object property, the Visit property
        /// above.
        /// </summary>
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FeeSchedulePeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AmountAllowedSchedulePeriodUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid CreatedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }

        /// <summary>A new superbill for the visit: patient, account, case, appointment, providers, site, center and dates of the visit.</summary>
        public static Superbill NewVisitSuperbill(Guid visitUid, ObjectContext context, Guid userUid, Guid defaultBatchUid, WorkflowLog workflowLog)
        {
            // The visit is used with no null check, so visitUid must name an existing visit.
            Visit visit = new VisitFactory(context).FindObject(visitUid);
            // NewSuperbill already sets the patient, account, creator, batch, preliminary status
            // and external number; the visit's fields are added after it.
            Superbill superbill = NewSuperbill(context, visit.PatientUid, visit.AccountUid, userUid, defaultBatchUid);
            superbill.VisitUid = visit.VisitUid;
            superbill.AppointmentUid = visit.AppointmentUid;
            superbill.PatientCaseUid = visit.PatientCaseUid;
            superbill.ClaimingProviderUid = superbill.DefaultClaimingProviderUid = visit.ProviderUid;
            // A visit without a rendering provider (Guid.Empty) uses its provider for both roles:
            // provider P with an empty rendering provider gives claiming P and rendering P.
            superbill.RenderingProviderUid = superbill.DefaultRenderingProviderUid = visit.RenderingProviderUid != Guid.Empty ? visit.RenderingProviderUid : visit.ProviderUid;
            superbill.ServiceSiteUid = superbill.DefaultServiceSiteUid = visit.ServiceSiteUid;
            // Each value is set both as the working value and as its Default column, so the
            // defaults start out equal to what the visit gave.
            superbill.FinancialCenterUid = superbill.DefaultFinancialCenterUid = visit.FinancialCenterUid;
            superbill.ServiceDateStart = superbill.ServiceDateEnd = visit.VisitDate;
            // NewSuperbill has already assigned ExternalID, so the log line carries the new
            // number; a null workflowLog skips the logging.
            workflowLog?.Add(string.Format("Created Superbill {0} for visit {1}", superbill.ExternalID, visitUid), true);
            return superbill;
        }

        /// <summary>A new superbill of the person's patient on the account, dated today.</summary>
        public static Superbill NewPatientSuperbill(Guid personUid, ObjectContext context, Guid userUid, Guid accountUid)
        {
            // The first patient with the person's uid is used, and no null check follows.
            Patient patient = new PatientFactory(context).FindFirst("PersonUid = {0}", personUid);
            // No batch is given, so ARBatchUid and DefaultBatchUid are Guid.Empty.
            Superbill superbill = NewSuperbill(context, patient.PatientUid, accountUid, userUid, Guid.Empty);
            superbill.ServiceDateStart = superbill.ServiceDateEnd = DateTime.Today;
            return superbill;
        }

        static Superbill NewSuperbill(ObjectContext context, Guid patientUid, Guid accountUid, Guid userUid, Guid batchUid)
        {
            // The new row is created in the given context, and both public builders rely on this
            // one place for the fields they share.
            Superbill superbill = new SuperbillFactory(context).CreateObject();
            superbill.PatientUid = patientUid;
            superbill.AccountUid = accountUid;
            superbill.CreatedByUid = userUid;
            superbill.ARBatchUid = superbill.DefaultBatchUid = batchUid;
            superbill.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Preliminary;
            // force is true, so a number is always assigned, whatever ExternalID held.
            superbill.AssignUniqueExternalID(true);
            return superbill;
        }

        /// <summary>Gives the superbill the next free number (one above the highest numeric one), unless it has one and <paramref name="force"/> is false.</summary>
        public void AssignUniqueExternalID(bool force)
        {
            // With force false, an existing non-empty number is kept, but a null or empty one
            // still gets a number.
            if (!force && !string.IsNullOrEmpty(ExternalID))
                return;
            long highest = 0, number;
            // Every superbill the factory finds is scanned, and non-numeric ExternalIDs are
            // skipped: for "1200", "A7" and "1305" the highest is 1305, so this superbill gets
            // "1306"; if none is numeric it gets "1".
            foreach (Superbill superbill in new SuperbillFactory(Context).FindAllObjects())
            {
                if (long.TryParse(superbill.ExternalID, out number) && number > highest)
                    highest = number;
            }
            ExternalID = (highest + 1).ToString();
        }

        /// <summary>Sets batch, financial center, service site and providers (and their defaults) of the superbill.</summary>
        public void SetOverrideFinancialDetails(Guid arBatchUid, Guid financialCenterUid, Guid serviceSiteUid, Guid claimingProviderUid, Guid renderingProviderUid)
        {
            // The defaults are overwritten too, so after this call the working and default values
            // match again.
            ARBatchUid = DefaultBatchUid = arBatchUid;
            FinancialCenterUid = DefaultFinancialCenterUid = financialCenterUid;
            ServiceSiteUid = DefaultServiceSiteUid = serviceSiteUid;
            ClaimingProviderUid = DefaultClaimingProviderUid = claimingProviderUid;
            RenderingProviderUid = DefaultRenderingProviderUid = renderingProviderUid;
        }

        /// <summary>A new superbill in the context with this one's values (but its key), then the values given.</summary>
        public Superbill Clone(ObjectContext context, Dictionary<string, object> values)
        {
            // Related rows such as procedures and diagnoses are not cloned; only this row's
            // columns go through EntityCopy.
            return EntityCopy.Clone(this, context, values);
        }

        /// <summary>Moves the procedure (with its modifiers) onto the target superbill.</summary>
        public static void MoveSuperbillProcedureToAlternateTargetSuperbill(SuperbillProcedure superbillProcedure, Superbill targetSuperbill, WorkflowLog workflowLog)
        {
            // The source is read before SuperbillUid changes, so that the log names the superbill
            // the procedure came from; with no source, the log shows an empty name.
            Superbill source = superbillProcedure.Superbill;
            // Only the procedure's SuperbillUid changes here; this method neither saves anything
            // nor recomputes financials.
            superbillProcedure.SuperbillUid = targetSuperbill.SuperbillUid;
            workflowLog?.Add(string.Format("Moved procedure from Superbill {0} to Superbill {1}", source != null ? source.ExternalID : "", targetSuperbill.ExternalID));
        }

        /// <summary>Whether the superbill has a diagnosis of the same description; <paramref name="displayOrder"/> gets its display order (0 if none).</summary>
        public bool ContainsDiagnosis(SuperbillDiagnosis superbillDiagnosis, out int displayOrder)
        {
            // Matching uses ordinal, case-sensitive string equality on FullDescription, and the
            // first match wins when several diagnoses share a description.
            SuperbillDiagnosis found = SuperbillDiagnosisSuperbill.FirstOrDefault(d => d.FullDescription == superbillDiagnosis.FullDescription);
            // displayOrder is 0 on a miss, so the returned bool, not displayOrder, tells a miss
            // from a match.
            displayOrder = found != null ? found.DisplayOrder : 0;
            return found != null;
        }

        /// <summary>Appends a dated note (by the user, when given) to the superbill's notes.</summary>
        public void AddSuperbillNote(string note, string userName, bool isFollowUpAction)
        {
            // Each line is the current time in the culture's general short date and short time
            // form, then a space and the user name when one is given, then " (follow-up)" for
            // follow-up actions, then a colon, a space and the note.
            string line = string.Format("{0:g}{1}{2}: {3}", DateTime.Now, string.IsNullOrEmpty(userName) ? "" : " " + userName, isFollowUpAction ? " (follow-up)" : "", note);
            // Existing notes are kept and the new line goes after a newline; an empty Notes
            // becomes just the new line.
            Notes = string.IsNullOrEmpty(Notes) ? line : Notes + Environment.NewLine + line;
        }

        /// <summary>The account insurance in the given position (1 primary, 2 secondary ...) of the account period of the service date.</summary>
        public AccountInsurance GetAccountInsurance(int carrier)
        {
            // Null comes back when there is no account, no period for the start date, or no
            // insurance with that DisplayOrder; otherwise the first matching insurance is taken.
            AccountPeriod period = Account?.GetAccountPeriod(ServiceDateStart);
            return period?.AccountInsuranceAccountPeriod.FirstOrDefault(ai => ai.DisplayOrder == carrier);
        }

        /// <summary>Loads the related object named, then gives the account insurance of the current carrier.</summary>
        public AccountInsurance GetAccountInsurance(Association association)
        {
            // Reading ClaimingProvider loads it; for the ClaimingProvider association with no such
            // provider, the result is null and no insurance is looked at.
            if (association == Association.ClaimingProvider && ClaimingProvider == null)
                return null;
            // A null CurrentCarrier means the primary (1), while a CurrentCarrier of 0 is passed
            // as it is and looks for DisplayOrder 0.
            return GetAccountInsurance(CurrentCarrier ?? 1);
        }

        /// <summary>Who the superbill is billed to now: the current carrier, else the primary insurance (1); null when neither.</summary>
        public int? GetCurrentLiabilityOwner(out LiabilityOwnerDeterminationEnum determination)
        {
            // Only a carrier above 0 counts as chosen: CurrentCarrier 2 returns 2 with
            // CurrentCarrier, while null or 0 falls through to the primary-insurance check.
            if (CurrentCarrier.HasValue && CurrentCarrier.Value > 0)
            {
                determination = LiabilityOwnerDeterminationEnum.CurrentCarrier;
                return CurrentCarrier;
            }
            // With an account insurance of DisplayOrder 1 in the service-date period, the result
            // is 1 with PrimaryInsurance; without one, it is null with None.
            determination = GetAccountInsurance(1) != null ? LiabilityOwnerDeterminationEnum.PrimaryInsurance : LiabilityOwnerDeterminationEnum.None;
            return determination == LiabilityOwnerDeterminationEnum.None ? (int?)null : 1;
        }

        /// <summary>Sets the status Failed Validation when the superbill lacks a procedure, a diagnosis or a claiming provider; true when it is valid.</summary>
        public bool Validate()
        {
            // The claiming provider counts as present by its uid alone, and the related Provider
            // is not loaded for this check.
            bool valid = SuperbillProcedureSuperbill.Count > 0 && SuperbillDiagnosisSuperbill.Count > 0 && ClaimingProviderUid != Guid.Empty;
            // A valid superbill keeps whatever status it had; only a failure changes the status.
            if (!valid)
                SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Failed_Validation;
            return valid;
        }

        /// <summary>
        /// Recomputes the stored balances of the superbills (a stored procedure of the database, run per superbill);
        /// false with the error message when it fails.
        /// </summary>
        public static bool RecomputeFinancials(ObjectContext context, List<Guid> superbillUids, out string errorMessage, WorkflowLog workflowLog, NonEntityObjects.Financials.LedgerSyncHelper ledgerSyncHelper)
        {
            // errorMessage stays null on success.
            errorMessage = null;
            try
            {
                foreach (Guid superbillUid in superbillUids)
                {
                    // There is one stored-procedure call per uid, each with the @SuperbillUid
                    // parameter, so an empty list returns true without touching the database.
                    var command = new DataStoreCommand("AR_RecomputeSuperbillFinancials") { CommandType = CommandType.StoredProcedure };
                    command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@SuperbillUid", superbillUid));
                    // The first exception ends the loop, so superbills before it stay recomputed
                    // and later ones are not run; the method then returns false.
                    context.ExecuteNonQuery(command);
                    workflowLog?.Add(string.Format("Recomputed financials of superbill {0}", superbillUid));
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the exception's Message is kept, and the exception is not rethrown.
                errorMessage = ex.Message;
                workflowLog?.Add("Recompute failed: " + ex.Message, true);
                return false;
            }
        }
    }

    /// <summary>
    /// Creates and finds superbills within the context it is given; NewSuperbill and
    /// AssignUniqueExternalID both use it.
    /// </summary>
    public class SuperbillFactory : ObjectFactory<Superbill>
    {
        public SuperbillFactory(ObjectContext context) : base(context) { }
    }

    /// <summary>Copies of entity rows (the Clone methods of the entities).</summary>
    internal static class EntityCopy
    {
        /// <summary>A new T in <paramref name="context"/> with the source's column values (but its key), then the values given.</summary>
        internal static T Clone<T>(T source, ObjectContext context, System.Collections.Generic.IDictionary<string, object> values) where T : EntityObject
        {
            // The copy is a new object in the target context, which may differ from the source's
            // context.
            T copy = context.CreateObject<T>();
            foreach (string column in source.EntityMap.Columns)
            {
                // The primary key column is skipped so the copy keeps the key its creation gave
                // it; every other column, including the uid columns of related rows, is copied raw
                // from the row.
                if (column != source.EntityMap.PrimaryKeyColumn)
                    copy.Row[column] = source.Row[column];
            }
            // values may be null, which means no changes after the copy.
            if (values != null)
            {
                foreach (var value in values)
                    copy.SetProperty(value.Key, value.Value);
            }
            return copy;
        }
    }
}
