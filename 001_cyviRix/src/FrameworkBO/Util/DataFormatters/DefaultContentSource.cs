/*
 * Writes values that belong to the document rather than to a record: the generation time and, when
 * requested, practice details. LoadData fetches the first practice settings row and three product
 * parameters only when the requested fields include PracticeSettings. It also sets the base time
 * zone offsets from the practice's adjustment. One Load writes into the caller's writer; the other
 * prepares its own output wrapped in a Default element, which Save returns.
 */
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Xml;

namespace FrameworkBO.Util.DataFormatters
{
    public class DefaultContentSource : ContentSourceBase
    {
        /// <summary>
        /// The first row returned by LoadPracticeSettings; null when none exists or practice
        /// settings were not requested.
        /// </summary>
        private PracticeSettings practiceSettings;
        /// <summary>
        /// Product parameters for the patient portal URL, practice email and website; assigned only
        /// when PracticeSettings is requested.
        /// </summary>
        private IEntityObjectList<ListProductParameter> parmsList;
        public DefaultContentSource()
        {
        }
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inUid, string data, string fieldParameters)
        {
            this.writer = inWriter;
            this.Prefix = prefix;
            if (this.objectContext == null)
                this.objectContext = context;
            if (!LoadData(objectContext, inUid, fieldsRequestedDocument))
                return;
            FormatElements();
        }
        /// <summary>
        /// Passes the context straight to LoadData without storing it in objectContext.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inUid, string data, string fieldParameters)
        {
            if (!LoadData(context, inUid, fieldsRequestedDocument))
                return;
            InitializeOutput();
            writer.WriteStartElement("Default");
            FormatElements();
            writer.WriteEndElement();
        }
        public override string Save()
        {
            if (writer == null)
            {
                return "";
            }
            return TerminateOutput();
        }
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            return new List<Guid>();
        }
        /// <summary>
        /// Returns true whether or not anything was fetched, so Load always goes on to format.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inUid, string fields)
        {
            if (NeedsField(fields, "PracticeSettings"))
            {
                PracticeSettingsFactory factory = new PracticeSettingsFactory(context);
                IEntityObjectList<PracticeSettings> practiceSettingsList = factory.FetchEntityList("LoadPracticeSettings", new object[] { });
                if (practiceSettingsList != null && practiceSettingsList.Count > 0)
                {
                    practiceSettings = practiceSettingsList[0];
                    // For example, InTimeZoneAdj -5 with daylight saving observed gives a normal
                    // offset of -5 and a daylight offset of -4. Without daylight saving, both
                    // offsets are -5.
                    normalHoursOffset = practiceSettings.InTimeZoneAdj;
                    if (practiceSettings.ObserveDaylightSavings)
                    {
                        daylightSavingsHoursOffset = practiceSettings.InTimeZoneAdj + 1;
                    }
                    else
                    {
                        daylightSavingsHoursOffset = practiceSettings.InTimeZoneAdj;
                    }
                }
                FetchSpecification parmsSpecification = new FetchSpecification(typeof(ListProductParameter));
                // A single query ORs the three parameter uids together.
                parmsSpecification.Qualifier = Qualifier.Format("ProductParameterUid = {0} OR ProductParameterUid = {1} OR ProductParameterUid = {2}", new object[] { SystemGuid.ProductParameter_PatientPortalURL, SystemGuid.ProductParameter_Practice_Email, SystemGuid.ProductParameter_Practice_Website });
                ListProductParameterFactory parmsFactory = new ListProductParameterFactory(context);
                parmsList = parmsFactory.Find(parmsSpecification);
            }
            return true;
        }
        protected void FormatElements()
        {
            // Always written, using the local time when formatting runs.
            FormatDateNode(FieldNames.DocumentGeneratedDate.ToString(), DateTime.Now);
            FormatPracticeInformation();
        }
        private void FormatPracticeInformation()
        {
            if (NeedsField(null, "PracticeSettings") && practiceSettings != null)
            {
                FormatElement(FieldNames.PracticeSettingsName.ToString(), practiceSettings.Name);
                if (practiceSettings.MainAddress != null)
                {
                    FormatAddress("PracticeSettingsMain", practiceSettings.MainAddress);
                }
                if (practiceSettings.BillingAddress != null)
                {
                    FormatAddress("PracticeSettingsBilling", practiceSettings.BillingAddress);
                }
                // Only a non-empty main phone is written. It appears inside PracticeSettingsPhones
                // twice: once under a name built from its phone type turned into a valid XML name,
                // and once as PracticeSettingsMainPhone.
                if (practiceSettings.MainPhone != null && practiceSettings.MainPhone.PhoneNumber != null && practiceSettings.MainPhone.PhoneNumber.Length > 0)
                {
                    writer.WriteStartElement(FieldNames.PracticeSettingsPhones.ToString());
                    FormatElement($"PracticeSettings{MakeValidXMLName(practiceSettings.MainPhone.PhoneType)}Phone", practiceSettings.MainPhone.PhoneNumber);
                    FormatElement("PracticeSettingsMainPhone", practiceSettings.MainPhone.PhoneNumber);
                    writer.WriteEndElement();
                }
                // Each known parameter with a non-empty string value is written under its
                // FieldNames name; empty ones are skipped.
                foreach (ListProductParameter parameter in parmsList)
                {
                    if (parameter.ProductParameterUid == SystemGuid.ProductParameter_PatientPortalURL && !string.IsNullOrEmpty(parameter.StringValue))
                    {
                        FormatElement(FieldNames.PracticeSettingsPatientPortalURL.ToString(), parameter.StringValue);
                    }
                    else if (parameter.ProductParameterUid == SystemGuid.ProductParameter_Practice_Email && !string.IsNullOrEmpty(parameter.StringValue))
                    {
                        FormatElement(FieldNames.PracticeSettingsEmail.ToString(), parameter.StringValue);
                    }
                    else if (parameter.ProductParameterUid == SystemGuid.ProductParameter_Practice_Website && !string.IsNullOrEmpty(parameter.StringValue))
                    {
                        FormatElement(FieldNames.PracticeSettingsWebsite.ToString(), parameter.StringValue);
                    }
                }
            }
        }
        /// <summary>
        /// Member names become output element names through ToString, so renaming a member changes
        /// the XML produced.
        /// </summary>
        public enum FieldNames
        {
            DocumentGeneratedDate,
            PracticeSettingsName,
            PracticeSettingsMainAddresses,
            PracticeSettingsBillingAddresses,
            PracticeSettingsPhones,
            PracticeSettingsEmail,
            PracticeSettingsWebsite,
            PracticeSettingsPatientPortalURL
        }
    }
}
