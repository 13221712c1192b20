/*
 * Builds outbound message payloads from the practice database and records which of them were sent.
 * Each Get…Payloads method opens its own object context, reads one IcTransmitted_…_OutOfDate_View
 * and maps the returned rows into payload objects. Payloads other than SavePractice take their
 * practice id from the first PracticeSettings row, which is loaded once and cached on the
 * instance. Once a payload's SuccesfullyTransmitted flag is true, its Record…TransmitDate method
 * finds or creates an IcTransacted row keyed by message name plus one or two table-name/uid links
 * in IcRelTransacted, stamps SuccessfulTransmission and saves. Static helpers parse addresses,
 * normalize phones, look up races, ethnicities and contacts, and RecordDeletePersonTransmitDate
 * removes a patient's records instead of stamping them.
 */
using cyviRix.Framework;
using cyviRix.FrameworkInterfaces.InteliChart.SaveProvider;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.InteliChart;
using cyviRix.FrameworkBO.Models.API.AppointmentAPIModel;
using cyviRix.FrameworkBO.Models.InteliChart.SaveAppointment;
using cyviRix.FrameworkBO.Models.InteliChart;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.RTF;
using cyviRix.FrameworkBO.DTOs.InteliChart;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    /// <summary>
    /// The only instance state is the two cached practice-id fields, so one instance reuses its
    /// first practice lookup across every payload builder. Database access goes through
    /// _dbContextProvider and TraceLocation from InteliChartRepositoryBase. Every public method
    /// opens and disposes its own context, so no context or tracked object is shared between calls.
    /// </summary>
    public class InteliChartMessageAcquisitionService : InteliChartRepositoryBase, IInteliChartMessageAcquisitionService
    {
        /// <summary>
        /// Text form of the practice guid, filled on the first call to VendorPracticeId and reused
        /// afterwards. It is never cleared, so an existing instance keeps the value it first read
        /// even if PracticeSettings changes later.
        /// </summary>
        private string vendorPracticeId;
        /// <summary>
        /// Nullable so that null means not loaded yet; VendorPracticeGuid fills it from the first
        /// PracticeSettings row and later calls skip the database.
        /// </summary>
        private Guid? vendorPracticeGuid;

        /// <summary>
        /// Shared serializer settings that leave out null-valued properties. For example, an
        /// AddressDefinition whose County is null is written with no County key at all rather than
        /// "County": null.
        /// </summary>
        private static readonly JsonSerializerSettings supressNulls = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Calls VendorPracticeGuid on first use and caches its default ToString(), the hyphenated
        /// 36-character guid text. All payloads that carry a practice id use this value, except
        /// SavePractice, which uses its own row's uid.
        /// </summary>
        public string VendorPracticeId()
        {
            if (vendorPracticeId == null)
            {
                vendorPracticeId = VendorPracticeGuid().ToString();
            }
            return vendorPracticeId;
        }

        public Guid VendorPracticeGuid()
        {
            if (vendorPracticeGuid == null)
            {
                // A context is opened only on the first call; later calls return the cached guid
                // without touching the database.
                using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
                {
                    PracticeSettingsFactory practiceSettings = new PracticeSettingsFactory(context);
                    var practices = practiceSettings.FindAllObjects();
                    // An empty settings table is treated as a setup error instead of returning
                    // Guid.Empty, so every builder that needs the practice id fails with
                    // DeveloperException until a row exists.
                    if (practices == null || practices.Count == 0)
                    {
                        throw new DeveloperException("There must be a PracticeSetting!");
                    }
                    // When several PracticeSettings rows exist, the first one returned by
                    // FindAllObjects is used; that order comes from the factory, not from this
                    // code.
                    var practice = practices[0];
                    vendorPracticeGuid = practice.PracticeSettingsUid;
                }
            }
            return vendorPracticeGuid.Value;
        }

        /// <summary>
        /// Produces indented JSON with null properties dropped through supressNulls; it is static
        /// and needs neither an instance nor a database.
        /// </summary>
        public static string JsonSerializeObject(object package)
        {
            return JsonConvert.SerializeObject(package, Newtonsoft.Json.Formatting.Indented, supressNulls);
        }

        /// <summary>
        /// Builds an AddressDefinition from XML fragments. address should hold an Address element
        /// with Address1, Address2, City, State, Zip, Country and CountyName children, and phone a
        /// Phone element with a PhoneNumber child. The method returns null only when all three
        /// inputs are null; otherwise it returns an object, which may have every field null.
        /// </summary>
        public static AddressDefinition CreateAddress(string address, string email = null, string phone = null)
        {
            AddressDefinition addressDef = new AddressDefinition();
            // A non-null email by itself is enough to produce an address object that carries only
            // Email.
            if (address == null && email == null && phone == null)
            {
                return null; //no address was provided
            }
            // Two separate documents are used so that an unparsable phone fragment does not
            // discard a good address, and the reverse.
            XmlDocument xmlAddress = new XmlDocument();
            XmlDocument xmlPhone = new XmlDocument();
            try
            {
                if (address != null)
                {
                    // When address is null the document stays empty, and SelectSingleNode on it
                    // yields null, so every address field ends up null without an exception.
                    xmlAddress.LoadXml(address);
                }
            }
            catch (XmlException)
            {
                //it is not xml so this will be caught below.
                xmlAddress = null;
            }
            // Same pattern for phone: text that is not XML sets xmlPhone to null and Phone becomes
            // null. Email is never parsed and is copied exactly as given.
            try
            {
                if (phone != null)
                {
                    xmlPhone.LoadXml(phone);
                }
            }
            catch (XmlException)
            {
                //it is not xml so this will be caught below.
                xmlPhone = null;
            }
            // The // XPath finds an Address element at any depth and takes the first match. For
            // example, <Address><Address1>1 Main St</Address1><Zip>12345</Zip></Address> gives
            // AddressLine1 "1 Main St" and PostalCode "12345", with null for City, State and the
            // other missing children.
            addressDef.AddressLine1 = xmlAddress?.SelectSingleNode("//Address/Address1")?.InnerText;
            addressDef.AddressLine2 = xmlAddress?.SelectSingleNode("//Address/Address2")?.InnerText;
            addressDef.City = xmlAddress?.SelectSingleNode("//Address/City")?.InnerText;
            addressDef.State = xmlAddress?.SelectSingleNode("//Address/State")?.InnerText;
            addressDef.PostalCode = xmlAddress?.SelectSingleNode("//Address/Zip")?.InnerText; //this seems funny but it is the spelling InteliChart uses namely PostalCode
            addressDef.Country = xmlAddress?.SelectSingleNode("//Address/Country")?.InnerText;
            addressDef.County = xmlAddress?.SelectSingleNode("//Address/CountyName")?.InnerText;
            addressDef.Email = email;
            // Only the PhoneNumber text is used, unchanged; unlike GetPhone, this path strips no
            // characters and sets no length limit.
            addressDef.Phone = xmlPhone?.SelectSingleNode("//Phone/PhoneNumber")?.InnerText;
            return addressDef;
        }

        /// <summary>
        /// Copies a business-object Address field by field into an AddressDefinition and leaves
        /// Email and Phone unset. It returns null for a null address or for one whose seven mapped
        /// fields are all null, so an empty address record is sent as no address rather than as an
        /// empty object. Empty strings are not null, so an address holding only empty strings still
        /// produces an object.
        /// </summary>
        public static AddressDefinition CreateAddress(cyviRix.Prm.BusinessObject.Address a)
        {
            if (a is null)
            {
                return null;
            }
            if (a.Address1 is null && a.Address2 is null && a.City is null && a.State is null && a.Zip is null && a.Country is null && a.CountyName is null)
            {
                return null;
            }
            AddressDefinition addressDefinition = new AddressDefinition();
            addressDefinition.AddressLine1 = a.Address1;
            addressDefinition.AddressLine2 = a.Address2;
            addressDefinition.City = a.City;
            addressDefinition.State = a.State;
            addressDefinition.PostalCode = a.Zip;
            addressDefinition.Country = a.Country;
            addressDefinition.County = a.CountyName;
            return addressDefinition;
        }

        /// <summary>
        /// Chooses which of two modifier uids to report as the last modifier. If only one uid is
        /// present, that uid is returned whatever the dates; if neither is,
        /// SystemGuid.InteliChartMissingUser is returned. Example: date1 10:00 with uid A and date2
        /// 11:00 with uid B returns B; with uid B null it returns A.
        /// </summary>
        public string GetLastModifiedByGuid_ViaMostRecentDate(DateTime modifideByDateTime_1, Guid? modifiedByUid_1, DateTime modifideByDateTime_2, Guid? modifiedByUid_2)
        {
            if (modifiedByUid_1 == null && modifiedByUid_2 == null)
            {
                return SystemGuid.InteliChartMissingUser.ToString();
            }
            if (modifiedByUid_1 == null)
            {
                return modifiedByUid_2.ToString();
            }
            if (modifiedByUid_2 == null)
            {
                return modifiedByUid_1.ToString();
            }
            //so both are not null, return the most recent.
            var ret = modifideByDateTime_1 > modifideByDateTime_2 ? modifiedByUid_1 : modifiedByUid_2;
            // ret was picked with a strict greater-than, so when both dates are equal the second
            // uid is returned.
            return ret.ToString();
        }

        /// <summary>
        /// Reports whether the placeholder user is recorded as sent. It takes the first
        /// IcTransacted row whose InteliChartApiName is SaveMissingUser, then looks for a link row
        /// from it to SystemGuid.InteliChartMissingUser under the MissingUser table name. Only the
        /// existence of that link counts; the SuccessfulTransmission value is never read.
        /// </summary>
        public bool HasInteliChartMissingUserBeenSent()
        {
            using (var context = _dbContextProvider.GetDefaultObjectContext(nameof(HasInteliChartMissingUserBeenSent)))
            {
                var icTransactedFactory = new IcTransactedFactory(context);
                if (icTransactedFactory == null)
                {
                    return false;
                }
                // FindFirst returns a single matching transacted row, so the link check below is
                // made against that one row only.
                var i = icTransactedFactory.FindFirst("InteliChartApiName = {0}", InteliChartMissingUser_Message);
                if (i == null)
                {
                    return false; //not present
                }
                var relFactory = new IcRelTransactedFactory(context);
                if (relFactory == null)
                {
                    return false;
                }
                // All three conditions must match. This is the same key
                // RecordSaveMissingUserTransmitDate writes through
                // SetIcTransactedSuccessfulTransmission for the payload from
                // GetInteliChartMissingUser.
                var r = relFactory.FindFirst("IcTransactedUid = {0} AND ForeignObjectUid = {1} AND ForeignObjectName = {2}", i.IcTransactedUid, SystemGuid.InteliChartMissingUser, InteliChartMissingUser_Table
                    );
                return r != null;
            }
        }

        /// <summary>
        /// Builds the fixed placeholder user. Its PersonUid and VendorUserId are
        /// SystemGuid.InteliChartMissingUser, the uid GetLastModifiedByGuid_ViaMostRecentDate
        /// reports when no modifier is known. The call to VendorPracticeId may trigger the first
        /// practice lookup and its DeveloperException.
        /// </summary>
        public SaveUser GetInteliChartMissingUser()
        {
            var user = new SaveUser();
            user.PersonUid = SystemGuid.InteliChartMissingUser;
            user.ExternalID = "IC_MIA";
            user.FirstName = "InteliChart";
            user.LastName = "MissingUser";
            user.VendorPracticeIdList = new string[] { VendorPracticeId() };
            user.VendorUserId = SystemGuid.InteliChartMissingUser.ToString();
            return user;
        }

        /// <summary>
        /// Marks the placeholder user as sent using the current UTC time, not a time supplied by
        /// the caller. It does nothing unless SuccesfullyTransmitted is already true, so it must be
        /// called after the send result has been stored on the payload.
        /// </summary>
        public void RecordSaveMissingUserTransmitDate(SaveUser saveUser)
        {
            if (!saveUser.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                // Uses the MissingUser table name with saveUser.PersonUid, which for the
                // GetInteliChartMissingUser payload is the key that
                // HasInteliChartMissingUserBeenSent looks for.
                SetIcTransactedSuccessfulTransmission(context, InteliChartMissingUser_Message, DateTime.UtcNow, InteliChartMissingUser_Table, saveUser.PersonUid);
                // The static helpers only stage objects in the context; this SaveChanges persists
                // them, and every Record method below pairs the two calls in the same way.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Message name and table name that together key the placeholder user's transmission
        /// record; the writer and HasInteliChartMissingUserBeenSent both depend on these exact
        /// strings.
        /// </summary>
        public const string InteliChartMissingUser_Message = "SaveMissingUser";
        public const string InteliChartMissingUser_Table = "MissingUser";


        /// <summary>
        /// Creates an IcTransacted in the context with a new random uid and the given message name.
        /// Nothing is saved here, and SuccessfulTransmission is left for the caller to set.
        /// </summary>
        public static IcTransacted CreateTransacted(ObjectContext context, string InteliChartApiName)
        {
            Guid guid = System.Guid.NewGuid();

            IcTransactedFactory icTransactedFactory = new IcTransactedFactory(context);

            IcTransacted icTransacted = icTransactedFactory.CreateObject();
            icTransacted.IcTransactedUid = guid;
            icTransacted.InteliChartApiName = InteliChartApiName;
            return icTransacted;
        }

        /// <summary>
        /// Stages one IcRelTransacted link from a transacted uid to a foreign table name and row
        /// uid. The object is only created in the context and nothing is returned, so it is
        /// persisted by the caller's SaveChanges.
        /// </summary>
        public static void CreateRelTransacted(ObjectContext context, Guid TransactedUid, String DralanoTableName, Guid Uid)
        {
            IcRelTransactedFactory icRelTransactedFactory = new IcRelTransactedFactory(context);
            IcRelTransacted relIcTransacted = icRelTransactedFactory.CreateObject();
            relIcTransacted.IcTransactedUid = TransactedUid;
            relIcTransacted.ForeignObjectName = DralanoTableName;
            relIcTransacted.ForeignObjectUid = Uid;
        }

        /// <summary>
        /// Creates a transacted row with a single link, the shape that the one-key
        /// LocateTransactedUid finds.
        /// </summary>
        public static IcTransacted InsertTransactedUid(ObjectContext context, String InteliChartApiName, String DralanoTableName, Guid Uid)
        {
            var icTransacted = CreateTransacted(context, InteliChartApiName);
            CreateRelTransacted(context, icTransacted.IcTransactedUid, DralanoTableName, Uid);
            return icTransacted;
        }

        /// <summary>
        /// Creates a transacted row with two links to the same transacted uid, the shape that the
        /// two-key LocateTransactedUid joins on. Callers use it for pairs such as provider plus
        /// service site, or visit plus provider.
        /// </summary>
        public static IcTransacted InsertTransactedUid(ObjectContext context, String InteliChartApiName,
            String DralanoTableName1, Guid Uid1, String DralanoTableName2, Guid Uid2)
        {
            var icTransacted = CreateTransacted(context, InteliChartApiName);
            CreateRelTransacted(context, icTransacted.IcTransactedUid, DralanoTableName1, Uid1);
            CreateRelTransacted(context, icTransacted.IcTransactedUid, DralanoTableName2, Uid2);
            return icTransacted;
        }

        /// <summary>
        /// Helper class for parsing the results of a Select.
        /// </summary>
        public class IcTransactedUidDTO
        {
            /// <summary>
            /// Receives the column aliased as UID in the locate queries; it is nullable so that a
            /// null column still maps.
            /// </summary>
            public Guid? UID { get; set; }
        }

        /// <summary>
        /// Doubles each single quote so that a value stays inside its quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null value passes through as null.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Finds the transacted uid with the given message name that has a link to the given table
        /// name and row uid. Returns null when nothing matches and throws DeveloperException when
        /// more than one transacted row matches, because Set and Del expect at most one record per
        /// key.
        /// </summary>
        public static Guid? LocateTransactedUid(ObjectContext context, String InteliChartMessageType, String DralanoTableName, Guid Uid)
        {
            // The text values go through SqlEscape, and the guid is interpolated inside quotes as
            // its hyphenated text.
            string sql = $@"Select IT.IcTransactedUid as UID
  From IcTransacted IT
  JOIN IcRelTransacted irt ON irt.IcTransactedUid = it.IcTransactedUid AND irt.ForeignObjectName = '{SqlEscape(DralanoTableName)}' AND irt.ForeignObjectUid = '{Uid}'
  WHERE it.InteliChartApiName = '{SqlEscape(InteliChartMessageType)}'";
            // Rows come back as IcTransactedUidDTO objects through the UID alias;
            // context.GetNames() supplies the connection details for the query.
            var result = SqlHelper.SelectSingleResultSet<IcTransactedUidDTO>(sql, context.GetNames());
            if (result == null || result.Count == 0)
            {
                return null;
            }
            // More than one row means the same key was recorded twice. Throwing here stops the set
            // and delete paths from picking one of the rows at random.
            if (result.Count > 1)
            {
                throw new DeveloperException($"InteliChart::LocateThransactionUid Select returned too many rows.");
            }
            return result[0].UID;
        }

        /// <summary>
        /// Two-key variant: both joins must hit links on the same transacted row, so a row linked
        /// to only one of the two uids does not match. The null and too-many-rows rules are the
        /// same as in the one-key form.
        /// </summary>
        public static Guid? LocateTransactedUid(ObjectContext context, String InteliChartMessageType,
            String DralanoTableName1, Guid Uid1,
            String DralanoTableName2, Guid Uid2)
        {
            string sql = $@"Select IT.IcTransactedUid as UID
  From IcTransacted IT
  JOIN IcRelTransacted irt1 ON irt1.IcTransactedUid = it.IcTransactedUid AND irt1.ForeignObjectName = '{SqlEscape(DralanoTableName1)}' AND irt1.ForeignObjectUid = '{Uid1}'
  JOIN IcRelTransacted irt2 ON irt2.IcTransactedUid = it.IcTransactedUid AND irt2.ForeignObjectName = '{SqlEscape(DralanoTableName2)}' AND irt2.ForeignObjectUid = '{Uid2}'
  WHERE it.InteliChartApiName = '{SqlEscape(InteliChartMessageType)}'";
            var result = SqlHelper.SelectSingleResultSet<IcTransactedUidDTO>(sql, context.GetNames());
            if (result == null || result.Count == 0)
            {
                return null;
            }
            if (result.Count > 1)
            {
                throw new DeveloperException($"InteliChart::LocateThransactionUid Select returned too many rows.");
            }
            return result[0].UID;
        }

        /// <summary>
        /// Find-or-create for a transmission stamp. It reuses the transacted row found for the key,
        /// or stages a new one with its link, then sets SuccessfulTransmission. Nothing is saved
        /// here; the caller must call SaveChanges on the same context.
        /// </summary>
        public static void SetIcTransactedSuccessfulTransmission(ObjectContext context, string InteliChartMessageApiName, DateTime SuccessfulTransmission, string DralanoTableName, Guid Uid)
        {
            var icTransactedUid = LocateTransactedUid(context, InteliChartMessageApiName, DralanoTableName, Uid);
            IcTransacted icTransacted;
            // There is no record for this key yet, so the transacted row and its link are created
            // together; both stay new objects in the context until it is saved.
            if (icTransactedUid == null)
            {
                icTransacted = InsertTransactedUid(context, InteliChartMessageApiName, DralanoTableName, Uid);
            }
            else
            {
                var icTransactedFactory = new IcTransactedFactory(context);
                // For an existing record, the object is loaded through the factory so that the
                // assignment below is tracked on that loaded object.
                icTransacted = icTransactedFactory.FindObject(icTransactedUid);
            }
            // Any earlier stamp is overwritten, so after a save the record holds the time of the
            // latest successful send.
            icTransacted.SuccessfulTransmission = SuccessfulTransmission;
        }

        /// <summary>
        /// Same find-or-create for records keyed by two table/uid pairs, using the two-key locate
        /// and insert helpers so that the found and created shapes match.
        /// </summary>
        public static void SetIcTransactedSuccessfulTransmission(ObjectContext context, string InteliChartMessageApiName, DateTime SuccessfulTransmission
            , string DralanoTableName1, Guid Uid1, string DralanoTableName2, Guid Uid2)
        {
            var icTransactedUid = LocateTransactedUid(context, InteliChartMessageApiName, DralanoTableName1, Uid1, DralanoTableName2, Uid2);
            IcTransacted icTransacted;
            if (icTransactedUid == null)
            {
                icTransacted = InsertTransactedUid(context, InteliChartMessageApiName, DralanoTableName1, Uid1, DralanoTableName2, Uid2);
            }
            else
            {
                var icTransactedFactory = new IcTransactedFactory(context);
                icTransacted = icTransactedFactory.FindObject(icTransactedUid);
            }
            icTransacted.SuccessfulTransmission = SuccessfulTransmission;
        }

        /// <summary>
        /// Removes the transmission record for a key and reports whether one was found and deleted;
        /// the deletion takes effect when the caller saves the context.
        /// </summary>
        public static bool DelIcTransactedSuccessfulTransmission(ObjectContext context, string InteliChartMessageApiName, DateTime SuccessfulTransmission, string DralanoTableName, Guid Uid)
        {
            var icTransactedUid = LocateTransactedUid(context, InteliChartMessageApiName, DralanoTableName, Uid);
            // When the key has no record the method returns false instead of throwing, so removing
            // a record that never existed just reports false.
            if (icTransactedUid == null)
            {
                return false;
            }
            var icTransactedFactory = new IcTransactedFactory(context);
            var icTransacted = icTransactedFactory.FindObject(icTransactedUid.Value);
            if (icTransacted == null)
            {
                return false;
            }
            icTransacted.Delete();
            return true;
        }

        /// <summary>
        /// Builds one SavePractice per row of the practice out-of-date view. Unlike the other
        /// builders, VendorPracticeId comes from the row's own PracticeSettingsUid rather than from
        /// the cached first practice.
        /// </summary>
        public List<SavePractice> GetSavePracticePayloads()
        {
            List<SavePractice> practices = new List<SavePractice>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<PracticeSettings_OutOfDate_DTO>(
                    @"select * from IcTransmitted_PracticeSettings_OutOfDate_View",
                    context.GetNames());
                // A null or empty result gives an empty list, never null; every payload builder in
                // this class follows the same rule.
                if (result == null || result.Count == 0)
                {
                    return practices; //no records to process
                }
                foreach (var p in result)
                {
                    var prac = new SavePractice();
                    prac.PracticeSettingsUid = p.PracticeSettingsUid;
                    prac.Name = p.Name;
                    // The row's Address and Phone go to the XML-parsing CreateAddress, while Email
                    // is passed as plain text.
                    prac.BusinessAddress = CreateAddress(p.Address, p.Email, p.Phone);
                    prac.VendorPracticeId = p.PracticeSettingsUid.ToString();
                    prac.VendorModifyDate = DateHelper.StandardFormat(p.LastModifiedDate);
                    practices.Add(prac);
                }

            }
            return practices;
        }


        /// <summary>
        /// Stamps the practice as sent under table name PracticeSettings with its
        /// PracticeSettingsUid. Nothing happens when the payload is not flagged as successfully
        /// transmitted.
        /// </summary>
        public void RecordSavePracticeTransmitDate(SavePractice practice, DateTime TransmittedDateTime)
        {
            if (!practice.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, practice.MessageName(), TransmittedDateTime, nameof(PracticeSettings), practice.PracticeSettingsUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveLocation per service-site row. Each location is identified by its site
        /// uid and tied to the cached practice id.
        /// </summary>
        public List<SaveLocation> GetSaveLocationPayloads()
        {
            List<SaveLocation> locations = new List<SaveLocation>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<ListServiceSite_OutOfDate_DTO>(
                    @"select * from IcTransmitted_ListServiceSite_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return locations; //no records to process
                }
                foreach (var ss in result)
                {
                    var loc = new SaveLocation();
                    loc.ExternalID = ss.ExternalID;
                    loc.ServiceSiteUid = ss.ServiceSiteUid;
                    loc.LocationName = ss.Name;
                    loc.Address = CreateAddress(ss.Address);
                    loc.VendorLocationId = ss.ServiceSiteUid.ToString();
                    loc.VendorPracticeId = VendorPracticeId();
                    loc.VendorModifyDate = DateHelper.StandardFormat(ss.LastModifiedDate);
                    locations.Add(loc);
                }
            }
            return locations;
        }

        /// <summary>
        /// Keys the location record on ListServiceSite and the site uid; provider-location records
        /// use the same table name as their second key.
        /// </summary>
        public void RecordSaveLocationTransmitDate(SaveLocation location, DateTime TransmittedDateTime)
        {
            if (!location.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, location.MessageName(), TransmittedDateTime, nameof(ListServiceSite), location.ServiceSiteUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveUser per user row. VendorUserId is the person uid, the same value the
        /// provider builder sends as VendorUserId, which ties each provider to its user record.
        /// </summary>
        public List<SaveUser> GetSaveUserPayloads()
        {
            List<SaveUser> users = new List<SaveUser>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<UserPRM_OutOfDate_DTO>(
                    @"select * from IcTransmitted_UserPRM_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return users; //no records to process
                }
                foreach (var user in result)
                {
                    var u = new SaveUser();
                    u.PersonUid = user.PersonUid;
                    u.ExternalID = user.ExternalID;
                    u.FirstName = user.FirstName;
                    u.LastName = user.LastName;
                    // Each user is attached only to the single cached practice.
                    u.VendorPracticeIdList = new string[] { VendorPracticeId() };
                    u.VendorUserId = user.PersonUid.ToString();
                    users.Add(u);
                }
            }
            return users;
        }

        /// <summary>
        /// Keys the record on UserPRM and the person uid.
        /// </summary>
        public void RecordSaveUserTransmitDate(SaveUser user, DateTime TransmittedDateTime)
        {
            if (!user.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, user.MessageName(), TransmittedDateTime, nameof(UserPRM), user.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveProvider per provider row; VendorProviderId and VendorUserId both carry
        /// the person uid.
        /// </summary>
        public List<SaveProvider> GetSaveProviderPayloads()
        {
            List<SaveProvider> providers = new List<SaveProvider>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Provider_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Provider_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return providers; //no records to process
                }
                foreach (var p in result)
                {
                    var prov = new SaveProvider();
                    prov.PersonUid = p.PersonUid;
                    prov.ExternalID = p.ExternalID;
                    prov.FirstName = p.FirstName;
                    prov.LastName = p.LastName;
                    prov.NPI = p.NPI;
                    prov.VendorProviderId = p.PersonUid.ToString();
                    prov.VendorUserId = p.PersonUid.ToString();

                    // The modify date is built from the person, provider, user and claim-format
                    // modification dates together through DateHelper.MostRecentToStandardFormat.
                    prov.VendorModifyDate = DateHelper.MostRecentToStandardFormat(p.PersonLastModifiedDate, p.ProviderLastModifiedDate, p.UserPrmLastModfiedDate, p.ClaimFormatLastModifiedDate);
                    providers.Add(prov);
                }

            }
            return providers;
        }

        /// <summary>
        /// Uses the literal table name Provider, which is also what
        /// nameof(Prm.BusinessObject.Provider) produces. Provider and practice-provider records for
        /// one person therefore share table name and uid and differ only by the message name each
        /// payload reports.
        /// </summary>
        public void RecordSaveProviderTransmitDate(SaveProvider provider, DateTime TransmittedDateTime)
        {
            if (!provider.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, provider.MessageName(), TransmittedDateTime, "Provider", provider.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SavePracticeProvider per row and links each provider to the cached practice
        /// by both its id text and its guid. IsResident and IsDeleted are always sent as false.
        /// </summary>
        public List<SavePracticeProvider> GetSavePracticeProviderPayloads()
        {
            List<SavePracticeProvider> practiceProviders = new List<SavePracticeProvider>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Provider_PracticeSettings_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Provider_PracticeSettings_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return practiceProviders; //no records to process
                }
                foreach (var p in result)
                {
                    var prac = new SavePracticeProvider();
                    prac.PersonUid = p.PersonUid;
                    prac.ExternalID = p.ExternalID;
                    prac.FirstName = p.FirstName;
                    prac.LastName = p.LastName;
                    prac.DEA = p.DEA;
                    prac.IsResident = false;
                    prac.IsDeleted = false;
                    prac.VendorModifyDate = DateHelper.MostRecentToStandardFormat(p.PersonLastModifiedDate, p.ProviderLastModifiedDate);
                    prac.VendorProviderId = p.PersonUid.ToString();
                    prac.VendorPracticeId = VendorPracticeId();
                    // The guid and the VendorPracticeId text above come from the same cached
                    // practice, so they always agree.
                    prac.PracticeSettingsUid = VendorPracticeGuid();
                    practiceProviders.Add(prac);
                }
            }
            return practiceProviders;
        }

        /// <summary>
        /// Keys the record on Provider and the person uid, the same key shape as the provider
        /// record.
        /// </summary>
        public void RecordSavePracticeProviderTransmitDate(SavePracticeProvider practiceProvider, DateTime TransmittedDateTime)
        {
            if (!practiceProvider.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, practiceProvider.MessageName(), TransmittedDateTime, "Provider", practiceProvider.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveProviderLocation per provider/service-site row. VendorUserId and
        /// VendorProviderId use the person uid and VendorLocationId the site uid, matching the ids
        /// sent by the user, provider and location builders.
        /// </summary>
        public List<SaveProviderLocation> GetSaveProviderLocationPayloads()
        {
            List<SaveProviderLocation> providerLocations = new List<SaveProviderLocation>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Provider_ListServiceSite_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Provider_ListServiceSite_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return providerLocations; //no records to process
                }
                foreach (var psp in result)
                {
                    var pl = new SaveProviderLocation();
                    pl.PersonUid = psp.PersonUid;
                    pl.ExternalID = psp.ProviderExternalID;
                    pl.FirstName = psp.FirstName;
                    pl.LastName = psp.LastName;
                    pl.ServcieSiteName = psp.ServiceSiteName;
                    pl.ServcieSiteId = psp.ServiceSiteExternalID;
                    pl.ServiceSiteUid = psp.ServiceSiteUid;


                    pl.VendorLocationId = psp.ServiceSiteUid.ToString();
                    pl.VendorUserId = psp.PersonUid.ToString();
                    pl.VendorProviderId = psp.PersonUid.ToString();
                    pl.VendorPracticeId = VendorPracticeId();
                    // The modify date is built from the person, provider and service-site
                    // modification dates together.
                    pl.VendorModifyDate = DateHelper.MostRecentToStandardFormat(psp.PersonLastModifiedDate, psp.ProviderLastModifiedDate, psp.ServiceSiteLastModifiedDate);
                    providerLocations.Add(pl);
                }
            }
            return providerLocations;
        }

        /// <summary>
        /// Two-key record: the provider uid under Provider plus the site uid under ListServiceSite.
        /// Each provider/site pair is tracked on its own; for example, a provider at two sites has
        /// two separate records.
        /// </summary>
        public void RecordSaveProviderLocationTransmitDate(SaveProviderLocation providerLocation, DateTime TransmittedDateTime)
        {
            if (!providerLocation.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, providerLocation.MessageName(), TransmittedDateTime, nameof(Prm.BusinessObject.Provider), providerLocation.PersonUid, nameof(ListServiceSite), providerLocation.ServiceSiteUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveAppointmentReason per appointment-type row, tied to the cached practice.
        /// </summary>
        public List<SaveAppointmentReason> GetSaveAppointmentReasonPayloads()
        {
            List<SaveAppointmentReason> appointmentReasons = new List<SaveAppointmentReason>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<ListAppointmentType_OutOfDate_DTO>(
                    @"select * from IcTransmitted_ListAppointmentType_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return appointmentReasons; //no records to process
                }
                foreach (var pat in result)
                {
                    var appointmentReason = new SaveAppointmentReason();
                    appointmentReason.AppointmentTypeUid = pat.AppointmentTypeUid;
                    appointmentReason.ExternalID = pat.ExternalID;
                    appointmentReason.Name = pat.Name;
                    // A null Description falls back to Name; an empty string is not null and is
                    // sent as it is.
                    appointmentReason.Description = pat.Description ?? pat.Name;
                    // IsSchedulable mirrors AllowPatientRequest, so only types open to patient
                    // requests are sent as schedulable.
                    appointmentReason.IsSchedulable = pat.AllowPatientRequest;
                    appointmentReason.VendorAppointmentReasonId = pat.AppointmentTypeUid.ToString();
                    appointmentReason.VendorPracticeId = VendorPracticeId();
                    appointmentReason.VendorModifyDate = DateHelper.StandardFormat(pat.LastModifiedDate);
                    appointmentReasons.Add(appointmentReason);
                }
            }
            return appointmentReasons;
        }

        /// <summary>
        /// Keys the record on ListAppointmentType and the type uid, the same uid sent as
        /// VendorAppointmentReasonId and listed in the VendorReasonIds of appointment resources.
        /// </summary>
        public void RecordSaveAppointmentReasonTransmitDate(SaveAppointmentReason appointmentReason, DateTime TransmittedDateTime)
        {
            if (!appointmentReason.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, appointmentReason.MessageName(), TransmittedDateTime, nameof(ListAppointmentType), appointmentReason.AppointmentTypeUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Row shape for the calendar appointment-type query, plus static helpers that turn a list
        /// of types into the reason-id array and the log text used by appointment-resource
        /// payloads.
        /// </summary>
        public class AppointmentTypeDTO
        {
            public string Name { get; set; }
            public Guid AppointmentTypeUid { get; set; }
            public string ExternalID { get; set; }
            public bool AllowPatientRequest { get; set; }
            public bool Inactive { get; set; }

            /// <summary>
            /// Returns an empty array for null or empty input. Otherwise it returns one slot per
            /// type, in list order, and fills each slot whose type is not marked Inactive with that
            /// type's uid text.
            /// </summary>
            public static string[] GetAppointmentTypeUids(List<AppointmentTypeDTO> types)
            {
                if ((types == null) || (types.Count == 0))
                {
                    return new string[] { };
                }
                string[] ret = new string[types.Count];
                for (int i = 0; i < types.Count; i++)
                {
                    if (!types[i].Inactive)
                    {
                        ret[i] = types[i].AppointmentTypeUid.ToString();
                    }
                }
                return ret;
            }

            /// <summary>
            /// Builds a readable summary. For example, types with Name A and ID X and with Name B
            /// and ID Y give "AppointmentTypes[ Name(A) ID(X) Name(B) ID(Y) ]"; null or empty input
            /// gives an empty string.
            /// </summary>
            public static string GetDiagnosticString(List<AppointmentTypeDTO> types)
            {
                if ((types == null) || (types.Count == 0))
                {
                    return String.Empty;
                }
                StringBuilder sb = new StringBuilder();
                foreach (var t in types)
                {
                    sb.Append(" Name("+ t.Name + ") ID(" + t.ExternalID + ")");
                }
                return "AppointmentTypes["+ sb.ToString() + " ]";
            }

            public static List<AppointmentTypeDTO> GetAppointmentTypesForCalendar(Guid CalendarUid, IAppServerDbContext dbContext)
            {
                string sql =
                    @"select distinct lat.Name, lat.AppointmentTypeUid, lat.ExternalID, lat.AllowPatientRequest, lat.Inactive
  from listCalendar lc
    join RelCalendarCalendarTemplateHead rccth on rccth.CalendarUid = lc.CalendarUid
    join ListCalendarTemplateDay lctd on rccth.CalendarTemplateHeadUid = lctd.CalendarTemplateHeadUid
    join ListCalendarTemplateDaySlot lctds on lctd.CalendarTemplateDayUid = lctds.CalendarTemplateDayUid
    join ListAppointmentType lat on lat.AppointmentTypeUid = lctds.AppointmentTypeUid
  where lc.CalendarUid = @CalendarUid
    AND lat.AllowPatientRequest = 1
    AND lat.Inactive = 0";
                return SqlHelper.SelectSingleResultSet<AppointmentTypeDTO>(sql,"@CalendarUid", CalendarUid, dbContext.GetNames());
            }

        }



        /// <summary>
        /// Builds one SaveAppointmentResource per calendar row that passes the schedulability test.
        /// Each kept calendar costs one extra query for its appointment types.
        /// </summary>
        public List<SaveAppointmentResource> GetSaveAppointmentResourcePayloads()
        {
            var resources = new List<SaveAppointmentResource>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<ListCalendar_OutOfDate_DTO>(
                    @"select * from IcTransmitted_ListCalendar_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return resources; //no records to process
                }
                // Remove Providers that are marked inactive.
                // Also Do not upload calendars that do not meet scheduling requirements
                foreach (var r in result)
                {
                    // A calendar is kept only when it is active, open to patient requests and has
                    // both a default provider and a default service site. For example, an active
                    // calendar that allows requests but has no DefaultServiceSiteUid is skipped,
                    // so every emitted resource has IsSchedulable true.
                    bool IsSchedulable = !r.Inactive && r.AllowPatientRequest && r.DefaultProviderUid.HasValue && r.DefaultServiceSiteUid.HasValue;
                    if (IsSchedulable)
                    {
                        if (r.DefaultServiceSiteUid.HasValue)
                        {
                            // The context provider is passed, not the open context, so the
                            // appointment-type query runs apart from this method's context.
                            var AppointmentTypes = AppointmentTypeDTO.GetAppointmentTypesForCalendar(r.CalendarUid, _dbContextProvider);
                            var res = new SaveAppointmentResource();
                            res.CalendarUid = r.CalendarUid;
                            res.ExternalID = r.ExternalID;
                            res.AppointmentTypesDiagnosticString = AppointmentTypeDTO.GetDiagnosticString(AppointmentTypes);
                            res.Name = r.Name;
                            // Each resource gets exactly one location: the calendar's default
                            // service site.
                            res.VendorLocationIds = new string[] { r.DefaultServiceSiteUid.ToString() };
                            // Reason ids come from the template-slot query, so only types that
                            // appear in the calendar's slots are sent.
                            res.VendorReasonIds = AppointmentTypeDTO.GetAppointmentTypeUids(AppointmentTypes);
                            res.IsSchedulable = IsSchedulable;
                            res.VendorPracticeId = VendorPracticeId();
                            res.VendorAppointmentResourceId = r.CalendarUid.ToString();
                            // The default provider uid serves as the resource's user id.
                            res.VendorUserId = r.DefaultProviderUid.ToString();
                            res.VendorModifyDate = DateHelper.StandardFormat(r.LastModifiedDate);
                            resources.Add(res);
                        }
                    }
                }
            }
            return resources;
        }

        /// <summary>
        /// Keys the record on ListCalendar and the calendar uid.
        /// </summary>
        public void RecordSaveAppointmentResourceTransmitDate(SaveAppointmentResource appointmentResource, DateTime TransmittedDateTime)
        {
            if (!appointmentResource.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, appointmentResource.MessageName(), TransmittedDateTime, nameof(ListCalendar), appointmentResource.CalendarUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the payer unchanged when AddressLine1, City, StateProvince and PostalCode are
        /// all non-empty, and null otherwise; AddressLine2, Phone and Fax may be missing. For
        /// example, a payer with an empty PostalCode returns null and GetSavePayerPayloads leaves
        /// it out.
        /// </summary>
        public SavePayer ValidateSavePayer(SavePayer savePayer)
        {
            if (savePayer == null)
            {
                return null;
            }
            if (String.IsNullOrEmpty(savePayer.AddressLine1))
            {
                return null; //InteliChart requires everything present
            }
            if (String.IsNullOrEmpty(savePayer.City))
            {
                return null; //InteliChart requires everything present
            }
            if (String.IsNullOrEmpty(savePayer.StateProvince))
            {
                return null; //InteliChart requires everything present
            }
            if (String.IsNullOrEmpty(savePayer.PostalCode))
            {
                return null; //InteliChart requires everything present
            }
            return savePayer;
        }

        /// <summary>
        /// Builds payers only through GetCorporationSavePayer. A plan appears in the list only when
        /// it uses its carrier address, the carrier corporation has an address and the result
        /// passes ValidateSavePayer; every other plan is dropped without notice.
        /// </summary>
        public List<SavePayer> GetSavePayerPayloads()
        {
            List<SavePayer> payers = new List<SavePayer>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<InsurancePlan_OutOfDate_DTO>(
                    @"select * from IcTransmitted_InsurancePlan_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return payers; //no records to process
                }
                foreach (var ip in result)
                {
                    // The open context is used for the corporation lookup, while the phone lookup
                    // inside opens a context of its own.
                    SavePayer savedPayer = GetCorporationSavePayer(context, ip);
                    if (savedPayer != null)
                    {
                        payers.Add(savedPayer);
                    }
                }
            }
            return payers;
        }
        /// <summary>
        /// Builds a payer from the plan's name and the carrier corporation's address. It returns
        /// null when the plan does not use the carrier address, when no corporation has the plan's
        /// InsuranceCarrierUid, or when that corporation has no address. The result then goes
        /// through ValidateSavePayer, which can also return null.
        /// </summary>
        public SavePayer GetCorporationSavePayer(Neo.Core.ObjectContext oc, InsurancePlan_OutOfDate_DTO insurancePlanDto)
        {
            if (!insurancePlanDto.UseCarrierAddress)
            {
                return null;
            }
            var corpFactory = new CorporationFactory(oc);
            var corp = corpFactory.FindFirst("CorporationUid = {0}", insurancePlanDto.InsuranceCarrierUid);
            if (corp?.Address == null)
            {
                return null;
            }
            SavePayer savePayer = new SavePayer();
            savePayer.InsurancePlanUid = insurancePlanDto.InsurancePlanUid;
            savePayer.VendorPayerId = insurancePlanDto.InsurancePlanUid.ToString();
            savePayer.Name = insurancePlanDto.Name;
            savePayer.AddressLine1 = corp.Address.Address1;
            savePayer.AddressLine2 = corp.Address.Address2;
            savePayer.City = corp.Address.City;
            savePayer.StateProvince = corp.Address.State;
            savePayer.PostalCode = corp.Address.Zip;
            // Phone comes from the plan's own phones of any type, while Fax comes from the
            // corporation's phones of the fax type.
            savePayer.Phone = GetPhone(insurancePlanDto);
            savePayer.Fax = GetPhoneByType(corp, SystemGuid.PhoneType_Fax);
            savePayer.VendorModifyDate = DateHelper.StandardFormat(insurancePlanDto.LastModifiedDate);
            return ValidateSavePayer(savePayer);
        }

        /// <summary>
        /// Alternative payer builder. Inactive plans give null; otherwise the carrier-corporation
        /// path is tried first, and when it yields nothing the plan's own address and first phone
        /// slot are used. The result passes through ValidateSavePayer like the corporation path.
        /// </summary>
        public SavePayer GetSavePayer(InsurancePlan_OutOfDate_DTO insurancePlan, ObjectContext oc)
        {
            if (insurancePlan.Inactive)
            {
                return null;
            }
            var payer = GetCorporationSavePayer(oc, insurancePlan);
            if (payer != null)
            {
                return payer;
            }
            var factory = new InsurancePlanFactory(oc);
            var insuranceCarrier = factory.FindObject(insurancePlan.InsurancePlanUid);
            payer = new SavePayer();
            payer.InsurancePlanUid = insurancePlan.InsurancePlanUid;
            payer.VendorPayerId = insurancePlan.InsurancePlanUid.ToString();
            payer.Name = insurancePlan.Name;
            payer.AddressLine1 = insuranceCarrier.Address.Address1;
            payer.AddressLine2 = insuranceCarrier.Address.Address2;
            payer.City = insuranceCarrier.Address.City;
            payer.StateProvince = insuranceCarrier.Address.State;
            payer.PostalCode = insuranceCarrier.Address.Zip;
            // Only the first phone slot is used here, normalized by GetPhone to digits only and at
            // most 10 of them.
            payer.Phone = GetPhone(insuranceCarrier.Phone.PhoneNumber);
            payer.Fax = GetPhoneByType(insuranceCarrier, SystemGuid.PhoneType_Fax);
            payer.VendorModifyDate = DateHelper.StandardFormat(insurancePlan.LastModifiedDate);
            return ValidateSavePayer(payer);
        }

        /// <summary>
        /// Scans the plan's four phone slots in order and returns the first one of the requested
        /// type that has at least one digit, with all non-digits removed. Unlike the Corporation
        /// overload, no length limit applies. Returns null when no slot matches.
        /// </summary>
        public string GetPhoneByType(InsurancePlan ip, Guid phoneType)
        {
            var phones = new List<Phone>();
            phones.Add(ip.Phone);
            phones.Add(ip.Phone2);
            phones.Add(ip.Phone3);
            phones.Add(ip.Phone4);
            foreach (var p in phones)
            {
                if (p != null && p.PhoneTypeUid == phoneType)
                {
                    //remove all non digits (which may include extended formatting characters...
                    var phone = System.Text.RegularExpressions.Regex.Replace(p.PhoneNumber ?? "", "[^\\d]", "");
                    // A number made only of formatting characters, such as "--", becomes empty,
                    // and the loop moves on to the next slot.
                    if (phone != null && !String.IsNullOrEmpty(phone))
                    {
                        return phone;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan over the corporation's four phone slots, but each number goes through
        /// GetPhone, so the result has digits only and at most 10 of them.
        /// </summary>
        public string GetPhoneByType(Corporation corp, Guid phoneType)
        {
            var phones = new List<Phone>();
            phones.Add(corp.Phone1);
            phones.Add(corp.Phone2);
            phones.Add(corp.Phone3);
            phones.Add(corp.Phone4);
            foreach (var p in phones)
            {
                if (p != null && p.PhoneTypeUid == phoneType)
                {
                    var phone = GetPhone(p.PhoneNumber);
                    if (phone != null && !String.IsNullOrEmpty(phone))
                    {
                        return phone;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Strips everything but digits and keeps at most the first 10. For example, "(555)
        /// 010-2233 ext 7" becomes 55501022337 and then 5550102233. Null, empty or digit-free input
        /// returns null, which callers use as the signal to try the next phone.
        /// </summary>
        public string GetPhone(string phoneNumber)
        {
            if (String.IsNullOrEmpty(phoneNumber))
            {
                return null;
            }
            //remove all non digits (which may include extended formatting characters...
            var phone = System.Text.RegularExpressions.Regex.Replace(phoneNumber, "[^\\d]", "");
            if (phone != null && !String.IsNullOrEmpty(phone))
            {
                if (phone.Length <= 10)
                {
                    return phone;
                }
                // Longer numbers are cut on the right, so any digits after the tenth, such as an
                // extension, are dropped.
                return phone.Substring(0, 10);
            }
            return null;
        }

        /// <summary>
        /// Returns the first of the plan's four phones, in slot order and of any type, that
        /// normalizes to a non-null value, or null when none does. It opens its own context to load
        /// the plan, separate from any context the caller holds.
        /// </summary>
        public string GetPhone(InsurancePlan_OutOfDate_DTO insurancePlanDto)
        {
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                InsurancePlanFactory insurancePlanFactory = new InsurancePlanFactory(context);
                var insuranceCarrier = insurancePlanFactory.FindObject(insurancePlanDto.InsurancePlanUid);

                // The null-conditional reads let an empty phone slot fall through to the next one
                // instead of throwing.
                var p = GetPhone(insuranceCarrier.Phone?.PhoneNumber);
                if (p != null)
                {
                    return p;
                }
                p = GetPhone(insuranceCarrier.Phone2?.PhoneNumber);
                if (p != null)
                {
                    return p;
                }
                p = GetPhone(insuranceCarrier.Phone3?.PhoneNumber);
                if (p != null)
                {
                    return p;
                }
                p = GetPhone(insuranceCarrier.Phone4?.PhoneNumber);
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Keys the record on InsurancePlan and the plan uid.
        /// </summary>
        public void RecordSavePayerTransmitDate(SavePayer payer, DateTime TransmittedDateTime)
        {
            if (!payer.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, payer.MessageName(), TransmittedDateTime, nameof(Prm.BusinessObject.InsurancePlan), payer.InsurancePlanUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SavePerson per patient row, with addresses, demographics, phones and race and
        /// ethnicity lookups. Race and ethnicity add extra queries for each patient through the
        /// open context.
        /// </summary>
        public List<SavePerson> GetSavePersonPayloads()
        {
            List<SavePerson> savePersonList = new List<SavePerson>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Patient_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return savePersonList; //no records to process
                }
                foreach (var patient in result)
                {
                    SavePerson savePerson = new SavePerson();
                    savePerson.PersonUid = patient.PersonUid;
                    savePerson.VendorPersonId = $"{patient.PersonUid}";
                    savePerson.FirstName = patient.FirstName;
                    savePerson.MiddleName = patient.MiddleName;
                    savePerson.LastName = patient.LastName;
                    savePerson.Suffix = patient.Suffix;
                    savePerson.PreferredName = patient.AkaFirstName;
                    savePerson.PreviousLastName = patient.MaidenName;
                    savePerson.Address = CreateAddress(patient.Address1);
                    savePerson.PreviousAddress = CreateAddress(patient.PreviousAddress);
                    // Birth and death dates are sent date-only through StandardDateFormat; a null
                    // date is sent as null.
                    savePerson.BirthDate = patient.Birthdate.HasValue ? DateHelper.StandardDateFormat(patient.Birthdate.Value) : null;
                    savePerson.SSN = patient.SocialSecurityNumber;
                    savePerson.Gender = patient.Gender;
                    savePerson.MaritalStatus = patient.MaritalStatus;
                    // The language code is used as both the code and the display text of the term.
                    savePerson.PrimaryLanguage = new TranscodedTerm(patient.LanguageCode, patient.LanguageCode);
                    savePerson.DetailedRaces = GetRaces(savePerson, context);
                    // Races is derived from the ordered DetailedRaces, so DetailedRaces must be
                    // filled first; EthnicGroup below depends on DetailedEthnicities in the same
                    // way.
                    savePerson.Races = TranscodedTerm.ArrayOfFirstItem(savePerson.DetailedRaces);
                    savePerson.DetailedEthnicities = GetEthnicities(savePerson, context);
                    savePerson.EthnicGroup = TranscodedTerm.FirstItem(savePerson.DetailedEthnicities);
                    savePerson.DeceasedDate = patient.DeathDate.HasValue ? DateHelper.StandardDateFormat(patient.DeathDate.Value) : null;
                    // IsDeceased is true exactly when a death date exists.
                    savePerson.IsDeceased = patient.DeathDate.HasValue;
                    savePerson.PatientIdentifier = patient.ExternalID;
                    savePerson.BusinessPhone = patient.GetPhoneOffice();
                    savePerson.PersonalPhone = patient.GetPhoneHome();
                    savePerson.MobilePhone = patient.GetPhoneSms();
                    // Email2 is used only when Email1 is null.
                    savePerson.PersonalEmail = patient.Email1 ?? patient.Email2;
                    // The modify date is built from the patient, person and all four phone
                    // modification dates together.
                    savePerson.VendorModifyDate = DateHelper.MostRecentToStandardFormat(patient.PatientLastModifiedDate, patient.PersonLastModifiedDate,
                        patient.Phone1LastModifiedDate, patient.Phone2LastModifiedDate, patient.Phone3LastModifiedDate, patient.Phone4LastModifiedDate);
                    savePerson.VendorPracticeId = VendorPracticeId();
                    savePersonList.Add(savePerson);
                }
                // The list is returned from inside the using block, and the context is disposed on
                // the way out.
                return savePersonList;
            }
        }

        /// <summary>
        /// Returns the person's races as code/name terms ordered by DisplayOrder; for example,
        /// links with DisplayOrder 2 and 1 come back with the order-1 race first. Returns null, not
        /// an empty array, when the person has none. Each race costs one ListRace lookup.
        /// </summary>
        public static TranscodedTerm[] GetRaces(SavePerson sp, ObjectContext oc)
        {
            var relPRfactory = new RelPersonRaceFactory(oc);
            var rels = relPRfactory.Find("PersonUid = {0}", sp.PersonUid);
            if (rels == null || rels.Count == 0)
            {
                return null;
            }
            RelPersonRace[] orderedRels = rels.OrderBy(r => r.DisplayOrder).ToArray();
            ListRaceFactory factory = new ListRaceFactory(oc);
            TranscodedTerm[] races = new TranscodedTerm[orderedRels.Length];
            for (int i = 0; i < orderedRels.Length; i++)
            {
                var lr = factory.FindFirst("RaceUid = {0}", orderedRels[i].RaceUid);
                // ANSICode becomes the term code and Name its display text.
                races[i] = new TranscodedTerm(lr.ANSICode, lr.Name);
            }
            return races;
        }
        /// <summary>
        /// Same as GetRaces, for ethnicities: ordered by DisplayOrder, null when there are none,
        /// and one ListEthnicity lookup for each.
        /// </summary>
        public static TranscodedTerm[] GetEthnicities(SavePerson sp, ObjectContext oc)
        {
            var relPRfactory = new RelPersonEthnicityFactory(oc);
            var rels = relPRfactory.Find("PersonUid = {0}", sp.PersonUid);
            if (rels == null || rels.Count == 0)
            {
                return null;
            }
            RelPersonEthnicity[] orderedRels = rels.OrderBy(e => e.DisplayOrder).ToArray();
            ListEthnicityFactory factory = new ListEthnicityFactory(oc);
            TranscodedTerm[] ethnicities = new TranscodedTerm[orderedRels.Length];
            for (int i = 0; i < orderedRels.Length; i++)
            {
                var er = factory.FindFirst("EthnicityUid = {0}", orderedRels[i].EthnicityUid);
                ethnicities[i] = new TranscodedTerm(er.ANSICode, er.Name);
            }
            return ethnicities;
        }

        /// <summary>
        /// Keys the record on the literal Patient and the person uid. Practice-person and
        /// social-history records use the same key, and RecordDeletePersonTransmitDate removes it.
        /// </summary>
        public void RecordSavePersonTransmitDate(SavePerson savePerson, DateTime TransmittedDateTime)
        {
            if (!savePerson.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, savePerson.MessageName(), TransmittedDateTime, "Patient", savePerson.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SavePracticePerson per row, attached to the cached practice. The last
        /// modifier is chosen between the person and patient rows, and up to one primary and one
        /// emergency contact are added, each fetched by its own query.
        /// </summary>
        public List<SavePracticePerson> GetSavePracticePersonPayloads()
        {
            List<SavePracticePerson> savePracticePersonList = new List<SavePracticePerson>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Patient_PracticeSettings_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_PracticeSettings_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return savePracticePersonList; //no records to process
                }
                foreach (var patientRes in result)
                {
                    var savePatient = new SavePracticePerson();
                    savePatient.PersonUid = patientRes.PersonUid;
                    savePatient.PracticeSettingsUid = VendorPracticeGuid();
                    savePatient.VendorPersonId = patientRes.PersonUid.ToString();
                    savePatient.VendorPracticeId = VendorPracticeId();
                    savePatient.FirstName = patientRes.FirstName;
                    savePatient.LastName = patientRes.LastName;

                    // Whichever of the person and patient rows was modified later supplies the
                    // modifier uid; GetLastModifiedByGuid_ViaMostRecentDate also handles the null
                    // cases.
                    savePatient.VendorModifyUserId = GetLastModifiedByGuid_ViaMostRecentDate(patientRes.PersonLastModifiedDate,
                        patientRes.PersonLastModifiedByUid, patientRes.PatientLastModifiedDate, patientRes.PatientLastModifiedByUid);
                    savePatient.VendorModifyDate = DateHelper.MostRecentToStandardFormat(patientRes.PatientLastModifiedDate, patientRes.PersonLastModifiedDate);
                    savePatient.PrimaryContact = GetContact(context, patientRes.PersonUid, SavePracticePerson.ContactDefinitionType.PrimaryContact);
                    savePatient.EmergencyContact = GetContact(context, patientRes.PersonUid, SavePracticePerson.ContactDefinitionType.EmergencyContact);
                    savePracticePersonList.Add(savePatient);
                }
            }
            return savePracticePersonList;
        }

        /// <summary>
        /// Property names match the ContactPersonUid column and the aliased contact columns
        /// selected by GetContactQuery.
        /// </summary>
        public class PersonContactDTO
        {
            public Guid ContactPersonUid { get; set; }
            public String ContactLastName { get; set; }
            public String ContactFirstName { get; set; }
            public String ContactPhone { get; set; }
            public String ContactEmail { get; set; }
            public String ContactRelationShip { get; set; }
        }

        public static ContactDefintion GetContact(ObjectContext context, Guid PersonUid, SavePracticePerson.ContactDefinitionType contactType)
        {
            string sql = GetContactQuery(contactType);
            var result = SqlHelper.SelectSingleResultSet<PersonContactDTO>(sql, "@PersonUid", PersonUid, context.GetNames());

            if (result == null || result.Count == 0)
            {
                return null;
            }
            ContactDefintion contact = new ContactDefintion();
            // VendorContactId is the contact person's uid, not the patient's.
            contact.VendorContactId = result[0].ContactPersonUid.ToString();
            contact.LastName = result[0].ContactLastName;
            contact.FirstName = result[0].ContactFirstName;
            contact.Phone = result[0].ContactPhone;
            contact.Email = result[0].ContactEmail;
            contact.Relationship = result[0].ContactRelationShip;
            return contact;
        }

        /// <summary>
        /// Builds the query text for one contact kind. PrimaryContact selects contacts flagged
        /// AuthorizedToMaklanleRialDecisions, and the other kind selects EmergencyContact; both
        /// return at most the one row with the lowest DisplayOrder. For example, two emergency
        /// contacts with DisplayOrder 3 and 1 yield the order-1 contact.
        /// </summary>
        public static string GetContactQuery(SavePracticePerson.ContactDefinitionType contactType)
        {
            // The left join keeps contacts with no relationship, which then come back with a null
            // ContactRelationShip. The contact's Phone1 and Email1 are the only phone and email
            // read.
            string parentQuery = @"select top 1 
    pc.PersonUid, pc.ContactPersonUid, pc.DisplayOrder, 
    pc.EmergencyContact, pc.AuthorizedToMaklanleRialDecisions,
    pSource.LastName  [PatientLastName], pSource.FirstName  [PatientFirstName],
    PContact.LastName [ContactLastName], PContact.FirstName [ContactFirstName],
    PContact.Phone1 [ContactPhone], PContact.Email1 [ContactEmail],
    lr.Name [ContactRelationShip]
  from PersonContact pc
    join Person pSource on pSource.personUid = pc.PersonUid
    join Person PContact on PContact.PersonUid = pc.ContactPersonUid
    left join ListRelationship lr on lr.RelationshipUid = pc.ContactRelationshipUid";

            string PrimaryContactQuery =
                parentQuery +
  @"  where pc.AuthorizedToMaklanleRialDecisions = 1 and pc.PersonUid = @PersonUid
  order by pc.DisplayOrder asc";

            string EmergencyContactQuery =
                parentQuery +
  @"  where pc.EmergencyContact = 1 and pc.PersonUid = @PersonUid
  order by pc.DisplayOrder asc";

            // Only PrimaryContact gets the primary query; every other enum value falls through to
            // the emergency query.
            string query = (contactType == SavePracticePerson.ContactDefinitionType.PrimaryContact) ? PrimaryContactQuery : EmergencyContactQuery;
            return query;
        }

        /// <summary>
        /// Keys the record on Patient and the person uid, shared with SavePerson records and kept
        /// apart by message name.
        /// </summary>
        public void RecordSavePracticePersonTransmitDate(SavePracticePerson savePracticePerson, DateTime TransmittedDateTime)
        {
            if (!savePracticePerson.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, savePracticePerson.MessageName(), TransmittedDateTime, "Patient", savePracticePerson.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveLaboratory per laboratory row; the modify date is built from the
        /// laboratory, location and corporation modification dates together.
        /// </summary>
        public List<SaveLaboratory> GetSaveLaboratoryPayloads()
        {
            List<SaveLaboratory> labs = new List<SaveLaboratory>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var sql =
@"select * from IcTransmitted_ListLaboratory_OutOfDate_View";


                var result = SqlHelper.SelectSingleResultSet<ListLaboratory_OutOfDate_DTO>(sql, context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return labs; //no records to process
                }
                foreach (var lab in result)
                {
                    var l = new SaveLaboratory();
                    l.LaboratoryUid = lab.LaboratoryUid;
                    l.ExternalID = lab.ExternalID;
                    l.LaboratoryName = lab.Name;
                    l.BusinessAddress = CreateAddress(lab.Address);
                    // The laboratory OID is passed through unchanged.
                    l.LaboratoryOid = lab.OID;
                    l.VendorLaboratoryId = lab.LaboratoryUid.ToString();
                    l.VendorModifyDate = DateHelper.MostRecentToStandardFormat(lab.LabLastModifiedDate, lab.LocLastModifiedDate, lab.CorpLastModifiedDate);
                    labs.Add(l);
                }

            }
            return labs;
        }

        /// <summary>
        /// Keys the record on ListLaboratory and the laboratory uid.
        /// </summary>
        public void RecordSaveLaboratoryTransmitDate(SaveLaboratory saveLaboratory, DateTime TransmittedDateTime)
        {
            if (!saveLaboratory.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveLaboratory.MessageName(), TransmittedDateTime, nameof(ListLaboratory), saveLaboratory.LaboratoryUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveEncounter per visit row, taking patient, provider, site, complaint and
        /// diagnosis fields straight from the view.
        /// </summary>
        public List<SaveEncounter> GetSaveEncounterPayloads()
        {
            List<SaveEncounter> encounters = new List<SaveEncounter>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return encounters; //no records to process
                }
                foreach (var vodt in result)
                {
                    var enc = new SaveEncounter();
                    enc.VisitUid = vodt.VisitUid;
                    enc.VendorPersonId = vodt.PersonUid.ToString();
                    enc.VendorPracticeId = VendorPracticeId();
                    enc.VendorProviderId = vodt.ProviderUid.ToString();
                    enc.VendorEncounterId = vodt.VisitUid.ToString();
                    enc.VendorLocationId = vodt.ServiceSiteUid.ToString();
                    enc.PatientExternalID = vodt.PatientExternalId;
                    enc.PatientLastName = vodt.PatientLastName;
                    enc.PatientFirstName = vodt.PatientFirstName;
                    enc.ProviderLastName = vodt.ProviderLastName;
                    enc.ProviderFirstName = vodt.ProviderFirstName;
                    enc.EncounterStartDate = vodt.EncounterStartDate;
                    enc.FreeTextAssessment = vodt.FreeTextAssessment;
                    enc.FreeTextChiefComplaint = vodt.FreeTextChiefComplaint;
                    enc.PrimaryDxCode = vodt.PrimaryDxCode;
                    enc.PrimaryDxDescriptionFromClaim = vodt.PrimaryDxDescriptionFromClaim;
                    // PlaceOfServiceId is text in the view but an int in the payload. "21" becomes
                    // 21, while empty, null or non-numeric text such as "A1" becomes null instead
                    // of failing.
                    if (!String.IsNullOrEmpty(vodt.PlaceOfServiceId) && int.TryParse(vodt.PlaceOfServiceId, out int pos))
                    {
                        enc.PlaceOfServiceId = pos;
                    }
                    else
                    {
                        enc.PlaceOfServiceId = null;
                    }
                    enc.PlaceOfServiceName = vodt.PlaceOfServiceName;
                    enc.EncounterType = vodt.EncounterType;
                    // The modifier uid is sent as its text form, exactly as read.
                    enc.VendorModifyUserId = vodt.VisitLastModifiedByUid.ToString();
                    enc.VendorModifyDate = DateHelper.StandardFormat(vodt.VisitLastModifiedDate);
                    encounters.Add(enc);
                }
            }
            return encounters;
        }

        /// <summary>
        /// Keys the record on Visit and the visit uid. Diagnoses, procedures and clinical
        /// instructions also key on Visit with the same uid, so these records differ only by
        /// message name.
        /// </summary>
        public void RecordSaveEncounterTransmitDate(SaveEncounter saveEncounter, DateTime TransmittedDateTime)
        {
            if (!saveEncounter.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveEncounter.MessageName(), TransmittedDateTime, nameof(Visit), saveEncounter.VisitUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveEncounterReason per visit chief-complaint row; the reason text is the
        /// complaint's symptom name.
        /// </summary>
        public List<SaveEncounterReason> GetSaveEncounterReasonPayloads()
        {
            List<SaveEncounterReason> encounterReasons = new List<SaveEncounterReason>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_Reason_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_Reason_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return encounterReasons; //no records to process
                }
                foreach (var visitReason in result)
                {
                    var vr = new SaveEncounterReason();
                    vr.VisitCCUid = visitReason.VisitCCUid;
                    vr.VisitUid = visitReason.VisitUid;
                    vr.ProviderFirstName = visitReason.ProviderFirstName;
                    vr.ProviderLastName = visitReason.ProviderLastName;
                    vr.PatientExternalID = visitReason.PatientExternalId;
                    vr.PatientLastName = visitReason.PatientLastName;
                    vr.PatientFirstName = visitReason.PatientFirstName;
                    vr.VendorEncounterReasonId = visitReason.VisitCCUid.ToString();
                    vr.VendorEncounterId = visitReason.VisitUid.ToString();
                    vr.Reason = visitReason.CCSymptomName;
                    vr.VendorModifyDate = DateHelper.StandardFormat(visitReason.VisitReasonLastModifiedDate);
                    vr.VendorModifyUserId = visitReason.VisitReasonLastModifiedByUid.ToString();
                    encounterReasons.Add(vr);
                }
            }
            return encounterReasons;
        }

        /// <summary>
        /// Keys the record on VisitCC and the complaint uid, so each complaint of a visit is
        /// tracked separately.
        /// </summary>
        public void RecordSaveEncounterReasonTransmitDate(SaveEncounterReason encounterReason, DateTime TransmittedDateTime)
        {
            if (!encounterReason.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, encounterReason.MessageName(), TransmittedDateTime, nameof(VisitCC), encounterReason.VisitCCUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one payload per visit in the view, then loads the full Visit to list all of its
        /// diagnoses. View rows whose visit does not load are skipped. A visit with no diagnoses
        /// still yields a payload with an empty Diagnoses list.
        /// </summary>
        public List<SaveEncounterDiagnosis> GetSaveEncounterDiagnosesPayloads()
        {
            var visitDiagnosis = new List<SaveEncounterDiagnosis>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<VisitDiagnosis_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_Diagnosis_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return visitDiagnosis; //no records to process
                }
                foreach (var vd in result)
                {
                    // A new factory is made for each row, all of them sharing the one open
                    // context.
                    VisitFactory visitFactory = new VisitFactory(context);
                    // FindUnique matches on the visit uid taken from the view's VendorEncounterId
                    // column.
                    var visit = visitFactory.FindUnique("VisitUid = {0}", vd.VendorEncounterId);
                    if (visit == null)
                    {
                        continue;
                    }
                    SaveEncounterDiagnosis e = new SaveEncounterDiagnosis();
                    e.VisitUid = vd.VendorEncounterId;
                    e.VendorEncounterId = vd.VendorEncounterId;
                    e.VendorPersonId = visit.PersonUid;
                    if (visit.VisitDiagnosisVisit.Count > 0)
                    {
                        foreach (var v in visit.VisitDiagnosisVisit)
                        {
                            EncounterDiagnosis ed = new EncounterDiagnosis();
                            ed.VendorProviderId = visit.ProviderUid;
                            ed.VendorEncounterDiagnosisId = v.VisitDiagnosisUid;
                            // ICD-10 takes priority over ICD-9. For example, an empty Code10 with
                            // a Code9 present gives type ICD-9; when both are empty, SourceDxCode
                            // and SourceDxType stay unset and only the description and dates are
                            // sent.
                            if (!String.IsNullOrEmpty(v.Code10))
                            {
                                ed.SourceDxCode = v.Code10;
                                ed.SourceDxType = "ICD-10";
                            }
                            else if (!String.IsNullOrEmpty(v.Code9))
                            {
                                ed.SourceDxCode = v.Code9;
                                ed.SourceDxType = "ICD-9";
                            }
                            ed.SourceDxDescription = v.Name;
                            // ReportedDate is the visit date, shared by every diagnosis of the
                            // visit, while VendorModifyDate is each diagnosis's own.
                            ed.ReportedDate = DateHelper.StandardFormat(visit.VisitDate);
                            ed.VendorModifyDate = DateHelper.StandardFormat(v.LastModifiedDate);
                            ed.SnomedCode = v.SnomedCTConceptId.ToString();
                            e.Diagnoses.Add(ed);
                        }
                    }
                    visitDiagnosis.Add(e);
                }
            }
            return visitDiagnosis;
        }

        /// <summary>
        /// Keys the record on Visit and the visit uid; one record covers the whole diagnosis list
        /// of the visit.
        /// </summary>
        public void RecordSaveEncounterDiagnosesTransmitDate(SaveEncounterDiagnosis encounterDiagnosis, DateTime TransmittedDateTime)
        {
            if (!encounterDiagnosis.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, encounterDiagnosis.MessageName(), TransmittedDateTime, nameof(Visit), encounterDiagnosis.VisitUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one payload per visit row, listing every procedure of the visit with its
        /// modifiers and its associated diagnosis.
        /// </summary>
        public List<SaveEncounterProcedures> GetSaveEncounterProceduresPayloads()
        {
            List<SaveEncounterProcedures> visitProcedure = new List<SaveEncounterProcedures>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_Procedures_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_Procedures_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return visitProcedure; //no records to process
                }
                foreach (var vp in result)
                {
                    var sep = new SaveEncounterProcedures();
                    sep.VisitUid = vp.VisitUid;
                    sep.VendorEncounterId = vp.VisitUid.ToString();
                    sep.EncounterDate = vp.EncounterDate;
                    sep.PatientExternalID = vp.PatientExternalId;
                    sep.PatientLastName = vp.PatientLastName;
                    sep.PatientFirstName = vp.PatientFirstName;
                    sep.ProviderLastName = vp.ProviderLastName;
                    sep.ProviderFirstName = vp.ProviderFirstName;
                    sep.ProcedureCount = vp.ProcedureCount;
                    VisitFactory visitFactory = new VisitFactory(context);
                    // When this lookup fails, the header fields already set above are discarded,
                    // because continue skips the Add at the end of the loop.
                    var visit = visitFactory.FindUnique("VisitUid = {0}", vp.VisitUid);
                    if (visit == null)
                    {
                        continue;
                    }
                    if (visit.VisitProcedureVisit.Count > 0)
                    {
                        foreach (VisitProcedure p in visit.VisitProcedureVisit)
                        {
                            EncounterProcedure encounterProcedures = new EncounterProcedure();
                            encounterProcedures.VendorProviderId = p.Visit.Provider.PersonUid.ToString();
                            encounterProcedures.VendorModifyDate = DateHelper.StandardFormat(p.LastModifiedDate).ToString();
                            // Guid.Empty means no modifier was recorded, so null is sent instead
                            // of a zero guid.
                            encounterProcedures.VendorModifyUserId = p.LastModifiedByUid != Guid.Empty ? p.LastModifiedByUid.ToString() : null;
                            encounterProcedures.VendorEncounterProcedureId = p.VisitProcedureUid.ToString();
                            encounterProcedures.VendorProviderId = p.Visit.Provider.PersonUid.ToString();
                            encounterProcedures.SourceCode = p.Procedure.Code;
                            // The type is CPT only when the visit procedure's own Code is
                            // non-empty, while SourceCode itself comes from the linked Procedure.
                            encounterProcedures.SourceCodeType = !String.IsNullOrEmpty(p.Code) ? "CPT" : null;
                            // ShortDescription is used first, then LongDescription, and null when
                            // both are empty.
                            encounterProcedures.SourceCodeDescription =
                                !String.IsNullOrEmpty(p.Procedure.ShortDescription) ? p.Procedure.ShortDescription :
                                !String.IsNullOrEmpty(p.Procedure.LongDescription) ? p.Procedure.LongDescription : null;
                            // Joins the non-empty ANSI codes with ", ". For example, codes X1, an
                            // empty one and X2 give "X1, X2", and no usable code at all gives
                            // null.
                            var modifiers = new StringBuilder();
                            foreach (ListProcedureModifier modifier in p.ProcedureModifierList)
                            {
                                if (!String.IsNullOrEmpty(modifier.ANSICode))
                                {
                                    if (modifiers.Length > 0)
                                    {
                                        modifiers.Append(", ");
                                    }
                                    modifiers.Append(modifier.ANSICode);
                                }
                            }
                            if (modifiers.Length > 0)
                            {
                                encounterProcedures.Modifier = modifiers.ToString();
                            }
                            else
                            {
                                encounterProcedures.Modifier = null;
                            }
                            // Only the diagnosis link with DisplayOrder 1 supplies the associated
                            // diagnosis, and its Code10 is preferred over Code. If several links
                            // have order 1, the last one iterated wins.
                            foreach (VisitProcedureDiagnosis vpd in p.VisitProcedureDiagnosisVisitProcedure)
                            {
                                if (vpd.DisplayOrder == 1)
                                {
                                    encounterProcedures.AssociatedDxCode = !String.IsNullOrEmpty(vpd.VisitDiagnosis?.Code10) ? vpd.VisitDiagnosis?.Code10 : vpd.VisitDiagnosis?.Code;
                                    encounterProcedures.AssociatedDxDescDescription = vpd.VisitDiagnosis?.Name;
                                }
                            }
                            // ServiceDate is the visit date for every procedure of the visit.
                            encounterProcedures.ServiceDate = DateHelper.StandardFormat(p.Visit.VisitDate).ToString();
                            encounterProcedures.DisplayOrder = p.DisplayOrder;
                            sep.Procedures.Add(encounterProcedures);
                        }
                    }
                    visitProcedure.Add(sep);
                }
            }
            return visitProcedure;
        }

        /// <summary>
        /// Keys the record on Visit and the visit uid, so one record covers the whole procedure
        /// list.
        /// </summary>
        public void RecordSaveEncounterProceduresTransmitDate(SaveEncounterProcedures saveEncounterProcedure, DateTime TransmittedDateTime)
        {
            if (!saveEncounterProcedure.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveEncounterProcedure.MessageName(), TransmittedDateTime, nameof(Visit), saveEncounterProcedure.VisitUid
);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Emits one payload per patient instruction, not per view row. For each row the visit is
        /// loaded, each comment with a non-empty PatientInstruction is converted from RTF to plain
        /// text, and only non-blank text is sent, so one row may yield zero or several payloads.
        /// </summary>
        public List<SaveEncounterInstructionsClinical> GetSaveEncounterInstructionsClinicalPayloads()
        {
            List<SaveEncounterInstructionsClinical> encounterInstructionsClinical = new List<SaveEncounterInstructionsClinical>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_Comment_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_Comment_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return encounterInstructionsClinical; //no records to process
                }
                foreach (var visitComment in result)
                {
                    VisitFactory visitFactory = new VisitFactory(context);
                    var visit = visitFactory.FindUnique("VisitUid = {0}", visitComment.VisitUid);
                    if (visit != null)
                    {
                        foreach (var comment in visit.VisitCommentVisit)
                        {
                            //Patient Instructions only
                            if (!string.IsNullOrEmpty(comment.PatientInstruction))
                            {
                                string cleanInstructions = "";
                                // The stored instruction is converted with RTF.Rtf2Text; text that
                                // comes back blank is skipped by the check below.
                                cleanInstructions = RTF.Rtf2Text(comment.PatientInstruction);

                                if (!string.IsNullOrWhiteSpace(cleanInstructions))
                                {
                                    SaveEncounterInstructionsClinical sEIC = new SaveEncounterInstructionsClinical();
                                    sEIC.VisitUid = visitComment.VisitUid;
                                    sEIC.VendorEncounterId = visitComment.VisitUid.ToString();
                                    // Each instruction is identified by its comment uid.
                                    sEIC.VendorEncounterInstructionsId = comment.VisitCommentUid.ToString();
                                    sEIC.VendorModifyDate = DateHelper.StandardFormat(comment.LastModifiedDate);
                                    sEIC.VendorModifyUserId = comment.LastModifiedByUid.ToString();
                                    sEIC.Instruction = cleanInstructions;
                                    encounterInstructionsClinical.Add(sEIC);
                                }
                            }
                        }
                    }
                }
            }
            return encounterInstructionsClinical;
        }

        /// <summary>
        /// Keys the record on Visit and the visit uid, so all instruction payloads of one visit
        /// share a single record, and each successful send overwrites its stamp.
        /// </summary>
        public void RecordSaveEncounterInstructionsClinicalTransmitDate(SaveEncounterInstructionsClinical encounterInstructionsClinical, DateTime TransmittedDateTime)
        {
            if (!encounterInstructionsClinical.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, encounterInstructionsClinical.MessageName(), TransmittedDateTime, nameof(Visit), encounterInstructionsClinical.VisitUid
);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveEncounterCareTeamMember per visit/provider row, tied to the cached
        /// practice.
        /// </summary>
        public List<SaveEncounterCareTeamMember> GetSaveEncounterCareTeamMemberPayloads()
        {
            List<SaveEncounterCareTeamMember> encounterCareTeams = new List<SaveEncounterCareTeamMember>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_Provider_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_Provider_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return encounterCareTeams; //no records to process
                }
                foreach (var ecd in result)
                {
                    var ect = new SaveEncounterCareTeamMember();
                    ect.VisitUid = ecd.VisitUid;
                    ect.ProviderUid = ecd.ProviderUid;
                    ect.EncounterDate = DateHelper.StandardFormat(ecd.EncounterDate);
                    ect.ProviderFirstName = ecd.ProviderFirstName;
                    ect.ProviderLastName = ecd.ProviderLastName;
                    ect.PatientExternalID = ecd.PatientExternalId;
                    ect.PatientLastName = ecd.PatientLastName;
                    ect.PatientFirstName = ecd.PatientFirstName;
                    ect.VendorPracticeId = VendorPracticeId();
                    ect.VendorEncounterId = ecd.VisitUid.ToString();
                    ect.VendorProviderId = ecd.ProviderUid.ToString();
                    // VendorEncounterCareTeamId comes from its own view column, not from the visit
                    // or provider uid.
                    ect.VendorEncounterCareTeamId = ecd.VendorEncounterCareTeamId.ToString();
                    ect.VendorLocationId = ecd.ServiceSiteUid.ToString();
                    ect.FunctionCode = ecd.FunctionCode;
                    // The modify date is built from the provider person, provider and visit
                    // modification dates together.
                    ect.VendorModifyDate = DateHelper.MostRecentToStandardFormat(ecd.ProviderPersonLastModifiedDate, ecd.ProviderLastModifiedDate, ecd.VisitLastModifiedDate);
                    encounterCareTeams.Add(ect);
                }
            }
            return encounterCareTeams;
        }

        /// <summary>
        /// Two-key record, Visit plus Provider, so each provider on a visit is tracked separately.
        /// </summary>
        public void RecordSaveEncounterCareTeamMemberTransmitDate(SaveEncounterCareTeamMember encounterCareTeamMember, DateTime TransmittedDateTime)
        {
            if (!encounterCareTeamMember.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, encounterCareTeamMember.MessageName(), TransmittedDateTime,
                    nameof(Visit), encounterCareTeamMember.VisitUid, nameof(Prm.BusinessObject.Provider), encounterCareTeamMember.ProviderUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveEncounterReferralReason per referral row; the referral uid serves as the
        /// reason id and as the record key.
        /// </summary>
        public List<SaveEncounterReferralReason> GetSaveEncounterReferralReasonPayloads()
        {
            List<SaveEncounterReferralReason> encounterReferralReasons = new List<SaveEncounterReferralReason>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Visit_PatientReferral_Reason_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Visit_PatientReferral_Reason_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return encounterReferralReasons; //no records to process
                }
                foreach (var refrr in result)
                {
                    var encounterReferralReason = new SaveEncounterReferralReason();
                    encounterReferralReason.PatientReferralUid = refrr.VendorEncounterReferralReasonId;
                    encounterReferralReason.VendorEncounterId = refrr.VendorEncounterId.ToString();
                    encounterReferralReason.VendorEncounterReferralReasonId = refrr.VendorEncounterReferralReasonId.ToString();
                    encounterReferralReason.VendorModifyDate = DateHelper.StandardFormat(refrr.VendorModifyDate);
                    encounterReferralReason.Reason = refrr.Reason;
                    encounterReferralReasons.Add(encounterReferralReason);
                }
            }
            return encounterReferralReasons;
        }

        /// <summary>
        /// Keys the record on PatientReferral and the referral uid.
        /// </summary>
        public void RecordSaveEncounterReferralReasonTransmitDate(SaveEncounterReferralReason encounterReferralReason, DateTime TransmittedDateTime)
        {
            if (!encounterReferralReason.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, encounterReferralReason.MessageName(), TransmittedDateTime, nameof(PatientReferral), encounterReferralReason.PatientReferralUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one DeletePerson per row of the patient-delete view; each payload carries only
        /// the person uid.
        /// </summary>
        public List<DeletePerson> GetDeletePersonPayloads()
        {
            List<DeletePerson> deletePersonList = new List<DeletePerson>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Patient_Delete_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_Delete_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return deletePersonList; //no records to process
                }
                foreach (var patient in result)
                {
                    var dp = new DeletePerson();
                    dp.PersonUid = patient.PersonUid;
                    dp.VendorPersonId = patient.PersonUid.ToString();
                    deletePersonList.Add(dp);
                }
            }
            return deletePersonList;
        }

        /// <summary>
        /// Instead of stamping a date, removes the transmission records stored under the message
        /// names SavePerson and SavePracticePerson and the Patient table name for this person, then
        /// saves. Each removal returns false when there is no record, and that result is ignored.
        /// </summary>
        public void RecordDeletePersonTransmitDate(DeletePerson deletePerson, DateTime TransmittedDateTime)
        {
            if (!deletePerson.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                DelIcTransactedSuccessfulTransmission(context, nameof(SavePerson), TransmittedDateTime, "Patient", deletePerson.PersonUid);
                DelIcTransactedSuccessfulTransmission(context, nameof(SavePracticePerson), TransmittedDateTime, "Patient", deletePerson.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveFunctionalStatus per patient-history-detail row. The condition code is
        /// the answer's SNOMED concept id marked as SNOMED, and the active and inactive dates
        /// become EffectiveTime and EndDate.
        /// </summary>
        public List<SaveFunctionalStatus> GetSaveFunctionalStatusPayloads()
        {
            List<SaveFunctionalStatus> saveFunctionalStatuses = new List<SaveFunctionalStatus>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Functional_Status_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Functional_Status_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveFunctionalStatuses; //no records to process
                }
                foreach (var sp in result)
                {
                    var saveFunctionalStatus = new SaveFunctionalStatus();
                    saveFunctionalStatus.PatientExternalID = sp.PatientExternalId;
                    saveFunctionalStatus.PatientFirstName = sp.PatientFirstName;
                    saveFunctionalStatus.PatientLastName = sp.PatientLastName;
                    saveFunctionalStatus.ProviderFirstName = sp.ProviderFirstName;
                    saveFunctionalStatus.ProviderLastName = sp.ProviderLastName;
                    saveFunctionalStatus.PatientHistoryDetailUid = sp.PatientHistoryDetailUid;
                    saveFunctionalStatus.VendorPracticeId = VendorPracticeId();
                    saveFunctionalStatus.VendorEncounterId = sp.VisitUid.ToString();
                    saveFunctionalStatus.EffectiveTime = DateHelper.StandardFormat(sp.ActiveDate);
                    saveFunctionalStatus.EndDate = DateHelper.StandardFormat(sp.InactiveDate);
                    saveFunctionalStatus.VendorModifyUser = sp.LastModifiedByUid.ToString();
                    saveFunctionalStatus.VendorModifyDate = DateHelper.StandardFormat(sp.LastModifiedDate);
                    saveFunctionalStatus.Condition = sp.term;
                    saveFunctionalStatus.ConditionCode = new SystemCode();
                    saveFunctionalStatus.ConditionCode.Name = sp.AnswerSnomedConceptID;
                    saveFunctionalStatus.ConditionCode.CodeSystemType = CodeSystemTypes.SNOMED;
                    saveFunctionalStatus.VendorPersonId = sp.PersonUid.ToString();
                    saveFunctionalStatus.VendorFunctionalStatusId = sp.PatientHistoryDetailUid.ToString();
                    saveFunctionalStatuses.Add(saveFunctionalStatus);
                }
            }
            return saveFunctionalStatuses;
        }

        /// <summary>
        /// Keys the record on PatientHistoryDetail and the detail uid, the same table name that
        /// cognitive-status records use.
        /// </summary>
        public void RecordSaveFunctionalStatusTransmitDate(SaveFunctionalStatus saveFunctionalStatus, DateTime TransmittedDateTime)
        {
            if (!saveFunctionalStatus.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context,
                    saveFunctionalStatus.MessageName(), TransmittedDateTime, nameof(PatientHistoryDetail), saveFunctionalStatus.PatientHistoryDetailUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Same mapping as functional status, read from the cognitive-status view.
        /// </summary>
        public List<SaveCognitiveStatus> GetSaveCognitiveStatusPayloads()
        {
            List<SaveCognitiveStatus> saveCognitiveStatuses = new List<SaveCognitiveStatus>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Cognitive_Status_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Cognitive_Status_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveCognitiveStatuses; //no records to process
                }
                foreach (var csod in result)
                {
                    var saveCognitiveStatus = new SaveCognitiveStatus();
                    saveCognitiveStatus.PatientExternalID = csod.PatientExternalId;
                    saveCognitiveStatus.PatientFirstName = csod.PatientFirstName;
                    saveCognitiveStatus.PatientLastName = csod.PatientLastName;
                    saveCognitiveStatus.ProviderFirstName = csod.ProviderFirstName;
                    saveCognitiveStatus.ProviderLastName = csod.ProviderLastName;
                    saveCognitiveStatus.PatientHistoryDetailUid = csod.PatientHistoryDetailUid;
                    saveCognitiveStatus.VendorPracticeId = VendorPracticeId();
                    saveCognitiveStatus.VendorEncounterId = csod.VisitUid.ToString();
                    saveCognitiveStatus.EffectiveTime = DateHelper.StandardFormat(csod.ActiveDate);
                    saveCognitiveStatus.EndDate = DateHelper.StandardFormat(csod.InactiveDate);
                    saveCognitiveStatus.VendorModifyUser = csod.LastModifiedByUid.ToString();
                    saveCognitiveStatus.VendorModifyDate = DateHelper.StandardFormat(csod.LastModifiedDate);
                    saveCognitiveStatus.Condition = csod.term;
                    saveCognitiveStatus.ConditionCode = new SystemCode();
                    saveCognitiveStatus.ConditionCode.Name = csod.AnswerSnomedConceptID;
                    saveCognitiveStatus.ConditionCode.CodeSystemType = CodeSystemTypes.SNOMED;
                    saveCognitiveStatus.VendorPersonId = csod.PersonUid.ToString();
                    saveCognitiveStatus.VendorCognitiveStatusId = csod.PatientHistoryDetailUid.ToString();
                    saveCognitiveStatuses.Add(saveCognitiveStatus);
                }
            }
            return saveCognitiveStatuses;
        }

        /// <summary>
        /// Keys the record on PatientHistoryDetail and the detail uid; functional and cognitive
        /// records differ only by message name.
        /// </summary>
        public void RecordSaveCognitiveStatusTransmitDate(SaveCognitiveStatus saveCognitiveStatus, DateTime transmittedDateTime)
        {
            if (!saveCognitiveStatus.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context,
                    saveCognitiveStatus.MessageName(), transmittedDateTime, nameof(PatientHistoryDetail), saveCognitiveStatus.PatientHistoryDetailUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveSocialHistory per patient row, copying alcohol, tobacco, occupation,
        /// marital and education fields from the view.
        /// </summary>
        public List<SaveSocialHistory> GetSaveSocialHistoryPayloads()
        {
            List<SaveSocialHistory> saveSocialHistorys = new List<SaveSocialHistory>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<SocialHistory_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_SocialHistory_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveSocialHistorys; //no records to process
                }
                foreach (var sshod in result)
                {
                    var saveSocialHistory = new SaveSocialHistory();
                    saveSocialHistory.VendorPersonId = sshod.PersonUid.ToString();
                    saveSocialHistory.VendorPracticeId = VendorPracticeId();
                    saveSocialHistory.PersonUid = sshod.PersonUid;
                    saveSocialHistory.PatientExternalID = sshod.PatientExternalId;
                    saveSocialHistory.PatientLastName = sshod.PatientLastName;
                    saveSocialHistory.PatientFirstName = sshod.PatientFirstName;
                    saveSocialHistory.VendorSocialHistoryId = sshod.VendorSocialHistoryId.ToString();
                    saveSocialHistory.ReportedDate = DateHelper.StandardFormat(sshod.ReportedDate);
                    saveSocialHistory.IsAlcoholUse = sshod.IsAlcoholUse;
                    saveSocialHistory.AlcoholFrequency = sshod.AlcoholFrequency;
                    saveSocialHistory.VendorTobaccoStatusMeaningfulUse = sshod.VendorTobaccoStatusMeaningfulUse;
                    saveSocialHistory.TobaccoStatusSnomed = sshod.TobaccoStatusSnomed;
                    saveSocialHistory.IsTobaccoUse = sshod.IsTobaccoUse;
                    saveSocialHistory.IsTobaccoUseEver = sshod.IsTobaccoUseEver;
                    saveSocialHistory.TobaccoAmountPerDay = sshod.TobaccoAmountPerDay;
                    // TobaccoYears is text in the view: "12" becomes 12, while empty or
                    // non-numeric text becomes null.
                    if (!String.IsNullOrEmpty(sshod.TobaccoYears) && int.TryParse(sshod.TobaccoYears, out int TobaccoYears))
                    {
                        saveSocialHistory.TobaccoYears = TobaccoYears;
                    }
                    else
                    {
                        saveSocialHistory.TobaccoYears = null;
                    }
                    saveSocialHistory.IsTobaccoStop = sshod.IsTobaccoStop;
                    saveSocialHistory.Occupation = sshod.Occupation;
                    saveSocialHistory.MaritalStatus = sshod.MaritalStatus;
                    saveSocialHistory.IsRetired = sshod.IsRetired;
                    saveSocialHistory.EducationLevel = sshod.EducationLevel;
                    // The modifier and modify date come from the patient row.
                    saveSocialHistory.VendorModifyUserId = sshod.PatientLastModifiedByUid.ToString();
                    saveSocialHistory.VendorModifyDate = DateHelper.StandardFormat(sshod.PatientLastModifiedDate);
                    saveSocialHistorys.Add(saveSocialHistory);
                }
            }
            return saveSocialHistorys;
        }

        /// <summary>
        /// Keys the record on Patient and the person uid, alongside the person and practice-person
        /// records.
        /// </summary>
        public void RecordSaveSocialHistoryTransmitDate(SaveSocialHistory saveSocialHistory, DateTime TransmittedDateTime)
        {
            if (!saveSocialHistory.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveSocialHistory.MessageName(), TransmittedDateTime, "Patient", saveSocialHistory.PersonUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SavlanleRialHistory per problem/diagnosis history row, tied to the cached
        /// practice.
        /// </summary>
        public List<SavlanleRialHistory> GetSaveMedicalHistoryPayloads()
        {
            List<SavlanleRialHistory> saveMedicalHistorys = new List<SavlanleRialHistory>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Patient_MedicalHistory_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_MedicalHistory_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveMedicalHistorys; //no records to process
                }
                foreach (var mhod in result)
                {
                    var saveMedicalHistory = new SavlanleRialHistory();
                    saveMedicalHistory.PatientExternalID = mhod.PatientExternalId;
                    saveMedicalHistory.PatientLastName = mhod.PatientLastName;
                    saveMedicalHistory.PatientFirstName = mhod.PatientFirstName;
                    saveMedicalHistory.PersonUid = mhod.PersonUid;
                    saveMedicalHistory.PatientProblemDiagnosisHistoryUid = mhod.PatientProblemDiagnosisHistoryUid;
                    saveMedicalHistory.VendorPersonId = mhod.PersonUid.ToString();
                    saveMedicalHistory.VendorPracticeId = VendorPracticeId();
                    saveMedicalHistory.VendorMedicalHistoryId = mhod.PatientProblemDiagnosisHistoryUid.ToString();
                    saveMedicalHistory.ReportedDate = DateHelper.StandardFormat(mhod.ReportedDate);
                    saveMedicalHistory.PhysicalExamDate = DateHelper.StandardFormat(mhod.PhysicalExamDate);
                    // DateTime.MinValue is treated as no diagnosis date and sent as null; any
                    // other date is formatted.
                    saveMedicalHistory.DiagnosisDate = mhod.DiagnosisDate != DateTime.MinValue ? DateHelper.StandardFormat(mhod.DiagnosisDate) : null;
                    saveMedicalHistory.SourceDisease = mhod.SourceDisease;
                    saveMedicalHistory.SNOMEDNumber = mhod.SNOMEDNumber;
                    saveMedicalHistory.VendorModifyDate = DateHelper.StandardFormat(mhod.MedicalHistoryLastModifiedDateTime);
                    saveMedicalHistorys.Add(saveMedicalHistory);
                }
            }
            return saveMedicalHistorys;
        }

        /// <summary>
        /// Keys the record on PatientProblemDiagnosisHistory and the history uid.
        /// </summary>
        public void RecordSaveMedicalHistoryTransmitDate(SavlanleRialHistory saveMedicalHistory, DateTime TransmittedDateTime)
        {
            if (!saveMedicalHistory.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context,
                    saveMedicalHistory.MessageName(), TransmittedDateTime, nameof(PatientProblemDiagnosisHistory), saveMedicalHistory.PatientProblemDiagnosisHistoryUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveFamilyHistory per family-history disease row, tied to the cached
        /// practice.
        /// </summary>
        public List<SaveFamilyHistory> GetSaveFamilyHistoryPayloads()
        {
            List<SaveFamilyHistory> saveFamilyHistorys = new List<SaveFamilyHistory>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Patient_FamilyHistory_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Patient_FamilyHistory_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveFamilyHistorys; //no records to process
                }
                foreach (var fhod in result)
                {
                    var saveFamilyHistory = new SaveFamilyHistory();
                    saveFamilyHistory.PatientExternalID = fhod.PatientExternalId;
                    saveFamilyHistory.PatientLastName = fhod.PatientLastName;
                    saveFamilyHistory.PatientFirstName = fhod.PatientFirstName;
                    saveFamilyHistory.PersonUid = fhod.PersonUid;
                    saveFamilyHistory.PatientFamilyHistoryDiseaseUid = fhod.PatientFamilyHistoryDiseaseUid;
                    saveFamilyHistory.VendorPersonId = fhod.PersonUid.ToString();
                    saveFamilyHistory.VendorPracticeId = VendorPracticeId();
                    saveFamilyHistory.VendorFamilyHistoryId = fhod.PatientFamilyHistoryDiseaseUid.ToString();
                    // A null or Guid.Empty encounter uid is sent as null rather than as guid text.
                    saveFamilyHistory.VendorEncounterId = fhod.VendorEncounterId == null || fhod.VendorEncounterId == Guid.Empty ? null : fhod.VendorEncounterId.ToString();
                    saveFamilyHistory.ReportedDate = DateHelper.StandardFormat(fhod.ReportedDate);
                    saveFamilyHistory.MemberName = fhod.MemberName;
                    saveFamilyHistory.SourceRelationship = fhod.SourceRelationship;
                    saveFamilyHistory.SourceCondition = fhod.SourceCondition;
                    saveFamilyHistory.OnsetAge = fhod.OnsetAge;
                    saveFamilyHistory.IsCauseOfDeath = fhod.IsCauseOfDeath;
                    saveFamilyHistory.IsDisplayed = fhod.IsDisplayed;
                    saveFamilyHistory.IsBiologicalRelationship = fhod.IsBiologicialRelationship;
                    saveFamilyHistory.SNOMEDRelationship = fhod.SNOMEDRelationship;
                    saveFamilyHistory.SNOMEDCondition = fhod.SNOMEDCondition;
                    saveFamilyHistory.SNOMEDProblemStatusTypeCtCode = fhod.SNOMEDProblemStatusTypeCtCode;
                    saveFamilyHistory.VendorModifyDate = DateHelper.StandardFormat(fhod.FamilyHistoryLastModifiedDateTime);
                    saveFamilyHistorys.Add(saveFamilyHistory);
                }
            }
            return saveFamilyHistorys;
        }

        /// <summary>
        /// Keys the record on PatientFamilyHistoryDisease and the disease uid.
        /// </summary>
        public void RecordSaveFamilyHistoryTransmitDate(SaveFamilyHistory saveFamilyHistory, DateTime TransmittedDateTime)
        {
            if (!saveFamilyHistory.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context,
                    saveFamilyHistory.MessageName(), TransmittedDateTime, nameof(PatientFamilyHistoryDisease), saveFamilyHistory.PatientFamilyHistoryDiseaseUid);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Builds one SaveAppointment per appointment row, pointing to its calendar as the only
        /// resource and to its patient, provider, site and the cached practice.
        /// </summary>
        public List<SaveAppointment> GetSaveAppointmentPayloads()
        {
            List<SaveAppointment> appointments = new List<SaveAppointment>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Appointment_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Appointment_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return appointments; //no records to process
                }
                foreach (var apptod in result)
                {
                    var appointment = new SaveAppointment();
                    appointment.AppointmentUid = apptod.AppointmentUid;
                    appointment.PatientExternalID = apptod.PatientExternalId;
                    appointment.PatientLastName = apptod.PatientLastName;
                    appointment.PatientFirstName = apptod.PatientFirstName;
                    appointment.ProviderFirstName = apptod.ProviderFirstName;
                    appointment.ProviderLastName = apptod.ProviderLastName;
                    appointment.VendorAppointmentId = apptod.AppointmentUid.ToString();
                    appointment.StartDate = DateHelper.StandardFormat(apptod.StartDateTime);
                    appointment.EndDate = DateHelper.StandardFormat(apptod.EndDateTime);
                    appointment.VendorPersonId = apptod.PersonUid.ToString();
                    appointment.VendorPracticeId = VendorPracticeId();
                    // The list is added to rather than assigned, so the payload type must create
                    // it; here it receives only the calendar uid.
                    appointment.VendorAppointmentResourceIds.Add(apptod.CalendarUid.ToString());
                    // Reason and status ids are set only when present; otherwise they keep the
                    // payload's defaults.
                    if (apptod.AppointmentTypeUid.HasValue)
                    {
                        appointment.VendorAppointmentReasonId = apptod.AppointmentTypeUid.ToString();
                    }
                    appointment.IsCancelled = apptod.IsCanceledStatus;
                    appointment.VendorModifyDate = DateHelper.StandardFormat(apptod.LastModifiedDate);
                    if (apptod.AppointmentStatusUid.HasValue)
                    {
                        appointment.VendorAppointmentStatusId = apptod.AppointmentStatusUid.ToString();
                    }
                    appointment.VendorLocationId = apptod.ServiceSiteUid.ToString();
                    appointment.VendorProviderId = apptod.ProviderUid.ToString();
                    appointments.Add(appointment);
                }
            }
            return appointments;
        }

        /// <summary>
        /// Keys the record on the literal Appointment and the appointment uid.
        /// </summary>
        public void RecordSaveAppointmentTransmitDate(SaveAppointment saveAppointment, DateTime transmittedDateTime)
        {
            if (!saveAppointment.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveAppointment.MessageName(), transmittedDateTime, "Appointment", saveAppointment.AppointmentUid);
                context.SaveChanges();
            }
        }


        /// <summary>
        /// Builds one SavlanleRiation per medication row. The medication id from the view is also
        /// kept as MedicationSIGUid, which serves as the record key.
        /// </summary>
        public List<SavlanleRiation> GetSaveMedicationPayloads()
        {
            List<SavlanleRiation> saveMedications = new List<SavlanleRiation>();
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                var result = SqlHelper.SelectSingleResultSet<Medication_OutOfDate_DTO>(
                    @"select * from IcTransmitted_Medication_OutOfDate_View",
                    context.GetNames());
                if (result == null || result.Count == 0)
                {
                    return saveMedications; //no records to process
                }
                foreach (var med in result)
                {
                    var saveMedication = new SavlanleRiation();
                    saveMedication.MedicationSIGUid = med.VendorMedicationId;
                    saveMedication.VendorMedicationId = med.VendorMedicationId.ToString();
                    saveMedication.VendorPersonId = med.VendorPersonId.ToString();
                    saveMedication.VendorPracticeId = VendorPracticeId();
                    saveMedication.VendorEncounterId = med.VendorEncounterId.ToString();
                    saveMedication.NDCCode = med.NDCCode;
                    saveMedication.StartDate = DateHelper.StandardFormat(med.StartDate);
                    saveMedication.StopDate = DateHelper.StandardFormat(med.StopDate);
                    saveMedication.Sig = med.Sig;
                    saveMedication.Dosage = med.Dosage;
                    saveMedication.Quantity = med.Quantity;
                    saveMedication.Refills = med.Refills;
                    saveMedication.RefillInstructions = med.RefillInstructions;
                    saveMedication.brand = med.brand;
                    saveMedication.generic = med.generic;
                    // The 1/0 flags become booleans: exactly 1 is true and any other value is
                    // false; IsPrescribedElsewhere below follows the same rule.
                    saveMedication.CanBeGeneric = med.CanBeGeneric == 1 ? true : false;
                    saveMedication.PrescribedBy = med.PrescribedBy;
                    saveMedication.RxNormCode = med.RxNormCode;
                    saveMedication.NCIRouteCode = med.NCIRouteCode;
                    saveMedication.IsPrescribedElsewhere = med.IsPrescribedElsewhere == 1 ? true : false;
                    saveMedication.VendorModifyDate = DateHelper.StandardFormat(med.VendorModifyDate);
                    // Maps the type text "1", "2" and "3" to Prescription, OTC and Unknown; any
                    // other value leaves Type at its default.
                    switch (med.Type)
                    {
                        // MedicationSIG.MedicationType.Prescription
                        case "1":
                            saveMedication.Type = cyviRix.FrameworkBO.Models.InteliChart.Enum.MedicationType.Prescription;
                            break;
                        // MedicationSIG.MedicationType.OTC
                        case "2":
                            saveMedication.Type = cyviRix.FrameworkBO.Models.InteliChart.Enum.MedicationType.OTC;
                            break;
                        // MedicationSIG.MedicationType.Unknown
                        case "3":
                            saveMedication.Type = cyviRix.FrameworkBO.Models.InteliChart.Enum.MedicationType.Unknown;
                            break;
                    }
                    saveMedications.Add(saveMedication);
                }
            }
            return saveMedications;
        }

        /// <summary>
        /// Keys the record on MedicationSig and the medication uid.
        /// </summary>
        public void RecordSaveMedicationTransmitDate(SavlanleRiation saveMedication, DateTime transmittedDateTime)
        {
            if (!saveMedication.SuccesfullyTransmitted)
            {
                return;
            }
            using (var context = _dbContextProvider.GetDefaultObjectContext(TraceLocation()))
            {
                SetIcTransactedSuccessfulTransmission(context, saveMedication.MessageName(), transmittedDateTime, "MedicationSig", saveMedication.MedicationSIGUid);
                context.SaveChanges();
            }
        }
    }
}
