/*
 * Builds a flat, serializable drug record from several data-access row types (dispensable, drug
 * name, drug history, routed drug, raw drug name row, medication SIG, patient medication link) and
 * from an application drug DTO, and can write its drug fields back onto a MedicationSIG. Each
 * constructor calls SetDefaultValues first, so every field starts at an empty string, zero,
 * Guid.Empty or null. It then copies only the source columns that IsDBNullValue reports as
 * non-null, so a null column leaves the default in place. UserDefined is either copied from the
 * source row or derived from whether any drug identifier is positive. AssignToMedicationSIG writes
 * back exactly the fields the MedicationSIG constructor reads.
 */
namespace cyviRix.FrameworkBO.Util.RxFDB {

    using cyviRix.Prm.BusinessObject;
    using System;
    using AppMedication = AppService.Core.Models.Medication.DrugDto;

    [Serializable]
    public class DrugItem {

        /// <summary>
        /// Copied from the source row by the dispensable, drug name, drug history and raw drug name
        /// constructors; every other constructor leaves it false.
        /// </summary>
        public bool Inactive;
        public string ExternalID;
        public Guid MedicationUid;
        /// <summary>
        /// Holds 0 or 1 when derived by the SIG, patient medication and DTO constructors: 0 once
        /// any qualifying identifier is positive, else 1. Other constructors copy the row's own
        /// value unchanged.
        /// </summary>
        public short UserDefined;
        public string Description;
        public string Name;
        public string Strength;
        public string StrengthUnits;
        public string FDBDoseForm;
        public string NameTypeCode;
        public int GCNSeqNo;
        /// <summary>
        /// Filled from the HICL column, FDB_HIC_SEQN on a SIG, or Hicl on the DTO.
        /// AssignToMedicationSIG writes it back to FDB_HIC_SEQN.
        /// </summary>
        public int hicl;
        public int GenericDrugNameID;
        public string GenericDrugName;
        public int Order;
        public int Type;
        /// <summary>
        /// Filled from the row's StatusCode column, not from a column of the same name.
        /// </summary>
        public string ReturnType;
        public string FederalDEAClassCode;
        public int MNID;
        public int MEDID;
        public int ClassID;
        public int RMID;
        public Guid ClassUid;
        public string ClassDescription;
        public string Route;
        public bool IsMaintenanceDrug;
        public bool IsHighRiskDrug;
        /// <summary>
        /// No constructor in this class fills the formulary and eligibility fields; they keep the
        /// Guid.Empty or null values from SetDefaultValues until set directly.
        /// </summary>
        public Guid FormularyVendorUid;
        public Guid FormularyIdentifierUid;
        public Guid FormularyOrgUid;
        public Guid FormularyAlternativesOrgUid;
        public Guid FormularyCopayOrgUid;
        public Guid FormularyCoverageOrgUid;
        public Guid PatienteRxEligibilityUid;
        public DateTime? EligibilityDate;
        public DateTime? LastDownloadedDate;
        public DateTime? EligibilityExpirationDate;
        public string FormularyID;
        public string AlternativesID;
        /// <summary>
        /// Unlike the other string fields, NDC and the two RXNORM fields default to null rather
        /// than string.Empty, so readers must handle null when the source column was missing.
        /// </summary>
        public string NDC;
        public string RXNORMCode;
        public string RXNORMQualifier;

        /// <summary>
        /// Produces a record with every field at its SetDefaultValues value: empty strings, zeros,
        /// Guid.Empty and null dates, with NDC and both RXNORM fields null.
        /// </summary>
        public DrugItem() {
            SetDefaultValues();
        }

        /// <summary>
        /// MedicationUid, UserDefined and Inactive are read without a null check. Every later
        /// column is guarded, so a null Strength, for example, leaves Strength as string.Empty
        /// rather than null.
        /// </summary>
        public DrugItem(ViewFindDispensable viewFindDispensable) {
            SetDefaultValues();
            MedicationUid = viewFindDispensable.DispensableUid;
            UserDefined = viewFindDispensable.UserDefined;
            // One or more record drugs have this value as True, so that value is set
            // here This value is overriden later if the user selects another mapping
            // for this Medication.
            Inactive = viewFindDispensable.Inactive;

            // Each guard checks the column by its key constant before reading the typed property.
            // A skipped column keeps its default, so 0 in an ID field means either a null column
            // or a stored zero.
            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.ExternalIDKey)) {
                ExternalID = viewFindDispensable.ExternalID;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.DrugNameKey)) {
                this.Name = viewFindDispensable.DrugName;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.DescDisplayKey)) {
                this.Description = viewFindDispensable.DescDisplay;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.DoseFormKey)) {
                this.FDBDoseForm = viewFindDispensable.DoseForm;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.StrengthKey)) {
                this.Strength = viewFindDispensable.Strength;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.StrengthUnitsKey)) {
                this.StrengthUnits = viewFindDispensable.StrengthUnits;
            }
 
            if( false == viewFindDispensable.IsDBNullValue( ViewFindDispensable.NameTypeCodeKey ) ) {
                this.NameTypeCode = viewFindDispensable.NameTypeCode;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.GenericDrugNameKey)) {
                this.GenericDrugName = viewFindDispensable.GenericDrugName;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.GenericDrugNameIDKey)) {
                this.GenericDrugNameID = viewFindDispensable.GenericDrugNameID;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.GCNSeqNoKey)) {
                this.GCNSeqNo = viewFindDispensable.GCNSeqNo;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.HICLKey)) {
                this.hicl = viewFindDispensable.HICL;
            }

            if( false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.FederalDEAClassCodeKey) ) {
                this.FederalDEAClassCode = viewFindDispensable.FederalDEAClassCode;
            }

            if( false == viewFindDispensable.IsDBNullValue( ViewFindDispensable.MNIDKey ) ) {
                this.MNID = viewFindDispensable.MNID;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.MEDIDKey)) {
                this.MEDID = viewFindDispensable.MEDID;
            }

            if( false == viewFindDispensable.IsDBNullValue( ViewFindDispensable.ClassIDKey ) ) {
                this.ClassID = viewFindDispensable.ClassID;
            }

            if( false == viewFindDispensable.IsDBNullValue( ViewFindDispensable.ClassUidKey ) ) {
                this.ClassUid = viewFindDispensable.ClassUid;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.ClassDescriptionKey)) {
                this.ClassDescription = viewFindDispensable.ClassDescription;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.RouteKey)) {
                this.Route = viewFindDispensable.Route;
            }

            // The StatusCode column is stored in ReturnType, as in the other view-based
            // constructors.
            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.StatusCodeKey)) {
                this.ReturnType = viewFindDispensable.StatusCode;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.NDCKey)) {
                this.NDC = viewFindDispensable.NDC;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.RXNORMCodeKey)) {
                this.RXNORMCode = viewFindDispensable.RXNORMCode;
            }

            if (false == viewFindDispensable.IsDBNullValue(ViewFindDispensable.RXNORMQualifierKey)) {
                this.RXNORMQualifier = viewFindDispensable.RXNORMQualifier;
            }
        }

        /// <summary>
        /// This row type carries fewer columns: Strength, StrengthUnits, FDBDoseForm, GCNSeqNo,
        /// MEDID, Route, NDC and the RXNORM fields all stay at their defaults.
        /// </summary>
        public DrugItem(ViewFindDrugName viewFindDrugName) {
            SetDefaultValues();
            MedicationUid = viewFindDrugName.DrugNameUid;
            UserDefined = viewFindDrugName.UserDefined;
            // One or more record drugs have this value as True, so that value is set
            // here This value is overriden later if the user selects another mapping
            // for this Medication.
            Inactive = viewFindDrugName.Inactive;

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.ExternalIDKey)) {
                ExternalID = viewFindDrugName.ExternalID;
            }

            // The single DescDisplay column fills both Name and Description, so the two fields
            // hold the same text for items built here.
            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.DescDisplayKey)) {
                this.Name = viewFindDrugName.DescDisplay;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.DescDisplayKey)) {
                this.Description = viewFindDrugName.DescDisplay;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.NameTypeCodeKey)) {
                this.NameTypeCode = viewFindDrugName.NameTypeCode;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.GenericDrugNameKey)) {
                this.GenericDrugName = viewFindDrugName.GenericDrugName;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.GenericDrugNameIDKey)) {
                this.GenericDrugNameID = viewFindDrugName.GenericDrugNameID;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.HICLKey)) {
                this.hicl = viewFindDrugName.HICL;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.MNIDKey)) {
                this.MNID = viewFindDrugName.MNID;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.ClassIDKey)) {
                this.ClassID = viewFindDrugName.ClassID;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.ClassUidKey)) {
                this.ClassUid = viewFindDrugName.ClassUid;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.ClassDescriptionKey)) {
                this.ClassDescription = viewFindDrugName.ClassDescription;
            }

            if (false == viewFindDrugName.IsDBNullValue(ViewFindDrugName.StatusCodeKey)) {
                this.ReturnType = viewFindDrugName.StatusCode;
            }
        }

        /// <summary>
        /// Unlike the dispensable and drug name constructors, this one sets neither MedicationUid
        /// nor ClassUid, so both remain Guid.Empty. It is the only view-based constructor that
        /// fills RMID.
        /// </summary>
        public DrugItem(ViewFindDrugHistory viewFindDrugHistory) {
            SetDefaultValues();

            UserDefined = viewFindDrugHistory.UserDefined;
            // One or more record drugs have this value as True, so that value is set
            // here This value is overriden later if the user selects another mapping
            // for
            // this Medication.
            Inactive = viewFindDrugHistory.Inactive;

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.ExternalIDKey)) {
                ExternalID = viewFindDrugHistory.ExternalID;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.DrugNameKey)) {
                this.Name = viewFindDrugHistory.DrugName;
            }

            if( false == viewFindDrugHistory.IsDBNullValue( ViewFindDrugHistory.DescDisplayKey )) {
                this.Description = viewFindDrugHistory.DescDisplay;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.StrengthKey)) {
                this.Strength = viewFindDrugHistory.Strength;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.StrengthUnitsKey)) {
                this.StrengthUnits = viewFindDrugHistory.StrengthUnits;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.NameTypeCodeKey)) {
                this.NameTypeCode = viewFindDrugHistory.NameTypeCode;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.GenericDrugNameKey)) {
                this.GenericDrugName = viewFindDrugHistory.GenericDrugName;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.GenericDrugNameIDKey)) {
                this.GenericDrugNameID = viewFindDrugHistory.GenericDrugNameID;
            }

            // RMID is read only from this history row and the routed-drug row; the other view
            // constructors leave it 0.
            if( false == viewFindDrugHistory.IsDBNullValue( ViewFindDrugHistory.RMIDKey )) {
                this.RMID = viewFindDrugHistory.RMID;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.HICLKey)) {
                this.hicl = viewFindDrugHistory.HICL;
            }

            if( false == viewFindDrugHistory.IsDBNullValue( ViewFindDrugHistory.FederalDEAClassCodeKey )) {
                this.FederalDEAClassCode = viewFindDrugHistory.FederalDEAClassCode;
            }

            if( false == viewFindDrugHistory.IsDBNullValue( ViewFindDrugHistory.MNIDKey )) {
                this.MNID = viewFindDrugHistory.MNID;
            }

            if( false == viewFindDrugHistory.IsDBNullValue( ViewFindDrugHistory.MEDIDKey )) {
                this.MEDID = viewFindDrugHistory.MEDID;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.ClassIDKey)) {
                this.ClassID = viewFindDrugHistory.ClassID;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.ClassDescriptionKey)) {
                this.ClassDescription = viewFindDrugHistory.ClassDescription;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.RouteKey)) {
                this.Route = viewFindDrugHistory.Route;
            }
 
            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.DoseFormKey)) {
                this.FDBDoseForm = viewFindDrugHistory.DoseForm;
            }

            if (false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.StatusCodeKey)) {
                this.ReturnType = viewFindDrugHistory.StatusCode;
            }

            if( false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.NDCKey) ) {
                this.NDC = viewFindDrugHistory.NDC;
            }

            if( false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.RXNORMCodeKey) ) {
                this.RXNORMCode = viewFindDrugHistory.RXNORMCode;
            }

            if( false == viewFindDrugHistory.IsDBNullValue(ViewFindDrugHistory.RXNORMQualifierKey) ) {
                this.RXNORMQualifier = viewFindDrugHistory.RXNORMQualifier;
            }
        }

        /// <summary>
        /// Columns are checked by literal name rather than key constants, so each string must match
        /// a column name the row type recognizes. As in the drug name constructor, descdisplay
        /// fills both Name and Description.
        /// </summary>
        public DrugItem(FDB_DrugName fdb_DrugName) {
            SetDefaultValues();

            MedicationUid = fdb_DrugName.DrugNameUid;
            UserDefined = fdb_DrugName.UserDefined;
            // One or more record drugs have this value as True, so that value is set
            // here This value is overriden later if the user selects
            // another mapping for this Medication.
            Inactive = fdb_DrugName.Inactive;

            if (false == fdb_DrugName.IsDBNullValue("ExternalID")) {
                ExternalID = fdb_DrugName.ExternalID;
            }

            if (false == fdb_DrugName.IsDBNullValue("descdisplay")) {
                this.Name = fdb_DrugName.descdisplay;
            }

            if (false == fdb_DrugName.IsDBNullValue("descdisplay")) {
                this.Description = fdb_DrugName.descdisplay;
            }

            if (false == fdb_DrugName.IsDBNullValue("nametypecode")) {
                this.NameTypeCode = fdb_DrugName.nametypecode;
            }
 
            if (false == fdb_DrugName.IsDBNullValue("mnid")) {
                this.MNID = fdb_DrugName.mnid;
            }

            // Only ExternalID, the descdisplay text, nametypecode, mnid and statuscode are taken
            // from this row. Every other drug identifier stays 0.
            if( false == fdb_DrugName.IsDBNullValue( "statuscode" ) ) {
                this.ReturnType = fdb_DrugName.statuscode;
            }
        }

        /// <summary>
        /// Neither UserDefined nor Inactive is read from the SIG. UserDefined is derived at the end
        /// from the identifiers copied here, so the copies must run before that check.
        /// </summary>
        public DrugItem(MedicationSIG medicationSIG) {
            SetDefaultValues();

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.DrugNameKey)) {
                Name = medicationSIG.DrugName;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.NameKey)) {
                Description = medicationSIG.Name;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.StrengthKey)) {
                Strength = medicationSIG.Strength;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.StrengthUnitsKey)) {
                StrengthUnits = medicationSIG.StrengthUnits;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_GCN_SEQNOKey)) {
                GCNSeqNo = medicationSIG.FDB_GCN_SEQNO;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_HIC_SEQNKey)) {
                hicl = medicationSIG.FDB_HIC_SEQN;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_RMIDKey)) {
                RMID = medicationSIG.FDB_RMID;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FederalDEAClassCodeKey)) {
                FederalDEAClassCode = medicationSIG.FederalDEAClassCode;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_MNIDKey)) {
                MNID = medicationSIG.FDB_MNID;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_MEDIDKey)) {
                MEDID = medicationSIG.FDB_MEDID;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.FDB_CLASSIDKey)) {
                ClassID = medicationSIG.FDB_CLASSID;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.RouteKey)) {
                Route = medicationSIG.Route;
            }

            // The test true != IsDBNullValue(...) is the same test as the false == form used
            // elsewhere. A null flag column leaves the bool at false.
            if (true != medicationSIG.IsDBNullValue(MedicationSIG.IsMaintenanceDrugKey)) {
                IsMaintenanceDrug = medicationSIG.IsMaintenanceDrug;
            }

            if (true != medicationSIG.IsDBNullValue(MedicationSIG.IsHighRiskDrugKey)) {
                IsHighRiskDrug = medicationSIG.IsHighRiskDrug;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.NDCKey)) {
                NDC = medicationSIG.NDC;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.RXNORMCodeKey)) {
                RXNORMCode = medicationSIG.RXNORMCode;
            }

            if (false == medicationSIG.IsDBNullValue(MedicationSIG.RXNORMQualifierKey)) {
                RXNORMQualifier = medicationSIG.RXNORMQualifier;
            }

            // Only MEDID, ClassID, MNID and RMID count; GCNSeqNo and hicl do not. Example: MEDID
            // 0, ClassID 0, MNID 0, RMID 12 gives UserDefined 0. All four at 0, whether null in
            // the SIG or stored as 0, gives 1.
            if ((0 < MEDID) || (0 < ClassID) || (0 < MNID) || (0 < RMID)) {
                UserDefined = 0;
            } else {
                UserDefined = 1;
            }
        }

        /// <summary>
        /// Reads everything from the patient medication's MedicationSIG, but copies far fewer
        /// fields than the MedicationSIG constructor. Strength, Route, MNID, ClassID and the flags
        /// stay at their defaults.
        /// </summary>
        public DrugItem(RelPatientMedication relPatientMedication) {
            SetDefaultValues();

            // SIG Name and DrugName are read without a null-column check. When the result is null
            // or empty, the trimmed full-text SIG is used if that column is present.
            Description = relPatientMedication.MedicationSIG.Name;

            // Example: Name empty and FullTextSIG "  Take one daily " gives Description "Take one
            // daily". If FullTextSIG is also null, Description stays whatever Name returned.
            if (string.IsNullOrEmpty(Description) && false == relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIGBase.FullTextSIGKey)) {
                Description = relPatientMedication.MedicationSIG.FullTextSIG.Trim();
            }

            Name = relPatientMedication.MedicationSIG.DrugName;

            if (string.IsNullOrEmpty(Name) && false == relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIGBase.FullTextSIGKey)) {
                Name = relPatientMedication.MedicationSIG.FullTextSIG.Trim();
            }

            // Starts as user-defined and is cleared by any of the three identifier checks below.
            // The rule therefore differs from the SIG constructor: MEDID, RMID and GCNSeqNo count,
            // while ClassID and MNID are never read.
            UserDefined = 1;

            // An identifier is copied only when its column is non-null and the value is positive.
            // A stored 0 or negative value is ignored, leaving the field at 0 and UserDefined
            // unchanged.
            if( (!relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIGBase.FDB_MEDIDKey)) && (0 < relPatientMedication.MedicationSIG.FDB_MEDID) ) {
                MEDID = relPatientMedication.MedicationSIG.FDB_MEDID;
                UserDefined = 0;
            }

            if ((!relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIGBase.FDB_RMIDKey)) && (0 < relPatientMedication.MedicationSIG.FDB_RMID)) {
                RMID = relPatientMedication.MedicationSIG.FDB_RMID;
                UserDefined = 0;
            }

            // Example: MEDID column null, RMID 0, GCN sequence 5 gives GCNSeqNo 5 and UserDefined
            // 0. All three null or non-positive leaves UserDefined at 1.
            if ((!relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIGBase.FDB_GCN_SEQNOKey)) && (0 < relPatientMedication.MedicationSIG.FDB_GCN_SEQNO)) {
                GCNSeqNo = relPatientMedication.MedicationSIG.FDB_GCN_SEQNO;
                UserDefined = 0;
            }

            // NDC and the RXNORM fields are copied without the positive-value test. A null column
            // keeps them null.
            if( false == relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIG.NDCKey) ) {
                NDC = relPatientMedication.MedicationSIG.NDC;
            }

            if( false == relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIG.RXNORMCodeKey) ) {
                RXNORMCode = relPatientMedication.MedicationSIG.RXNORMCode;
            }

            if( false == relPatientMedication.MedicationSIG.IsDBNullValue(MedicationSIG.RXNORMQualifierKey) ) {
                RXNORMQualifier = relPatientMedication.MedicationSIG.RXNORMQualifier;
            }
        }

        /// <summary>
        /// UserDefined is taken straight from the row. MedicationUid and Inactive keep their
        /// defaults, and no strength, dose form, GCN, MEDID, NDC or RXNORM data is read.
        /// </summary>
        public DrugItem(ViewFindRoutedDrug viewFindRoutedDrug) {
            SetDefaultValues();
            UserDefined = viewFindRoutedDrug.UserDefined;

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.DescDisplayKey)) {
                Description = viewFindRoutedDrug.DescDisplay;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.DrugNameKey)) {
                Name = viewFindRoutedDrug.DrugName;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.HICLKey)) {
                hicl = viewFindRoutedDrug.HICL;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.MNIDKey)) {
                MNID = viewFindRoutedDrug.MNID;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.RMIDKey)) {
                RMID = viewFindRoutedDrug.RMID;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.ClassIDKey)) {
                ClassID = viewFindRoutedDrug.ClassID;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.ClassDescriptionKey)) {
                ClassDescription = viewFindRoutedDrug.ClassDescription;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.NameTypeCodeKey)) {
                NameTypeCode = viewFindRoutedDrug.NameTypeCode;
            }

            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrug.RouteKey)) {
                Route = viewFindRoutedDrug.Route;
            }

            // The status column key is taken from the base row type, unlike the other key
            // constants in this constructor. The value still lands in ReturnType.
            if (false == viewFindRoutedDrug.IsDBNullValue(ViewFindRoutedDrugBase.StatusCodeKey)) {
                ReturnType = viewFindRoutedDrug.StatusCode;
            }
        }

        /// <summary>
        /// No null-column checks apply here. Nullable IDs collapse to 0 through GetValueOrDefault,
        /// while MedId and Rmid are assigned directly. DTO strings are copied as-is, so a null DTO
        /// string replaces the string.Empty default with null.
        /// </summary>
        public DrugItem( AppMedication drugDto ) {
            this.SetDefaultValues();
            this.ClassDescription = drugDto.Class;
            this.ClassID = drugDto.ClassId.GetValueOrDefault();
            this.Description = drugDto.Description;
            this.FederalDEAClassCode = drugDto.FederalDeaClassCode;
            this.GCNSeqNo = drugDto.GcnSeqNo.GetValueOrDefault();
            this.hicl = drugDto.Hicl.GetValueOrDefault();
            this.MEDID = drugDto.MedId;
            this.MNID = drugDto.MnId.GetValueOrDefault();
            this.Name = drugDto.Name;
            this.NDC = drugDto.Ndc;
            this.RMID = drugDto.Rmid;
            this.Route = drugDto.RouteDescription;
            this.RXNORMCode = drugDto.RxNormCode;
            this.RXNORMQualifier = drugDto.RxNormQualifier;
            this.Strength = drugDto.Strength;
            this.StrengthUnits = drugDto.StrengthUnits;
            // Applies the same rule as the MedicationSIG constructor: any positive MEDID, ClassID,
            // MNID or RMID marks the item as not user-defined. Example: MnId null and the other
            // three 0 gives MNID 0 and UserDefined 1.
            if( ( 0 < this.MEDID ) || ( 0 < this.ClassID ) || ( 0 < this.MNID ) || ( 0 < this.RMID ) ) {
                this.UserDefined = 0;
            } else {
                this.UserDefined = 1;
            }
        }

        /// <summary>
        /// Delegates to the overload with this instance, so the result is never null here.
        /// </summary>
        public DrugItem Clone() {
            return Clone(this);
        }

        /// <summary>
        /// Returns null for a null argument. Otherwise it returns a memberwise copy. Every field is
        /// a value type, a nullable DateTime or a string, so changing a field on the copy does not
        /// change the original.
        /// </summary>
        public DrugItem Clone(DrugItem drugItem) {
            if (null == drugItem) {
                return null;
            }

            return (DrugItem)drugItem.MemberwiseClone();
        }

        /// <summary>
        /// A null SIG is silently ignored. Only the fields the MedicationSIG constructor reads are
        /// written back; UserDefined, Inactive, ExternalID, the Guids, ClassDescription,
        /// NameTypeCode, generic name and dose form are not written.
        /// </summary>
        public void AssignToMedicationSIG(MedicationSIG medicationSIG) {
            if (null != medicationSIG) {
                // Name goes to the SIG's DrugName and Description to the SIG's Name, mirroring the
                // swap in the MedicationSIG constructor. A round trip therefore keeps each value
                // in its original SIG column.
                medicationSIG.DrugName = Name;
                medicationSIG.Name = Description;
                medicationSIG.Strength = Strength;
                medicationSIG.StrengthUnits = StrengthUnits;
                medicationSIG.FDB_GCN_SEQNO = GCNSeqNo;
                medicationSIG.FDB_HIC_SEQN = hicl;
                medicationSIG.FDB_RMID = RMID;
                medicationSIG.FederalDEAClassCode = FederalDEAClassCode;
                medicationSIG.FDB_MNID = MNID;
                medicationSIG.FDB_MEDID = MEDID;
                medicationSIG.FDB_CLASSID = ClassID;
                medicationSIG.Route = Route;
                medicationSIG.IsMaintenanceDrug = IsMaintenanceDrug;
                medicationSIG.IsHighRiskDrug = IsHighRiskDrug;
                medicationSIG.NDC = NDC;
                medicationSIG.RXNORMCode = RXNORMCode;
                medicationSIG.RXNORMQualifier = RXNORMQualifier;
            }
        }

        /// <summary>
        /// Every constructor calls this first, so its values act as the fallback for any column
        /// that is null or not mapped by that constructor. A field added to the class needs a reset
        /// here to get a defined starting value.
        /// </summary>
        private void SetDefaultValues() {
            Inactive = false;
            ExternalID = string.Empty;
            MedicationUid = Guid.Empty;
            UserDefined = 0;

            Name = string.Empty;
            Description = string.Empty;
            FDBDoseForm = string.Empty;
            Strength = string.Empty;
            StrengthUnits = string.Empty;
            NameTypeCode = string.Empty;
            GenericDrugName = string.Empty;
            GenericDrugNameID = 0;
            GCNSeqNo = 0;
            RMID = 0;
            hicl = 0;
            Type = 0;
            ReturnType = string.Empty;
            FederalDEAClassCode = string.Empty;
            MNID = 0;
            MEDID = 0;
            ClassID = 0;
            ClassUid = Guid.Empty;
            ClassDescription = String.Empty;
            Route = string.Empty;
            IsMaintenanceDrug = false;
            IsHighRiskDrug = false;

            FormularyVendorUid = Guid.Empty;
            FormularyIdentifierUid = Guid.Empty;
            FormularyOrgUid = Guid.Empty;
            FormularyAlternativesOrgUid = Guid.Empty;
            FormularyCopayOrgUid = Guid.Empty;
            FormularyCoverageOrgUid = Guid.Empty;
            PatienteRxEligibilityUid = Guid.Empty;
            EligibilityDate = null;
            LastDownloadedDate = null;
            EligibilityExpirationDate = null;

            FormularyID = string.Empty;
            AlternativesID = string.Empty;
            
            // These three are set to null, not string.Empty. Code that appends or compares them
            // must allow for null when the source lacked the column.
            NDC = null;
            RXNORMCode = null;
            RXNORMQualifier = null;
        }
    }
}
