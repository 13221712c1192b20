using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterDiagnoses  -- Saves Encounter Diagnosis Data
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SaveEncounterDiagnosis : VendorID
    {
        /// <summary>Create a new entry in the VisitMessages table for each visit that needs to be created in the system, using the fields below as a guide.</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitUid;   // NOT a part of the Web Message per Bootstrap request (2013.11.14)

        /// <summary>
        /// These are Guid, unlike the string ids elsewhere. Newtonsoft.Json writes them as quoted
        /// Guid strings, and Guid.Empty when unset.
        /// </summary>
        public Guid VendorEncounterId;
        public Guid VendorPersonId;

        /// <summary>
        /// The list starts out empty, so an unfilled message posts "Diagnoses": [] rather than
        /// null.
        /// </summary>
        public List<EncounterDiagnosis> Diagnoses = new List<EncounterDiagnosis>();

        #region OVERRIDES
        /// <summary>
        /// This logs VisitUid while MessageObjectId returns VendorEncounterId, so the two can
        /// differ in logs.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"SaveEncounterDiagnoses on Visit(Id:{VisitUid}) for Patient(Id:{VendorPersonId})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            // The name and path use the plural SaveEncounterDiagnoses, although the class name is
            // singular.
            return "SaveEncounterDiagnoses";
        }

        /// <summary>
        /// Unlike the other encounter messages, this returns the sent VendorEncounterId, not
        /// VisitUid.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VendorEncounterId;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterDiagnoses";
        }
        #endregion

    }


}
