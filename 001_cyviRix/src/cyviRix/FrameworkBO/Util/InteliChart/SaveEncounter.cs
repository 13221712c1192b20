using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounter  -- Creates Encounter
    /// Create an entry in the VisitMessages or VisitMessages table for each time a new visit occurs or visit is deleted.
    /// 
    ///   VendorModifyDate = VisitEffectiveFrom
    ///   VendorModifyUserId  = ProviderID or 1 to indicate system created
    ///   
    /// </summary>
    public class SaveEncounter : VendorID
    {
        /// <summary>Create a new entry in the VisitMessages table for each visit that needs to be created in the system, using the fields below as a guide.</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitUid;   // NOT a part of the resource
        /// <summary>
        /// The patient, provider and site fields below are local-only and not sent.
        /// PatientExternalID, the names and VisitUid feed DiagnosticMessage, while ServiceSiteName
        /// is not read in this class.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string PatientExternalID;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientLastName;
        [Newtonsoft.Json.JsonIgnore]
        public string PatientFirstName;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderLastName;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderFirstName;
        [Newtonsoft.Json.JsonIgnore]
        public string ServiceSiteName;


        #region MEMBERS

        /// <summary>Required. Unique identifier of the person (e.g. patient) for whom the chart in which the encounter is housed.</summary>
        public string VendorPersonId;
        /// <summary>Required.  The DataSourceID provided in the AddDataSource call.</summary>
        public string VendorPracticeId;
        /// <summary>Optional.  Needed unless VendorPersonId on its own is sufficient to select the correct chart.</summary>
        public string VendorProviderId;
        /// <summary>Required.  Unique identifier for this encounter, as assigned by the source system in which it was created.</summary>
        public string VendorEncounterId;
        /// <summary>Required.  Free text unique identifier of the clinical location where the encounter took place. </summary>
        public string VendorLocationId;
        /// <summary>Required.  The date/time that the encounter was begun, in International Time.</summary>
        public string EncounterStartDate;
        /// <summary>Optional.  The date/time that the encounter was completed/closed, in International Time.</summary>
        public string EncounterEndDate;
        /// <summary>Optional.  Free text.  Not used  for CCD documents; assessment text for Progress Notes.</summary>
        public string FreeTextAssessment;
        /// <summary>Optional.  Free text. </summary>
        public string FreeTextChiefComplaint;
        /// <summary>Optional.  Primary encounter diagnosis </summary>
        public string PrimaryDxDescriptionFromClaim;
        /// <summary>Optional.  Primary encounter diagnosis ICD9Code </summary>
        public string PrimaryDxCode;
        /// <summary>Optional.  Primary procedure Code for this encounter </summary>
        public string PrimaryPxDescriptionFromClaim;
        /// <summary>Optional.  Primary procedure Code for this encounter </summary>
        public string PrimaryPxCode;
        /// <summary>Required if PhysicalTherapist</summary>
        public int? PxSubmitSequence;
        /// <summary>Optional.  Number of related documents to be outputted for the specified encounter. </summary>
        public int? RelatedDocumentsCount;
        /// <summary>Optional.  Unique identifier of the place of service for this encounter.  If this field exists it will be used to set PlaceOfServiceName.</summary>
        public int? PlaceOfServiceId;
        /// <summary>Optional.  The name of the POS for which this encounter took place</summary>
        public string PlaceOfServiceName;
        /// <summary>Optional.  store this code to reference with codes_capitation.code for capitation diagnosis assessment status</summary>
        public string AssessmentCode;
        /// <summary>Required.  Normal Encounters = 1 </summary>
        public int EncounterType;
        /// <summary>Optional.  The vendor ID of the user who created or modified this report.</summary>
        public string VendorModifyUserId;
        /// <summary>Required.  The date and time at which this report was created, in International Time.</summary>
        public string VendorModifyDate;        // sent to Visit.VisitEffectiveFrom
        #endregion

        #region OVERRIDES
        /// <summary>
        /// The returned Guid is the local VisitUid. The remote side gets VendorEncounterId instead.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VisitUid;
        }

        /// <summary>
        /// This path sits under BootstrapClinicalData, not BootstrapReferenceData.
        /// </summary>
        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounter";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounter";
        }

        /// <summary>
        /// EncounterStartDate is logged as the raw string that is sent. VisitUid prints in Guid "D"
        /// format, for example all zeros when unset.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Encounter on {EncounterStartDate}, Patient(Id:{PatientExternalID}, Name:{PatientLastName}, {PatientFirstName}),  Provider({ProviderLastName}, {ProviderFirstName}), VisitId({VisitUid}) ";
        }
        #endregion



    }

}
