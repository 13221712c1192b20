/*
 * Loads one appointment by its identifier and writes its fields as XML elements through the writer
 * and formatting helpers of the content source base; it also lists the appointment identifiers
 * reachable from a patient, case or provider. One Load overload writes into a writer supplied by
 * another source, and the other starts its own output and wraps the fields in an Appointment
 * element, which Save later closes off and returns. Both overloads run LoadData before
 * FormatElements, so the appointment field is set before any element is written. Nested case,
 * provider and patient sources share the same writer and object context, and their NestedCall flag
 * keeps them from reaching back into this source.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Text;

using Neo.Core;
using cyviRix.FrameworkBO.Util.ChartAccess;


using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    //------------------------------------------------------------------------------
    public class AppointmentContentSource : ContentSourceBase
    {
        public AppointmentContentSource()
        {
        }

        /// <summary>
        /// Used when another source embeds this one: it writes into that caller's writer with no
        /// root or wrapping element, and nothing at all when the appointment cannot be loaded.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inAppointmentUid, string data, string fieldParameters)
        {
            this.writer = inWriter;
            this.Prefix = prefix;
            // The context is assigned only when none is held yet, so an instance that is reused
            // keeps the first context it was given.
            if (objectContext == null) objectContext = context;
            if (LoadData(objectContext, inAppointmentUid, fieldsRequestedDocument))
            {
                FormatElements();
            }
        }

        /// <summary>
        /// The field request is stored here so that GetAppointmentInfo can hand it to the nested
        /// sources.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inAppointmentUid, string data, string inFieldParameters)
        {
            this.fieldsRequested = fieldsRequestedDocument;
            if (objectContext == null) objectContext = context;
            if (LoadData(objectContext, inAppointmentUid, fieldsRequestedDocument))
            {
                //  Create a root node for the source
                base.InitializeOutput();

                //  Create a node with basic information, and then format the other
                //  element nodes;
                writer.WriteStartElement("Appointment");
                // The Guid is written in its default hyphenated form of 32 hex digits in groups of
                // 8-4-4-4-12.
                writer.WriteAttributeString("AppointmentUid", inAppointmentUid.ToString());

                FormatElements();
                // Closes the Appointment element opened above, so every field and nested source
                // output ends up inside it.
                writer.WriteEndElement();
            }
        }

        public override string Save()
        {
            // When no output was ever started, an empty string is returned instead of calling
            // TerminateOutput.
            if (writer == null) return "";
            return TerminateOutput();
        }

        /// <summary>
        /// Builds a qualifier on the root's identifier column with fromUid as its {0} parameter,
        /// ANDs on any extra query text, and returns the identifiers found. For example, root
        /// "Provider" with query "X" gives "ProviderUid = {0} AND X". An unrecognized root yields
        /// an empty list, and querySpecification must not be null because its Length is read.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, 
            string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> list = new List<Guid>();

            if (objectContext == null) objectContext = context;

            if (fromRootObject == "Patient")
            {
                string qual = "PatientUid = {0}";
                if (querySpecification.Length > 0) qual += " AND " + querySpecification;

                AppointmentFactory factory = new AppointmentFactory(objectContext);
                IEntityObjectList<Appointment> appointments = factory.Find(qual, fromUid);

                foreach (Appointment appt in appointments)
                {
                    list.Add(appt.AppointmentUid);
                }
            }
            else if (fromRootObject == "PatientCase")
            {
                string qual = "PatientCaseUid = {0}";
                if (querySpecification.Length > 0) qual += " AND " + querySpecification;

                AppointmentFactory factory = new AppointmentFactory(objectContext);
                IEntityObjectList<Appointment> appointments = factory.Find(qual, fromUid);

                foreach (Appointment appt in appointments)
                {
                    list.Add(appt.AppointmentUid);
                }
            }
            else if (fromRootObject == "Provider")
            {
                string qual = "ProviderUid = {0}";
                if (querySpecification.Length > 0) qual += " AND " + querySpecification;

                AppointmentFactory factory = new AppointmentFactory(objectContext);
                IEntityObjectList<Appointment> appointments = factory.Find(qual, fromUid);

                foreach (Appointment appt in appointments)
                {
                    list.Add(appt.AppointmentUid);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns false when the identifier is empty or no appointment is found, and callers then
        /// write nothing. UseContextObjects picks between a lookup among objects already in the
        /// context and a fetch through the "LoadAppointment" procedure with check-out turned off.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inAppointmentUid, string fields)
        {
            if (inAppointmentUid == Guid.Empty) return false;

            if (objectContext == null) objectContext = context;
            if (UseContextObjects)
            {
                FetchSpecification spec = new FetchSpecification(typeof(Appointment));
                spec.Qualifier = Qualifier.Format("AppointmentUid={0}", inAppointmentUid);
                appointment = objectContext.GetLocalObject<Appointment>(spec);
            }
            else
            {
                appointment = objectContext.GetObject<Appointment>("LoadAppointment",
                        "@guid", inAppointmentUid,
                        "@bCheckOut", false);
            }

            if (appointment == null) return false;

            //  A placeholder call to resolve stuff like provider whose connection is 
            //  made before the contentsource connects
            if (!UseContextObjects)
            {
                //  Do nothing with it right now
                ListServiceSiteFactory tempfactory = new ListServiceSiteFactory(objectContext);
                // The returned list is discarded.
                tempfactory.FetchEntityList("LoadAppointmentForDocumentGeneration",
                    "@AppointmentGuid", inAppointmentUid);
            }
            return true;
        }

        protected void FormatElements()
        {
            GetAppointmentInfo();
        }

        /// <summary>
        /// Elements are written in the order of these steps, so moving a step changes the order of
        /// the XML output. Related objects such as status, type and service site are read only
        /// after their identifier is found to be non-empty.
        /// </summary>
        private void GetAppointmentInfo()
        {
            if (appointment.AppointmentStatusUid != Guid.Empty)
            {
                FormatElement(FieldNames.AppointmentStatus.ToString(), appointment.AppointmentStatus.Name);
            }

            if (appointment.AppointmentTypeUid != Guid.Empty)
            {
                FormatElement(FieldNames.AppointmentType.ToString(), appointment.AppointmentType.Name);
            }

            FormatElement(FieldNames.AppointmentAuthorizationCode.ToString(), appointment.AuthorizationCode);

            if (appointment.CheckinDateTimeNull.HasValue)
            {
                FormatDateNode(FieldNames.AppointmentCheckinDate.ToString(), appointment.CheckinDateTime);
            }

            if (appointment.DischargeDateTimeNull.HasValue)
            {
                FormatDateNode(FieldNames.AppointmentDischargeDate.ToString(), appointment.DischargeDateTime);
            }

            if (appointment.EndDateTimeNull.HasValue)
            {
                FormatDateNode(FieldNames.AppointmentEndDate.ToString(), appointment.EndDateTime);
            }

            // Only a top-level appointment pulls in its case; a nested instance skips this step so
            // that the sources do not keep loading one another in a loop.
            if (!NestedCall && appointment.PatientCaseUid != Guid.Empty && appointment.PatientCase != null)
            {
                CaseContentSource caseSource = new CaseContentSource();
                caseSource.NestedCall = true;
                caseSource.Load(writer, "", objectContext, fieldsRequested, appointment.PatientCaseUid, null, null);
            }

            if (appointment.Phone != null)
            {
                // The element name is built from the phone type, so a type of "Home" gives
                // "AppointmentHomePhone" when MakeValidXMLName leaves it unchanged.
                FormatElement("Appointment" + MakeValidXMLName(appointment.Phone.PhoneType) + "Phone", appointment.Phone.PhoneNumber);
            }

            FormatElement(FieldNames.AppointmentReason.ToString(), appointment.Reason);

            // Providers and the patient are added only at the top level. One provider source is
            // reused for both providers, and the prefix passed to it sets their element names
            // apart.
            if (!NestedCall)
            {
                ProviderContentSource providerSource = new ProviderContentSource();
                providerSource.NestedCall = true;

                if (!appointment.IsDBNullValue("ReferredbyProviderUid"))
                {
                    providerSource.Load(writer, "ReferredBy", objectContext, fieldsRequested, appointment.ReferredbyProviderUid, null, null);
                }

                if (!appointment.IsDBNullValue("ProviderUid"))
                {
                    providerSource.Load(writer, "Appointment", objectContext, fieldsRequested, appointment.ProviderUid, null, null);
                }

                PatientContentSource patientSource = new PatientContentSource();
                patientSource.NestedCall = true;
                if (!appointment.IsDBNullValue("PatientUid"))
                {
                    string willPickUp = "";
                    if (!appointment.IsDBNullValue("ReferredbyProviderUid") && fieldsRequested != null)
                    {
                        // Every "ReferredBy" in the request is rewritten to a string of the same
                        // length, so the patient source no longer matches those fields. For
                        // example, "ReferredByName" becomes "RefxxxxxxxName", and only the
                        // referring provider written above produces them.
                        willPickUp = fieldsRequested.Replace("ReferredBy", "Refxxxxxxx");  // we do not want to overwrite the referring provider document
                    }
                    else
                    {
                        willPickUp = fieldsRequested;
                    }

                    patientSource.Load(writer, "", objectContext, willPickUp, appointment.PatientUid, null, null);
                }
            }

            if (!appointment.IsDBNullValue("AppointmentReferringDate"))
            {
                // The database null check uses the column name "AppointmentReferringDate" and not
                // the property name, and it guards the cast to DateTime.
                FormatDateNode(FieldNames.AppointmentReferringDate.ToString(), (DateTime)appointment.ReferringDate);
            }

            if (appointment.ServiceSiteUid != Guid.Empty)
            {
                // The formal name is used when it is present, and the plain Name is the fallback.
                if (IsNotEmptyString(appointment.ServiceSite.FormalName))
                {
                    FormatElement(FieldNames.AppointmentSiteName.ToString(), appointment.ServiceSite.FormalName);
                }
                else FormatElement(FieldNames.AppointmentSiteName.ToString(), appointment.ServiceSite.Name);

                if (appointment.ServiceSite.Address != null)
                {
                    FormatAddress("AppointmentSite", appointment.ServiceSite.Address);
                }

                // Each non-empty phone is added here as "Type: number" followed by two spaces. For
                // example, Office 111 and Fax 222 give "Office: 111  Fax: 222" once the trailing
                // spaces are trimmed.
                StringBuilder phones = new StringBuilder();
                if (appointment.ServiceSite.Phone1 != null && appointment.ServiceSite.Phone1.PhoneNumber != null && appointment.ServiceSite.Phone1.PhoneNumber.Length > 0)
                {
                    FormatElement("AppointmentSite" + MakeValidXMLName(appointment.ServiceSite.Phone1.PhoneType) + "Phone", appointment.ServiceSite.Phone1.PhoneNumber);
                    // Only Phone1 is also written under the fixed name AppointmentSiteMainPhone.
                    // Two phones that share a type produce two elements with the same name.
                    FormatElement("AppointmentSiteMainPhone", appointment.ServiceSite.Phone1.PhoneNumber);
                    phones.Append(appointment.ServiceSite.Phone1.PhoneType + ": " + appointment.ServiceSite.Phone1.PhoneNumber + "  ");
                }

                if (appointment.ServiceSite.Phone2 != null && appointment.ServiceSite.Phone2.PhoneNumber != null && appointment.ServiceSite.Phone2.PhoneNumber.Length > 0)
                {
                    FormatElement("AppointmentSite" + MakeValidXMLName(appointment.ServiceSite.Phone2.PhoneType) + "Phone", appointment.ServiceSite.Phone2.PhoneNumber);
                    phones.Append(appointment.ServiceSite.Phone2.PhoneType + ": " + appointment.ServiceSite.Phone2.PhoneNumber + "  ");
                }

                if (appointment.ServiceSite.Phone3 != null && appointment.ServiceSite.Phone3.PhoneNumber != null && appointment.ServiceSite.Phone3.PhoneNumber.Length > 0)
                {
                    FormatElement("AppointmentSite" + MakeValidXMLName(appointment.ServiceSite.Phone3.PhoneType) + "Phone", appointment.ServiceSite.Phone3.PhoneNumber);
                    phones.Append(appointment.ServiceSite.Phone3.PhoneType + ": " + appointment.ServiceSite.Phone3.PhoneNumber + "  ");
                }

                if (appointment.ServiceSite.Phone4 != null && appointment.ServiceSite.Phone4.PhoneNumber != null && appointment.ServiceSite.Phone4.PhoneNumber.Length > 0)
                {
                    FormatElement("AppointmentSite" + MakeValidXMLName(appointment.ServiceSite.Phone4.PhoneType) + "Phone", appointment.ServiceSite.Phone4.PhoneNumber);
                    phones.Append(appointment.ServiceSite.Phone4.PhoneType + ": " + appointment.ServiceSite.Phone4.PhoneNumber + "  ");
                }

                // The combined element is written only when at least one phone had a number.
                if (phones.Length > 0)
                {
                    FormatElement("AppointmentSiteAllPhone", phones.ToString().Trim());
                }
            }

            if (!appointment.IsDBNullValue("AppointmentStartDate"))
            {
                FormatDateNode(FieldNames.AppointmentStartDate.ToString(), appointment.StartDateTime);
            }

            if (!appointment.IsDBNullValue("ExternalID"))
            {
                FormatElement(FieldNames.AppointmentExternalID.ToString(), appointment.ExternalID);
            }
        }

        /// <summary>
        /// Members are turned into element names through ToString, so renaming a member renames the
        /// XML element it produces. AppointmentSiteAddresses is not written by this source.
        /// </summary>
        public enum FieldNames { AppointmentStatus, AppointmentType, AppointmentAuthorizationCode, 
		AppointmentCheckinDate, AppointmentDischargeDate, AppointmentEndDate, AppointmentReason, 
		AppointmentReferringDate, AppointmentSiteName, AppointmentStartDate, AppointmentSiteAddresses,AppointmentExternalID }

        //------------------------------------------------------------------------------
        private Appointment appointment;
        /// <summary>
        /// Set only by the standalone Load overload and passed on unchanged to the nested case,
        /// provider and patient sources.
        /// </summary>
        private String fieldsRequested;
    }
}
