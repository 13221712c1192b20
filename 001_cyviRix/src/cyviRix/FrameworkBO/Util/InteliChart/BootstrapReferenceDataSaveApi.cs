/*
 * Defines one request message per InteliChart bootstrap reference-data endpoint: practice,
 * location, user, provider, practice-provider link, provider-location link and appointment reason.
 * Each class inherits VendorID and InteliChartApiBase, so its JSON body is the VendorId object
 * plus the public fields not marked JsonIgnore, with null fields dropped by the base serializer
 * settings. The JsonIgnore fields carry local identifiers and names that only feed MessageObjectId
 * and DiagnosticMessage, tying a send back to the local record in logs. Every class here returns
 * the category BootstrapReferenceData and differs in endpoint path, message name and diagnostic
 * text.
 */
using System;

using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// MessageObjectId reports PracticeSettingsUid, which stays Guid.Empty unless the caller sets
    /// it.
    /// </summary>
    public class SavePractice : VendorID
    {
        [JsonIgnore]
        public Guid PracticeSettingsUid = Guid.Empty;

        /// <summary>
        /// A plain bool, so it is always written, as false when unset, unlike the string fields,
        /// which vanish from the JSON when null.
        /// </summary>
        public bool IsDeleted;
        public string Name;
        public string VendorModifyDate;
        public string VendorPracticeId;

        /// <summary>
        /// Pre-created so callers can fill its fields without a null check. Because an untouched
        /// AddressDefinition has only null fields and nulls are suppressed, it serializes as an
        /// empty JSON object rather than being left out.
        /// </summary>
        public AddressDefinition BusinessAddress = new AddressDefinition();

        public override Guid? MessageObjectId()
        {
            return PracticeSettingsUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SavePractice";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SavePractice";
        }

        public override string DiagnosticMessage()
        {
            // A null Name concatenates as empty text, giving "Practice()".
            return "Practice(" + Name + ")";
        }
    }
    /// <summary>
    /// ExternalID is local only and appears solely in the diagnostic text, next to LocationName.
    /// </summary>
    public class SaveLocation : VendorID
    {
        [JsonIgnore]
        public Guid ServiceSiteUid = Guid.Empty;
        [JsonIgnore]
        public string ExternalID = string.Empty;

        public bool IsDeleted;
        public string VendorLocationId;
        public string LocationName;
        public string VendorModifyDate;
        public string VendorPracticeId;

        public AddressDefinition Address = new AddressDefinition();

        public override Guid? MessageObjectId()
        {
            return ServiceSiteUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveLocation";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveLocation";
        }

        public override string DiagnosticMessage()
        {
            return "ServiceSite(" + ExternalID + ") Name(" + LocationName + ")";
        }
    }
    /// <summary>
    /// VendorPracticeIdList lets one message link a user to several practices; a null list is left
    /// out of the JSON.
    /// </summary>
    public class SaveUser : VendorID
    {
        [JsonIgnore]
        public Guid PersonUid = Guid.Empty;
        [JsonIgnore]
        public string ExternalID = string.Empty;

        public string[] VendorPracticeIdList;
        public string VendorUserId;
        public string FirstName;
        public string LastName;

        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveUser";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveUser";
        }

        public override string DiagnosticMessage()
        {
            return "User(" + ExternalID + ") LastName(" + LastName + ") FirstName(" + FirstName + ")";
        }
    }
    /// <summary>
    /// Reported under PersonUid. Unlike SavePracticeProvider, this message sends FirstName and
    /// LastName in its JSON body.
    /// </summary>
    public class SaveProvider : VendorID
    {
        [JsonIgnore]
        public Guid PersonUid = Guid.Empty;
        [JsonIgnore]
        public string ExternalID = string.Empty;

        public string VendorProviderId;

        public string NPI;
        public string FirstName;
        public string LastName;
        public string VendorUserId;
        public string VendorModifyDate;

        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveProvider";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveProvider";
        }

        public override string DiagnosticMessage()
        {
            return "Provider(" + ExternalID + ") LastName(" + LastName + ") FirstName(" + FirstName + ")";
        }
    }
    /// <summary>
    /// The names here are JsonIgnore and only fill the diagnostic text. PracticeSettingsUid is
    /// held, but MessageObjectId reports PersonUid.
    /// </summary>
    public class SavePracticeProvider : VendorID
    {
        [JsonIgnore]
        public Guid PersonUid = Guid.Empty;
        [JsonIgnore]
        public Guid PracticeSettingsUid = Guid.Empty;
        [JsonIgnore]
        public string ExternalID = string.Empty;

        [JsonIgnore]
        public string LastName;
        [JsonIgnore]
        public string FirstName;

        public string VendorProviderId;
        public bool IsDeleted;
        public string VendorModifyDate;
        public bool IsResident;
        public string DEA;
        public string VendorPracticeId;

        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SavePracticeProvider";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SavePracticeProvider";
        }

        public override string DiagnosticMessage()
        {
            return "Provider(" + ExternalID + ") LastName(" + LastName + ") FirstName(" + FirstName + ")";
        }
    }
    /// <summary>
    /// ServcieSiteName and ServcieSiteId are local only and are read just by DiagnosticMessage. The
    /// record is reported under PersonUid, not ServiceSiteUid.
    /// </summary>
    public class SaveProviderLocation : VendorID
    {
        [JsonIgnore]
        public Guid PersonUid = Guid.Empty;
        [JsonIgnore]
        public Guid ServiceSiteUid = Guid.Empty;
        [JsonIgnore]
        public string ExternalID = string.Empty;

        [JsonIgnore]
        public string LastName;
        [JsonIgnore]
        public string FirstName;
        [JsonIgnore]
        public string ServcieSiteName;
        [JsonIgnore]
        public string ServcieSiteId;

        public string VendorProviderId;
        public string VendorLocationId;
        public string VendorUserId;
        public string VendorModifyDate;
        public bool IsDeleted;
        public string VendorPracticeId;

        public override Guid? MessageObjectId()
        {
            return PersonUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveProviderLocation";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveProviderLocation";
        }

        public override string DiagnosticMessage()
        {
            // Booleans interpolate as True or False, so each log line shows whether the link was
            // being removed.
            return $"Provider({ExternalID}) LastName({LastName}) FirstName({FirstName}) IsDeleted({IsDeleted}) ServiceSiteId({ServcieSiteId}) ServiceSiteName({ServcieSiteName})";
        }
    }
    /// <summary>
    /// AppointmentTypeUid and ExternalID have no initializers, so they default to Guid.Empty and
    /// null.
    /// </summary>
    public class SaveAppointmentReason : VendorID
    {
        [JsonIgnore]
        public Guid AppointmentTypeUid;
        [JsonIgnore]
        public string ExternalID;

        public string VendorAppointmentReasonId;
        public string Name;
        public string Description;
        public bool IsSchedulable;
        /// <summary>
        /// Nullable, unlike IsDeleted in the other classes, so leaving it null drops the field from
        /// the JSON; in DiagnosticMessage a null value prints as empty parentheses.
        /// </summary>
        public bool? IsDeleted;
        public string VendorPracticeId;
        public string VendorModifyDate;

        public override Guid? MessageObjectId()
        {
            return AppointmentTypeUid;
        }

        public override string WebApiDirectory()
        {
            return "api/BootstrapReferenceData/SaveAppointmentReason";
        }

        public override string MessageCategory()
        {
            return "BootstrapReferenceData";
        }

        public override string MessageName()
        {
            return "SaveAppointmentReason";
        }

        public override string DiagnosticMessage()
        {
            return $"AppointmentType({ExternalID}) Name({Name}) IsSchedulable({IsSchedulable}) IsDeleted({IsDeleted})";
        }
    }
}
