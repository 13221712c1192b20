/*
 * Writes XML elements describing one visit procedure into a writer: the procedure's code details,
 * modifiers, notes, linked diagnoses and its first referral. It can also nest output from visit,
 * patient, appointment and provider content sources. The first Load overload writes into a
 * caller's writer under a caller's prefix, while the second starts its own output, wraps
 * everything in a VisitProcedure element, and leaves Save to return it. Both call LoadData first,
 * which fills the procedure, appointment, provider and referral fields; FormatElements reads those
 * fields, so it only runs after LoadData returns true. Dynamic procedure notes are built by
 * walking a Dpn XML tree recursively.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;
using cyviRix.FrameworkBO.Util.ChartAccess;

namespace FrameworkBO.Util.DataFormatters
{
    class ProcedureContentSource : ContentSourceBase
    {
        /// <summary>
        /// Set by LoadData and set back to null at the end of each Load, so FormatElements can only
        /// use it between those two points.
        /// </summary>
        private VisitProcedure procedure = null;
        /// <summary>
        /// True when the request string contains "InVisit" or "ForPatient"; FormatElements then
        /// nests visit and patient output.
        /// </summary>
        private bool callVisit;
        /// <summary>
        /// Patient referrals whose VisitProcedureUid matches the loaded procedure; FormatElements
        /// writes only the first one.
        /// </summary>
        private IEntityObjectList<PatientReferral> referrals;
        /// <summary>
        /// Request string from the last LoadData call, passed unchanged to every nested content
        /// source.
        /// </summary>
        private string requestedFields = "";
        /// <summary>
        /// Copied from the procedure's visit; while it is Guid.Empty, no nested appointment output
        /// is written.
        /// </summary>
        private Guid appointmentUid = Guid.Empty;
        /// <summary>
        /// Rendering provider of the visit, or the visit's provider when no rendering provider is
        /// set; Guid.Empty suppresses nested provider output.
        /// </summary>
        private Guid providerUid = Guid.Empty;
        /// <summary>
        /// Each member's ToString() is used as an output element name, so renaming a member changes
        /// the generated XML.
        /// </summary>
        public enum FieldNames
        {
            ProcedureName,
            ProcedureNameWithCode,
            ProcedureCode,
            ProcedureCodeTypeName,
            LongDescription,
            Unit,
            Modifier1,
            Modifier2,
            Modifier3,
            Modifier4,
            Notes,
            ProcedureNoteText, // user defined
            ProcedureReferralTrackingStatus,
            ProcedureReferralServiceSite,
            ProcedureReferralAppointment,
            ProcedureReferralNotes,
            ProcedureReferralProviderCareType,
            DxAssociations,
            DxAssociationsWithCodes,
            ProcedureReferralProviderNotes,
        }

        public ProcedureContentSource()
        {}


        /// <summary>
        /// Nested overload: it uses the caller's writer and prefix and writes no wrapper element. A
        /// request naming "InVisitProvider" also contains "InVisit", so it sets callVisit too.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, Guid visitProcedureUid, string data, string fieldParameters)
        {
            this.writer = inWriter;
            this.Prefix = prefix;
            this.callVisit = fieldsRequestedDocument.Contains("InVisit") || fieldsRequestedDocument.Contains("ForPatient");
            if (LoadData(objectContext, visitProcedureUid, fieldsRequestedDocument))
            {
                this.FormatElements();
            }
            // Cleared whether or not LoadData found a procedure.
            this.procedure = null;
        }


        /// <summary>
        /// Standalone overload: nothing is written unless LoadData succeeds, and the prefix is left
        /// as it was.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid visitProcedureUid, string data, string fieldParameters)
        {
            if (LoadData(context, visitProcedureUid, fieldsRequestedDocument))
            {
                this.InitializeOutput();
                this.writer.WriteStartElement("VisitProcedure");
                // Computed before FormatElements, which reads it to decide on nested visit and
                // patient output.
                this.callVisit = fieldsRequestedDocument.Contains("InVisit") || fieldsRequestedDocument.Contains("ForPatient");
                this.FormatElements();
                this.writer.WriteEndElement();
            }
            this.procedure = null;
        }


        /// <summary>
        /// Returns an empty string when no writer was ever assigned; otherwise returns whatever
        /// TerminateOutput produces.
        /// </summary>
        public override string Save()
        {
            if (this.writer == null)
            {
                return "";
            }

            return TerminateOutput();
        }


        /// <summary>
        /// Returns an empty list for every input.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            return new List<Guid>();
        }


        /// <summary>
        /// Loads the procedure either from the context's object table (UseContextObjects) or
        /// through the "LoadVisitProcedureCS" factory query. It then loads the visit and referrals
        /// only when the matching fields are needed. Returns false when no procedure is found.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid visitProcedureUid, string fields)
        {
            this.requestedFields = fields;

            // An objectContext that is already set is kept; the argument is adopted only when none
            // exists. Nested sources later receive this.objectContext.
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }
            // These three calls pass the request string; the later checks pass null and use only
            // the boolean result.
            this.NeedsField(fields, "Appointment");
            this.NeedsField(fields, "InVisitProvider");
            this.NeedsField(fields, "ProcedureReferral");

            if (this.UseContextObjects)
            {
                // The "as" cast yields null when the lookup returns no VisitProcedure, which makes
                // the method return false below.
                this.procedure = context.GetObjectFromTable<VisitProcedure>(visitProcedureUid, ObjectContext.LoadRules.SyncAll | ObjectContext.LoadRules.Subordinates) as VisitProcedure;
                if (NeedsField(null, "Appointment") || NeedsField(null, "InVisitProvider"))
                {
                    if (procedure != null)
                    {
                        Visit visit = context.GetObjectFromTable<Visit>(procedure.VisitUid, ObjectContext.LoadRules.SyncAll | ObjectContext.LoadRules.Subordinates) as Visit;
                        if (visit != null)
                        {
                            appointmentUid = visit.AppointmentUid;
                            // provider info comes from Visit.RenderingProviderUid
                            if (visit.RenderingProviderUid != Guid.Empty)
                            {
                                // Rendering provider wins; a visit with RenderingProviderUid =
                                // Guid.Empty falls back to ProviderUid.
                                providerUid = visit.RenderingProviderUid;
                            }
                            else
                            {
                                providerUid = visit.ProviderUid;
                            }
                        }
                    }
                }

                // Referrals are queried only for a loaded procedure, using an IN condition that
                // holds a single uid.
                if (NeedsField(null, "ProcedureReferral") && this.procedure != null)
                {
                    DynamicQualifier dq = new DynamicQualifier();
                    dq.AppendInCondition("VisitProcedureUid", new object[] { this.procedure.VisitProcedureUid });
                    FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(PatientReferral), true));
                    fs.Qualifier = dq.Qualifer;
                    referrals = context.GetLocalObjects<PatientReferral>(fs);
                }
                // Returns false with no procedure, and in that case the visit and referral lookups
                // above are skipped.
                return this.procedure != null;
            }
            else
            {
                VisitProcedureFactory factory = new VisitProcedureFactory(context);
                // The query can return several rows; only the first is used.
                IEntityObjectList<VisitProcedure> procedures = factory.FetchEntityList("LoadVisitProcedureCS", "@VisitProcedureUid", visitProcedureUid);
                if (procedures != null && procedures.Count > 0)
                {
                    this.procedure = procedures[0];
                }
                else
                {
                    // Returns before any visit or referral lookup, so those fields keep their
                    // earlier values.
                    return false;
                }
                
                if (NeedsField(null, "Appointment") || NeedsField(null, "InVisitProvider"))
                {
                    // When FindObject yields null, appointmentUid and providerUid are left
                    // unchanged.
                    Visit visit = new VisitFactory(context).FindObject(procedure.VisitUid);
                    if (visit != null)
                    {
                        appointmentUid = visit.AppointmentUid;
                        // provider info comes from Visit.RenderingProviderUid
                        if (visit.RenderingProviderUid != Guid.Empty)
                        {
                            providerUid = visit.RenderingProviderUid;
                        }
                        else
                        {
                            providerUid = visit.ProviderUid;
                        }
                    }
                }

                if (NeedsField(null, "ProcedureReferral"))
                {
                    DynamicQualifier dq = new DynamicQualifier();
                    dq.AppendInCondition("VisitProcedureUid", new object[] { this.procedure.VisitProcedureUid });
                    FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(PatientReferral), true));
                    fs.Qualifier = dq.Qualifer;
                    referrals = context.GetLocalObjects<PatientReferral>(fs);
                }

            }
            return true;
        }

        /// <summary>
        /// Dereferences procedure directly, so LoadData must have returned true. Procedure details
        /// need procedure.Procedure; the nested sections below are checked on their own.
        /// </summary>
        protected void FormatElements()
        {
            if (this.procedure.Procedure != null)
            {
                this.FormatElement(FieldNames.ProcedureName.ToString(), this.procedure.Procedure.ShortDescription);
                this.FormatElement(FieldNames.ProcedureNameWithCode.ToString(), this.procedure.Procedure.Code + " - " + this.procedure.Procedure.ShortDescription);
                this.FormatElement(FieldNames.ProcedureCode.ToString(), this.procedure.Procedure.Code);
                this.FormatElement(FieldNames.ProcedureCodeTypeName.ToString(), this.procedure.Procedure.ProcedureCodeTypeName);
                // Unit is written only when its database column is not null.
                if (!this.procedure.IsDBNullValue("Unit"))
                {
                    this.FormatElement(FieldNames.Unit.ToString(), this.procedure.Unit.ToString());
                }
                this.FormatElement(FieldNames.LongDescription.ToString(), this.procedure.Procedure.LongDescription);

                // Each modifier is checked on its own, so Modifier3 can appear without Modifier2.
                if (this.procedure.ProcedureModifier1 != null)
                {
                    this.FormatElement(FieldNames.Modifier1.ToString(), this.procedure.ProcedureModifier1.ANSICode);
                }
                if (this.procedure.ProcedureModifier2 != null)
                {
                    this.FormatElement(FieldNames.Modifier2.ToString(), this.procedure.ProcedureModifier2.ANSICode);
                }
                if (this.procedure.ProcedureModifier3 != null)
                {
                    this.FormatElement(FieldNames.Modifier3.ToString(), this.procedure.ProcedureModifier3.ANSICode);
                }
                if (this.procedure.ProcedureModifier4 != null)
                {
                    this.FormatElement(FieldNames.Modifier4.ToString(), this.procedure.ProcedureModifier4.ANSICode);
                }

                this.FormatElement(FieldNames.Notes.ToString(), this.procedure.Notes);
                // User-defined note text takes precedence over DpnXml; it is wrapped in a pre
                // element after a newline marker.
                if (IsNotEmptyString(this.procedure.UserDefinedProcedureNoteText))
                {
                    this.FormatElement(FieldNames.ProcedureNoteText.ToString(), "<newline/><pre>" + ExtractRtfString(this.procedure.UserDefinedProcedureNoteText) + "</pre>");
                }
                else if (IsNotEmptyString(this.procedure.DpnXml))
                {
                    this.FormatElement(FieldNames.ProcedureNoteText.ToString(), GetDynamicProcedureNote(this.procedure.DpnXml, this.procedure.IsDelete));
                }

                // dx info
                StringBuilder sbDxNames = new StringBuilder();
                StringBuilder sbDxNamesWithCodes = new StringBuilder();
                // Diagnoses are joined with "; ". For example, diagnoses A (code X1) and B (code
                // Y2) give "A; B" and "X1 A; Y2 B".
                if (this.procedure.VisitProcedureDiagnosisVisitProcedure != null && this.procedure.VisitProcedureDiagnosisVisitProcedure.Count > 0)
                {
                    foreach (VisitProcedureDiagnosis vpd in this.procedure.VisitProcedureDiagnosisVisitProcedure)
                    {
                        if (sbDxNames.Length > 0)
                            sbDxNames.Append("; ");
                        sbDxNames.Append(vpd.VisitDiagnosis.Name);

                        if (sbDxNamesWithCodes.Length > 0)
                            sbDxNamesWithCodes.Append("; ");
                        sbDxNamesWithCodes.Append(vpd.VisitDiagnosis.Code + " " +vpd.VisitDiagnosis.Name);
                    }
                }

                // When there are no diagnoses, both diagnosis elements are omitted rather than
                // written empty.
                if (sbDxNames.Length > 0)
                {
                    this.FormatElement(FieldNames.DxAssociations.ToString(), sbDxNames.ToString());
                }

                if (sbDxNamesWithCodes.Length > 0)
                {
                    this.FormatElement(FieldNames.DxAssociationsWithCodes.ToString(), sbDxNamesWithCodes.ToString());
                }
            }

            // The patient uid comes from procedure.Visit; visit output uses the prefix "InVisit"
            // and patient output the prefix "For".
            if (this.callVisit && this.procedure.VisitUid != Guid.Empty)
            {
                VisitContentSource visit = new VisitContentSource();
                visit.UseContextObjects = this.UseContextObjects;
                visit.NestedCall = true;
                visit.Load(this.writer, "InVisit", this.objectContext, requestedFields, this.procedure.VisitUid, null, null);

                PatientContentSource patient = new PatientContentSource();
                patient.UseContextObjects = this.UseContextObjects;
                patient.NestedCall = true;
                patient.Load(this.writer, "For", this.objectContext, requestedFields, this.procedure.Visit.PatientUid, null, null); 
            }

            // Appointment output shares the "InVisit" prefix with the nested visit.
            if (NeedsField(null, "Appointment") && appointmentUid != Guid.Empty)
            {
                AppointmentContentSource appointment = new AppointmentContentSource();
                appointment.UseContextObjects = this.UseContextObjects;
                appointment.NestedCall = true;
                appointment.Load(this.writer, "InVisit", this.objectContext, requestedFields, appointmentUid, null, null);
            }

            if (NeedsField(null, "InVisitProvider") && providerUid != Guid.Empty)
            {
                ProviderContentSource provider = new ProviderContentSource();
                // Provider output always uses non-context loading, whatever this source's
                // UseContextObjects is.
                provider.UseContextObjects = false;
                provider.NestedCall = true;
                provider.Load(this.writer, "InVisit", this.objectContext, requestedFields, providerUid, null, null);
            }

            // Requires both a non-null PatientReferralVisitProcedure and a non-empty referrals
            // list; only referrals[0] is written.
            if (NeedsField(null, "ProcedureReferral") && this.procedure.PatientReferralVisitProcedure != null && referrals != null && referrals.Count > 0)
            {
                ProviderContentSource provider = new ProviderContentSource();
                provider.UseContextObjects = false;
                provider.NestedCall = true;
                if (referrals[0].PatientProviderRelationship != null)
                {
                    // The referral provider is nested under the "ProcedureReferral" prefix and is
                    // skipped when the referral has no provider relationship.
                    provider.Load(this.writer, "ProcedureReferral", this.objectContext, requestedFields, referrals[0].PatientProviderRelationship.ProviderUid , null, null);
                }

                PatientReferral referral = referrals[0];
                PatientProviderRelationship ppr = referral.PatientProviderRelationship;
                // The status needs both a non-empty uid and a loaded status object.
                if (referral.ReferralTrackingStatusUid != Guid.Empty && referral.ReferralTrackingStatus != null)
                {
                    this.FormatElement(FieldNames.ProcedureReferralTrackingStatus.ToString(), referral.ReferralTrackingStatus.Name);
                }
                if (ppr != null && ppr.ServiceSiteUid != Guid.Empty && ppr.ServiceSite != null)
                {
                    this.FormatElement(FieldNames.ProcedureReferralServiceSite.ToString(), ppr.ServiceSite.Name);
                }
                // AppointmentDateNull gates the element; the date is formatted with
                // dateFormatNumbersTime.
                if (referral.AppointmentDateNull.HasValue)
                {
                    this.FormatElement(FieldNames.ProcedureReferralAppointment.ToString(), referral.AppointmentDate.ToString(dateFormatNumbersTime));
                }
                // Referral notes are written whenever a referral is present, unlike the fields
                // above.
                this.FormatElement(FieldNames.ProcedureReferralNotes.ToString(), referral.Notes);
                if (ppr != null)
                {
                    this.FormatElement(FieldNames.ProcedureReferralProviderNotes.ToString(), ppr.Notes);
                    if (ppr.ProviderCareTypeUid != Guid.Empty && ppr.ProviderCareType != null)
                    {
                        this.FormatElement(FieldNames.ProcedureReferralProviderCareType.ToString(), ppr.ProviderCareType.Name);
                    }
                }
            }
        }

        /// <summary>
        /// A deleted procedure yields an empty string. Otherwise the root "Dpn" element is
        /// rendered, or an empty string is returned when it is absent.
        /// </summary>
        private string GetDynamicProcedureNote(string strXml, bool isDelete)
        {
            StringBuilder sb = new StringBuilder();
            if (isDelete)
                return sb.ToString();

            XmlDocument doc = new XmlDocument();
            // XmlDocument.LoadXml throws XmlException on malformed input, and nothing here catches
            // it.
            doc.LoadXml(strXml);
            XmlNode node = doc.SelectSingleNode("Dpn");
            if (node != null)
            {
                return GetDPNOneLevel(node);
            }
            return "";
        }

        /// <summary>
        /// A node carrying an ExcludeFromReport attribute, whatever its value, is dropped together
        /// with its whole subtree. A node without a Level attribute is treated as the root, and its
        /// children's texts are joined by NewLineSeparatedList. Any other node yields its own text,
        /// then its notes, then its children's texts.
        /// </summary>
        private string GetDPNOneLevel(XmlNode level)
        {
            StringBuilder sb = new StringBuilder();
            ArrayList arrOneLevel = new ArrayList();

            if (level.Attributes["ExcludeFromReport"] != null)
            {
                return sb.ToString();
            }

            if (level.Attributes["Level"] == null)//root
            {
                foreach (XmlNode child in level.ChildNodes)
                {
                    string childText = GetDPNOneLevel(child);
                    if (childText.Length > 0)
                        arrOneLevel.Add(childText);
                }
                sb.Append(NewLineSeparatedList(arrOneLevel));
            }
            else
            {
                // NaturalLanguage text wins; the attribute named by _fieldName is used only when
                // NaturalLanguage is missing.
                XmlAttribute att = level.Attributes["NaturalLanguage"];
                if (att == null)
                    att = level.Attributes[_fieldName];

                if (att != null && IsNotEmptyString(att.Value))
                {
                    sb.Append(att.Value);
                }
                // For example, Notes="mild" after the text "Pain" gives "Pain (mild)".
                att = level.Attributes["Notes"];
                if (att != null && IsNotEmptyString(att.Value))
                {
                    sb.Append(" (");
                    sb.Append(att.Value);
                    sb.Append(")");
                }

                foreach (XmlNode child in level.ChildNodes)
                {
                    string childText = GetDPNOneLevel(child);
                    if (childText.Length > 0)
                        arrOneLevel.Add(childText);
                }

                // The space and the child list are added only when some child produced text. The
                // children are joined with " and " unless the node has a non-empty Conjunctor,
                // such as "or", which becomes " or ".
                if (arrOneLevel.Count > 0)
                {
                    sb.Append(" ");
                    if (level.Attributes["Conjunctor"] == null || String.IsNullOrEmpty(level.Attributes["Conjunctor"].Value))
                        sb.Append(CommaSeparatedList(arrOneLevel, " and "));
                    else
                        sb.Append(CommaSeparatedList(arrOneLevel, " " + level.Attributes["Conjunctor"].Value + " "));
                }
            }
            return sb.ToString();
        }
    }
}
