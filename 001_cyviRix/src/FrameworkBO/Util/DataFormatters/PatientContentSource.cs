/*
 * Turns one patient record into XML elements for document templates. Load fetches the patient and
 * any related rows the requested fields need, then FormatElements writes them. Related rows come
 * either from objects already in the context or from named fetches. The fields patient, relations,
 * appointments and requestedFields are set by LoadData and read by FormatElements and its helpers,
 * so LoadData must run first. patientFormatter must also exist before FormatElements, because the
 * contact, program, condition and web-account helpers write through it. Provider,
 * responsible-party and care-plan sections are produced by other content sources that write into
 * the same writer.
 */
namespace FrameworkBO.Util.DataFormatters {
    using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
    using Neo.Core;
    using cyviRix.Framework.Util;
    using cyviRix.Prm.BusinessObject;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Defines the <see cref="PatientContentSource" />.
    /// </summary>
    public class PatientContentSource : PersonContentSource {
        /// <summary>
        /// Defines the requestedFields.
        /// </summary>
        private string requestedFields = "";

        /// <summary>
        /// Defines the patient.
        /// </summary>
        private Patient patient;

        /// <summary>
        /// Defines the subjectPronoun.
        /// </summary>
        private string subjectPronoun;

        /// <summary>
        /// Defines the objectPronoun.
        /// </summary>
        private string objectPronoun;

        /// <summary>
        /// Defines the possessive.
        /// </summary>
        private string possessive;

        /// <summary>
        /// Defines the acctUid.
        /// </summary>
        private Guid acctUid = Guid.Empty;

        /// <summary>
        /// Defines the relations.
        /// </summary>
        private IEntityObjectList<PatientProviderRelationship> relations;

        /// <summary>
        /// Defines the fieldParameters.
        /// </summary>
        private string fieldParameters;

        /// <summary>
        /// Defines the requestedFieldsForInfo.
        /// </summary>
        private string requestedFieldsForInfo;

        /// <summary>
        /// Defines the appointments.
        /// </summary>
        private IEntityObjectList<Appointment> appointments;

        /// <summary>
        /// Defines the "patientFormatter".
        /// </summary>
        private PatientFormatter patientFormatter;

        /// <summary>
        /// Defines the FieldNames.
        /// </summary>
        public enum FieldNames {
            /// <summary>
            /// Each member's ToString() is passed as the field or element name, for example Prefix
            /// + ContactsPhones as a start element, so renaming a member changes the names in the
            /// output. Some members, such as the tertiary-insurance elements, are not listed here
            /// because their names are built by string concatenation.
            /// </summary>
            PatientFirstName, PatientMiddleName, PatientLastName, PatientFullName, PatientLastCommaFirstName,
            PatientPrimaryAddressLine1, PatientPrimaryAddressLine2, PatientPrimaryAddressCity, PatientPrimaryAddressState, PatientPrimaryAddressZip, PatientPrimaryAddressFormatted, PatientSecondaryAddressLine1,
            PatientSecondaryAddressLine2, PatientSecondaryAddressCity, PatientSecondaryAddressState, PatientSecondaryAddressZip, PatientSecondaryAddressFormatted, PatientExternalID, PatientDOB, PatientAge,
            PatientBirthSex, PatientCurrentSex, PatientCurrentSexInitial, PatientMedicalRecordNumber, PatientSSN,
            PatientCellPhone, PatientFaxPhone, PatientHomePhone, PatientPagerPhone, PatientRxPhone, PatientWorkPhone,
            ObjectPronoun, SubjectPronoun, PossessivePronoun, PatientInfoSentence, PatientTitle, PatientPrimaryEmail, PatientSecondaryEmail,
            PatientMiddleInitial, PatientAKAFirstName, PatientAKALastName, PatientDeathDate,
            PatientMaritalStatus, PatientRace, PatientEthnicity, PatientLanguage, PatientDominantHand, PatientIsHispanic,
            PatientEmployer, PatientEmploymentStatus, PatientOccupation, PatientEmployedFrom, PatientEmployedTo,
            PatientPharmacyName, PatientPharmacyAddressLine1, PatientPharmacyAddressLine2, PatientPharmacyAddressCity, PatientPharmacyAddressState, PatientPharmacyAddressZip, PatientPharmacyAddressFormatted,
            PatientPharmacyCellPhone, PatientPharmacyFaxPhone, PatientPharmacyHomePhone, PatientPharmacyPagerPhone, PatientPharmacyRxPhone, PatientPharmacyWorkPhone,
            CapitalizedObjectPronoun, CapitalizedSubjectPronoun, CapitalizedPossessivePronoun,
            PatientPrimaryInsurancePayerPlan, PatientPrimaryInsuranceGroupID, PatientPrimaryInsuranceMemberID, PatientPrimaryInsuranceSubscriber, PatientPrimaryInsuranceSubscriberDOB, PatientPrimaryInsuranceSubscriberRelationship, PatientPrimaryInsuranceAuthorizeAssignment,
            PatientPrimaryInsurancePrimaryCoPay, PatientPrimaryInsuranceSpecialistCoPay, PatientPrimaryInsuranceOtherCoPay, PatientPrimaryInsuranceAddressLine1, PatientPrimaryInsuranceAddressLine2, PatientPrimaryInsuranceAddressCity, PatientPrimaryInsuranceAddressState, PatientPrimaryInsuranceAddressZip, PatientPrimaryInsuranceAddressFormatted,
            PatientSecondaryInsuranceAddressLine1, PatientSecondaryInsuranceAddressLine2, PatientSecondaryInsuranceAddressCity, PatientSecondaryInsuranceAddressState, PatientSecondaryInsuranceAddressZip, PatientSecondaryInsuranceAddressFormatted,
            PatientSecondaryInsurancePayerPlan, PatientSecondaryInsuranceGroupID, PatientSecondaryInsuranceMemberID, PatientSecondaryInsuranceSubscriber, PatientSecondaryInsuranceSubscriberDOB, PatientSecondaryInsuranceSubscriberRelationship, PatientSecondaryInsuranceAuthorizeAssignment,
            PatientSecondaryInsurancePrimaryCoPay, PatientSecondaryInsuranceSpecialistCoPay, PatientSecondaryInsuranceOtherCoPay, PatientSuffix, PatientPhoto,
            ContactsNamesLine, ContactsNamesMultiLine, ContactsRelationships, ContactsRelationshipsMultiLine, ContactsPhones, ContactsPhonesMultiLine, ContactsWithAddress,
            AccountName, AccountTotalBalance, AccountType, AccountFundType, AccountEligibilityFund, AccountRegion, AccountPatientBalance, PatientReferredTo, Header, Row, Column, AppointmentsLast90Days,
            FormattedText, MothersMaidenName, MaidenName, PatientPersonNotes, PatientGenderIdentity, PatientSexualOrientation, PatientStory, PatientProgram,
            WebAccountUserName,
            PatientCondition,
            PracticeProviderDirectAddress
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientContentSource"/> class.
        /// </summary>
        public PatientContentSource() : this(Guid.Empty) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatientContentSource"/> class.
        /// </summary>
        /// <param name="acctUid">The acctUid<see cref="Guid"/>.</param>
        public PatientContentSource(Guid acctUid) {
            // Guid.Empty makes FormatInsuranceInfo pick the patient's main account. Any other
            // value selects only the account whose AccountUid matches, whether or not it is the
            // main one.
            this.acctUid = acctUid;
        }

        /// <summary>
        /// The Load.
        /// </summary>
        /// <param name="inWriter">The inWriter<see cref="XmlTextWriter"/>.</param>
        /// <param name="prefix">The prefix<see cref="string"/>.</param>
        /// <param name="context">The context<see cref="ObjectContext"/>.</param>
        /// <param name="fieldsRequestedDocument">The fieldsRequestedDocument<see cref="string"/>.</param>
        /// <param name="patientUid">The patientUid<see cref="Guid"/>.</param>
        /// <param name="data">The data<see cref="string"/>.</param>
        /// <param name="inFieldParameters">The inFieldParameters<see cref="string"/>.</param>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid patientUid, string data, string inFieldParameters) {
            // This overload writes into a writer supplied by the caller, under the caller's
            // prefix. It adds no wrapping element and no output setup, which is how FormatElements
            // itself embeds the provider, responsible-party and care-plan sources.
            writer = inWriter;
            Prefix = prefix;
            fieldParameters = inFieldParameters;
            requestedFieldsForInfo = fieldsRequestedDocument;
            // The first context given is kept; later calls on the same instance keep using it and
            // ignore the new context argument.
            if (objectContext == null) {
                objectContext = context;
            }
            // When LoadData returns false because no patient was found, nothing is written and no
            // formatter is created.
            if (LoadData(objectContext, patientUid, fieldsRequestedDocument)) {
                patientFormatter = new PatientFormatter(new ContentSourceFormatters.FormatterDtos.FormatterInfoDto { prefix = Prefix, writer = writer });
                FormatElements();
            }
            // Clears the loaded patient after each call, whether or not anything was written. The
            // next Load must load it again before FormatElements runs.
            patient = null;
        }

        /// <summary>
        /// The Load.
        /// </summary>
        /// <param name="context">The context<see cref="ObjectContext"/>.</param>
        /// <param name="fieldsRequestedDocument">The fieldsRequestedDocument<see cref="string"/>.</param>
        /// <param name="patientUid">The patientUid<see cref="Guid"/>.</param>
        /// <param name="data">The data<see cref="string"/>.</param>
        /// <param name="inFieldParameters">The inFieldParameters<see cref="string"/>.</param>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid patientUid, string data, string inFieldParameters) {
            // This is the standalone form. It does not take a writer or a prefix, so output goes
            // through InitializeOutput and whatever Prefix is already set, and everything is
            // wrapped in a Patient element.
            fieldParameters = inFieldParameters;
            requestedFieldsForInfo = fieldsRequestedDocument;
            if (objectContext == null) {
                objectContext = context;
            }
            if (LoadData(objectContext, patientUid, fieldsRequestedDocument)) {
                // InitializeOutput runs before the formatter is built, so the DTO receives the
                // writer value that exists after that call rather than an earlier one.
                InitializeOutput();
                patientFormatter = new PatientFormatter(new ContentSourceFormatters.FormatterDtos.FormatterInfoDto { prefix = Prefix, writer = writer });
                writer.WriteStartElement("Patient");
                FormatElements();
                writer.WriteEndElement();
            }
            patient = null;
        }

        /// <summary>
        /// The Save.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public override string Save() {
            // Returns an empty string when no writer has been set, which avoids calling
            // TerminateOutput in that case.
            if (writer == null) {
                return "";
            } else {
                return TerminateOutput();
            }
        }

        /// <summary>
        /// The Navigate.
        /// </summary>
        /// <param name="context">The context<see cref="ObjectContext"/>.</param>
        /// <param name="fromRootObject">The fromRootObject<see cref="string"/>.</param>
        /// <param name="fromUid">The fromUid<see cref="Guid"/>.</param>
        /// <param name="querySpecification">The querySpecification<see cref="string"/>.</param>
        /// <param name="restrictedPatientInfo">The restrictedPatientInfo<see cref="cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient"/>.</param>
        /// <returns>The <see cref="List{Guid}"/>.</returns>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient restrictedPatientInfo) {
            // Only an Appointment root is handled: the result is a one-item list holding that
            // appointment's PatientUid. Any other root name gives an empty list.
            List<Guid> coll = new List<Guid>();
            if (objectContext == null) {
                objectContext = context;
            }

            if (fromRootObject == "Appointment") {
                AppointmentFactory fact = new AppointmentFactory(objectContext);
                Appointment appointment = fact.FindObject(fromUid);
                coll.Add(appointment.PatientUid);
            }

            return coll;
        }

        /// <summary>
        /// The LoadData.
        /// </summary>
        /// <param name="context">The context<see cref="ObjectContext"/>.</param>
        /// <param name="patientUid">The patientUid<see cref="Guid"/>.</param>
        /// <param name="fields">The fields<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        protected bool LoadData(ObjectContext context, Guid patientUid, string fields) {
            // Returns false only when the patient cannot be found. On success it has filled
            // patient, and, depending on the requested fields, relations, appointments and
            // requestedFields, for FormatElements to use.
            if (objectContext == null) {
                objectContext = context;
            }
            // Mappings are built from fieldParameters, so the caller must set that field before
            // calling this method, as both Load overloads do.
            PrepareMappings(fieldParameters, objectContext);

            // With UseContextObjects the patient and its relationships are read from objects
            // already held in the context. Otherwise each group of related rows is fetched with
            // its own named query, keyed by @PatientUid.
            if (UseContextObjects) {
                // ForceAll is passed as the load rule for this lookup. A null result ends the load
                // before any field checks run.
                patient = objectContext.GetObjectFromTable<Patient>(patientUid, Neo.Core.ObjectContext.LoadRules.ForceAll);
                if (patient == null) {
                    return false;
                }
                /* Patient specific pieces that require additional data */
                NeedsField(fields, "Employ");
                // These calls ignore NeedsField's return value. They are made only for their
                // effect before FormatElements asks NeedsField with null fields for the same
                // names.
                NeedsField(fields, "Occupation");
                NeedsField(fields, "Pharmacy");
                NeedsField(fields, "Account");
                NeedsField(fields, "Insurance");
                NeedsField(fields, "PatientPhoto");
                // requestedFields stays an empty string unless a provider or responsible-party
                // field is requested. In that case it becomes the full field document, which is
                // later passed to the nested provider and responsible-party sources.
                if (NeedsField(fields, "PracticeProvider")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "PrimaryCareProvider")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "ReferredBy")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "ReferTo")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "AccountResponsibleParty")) {
                    requestedFields = fields;
                }
                // Relationships are needed both for the PatientReferredTo section and for the
                // ReferredBy and ReferTo provider sections, so any one of these triggers the
                // lookup.
                if (
                    NeedsField(fields, FieldNames.PatientReferredTo.ToString()) ||
                    NeedsField(null, "ReferredBy") ||
                    NeedsField(null, "ReferTo")
                ) {
                    FetchSpecification spec = new FetchSpecification(typeof(PatientProviderRelationship));
                    // Restricts the local lookup to relationships whose PatientUid is this
                    // patient's PersonUid.
                    spec.Qualifier = Qualifier.Format("PatientUid={0}", patient.PersonUid);
                    relations = objectContext.GetLocalObjects<PatientProviderRelationship>(spec);
                }
                if (NeedsField(fields, "AppointmentsLast90Days")) {
                    // Takes all of the patient's appointments, sorted by StartDateTime ascending.
                    // The 90-day window is applied later in FormatAppointmentHistory.
                    appointments = patient.AppointmentPatient.GetSortedList("StartDateTime", SortDirection.Ascending); ;
                }

                // patient was already checked for null above, so this branch returns true whenever
                // it gets here.
                return patient != null;
            } else {
                // Fetch branch: the patient graph comes from the LoadPatientCSPatient query, and a
                // null result ends the load just as in the context branch.
                patient = objectContext.FetchObjectGraph<Patient>("LoadPatientCSPatient", new object[] { "@PatientUid", patientUid });
                if (patient == null) {
                    return false;
                }
                NeedsField(fields, "PatientPhoto");
                // The employer list returned here is not stored; FormatEmploymentInfo later reads
                // employment through patient.Person.
                if (NeedsField(fields, "Employ") || NeedsField(fields, "Occupation")) {
                    PersonEmployerFactory ef = new PersonEmployerFactory(objectContext);
                    ef.FetchEntityList("LoadPatientCSEmployer", new object[] { "@PatientUid", patientUid });
                }
                if (NeedsField(fields, "Pharmacy")) {
                    PatientPharmacyFactory pf = new PatientPharmacyFactory(objectContext);
                    IEntityObjectList<PatientPharmacy> pharmList = (IEntityObjectList<PatientPharmacy>)pf.FetchEntityList("LoadPatientCSPharmacy", new object[] { "@PatientUid", patientUid });
                    // Sorting by DisplayOrder is skipped for zero or one pharmacy.
                    // SelectTopPharmacy searches for the lowest DisplayOrder on its own in any
                    // case.
                    if (pharmList != null && pharmList.Count > 1) {
                        pharmList.Sort("DisplayOrder", SortDirection.Ascending);
                    }
                }
                // Contacts are fetched whatever fields were requested, unlike the other related
                // rows in this branch.
                PersonContactFactory pcf = new PersonContactFactory(objectContext);
                pcf.FetchEntityList("LoadPatientCSContacts", new object[] { "@PatientUid", patientUid });
                if (NeedsField(fields, "Account") || NeedsField(fields, "Insurance")) {
                    AccountFactory af = new AccountFactory(objectContext);
                    af.FetchEntityList("LoadPatientCSInsurance", new object[] { "@PatientUid", patientUid });
                }
                if (NeedsField(fields, "PracticeProvider")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "PrimaryCareProvider")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "ReferredBy")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "ReferTo")) {
                    requestedFields = fields;
                }
                if (NeedsField(fields, "AccountResponsibleParty")) {
                    requestedFields = fields;
                }
                // The names tested here differ from the context branch: ReferredTo and ReferTo
                // against fields, and PrimaryCareProvider and ReferredBy with null fields.
                if (
                    NeedsField(fields, "ReferredTo") ||
                    NeedsField(fields, "ReferTo") ||
                    NeedsField(null, "PrimaryCareProvider") ||
                    NeedsField(null, "ReferredBy")
                ) {
                    relations = new PatientProviderRelationshipFactory(objectContext).FetchEntityList("LoadPatientCSReferredTo", new object[] { "@PatientUid", patientUid });
                }
                if (NeedsField(fields, "AppointmentsLast90Days")) {
                    // The @StartDateTime parameter is passed as null. Whatever this query returns
                    // is still filtered to the last 90 days by FormatAppointmentHistory.
                    appointments = objectContext.FetchEntityList("LoadPatientPastAppointments", new object[] { "@PatientUid", patientUid, "@StartDateTime", null }) as IEntityObjectList<Appointment>;
                }
                // Always true here, since the null patient case returned earlier.
                return true;
            }
        }

        /// <summary>
        /// The FormatElements.
        /// </summary>
        protected void FormatElements() {
            // Builds the one-sentence patient summary and chooses the pronouns, then writes every
            // section in a fixed order. paramList is reused throughout as a flat list of attribute
            // name/value pairs.
            StringBuilder sentence = new StringBuilder("");
            List<string> paramList = new List<string>();
            bool genderExists = false;
            bool ageExists = false;
            bool bothExist = false;

            // A gender named Unknown counts as missing. An age counts as missing when it is null
            // or reads "0 year" in any letter case, for example "0 Year".
            genderExists = patient.Person.Gender != null && !patient.Person.Gender.Name.Equals("Unknown");
            ageExists = patient.Person.Age != null && !patient.Person.Age.ToLower().Equals("0 year");
            bothExist = genderExists && ageExists;

            // Only the exact names Male and Female give personal pronouns. Any other gender name,
            // or a missing gender, falls back to "the patient" in all three forms.
            if (genderExists) {
                if (patient.Person.Gender.Name.Equals("Male")) {
                    subjectPronoun = "he";
                    objectPronoun = "him";
                    possessive = "his";
                }
                else if (patient.Person.Gender.Name.Equals("Female")) {
                    subjectPronoun = "she";
                    objectPronoun = "her";
                    possessive = "her";
                }
                else {
                    subjectPronoun = "the patient";
                    objectPronoun = "the patient";
                    possessive = "the patient's";
                }
            }
            else {
                subjectPronoun = "the patient";
                objectPronoun = "the patient";
                possessive = "the patient's";
            }
            // Two forms of the age are kept. With an Age of "35 Year", the hyphenated form
            // "35-year" goes into "a 35-year-old male", and the plain form "35 year" goes into "is
            // 35 year old".
            string bothExistdobAge = "";
            string ageExistsdobAge = "";
            if (ageExists) {
                bothExistdobAge = patient.Person.Age.ToLower().Replace(' ', '-');
                ageExistsdobAge = patient.Person.Age.ToLower();
                // When generateAsOf is set, the age is recomputed as of that date rather than
                // taken from Person.Age. Being born on that date gives "1 day". A birth date after
                // it gives "prenatal" and clears both age flags, so the age is left out of the
                // sentence and PatientAge is not written.
                if (generateAsOf > DateTime.MinValue) {
                    if (generateAsOf.Date == patient.Person.Birthdate) {
                        bothExistdobAge = "1-day";
                        ageExistsdobAge = "1 day";
                    }
                    else if (generateAsOf.Date < patient.Person.Birthdate) {
                        bothExistdobAge = "prenatal";
                        ageExistsdobAge = "prenatal";
                        ageExists = false;
                        bothExist = false;
                    }
                    else {
                        bothExistdobAge = PrmDateTimeUtil.GetAge(patient.Person.Birthdate, generateAsOf).ToLower().Replace(' ', '-');
                        ageExistsdobAge = PrmDateTimeUtil.GetAge(patient.Person.Birthdate, generateAsOf).ToLower();
                    }
                }
            }
            // Picks one of four sentence shapes depending on which of age and gender are known.
            // The age-only shape ends with two spaces after the full stop; the other three end at
            // the full stop.
            if (bothExist) {
                sentence.Append("The patient, " + patient.Person.FirstName + " " + patient.Person.LastName + ", is a " + bothExistdobAge + "-old " + patient.Person.Gender.Name.ToLower() + ".");
            }
            else if (genderExists) {
                sentence.Append("The patient, " + patient.Person.FirstName + " " + patient.Person.LastName + ", is a " + patient.Person.Gender.Name.ToLower() + ".");
            }
            else if (ageExists) {
                sentence.Append("The patient, " + patient.Person.FirstName + " " + patient.Person.LastName + ", is " + ageExistsdobAge + " old.  ");
            }
            else {
                sentence.Append("The patient is " + patient.Person.FirstName + " " + patient.Person.LastName + ".");
            }
            FormatElement(FieldNames.PatientInfoSentence.ToString(), sentence.ToString());
            FormatName("Patient", patient.Person);
            FormatMothersMaidenName("MothersMaiden", patient.Person);
            FormatElement(FieldNames.MothersMaidenName.ToString(), patient.Person.MotherMaidenName);
            FormatElement(FieldNames.MaidenName.ToString(), patient.Person.MaidenName);
            FormatElement(FieldNames.PatientExternalID.ToString(), patient.ExternalID);
            // DOB and death date are written only when the stored column is not a database null.
            // The values are cast to DateTime before formatting.
            if (!patient.Person.IsDBNullValue("Birthdate")) {
                FormatDateNode(FieldNames.PatientDOB.ToString(), (DateTime)patient.Person.Birthdate); ;
            }
            if (ageExists) {
                FormatElement(FieldNames.PatientAge.ToString(), ageExistsdobAge);
            }
            if (!patient.Person.IsDBNullValue("Deathdate")) {
                FormatDateNode(FieldNames.PatientDeathDate.ToString(), (DateTime)patient.Person.Deathdate);
            }
            // Both sex elements carry the gender's uid as SelectedGuid. The initial is the first
            // character of the gender name, for example "F" from "Female". CurrentSex also gets a
            // MappedValue pair when the field mapping for this uid is not empty.
            if (genderExists) {
                paramList.Clear();
                paramList.Add("SelectedGuid");
                paramList.Add(patient.Person.Gender.GenderUid.ToString());
                FormatElement(FieldNames.PatientCurrentSexInitial.ToString(), patient.Person.Gender.Name.Substring(0, 1), paramList);
                string mappedValue = FindMappedValue(FieldNames.PatientCurrentSex.ToString(), patient.Person.Gender.GenderUid);
                if (mappedValue.Length > 0) {
                    paramList.Add("MappedValue");
                    paramList.Add(mappedValue);
                }
                FormatElement(FieldNames.PatientCurrentSex.ToString(), patient.Person.Gender.Name, paramList);

                // Birth sex is reached only inside the genderExists block, so it is not written
                // when the current gender is missing or Unknown, even if a birth gender is stored.
                if (!string.IsNullOrEmpty(patient.Person.BirthGender?.Name)) {
                    paramList.Clear();
                    paramList.Add("SelectedGuid");
                    paramList.Add(patient.Person.BirthGender.GenderUid.ToString());
                    mappedValue = FindMappedValue(FieldNames.PatientBirthSex.ToString(), patient.Person.BirthGender.GenderUid);
                    if (mappedValue.Length > 0) {
                        paramList.Add("MappedValue");
                        paramList.Add(mappedValue);
                    }
                    FormatElement(FieldNames.PatientBirthSex.ToString(), patient.Person.BirthGender.Name, paramList);
                }
            }
            // These two elements are keyed on a non-empty uid rather than on a null check of the
            // related object.
            if (patient.Person.GenderIdentityUid != Guid.Empty) {
                FormatElement(FieldNames.PatientGenderIdentity.ToString(), patient.Person.GenderIdentity.Name);
            }
            if (patient.Person.SexualOrientationUid != Guid.Empty) {
                FormatElement(FieldNames.PatientSexualOrientation.ToString(), patient.Person.SexualOrientation.Name);
            }
            FormatHtmlString(FieldNames.PatientStory.ToString(), patient.PatientStory);
            FormatPatientProgram(FieldNames.PatientProgram.ToString());
            FormatElement(FieldNames.PatientMedicalRecordNumber.ToString(), patient.MedicalRecordNumber);
            FormatElement(FieldNames.PatientSSN.ToString(), patient.Person.SocialSecurityNumber);
            FormatElement(FieldNames.PatientPersonNotes.ToString(), patient.Person.Notes);
            if (!patient.Person.IsDBNullValue("MaritalStatus") && patient.Person.MaritalStatus != null) {
                paramList.Clear();
                paramList.Add("SelectedGuid");
                paramList.Add(patient.Person.MaritalStatus.MaritalStatusUid.ToString());
                string mappedValue = FindMappedValue(FieldNames.PatientMaritalStatus.ToString(), patient.Person.MaritalStatus.MaritalStatusUid);
                if (mappedValue.Length > 0) {
                    paramList.Add("MappedValue");
                    paramList.Add(mappedValue);
                }
                FormatElement(FieldNames.PatientMaritalStatus.ToString(), patient.Person.MaritalStatus.Name, paramList);
            }
            // SelectedGuid and the mapped value come from the first race relation only. The text
            // lists every race that has a uid and a name, joined with ", ", for example "Asian,
            // White".
            if (patient.Person.RelPersonRacePerson.Count > 0) {
                paramList.Clear();
                paramList.Add("SelectedGuid");
                Guid raceUid = ((RelPersonRace)patient.Person.RelPersonRacePerson[0]).Race.RaceUid;
                paramList.Add(raceUid.ToString());
                string mappedValue = FindMappedValue(FieldNames.PatientRace.ToString(), raceUid);
                if (mappedValue.Length > 0) {
                    paramList.Add("MappedValue");
                    paramList.Add(mappedValue);
                }
                StringBuilder sb = new StringBuilder();
                foreach (RelPersonRace relation in patient.Person.RelPersonRacePerson) {
                    if (relation.RaceUid != Guid.Empty && !string.IsNullOrEmpty(relation.Race.Name)) {
                        if (sb.Length > 0) {
                            sb.Append(", ");
                        }
                        sb.Append(relation.Race.Name);
                    }
                }
                FormatElement(FieldNames.PatientRace.ToString(), sb.ToString(), paramList);
            }
            // SelectedGuid is the primary ethnicity. The mapped value comes from the uids of all
            // ethnicity relations through FindMappedValueList, and the text joins all their names
            // with ", ".
            if (!patient.Person.IsDBNullValue("Ethnicity") && patient.Person.PrimaryEthnicity != null) {
                paramList.Clear();
                paramList.Add("SelectedGuid");
                paramList.Add(patient.Person.PrimaryEthnicity.EthnicityUid.ToString());
                var objects = patient.Person.RelPersonEthnicityPerson.Select(x => x.EthnicityUid).ToList();
                string mappedValue = FindMappedValueList(FieldNames.PatientEthnicity.ToString(), objects);
                if (mappedValue.Length > 0) {
                    paramList.Add("MappedValue");
                    paramList.Add(mappedValue);
                }
                FormatElement(FieldNames.PatientEthnicity.ToString(), string.Join(", ", patient.Person.RelPersonEthnicityPerson.Select(x => x.Ethnicity.Name)), paramList);
            }
            if (!patient.Person.IsDBNullValue("Language") && patient.Person.Language != null) {
                paramList.Clear();
                paramList.Add("SelectedGuid");
                paramList.Add(patient.Person.Language.LanguageUid.ToString());
                string mappedValue = FindMappedValue(FieldNames.PatientLanguage.ToString(), patient.Person.Language.LanguageUid);
                if (mappedValue.Length > 0) {
                    paramList.Add("MappedValue");
                    paramList.Add(mappedValue);
                }
                FormatElement(FieldNames.PatientLanguage.ToString(), patient.Person.Language.Name, paramList);
            }
            FormatPatientCondition(FieldNames.PatientCondition.ToString());
            if (!patient.Person.IsDBNullValue("DominantHand") && patient.Person.DominantHand != null) {
                FormatElement(FieldNames.PatientDominantHand.ToString(), patient.Person.DominantHand.Name);
            }
            // Written on every pass as the Boolean's ToString text, so the value is "True" or
            // "False".
            FormatElement(FieldNames.PatientIsHispanic.ToString(), patient.Person.Hispanic.ToString());
            FormatPhoneAndEmail("Patient", patient.Person);
            // The primary and secondary addresses get separate prefixes, and each is written only
            // if it exists.
            if (patient.Person.Address1 != null) {
                FormatAddress("PatientPrimary", patient.Person.Address1);
            }
            if (patient.Person.Address2 != null) {
                FormatAddress("PatientSecondary", patient.Person.Address2);
            }
            // The thumbnail bytes are turned into text by ByteArrayToIntsString. The
            // PatientPhotoUid, Encoded=true and Format=image pairs are attached as parameters.
            // Nothing is written unless the photo uid, the attachment and its thumbnail content
            // are all present.
            if (NeedsField(null, "PatientPhoto")) {
                if (
                    patient.Person.PhotoAttachmentUid != Guid.Empty &&
                    patient.Person.PhotoAttachment != null &&
                    patient.Person.PhotoAttachment.ThumbnailAttachmentContent != null
                ) {
                    paramList.Clear();
                    paramList.Add("PatientPhotoUid");
                    paramList.Add(patient.Person.PhotoAttachmentUid.ToString());
                    paramList.Add("Encoded");
                    paramList.Add("true");
                    paramList.Add("Format");
                    paramList.Add("image");
                    string data = ByteArrayToIntsString(patient.Person.PhotoAttachment.ThumbnailAttachmentContent);
                    FormatElement(FieldNames.PatientPhoto.ToString(), data, paramList);
                }
            }
            // The pronoun group is always written, in plain and capitalized forms, so templates
            // get "the patient" even when the gender is unknown.
            writer.WriteStartElement("PatientPronouns");
            FormatElement(FieldNames.ObjectPronoun.ToString(), objectPronoun);
            FormatElement(FieldNames.CapitalizedObjectPronoun.ToString(), Capitalize(objectPronoun));
            FormatElement(FieldNames.SubjectPronoun.ToString(), subjectPronoun);
            FormatElement(FieldNames.CapitalizedSubjectPronoun.ToString(), Capitalize(subjectPronoun));
            FormatElement(FieldNames.PossessivePronoun.ToString(), possessive);
            FormatElement(FieldNames.CapitalizedPossessivePronoun.ToString(), Capitalize(possessive));
            writer.WriteEndElement();
            if (patient.Person.PersonContactPerson != null && patient.Person.PersonContactPerson.Count > 0) {
                FormatContacts(patient);
            }

            // Each optional section below runs only when NeedsField reports its name as requested.
            // The names are checked with null fields, so these checks rely on what LoadData's
            // calls with the field document set up.
            if (NeedsField(null, "Employ") || NeedsField(null, "Occupation")) {
                FormatEmploymentInfo(patient.Person, "Patient");
            }
            if (NeedsField(null, "Pharmacy")) {
                FormatPharmacyInfo();
            }
            if (NeedsField(null, "Account") || NeedsField(null, "Insurance")) {
                FormatInsuranceInfo();
            }
            if (NeedsField(null, "PrimaryCareProvider") ||
                    NeedsField(null, "ReferredBy") ||
                    NeedsField(null, "ReferTo") ||
                    NeedsField(null, "PracticeProvider")
                ) {
                // A single nested provider source, marked NestedCall, is shared by the
                // primary-care, referred-by, refer-to and practice sections. Each section writes
                // under its own prefix.
                ProviderContentSource pcs = new ProviderContentSource();
                pcs.UseContextObjects = UseContextObjects;
                pcs.NestedCall = true;
                if (NeedsField(null, "PrimaryCareProvider")) {
                    FetchSpecification spec = new FetchSpecification(typeof(PatientProviderRelationship));
                    spec.Qualifier = Qualifier.Format("PatientUid={0} AND ProviderCareTypeUid={1}",
                        patient.PersonUid, SystemGuid.ProviderCareTypePrimaryCare);
                    var primaryList = objectContext.GetLocalObjects<PatientProviderRelationship>(spec);
                    // A relationship counts as active when its from-date is unset (MinValue) or on
                    // or before the active date, and its until-date is unset or on or after it.
                    // For example, a relationship ending yesterday is dropped when the date used
                    // is today. The date is generateAsOf when it is set, otherwise now.
                    // Relationships with neither a provider nor a medical services provider are
                    // also dropped.
                    DateTime activeDateTime = (generateAsOf > DateTime.MinValue) ? generateAsOf : DateTime.Now;
                    var primaryRelations = primaryList != null ? primaryList.Where(primary =>
                       (primary.ProviderUid != Guid.Empty || primary.MedicalServicesProviderUid != Guid.Empty)
                       && (primary.CareTypeActiveFrom.DateTime == DateTime.MinValue || primary.CareTypeActiveFrom.DateTime <= activeDateTime)
                       && (primary.CareTypeActiveUntil.DateTime == DateTime.MinValue || primary.CareTypeActiveUntil.DateTime >= activeDateTime)).ToList() : null;

                    if (primaryRelations?.Count > 0) {
                        pcs.Load(writer, "PrimaryCare", objectContext, requestedFields, primaryRelations, fieldParameters);
                    }
                }
                if (NeedsField(null, "ReferredBy")) {
                    // Uses the relations loaded by LoadData, keeping only those that IsReferredBy
                    // accepts and that name a provider or a medical services provider.
                    if (relations?.Count > 0 && relations != null && relations.Count > 0) {
                        List<PatientProviderRelationship> referredByRelations = new List<PatientProviderRelationship>();
                        foreach (PatientProviderRelationship rel in relations) {
                            if (IsReferredBy(rel) &&
                                (rel.ProviderUid != Guid.Empty || rel.MedicalServicesProviderUid != Guid.Empty)) {
                                referredByRelations.Add(rel);
                            }
                        }
                        if (referredByRelations.Count > 0) {
                            pcs.Load(writer, "ReferredBy", objectContext, requestedFields, referredByRelations, fieldParameters);
                        }
                    }
                }
                if (NeedsField(null, "ReferTo")) {
                    // When fieldParameters carries a non-empty visit id, refer-to relationships
                    // are limited to those linked from that visit's PatientReferral records. A
                    // visit with no referrals therefore yields none. A missing or empty-guid visit
                    // id applies no visit limit.
                    var visitId = GetVisitIdInFieldParms(fieldParameters);
                    List<Guid> visitPatientProviderRelationships = null;
                    if (!string.IsNullOrEmpty(visitId)) {
                        if (visitId != Guid.Empty.ToString()) {
                            FetchSpecification sfSpec = new FetchSpecification(typeof(PatientReferral));
                            sfSpec.Qualifier = Qualifier.Format("VisitUid={0}", visitId);
                            var result = objectContext.GetLocalObjects<PatientReferral>(sfSpec).ToList();
                            visitPatientProviderRelationships = result.Select(x => x.PatientProviderRelationshipUid).ToList();
                        }
                    }

                    FetchSpecification spec = new FetchSpecification(typeof(PatientProviderRelationship));
                    // The query matches PatientUid and requires the care type to be either Other
                    // or Specialist. The same active-date window as primary care is then applied.
                    var dq = new Neo.Core.Qualifiers.DynamicQualifier();
                    dq.AppendCondition("PatientUid", patient.PersonUid);
                    dq.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.And);
                    dq.AppendInCondition("ProviderCareTypeUid", new List<Guid> { SystemGuid.ProviderCareTypeOther, SystemGuid.ProviderCareTypeSpecialist });
                    dq.EndGroupCondition();
                    spec.Qualifier = dq.Qualifer;
                    var referToRelations = objectContext.GetLocalObjects<PatientProviderRelationship>(spec)?.ToList();
                    if (visitPatientProviderRelationships != null) {
                        referToRelations = referToRelations?.Where(x => visitPatientProviderRelationships.Contains(x.PatientProviderRelationshipUid)).ToList();
                    }

                    DateTime activeDateTime = (generateAsOf > DateTime.MinValue) ? generateAsOf : DateTime.Now;
                    var refTo = referToRelations != null ? referToRelations.Where(rft =>
                       (rft.ProviderUid != Guid.Empty || rft.MedicalServicesProviderUid != Guid.Empty)
                       && (rft.CareTypeActiveFrom.DateTime == DateTime.MinValue || rft.CareTypeActiveFrom.DateTime <= activeDateTime)
                       && (rft.CareTypeActiveUntil.DateTime == DateTime.MinValue || rft.CareTypeActiveUntil.DateTime >= activeDateTime)).ToList() : null;
                    if (refTo?.Count > 0) {
                        pcs.Load(writer, "ReferTo", objectContext, requestedFields, refTo, fieldParameters);
                    }
                }
                // The practice provider is loaded by its uid alone, with data and field parameters
                // both null. It is written only when the patient has a ProviderUid.
                if (NeedsField(null, "PracticeProvider") && patient.ProviderUid != Guid.Empty) {
                    pcs.Load(writer, "Practice", objectContext, requestedFields, patient.ProviderUid, null, null);
                }
            }
            // Skipped when this source is itself nested, which stops one responsible-party source
            // from being nested inside another. Only the first account marked IsMain is used.
            if (!NestedCall && NeedsField(null, "AccountResponsibleParty") && patient.Person.AccountPerson != null && patient.Person.AccountPerson.Count > 0) {
                foreach (Account account in patient.Person.AccountPerson) {
                    if (account.IsMain) {
                        AccountResponsibleContentSource arcs = new AccountResponsibleContentSource();
                        arcs.UseContextObjects = UseContextObjects;
                        arcs.NestedCall = true;
                        arcs.Load(writer, "", objectContext, requestedFields, account.AccountResponsiblePartyUid, null, null);
                        break;
                    }
                }
            }
            // The care plan is written only for top-level calls. It gets requestedFieldsForInfo,
            // the full field document, rather than requestedFields, which can still be an empty
            // string.
            if (!NestedCall) {
                PatientCarePlanContentSource patientCarePlanContent = new PatientCarePlanContentSource();
                patientCarePlanContent.UseContextObjects = UseContextObjects;
                patientCarePlanContent.RPNOptions = this.rpnOptions;
                patientCarePlanContent.NestedCall = true;
                patientCarePlanContent.Load(writer, "", objectContext, requestedFieldsForInfo, patient.PersonUid, null, null);
            }
            // The PatientReferredTo entries are picked by GetReferredToRelations from the
            // relations loaded in LoadData, and relations may be null here if LoadData did not
            // load them.
            if (NeedsField(null, FieldNames.PatientReferredTo.ToString())) {
                FormatReferrals(GetReferredToRelations(relations?.ToList()), "PatientReferredTo");
            }
            if (NeedsField(null, "AppointmentsLast90Days")) {
                FormatAppointmentHistory();
            }

            if (NeedsField(null, FieldNames.WebAccountUserName.ToString())) {
                FormatWebAccountUserName(FieldNames.WebAccountUserName.ToString());
            }
            // Called on every pass; the method checks for itself whether the field was requested.
            FormatProviderDirectAddresses();
        }

        /// <summary>
        /// Writes the practice provider's direct addresses only when that field is requested and
        /// the patient has a ProviderUid.
        /// </summary>
        private void FormatProviderDirectAddresses() {
            if (NeedsField(null, FieldNames.PracticeProviderDirectAddress.ToString())) {
                if (patient.ProviderUid != Guid.Empty) {
                    FormatProviderDirectAddresses(FieldNames.PracticeProviderDirectAddress.ToString(), patient.ProviderUid);
                }
            }
        }

        /// <summary>
        /// The FormatContacts.
        /// </summary>
        /// <param name="patient">The patient<see cref="Patient"/>.</param>
        protected void FormatContacts(Patient patient) {
            // A contact with no relationship name gets "*" in the relationship list. This keeps
            // that list the same length and order as the name list, and the markers are removed
            // before anything is written.
            string no_relationship_name_designation = "*";
            ArrayList contactNames = new ArrayList();
            ArrayList contactNamesAndAddresses = new ArrayList();
            List<string> contactRelNames = new List<string>();
            List<Dictionary<string, string>> contactPhones = new List<Dictionary<string, string>> { };
            StringBuilder conatctName = new StringBuilder("");
            // Contacts without a ContactPerson are skipped entirely, so they add no name, phone or
            // relationship entry.
            foreach (PersonContact personContact in patient.Person.PersonContactPerson) {
                Person contactPerson = personContact.ContactPerson;
                if (contactPerson != null) {
                    if (!string.IsNullOrEmpty(personContact.ContactRelationship?.Name)) {
                        contactRelNames.Add(personContact.ContactRelationship.Name);
                    }
                    else {
                        contactRelNames.Add(no_relationship_name_designation);
                    }

                    // One phone dictionary is added per kept contact, in the same order as
                    // contactNames.
                    contactPhones.Add(patientFormatter.GetDistinctPhoneDictionary(contactPerson));

                    // The builder is reused for each contact, so it is emptied before each name is
                    // built.
                    conatctName.Length = 0;

                    if (contactPerson.FirstName != null && contactPerson.FirstName.Length > 0) {
                        conatctName.Append(contactPerson.FirstName);
                    }
                    if (contactPerson.MiddleName != null && contactPerson.MiddleName.Length > 0) {
                        conatctName.Append(" " + contactPerson.MiddleName);
                    }
                    if (contactPerson.LastName != null && contactPerson.LastName.Length > 0) {
                        conatctName.Append(" " + contactPerson.LastName);
                    }
                    if (contactPerson.Suffix != null && contactPerson.Suffix.Length > 0) {
                        conatctName.Append(" " + contactPerson.Suffix);
                    }
                    // Non-empty name parts are joined with single spaces and trimmed. For example,
                    // First "Ann", no middle name, Last "Lee" and Suffix "Jr" give "Ann Lee Jr".
                    contactNames.Add(conatctName.ToString().Trim());
                    contactNamesAndAddresses.Add(conatctName.ToString().Trim());
                    // Address1 is preferred and Address2 is used only when Address1 is null. A
                    // newlineInXml entry always follows, so each contact's block is separated in
                    // ContactsWithAddress.
                    if (contactPerson.Address1 != null) {
                        FormatFullAddressArray(contactPerson.Address1, contactNamesAndAddresses);
                    }
                    else if (contactPerson.Address2 != null) {
                        FormatFullAddressArray(contactPerson.Address2, contactNamesAndAddresses);
                    }
                    contactNamesAndAddresses.Add(newlineInXml);
                }
            }

            if (contactNames.Count > 0) {
                FormatElement(FieldNames.ContactsNamesLine.ToString(), CommaSeparatedList(contactNames, " and "));
                FormatElement(FieldNames.ContactsNamesMultiLine.ToString(), NewLineSeparatedList(contactNames));
                FormatElement(FieldNames.ContactsWithAddress.ToString(), NewLineSeparatedList(contactNamesAndAddresses));

                // Relationships are written only when at least one contact has a real relationship
                // name. A list made only of "*" markers writes nothing.
                if (contactRelNames.Count(x => x?.Trim().Replace(no_relationship_name_designation, "").Length > 0) > 0) {
                    var names = new ArrayList(contactRelNames);
                    // Replaces "* and" with ", and", strips the remaining markers and trims. If
                    // the text still ends with " and", that word is cut and a comma is added. For
                    // example "Mother and" becomes "Mother,".
                    string namesReplacement = CommaSeparatedList(names, " and ").Replace(no_relationship_name_designation + " and", ", and").Replace(no_relationship_name_designation, "").Trim();
                    if (namesReplacement.EndsWith(" and")) {
                        namesReplacement = namesReplacement.Substring(0, namesReplacement.Length - 4);
                        if (!namesReplacement.EndsWith(",")) {
                            namesReplacement += ",";
                        }
                    }
                    // Markers are replaced with empty text rather than removed, so a contact with
                    // no relationship keeps its slot in the list. This lets the multi-line
                    // relationships stay in step with ContactsNamesMultiLine.
                    string multiRelationships = NewLineSeparatedList(names)
                        .Replace(no_relationship_name_designation, "");

                    FormatElement(FieldNames.ContactsRelationships.ToString(), namesReplacement);
                    FormatElement(FieldNames.ContactsRelationshipsMultiLine.ToString(), multiRelationships);
                }
                // contactPhones has an entry for every kept contact, so this holds whenever there
                // is a name. Each phone element wraps what the formatter writes under Prefix plus
                // the field name.
                if (contactPhones.Any()) {
                    writer.WriteStartElement(Prefix + FieldNames.ContactsPhones.ToString());
                    patientFormatter.FormatContactsPhones(FieldNames.ContactsPhones.ToString(), contactPhones);
                    writer.WriteEndElement();
                    writer.WriteStartElement(Prefix + FieldNames.ContactsPhonesMultiLine.ToString());
                    patientFormatter.FormatContactsPhonesMultiLine(FieldNames.ContactsPhonesMultiLine.ToString(), contactPhones);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// The FormatFullAddressArray.
        /// </summary>
        /// <param name="address">The address<see cref="Address"/>.</param>
        /// <param name="array">The array<see cref="ArrayList"/>.</param>
        protected void FormatFullAddressArray(Address address, ArrayList array) {
            // Street lines are added as separate entries. City, state and zip form one more entry:
            // ", " goes before the state and three spaces before the zip, for example
            // "Springfield, IL   62701". Empty parts are left out, and nothing is added when all
            // three are empty.
            StringBuilder addr = new StringBuilder("");

            if (address.Address1 != null && address.Address1.Length > 0) {
                array.Add(address.Address1);
            }
            if (address.Address2 != null && address.Address2.Length > 0) {
                array.Add(address.Address2);
            }
            if (address.City != null && address.City.Length > 0) {
                addr.Append(address.City);
            }
            if (address.State != null && address.State.Length > 0) {
                if (addr.Length > 0) {
                    addr.Append(", " + address.State);
                }
                else {
                    addr.Append(address.State);
                }
            }
            if (address.Zip != null && address.Zip.Length > 0) {
                if (addr.Length > 0) {
                    addr.Append("   " + address.Zip);
                }
                else {
                    addr.Append(address.Zip);
                }
            }
            if (addr.Length > 0) {
                array.Add(addr.ToString());
            }
        }

        /// <summary>
        /// The FormatPharmacyInfo.
        /// </summary>
        private void FormatPharmacyInfo() {
            // Only the pharmacy with the lowest DisplayOrder is written. Each phone becomes an
            // element named from its type, and Phone1 is also written as PatientPharmacyMainPhone.
            if (patient.PatientPharmacyPatient != null && patient.PatientPharmacyPatient.Count > 0) {
                ListPharmacy pharmacy = SelectTopPharmacy(patient);

                FormatElement(FieldNames.PatientPharmacyName.ToString(), pharmacy.Name);
                if (pharmacy.Address != null) {
                    FormatAddress("PatientPharmacy", pharmacy.Address);
                }
                StringBuilder phoneLine = new StringBuilder();
                writer.WriteStartElement("PatientPharmacyPhones");
                if (pharmacy.Phone1 != null && pharmacy.Phone1.PhoneNumber != null && pharmacy.Phone1.PhoneNumber.Length > 0) {
                    FormatElement("PatientPharmacy" + MakeValidXMLName(pharmacy.Phone1.PhoneType) + "Phone", pharmacy.Phone1.PhoneNumber);
                    FormatElement("PatientPharmacyMainPhone", pharmacy.Phone1.PhoneNumber);
                    // AllPhone collects " Type: number" for every present phone and is trimmed at
                    // the end. With a Work and a Fax phone it gives "Work: <number> Fax:
                    // <number>".
                    phoneLine.Append(" " + pharmacy.Phone1.PhoneType + ": " + pharmacy.Phone1.PhoneNumber);
                }
                if (pharmacy.Phone2 != null && pharmacy.Phone2.PhoneNumber != null && pharmacy.Phone2.PhoneNumber.Length > 0) {
                    FormatElement("PatientPharmacy" + MakeValidXMLName(pharmacy.Phone2.PhoneType) + "Phone", pharmacy.Phone2.PhoneNumber);
                    phoneLine.Append(" " + pharmacy.Phone2.PhoneType + ": " + pharmacy.Phone2.PhoneNumber);
                }
                if (pharmacy.Phone3 != null && pharmacy.Phone3.PhoneNumber != null && pharmacy.Phone3.PhoneNumber.Length > 0) {
                    FormatElement("PatientPharmacy" + MakeValidXMLName(pharmacy.Phone3.PhoneType) + "Phone", pharmacy.Phone3.PhoneNumber);
                    phoneLine.Append(" " + pharmacy.Phone3.PhoneType + ": " + pharmacy.Phone3.PhoneNumber);
                }
                if (phoneLine.Length > 0) {
                    FormatElement("PatientPharmacyAllPhone", phoneLine.ToString().Trim());
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The SelectTopPharmacy.
        /// </summary>
        /// <param name="patient">The patient<see cref="Patient"/>.</param>
        /// <returns>The <see cref="ListPharmacy"/>.</returns>
        private ListPharmacy SelectTopPharmacy(Patient patient) {
            // Expects at least one pharmacy, which the caller checks. The strict less-than means
            // that on a tie in DisplayOrder the earlier entry wins. For example, orders 2, 1, 1
            // select the second entry.
            ListPharmacy pharmacy = patient.PatientPharmacyPatient[0].Pharmacy;
            int displayOrder = patient.PatientPharmacyPatient[0].DisplayOrder;
            foreach (PatientPharmacy pharm in patient.PatientPharmacyPatient) {
                if (pharm.DisplayOrder < displayOrder) {
                    displayOrder = pharm.DisplayOrder;
                    pharmacy = pharm.Pharmacy;
                }
            }
            return pharmacy;
        }

        /// <summary>
        /// The FormatInsuranceInfo.
        /// </summary>
        private void FormatInsuranceInfo() {
            // Only the first account that matches is formatted; the break after it ends the loop.
            // With acctUid empty that account is the main one, otherwise it is the one with the
            // given AccountUid.
            List<string> paramList = new List<string>();
            if (patient.Person.AccountPerson != null && patient.Person.AccountPerson.Count > 0) {
                foreach (Account account in patient.Person.AccountPerson) {
                    if ((acctUid == Guid.Empty && account.IsMain) || account.AccountUid == acctUid) {
                        FormatElement(FieldNames.AccountName.ToString(), account.Name);
                        // Balances are formatted with "N2": two decimals with group separators,
                        // for example 1234.5 becomes "1,234.50" under an en-US culture.
                        FormatElement(FieldNames.AccountTotalBalance.ToString(), account.AccountBalanceAll.ToString("N2"));
                        FormatElement(FieldNames.AccountPatientBalance.ToString(), account.PersonBalanceAll.ToString("N2"));
                        // The latest period by EffectiveDate is used. With no periods, only the
                        // name and balances are written and the break skips every insurance
                        // element.
                        IEntityObjectList<AccountPeriod> accountPeriods = account.AccountPeriodAccount.GetSortedList("EffectiveDate", SortDirection.Descending);
                        if (accountPeriods == null || accountPeriods.Count <= 0) {
                            break;
                        }
                        AccountPeriod accountPeriod = accountPeriods[0];
                        if (accountPeriod.AccountTypeUid != Guid.Empty && accountPeriod.AccountType != null) {
                            FormatElement(FieldNames.AccountType.ToString(), accountPeriod.AccountType.Name);
                        }
                        if (accountPeriod.FundTypeUid != Guid.Empty && accountPeriod.FundType != null) {
                            FormatElement(FieldNames.AccountFundType.ToString(), accountPeriod.FundType.Name);
                        }
                        if (accountPeriod.EligibilityFundUid != Guid.Empty && accountPeriod.EligibilityFund != null) {
                            FormatElement(FieldNames.AccountEligibilityFund.ToString(), accountPeriod.EligibilityFund.Name);
                        }
                        if (accountPeriod.RegionUid != Guid.Empty && accountPeriod.Region != null) {
                            FormatElement(FieldNames.AccountRegion.ToString(), accountPeriod.Region.Name);
                        }
                        // DisplayOrder 1, 2 and 3 map to primary, secondary and tertiary prefixes.
                        // Any other order is skipped, so a fourth plan is never written.
                        foreach (AccountInsurance ai in accountPeriod.AccountInsuranceAccountPeriod) {
                            string typeName;
                            if (ai.DisplayOrder == 1) {
                                typeName = "PatientPrimaryInsurance";
                            }
                            else if (ai.DisplayOrder == 2) {
                                typeName = "PatientSecondaryInsurance";
                            }
                            else if (ai.DisplayOrder == 3) {
                                typeName = "PatientTertiaryInsurance";
                            }
                            else {
                                continue;
                            }
                            if (ai.Relationship != null) {
                                FormatElement(typeName + "SubscriberRelationship", ai.Relationship.Name);
                            }
                            PersonInsurancePlan pip = ai.PersonInsurancePlan;
                            if (pip != null) {
                                if (pip.InsurancePlan != null && pip.InsurancePlan.InsuranceCarrier != null && pip.InsurancePlan.InsuranceCarrier.Corporation != null) {
                                    paramList.Clear();
                                    paramList.Add("SelectedGuid");
                                    paramList.Add(pip.InsurancePlan.InsuranceCarrier.CorporationUid.ToString());
                                    // The payer element joins carrier and plan names with "/", for
                                    // example "Carrier/Gold Plan". The carrier's CorporationUid is
                                    // attached as SelectedGuid.
                                    FormatElement(typeName + "PayerPlan", pip.InsurancePlan.InsuranceCarrier.Corporation.Name + "/" + pip.InsurancePlan.Name, paramList);
                                    // UseCarrierAddress chooses the carrier's address, otherwise
                                    // the plan's own address. If the chosen address is null, no
                                    // address is written, and the other address is not used in its
                                    // place.
                                    if (pip.InsurancePlan.UseCarrierAddress && pip.InsurancePlan.InsuranceCarrier.Corporation.Address != null) {
                                        FormatAddress(typeName, pip.InsurancePlan.InsuranceCarrier.Corporation.Address);
                                    }
                                    else if (!pip.InsurancePlan.UseCarrierAddress && pip.InsurancePlan.Address != null) {
                                        FormatAddress(typeName, pip.InsurancePlan.Address);
                                    }
                                    FormatInsurancePlanPhone(typeName, pip.InsurancePlan);
                                }
                                if (pip.Person != null) {
                                    FormatElement(typeName + "Subscriber", pip.Person.FullName);
                                    // A MinValue birth date stands for an unknown subscriber DOB
                                    // and is not written.
                                    if (pip.Person.Birthdate != DateTime.MinValue) {
                                        FormatDateNode(typeName + "SubscriberDOB", (DateTime)pip.Person.Birthdate);
                                    }
                                }
                                FormatElement(typeName + "GroupID", pip.PlanGroupID);
                                FormatElement(typeName + "MemberID", pip.PlanMemberID);
                                FormatElement(typeName + "AuthorizeAssignment", pip.AuthorizeAssignment.ToString());
                                // Each copay is written only when its column is not a database
                                // null. The value is formatted with N2, so 25 becomes "25.00".
                                if (!pip.IsDBNullValue("CopayPrimary")) {
                                    FormatElement(typeName + "PrimaryCoPay", pip.CopayPrimary.ToString("N2"));
                                }
                                if (!pip.IsDBNullValue("CopaySpecialist")) {
                                    FormatElement(typeName + "SpecialistCoPay", pip.CopaySpecialist.ToString("N2"));
                                }
                                if (!pip.IsDBNullValue("CopayOther")) {
                                    FormatElement(typeName + "OtherCoPay", pip.CopayOther.ToString("N2"));
                                }
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The FormatInsurancePlanPhone.
        /// </summary>
        /// <param name="typeName">The typeName<see cref="string"/>.</param>
        /// <param name="plan">The plan<see cref="InsurancePlan"/>.</param>
        private void FormatInsurancePlanPhone(string typeName, InsurancePlan plan) {
            // Follows the same pattern as the pharmacy phones, but over up to four plan phones:
            // Phone becomes MainPhone, and all present phones are gathered into AllPhone.
            StringBuilder phoneLine = new StringBuilder();
            if (plan.Phone != null && plan.Phone.PhoneNumber != null && plan.Phone.PhoneNumber.Length > 0) {
                FormatElement(typeName + MakeValidXMLName(plan.Phone.PhoneType) + "Phone", plan.Phone.PhoneNumber);
                FormatElement(typeName + "MainPhone", plan.Phone.PhoneNumber);
                phoneLine.Append(" " + plan.Phone.PhoneType + ": " + plan.Phone.PhoneNumber);
            }
            if (plan.Phone2 != null && plan.Phone2.PhoneNumber != null && plan.Phone2.PhoneNumber.Length > 0) {
                FormatElement(typeName + MakeValidXMLName(plan.Phone2.PhoneType) + "Phone", plan.Phone2.PhoneNumber);
                phoneLine.Append(" " + plan.Phone2.PhoneType + ": " + plan.Phone2.PhoneNumber);
            }
            if (plan.Phone3 != null && plan.Phone3.PhoneNumber != null && plan.Phone3.PhoneNumber.Length > 0) {
                FormatElement(typeName + MakeValidXMLName(plan.Phone3.PhoneType) + "Phone", plan.Phone3.PhoneNumber);
                phoneLine.Append(" " + plan.Phone3.PhoneType + ": " + plan.Phone3.PhoneNumber);
            }
            if (plan.Phone4 != null && plan.Phone4.PhoneNumber != null && plan.Phone4.PhoneNumber.Length > 0) {
                FormatElement(typeName + MakeValidXMLName(plan.Phone4.PhoneType) + "Phone", plan.Phone4.PhoneNumber);
                phoneLine.Append(" " + plan.Phone4.PhoneType + ": " + plan.Phone4.PhoneNumber);
            }
            if (phoneLine.Length > 0) {
                FormatElement(typeName + "AllPhone", phoneLine.ToString().Trim());
            }
        }

        /// <summary>
        /// The FormatAppointmentHistory.
        /// </summary>
        private void FormatAppointmentHistory() {
            // Keeps appointments whose status is set and has ShowOnSchedule, and whose start is
            // within the 90 days before DateTime.Now. The window is measured from now, not from
            // generateAsOf, so an appointment 91 days old is left out.
            if (appointments == null || appointments.Count < 1) {
                return;
            }
            ArrayList stringList = new ArrayList();
            DateTime past = DateTime.Now.Subtract(new TimeSpan(90, 0, 0, 0));
            foreach (Appointment app in appointments) {
                if (app.AppointmentStatusUid != Guid.Empty && app.AppointmentStatus.ShowOnSchedule) {
                    if ((app.StartDateTimeNull != null) &&
                        (app.StartDateTime < DateTime.Now && app.StartDateTime >= past)) {
                        // Each entry is the start time in dateFormatNumbersTime, then a colon and
                        // two spaces, then the status name.
                        stringList.Add(app.StartDateTime.ToString(dateFormatNumbersTime) + ":  " + app.AppointmentStatus.Name);
                    }
                }
            }
            if (stringList.Count > 0) {
                // Writes the entries both as a list and as one FormattedText joined with " and ",
                // both inside a single AppointmentsLast90Days element.
                writer.WriteStartElement(Prefix + FieldNames.AppointmentsLast90Days.ToString());
                FormatElementList(stringList);
                FormatElement(FieldNames.FormattedText.ToString(), CommaSeparatedList(stringList, " and "), false, false);
                writer.WriteEndElement(); // AppointmentsLast90Days
            }
        }

        /// <summary>
        /// The FormatPatientProgram.
        /// </summary>
        /// <param name="fieldName">The fieldName<see cref="string"/>.</param>
        private void FormatPatientProgram(string fieldName) {
            // Each program relation is reduced to its name and its effective and expiration dates,
            // in relation order, and the tuples are handed to the formatter.
            var relPPList = new List<(string ppName, NeoDate effDate, NeoDate expDate)>();
            var list = patient.RelPatientProgramPatient.ToList();
            list.ForEach(x => relPPList.Add((x.PatientProgram.Name, x.EffectiveDate, x.ExpirationDate)));
            patientFormatter.FormatPatientProgram(fieldName, relPPList);
        }

        /// <summary>
        /// The FormatWebAccountUserName.
        /// </summary>
        /// <param name="fieldName">The fieldName<see cref="string"/>.</param>
        private void FormatWebAccountUserName(string fieldName) {
            // Contacts without a person are dropped and the rest are ordered by DisplayOrder. Each
            // tuple holds the web user name, the person's name and the relationship name, and any
            // of them may be null.
            var contacts = patient.Person.PersonContactPerson.Where(x => x.ContactPerson != null).OrderBy(x => x.DisplayOrder).ToList();
            var contactWebData = contacts.Select(x => (x.ContactPerson.PersonWebPerson?.UserName, x.ContactPerson.Name, x.ContactRelationship?.Name)).ToList();

            // OrderBy on IsMain puts non-main accounts before the main one, because false sorts
            // before true. The responsible party's person, user name and relationship are read
            // with null-conditional access.
            var accountResponsibleParties = patient.Person.AccountPerson.OrderBy(x => x.IsMain).ToList();
            var responsiblePartyWebData = accountResponsibleParties.Select(x => {
                var responsibleParty = x.AccountResponsibleParty.Person;
                return (responsibleParty?.PersonWebPerson?.UserName, responsibleParty?.Name, x.ResponsiblePartyRelationship?.Name);
            }).ToList();
            patientFormatter.FormatWebAccountUserName(fieldName, patient.Person.PersonWebPerson?.UserName, contactWebData, responsiblePartyWebData);
        }

        /// <summary>
        /// Only runs when the patient has conditions. The uid and name lists are built from the
        /// same relation sequence, so position N in one matches position N in the other.
        /// </summary>
        private void FormatPatientCondition(string fieldName) {
            if (patient.RelPatientConditionPatient.Count > 0) {
                var conditionUids = patient.RelPatientConditionPatient.Select(x => x.PatientConditionUid.ToString()).ToList();
                var conditionNames = patient.RelPatientConditionPatient.Select(x => x.PatientCondition.Name).ToList();
                patientFormatter.FormatPatientCondition(fieldName, conditionUids, conditionNames);
            }
        }
    }
}
