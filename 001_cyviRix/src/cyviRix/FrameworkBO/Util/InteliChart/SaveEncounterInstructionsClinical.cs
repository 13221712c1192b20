using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapClinicalData/SaveEncounterInstructionsClinical  -- Saves Encounter Instructions Clinical Data
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// 
    /// </summary>
    public class SaveEncounterInstructionsClinical : VendorID
    {
        /// <summary>Create a new entry in the VisitMessages table for each visit that needs to be created in the system, using the fields below as a guide.</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid VisitUid;   // NOT a part of the resource

        /// <summary>Required.  Free text.</summary>
        public string Instruction;

        /// <summary>Required.  The date and time at which this report was created, in International Time.</summary>
        public string VendorModifyDate;

        /// <summary>Optional.  The vendor ID of the user who created or modified this report.</summary>
        public string VendorModifyUserId;

        /// <summary>
        /// VendorEncounterId links the instruction to the encounter. VendorEncounterInstructionsId
        /// identifies this instruction.
        /// </summary>
        public string VendorEncounterId;
        public string VendorEncounterInstructionsId;

        #region OVERRIDES
        /// <summary>
        /// The log line holds only VisitUid, with no instruction text.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"SaveEncounterInstructionsClinical on Visit(Id:{VisitUid})";
        }

        public override string MessageCategory()
        {
            return "BootstrapClinicalData";
        }

        public override string MessageName()
        {
            return "SaveEncounterInstructionsClinical";
        }

        /// <summary>
        /// The returned Guid is the local VisitUid, which is not sent.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return VisitUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapClinicalData/SaveEncounterInstructionsClinical";
        }
        #endregion
    }

}
