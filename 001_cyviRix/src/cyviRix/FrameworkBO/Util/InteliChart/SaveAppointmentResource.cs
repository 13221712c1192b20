using System;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// Data template for API method:
    /// POST api/BootstrapReferenceData/SaveAppointmentResource  -- Saves Appoinrtment Resource Data (not Appointment)
    /// Add one or more of these objects to the Messages[] collection for each HTTP POST.
    /// </summary>
    public class SaveAppointmentResource : VendorID
    {
        /// <summary>Message Category = "BootstrapReferenceData"</summary>
        /// <summary>Message Name     = "SaveAppointmentResource"</summary>

        [Newtonsoft.Json.JsonIgnore]
        public Guid CalendarUid;
        /// <summary>
        /// CalendarUid and the other JsonIgnore fields stay local. They feed MessageObjectId and
        /// the log line, and Newtonsoft.Json leaves them out of the posted body.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ExternalID;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderName;
        [Newtonsoft.Json.JsonIgnore]
        public string ProviderId;
        /// <summary>
        /// This field is only read by DiagnosticMessage. It is appended as-is to the end of the log
        /// line.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string AppointmentTypesDiagnosticString;


        /// <summary>Required.  Unique identifier of this appointment resource, as assigned by the source system.</summary>
        public string VendorAppointmentResourceId;

        /// <summary>Required.  The DataSourceID provided in the AddDataSource call.</summary>
        public string VendorUserId;

        /// <summary>Required.  May not contain ' or ~ symbols. Calendar may not contain numbers.</summary>
        public string Name;

        /// <summary>Required.  Array of string. Will not save more than one location.</summary>
        public string[] VendorLocationIds;

        /// <summary>Required.  Array of string. Will not save more than one appointment type – arbitrary first value is taken.</summary>
        public string[] VendorReasonIds;

        /// <summary>Required.  0 = not selectable, 1 = selectable</summary> 
        public bool IsSchedulable;

        /// <summary>Required.  Long string, in International time.  If null then defaults to location time.</summary>
        public string VendorPracticeId;

        /// <summary>Required. Appointment Resourcetype which is 1 for Calendar data.</summary>
        public string AppointmentResourceType = "1";
        /// <summary>Required.  Long string, in International time.</summary>
        public string VendorModifyDate;

        #region OVERRIDES

        /// <summary>
        /// The returned Guid is the local calendar key, not VendorAppointmentResourceId. It is a
        /// non-nullable Guid, so an unset field returns Guid.Empty rather than null.
        /// </summary>
        public override Guid? MessageObjectId()
        {
            return CalendarUid;
        }

        /// <summary>
        /// The path must agree with MessageCategory and MessageName. All three name the same
        /// endpoint.
        /// </summary>
        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveAppointmentResource";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveAppointmentResource";
        }

        /// <summary>
        /// Every value is interpolated raw, so a null field shows as empty parentheses in the log.
        /// </summary>
        public override string DiagnosticMessage()
        {
            return $"Calendar({ExternalID}) Name({Name}) IsSchedulable({IsSchedulable}) ProvderName({ProviderName}) ProviderID({ProviderId})  {AppointmentTypesDiagnosticString}";
        }
        #endregion

    }

}
