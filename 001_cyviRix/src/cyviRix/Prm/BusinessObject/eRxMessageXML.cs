using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// Pieces of the e-prescribing messages: addresses and phones in the XML form entities store them in
    /// (as Address and Phone read them), and the checks a new prescription's message must pass before it is sent.
    /// </summary>
    public partial class eRxMessageXML
    {
        /// <summary>An address as its owner column holds it: an Address element with one attribute per part given.</summary>
        public static string AddressToXml(string address1, string address2, string city, string state, string zip)
        {
            var element = new XElement(AddressBase.DatabaseMetaData.DbTableName);
            SetPart(element, AddressBase.DatabaseMetaData.Address1, address1);
            SetPart(element, AddressBase.DatabaseMetaData.Address2, address2);
            SetPart(element, AddressBase.DatabaseMetaData.City, city);
            SetPart(element, AddressBase.DatabaseMetaData.State, state);
            SetPart(element, AddressBase.DatabaseMetaData.Zip, zip);
            return element.HasAttributes ? element.ToString(SaveOptions.DisableFormatting) : null;
        }

        /// <summary>A phone as its owner column holds it: number, type name and type key.</summary>
        public static string PhoneToXml(string phoneNumber, string phoneType, Guid phoneTypeUid)
        {
            var element = new XElement(Phone.DatabaseMetaData.DbTableName);
            SetPart(element, Phone.DatabaseMetaData.PhoneNumber, phoneNumber);
            SetPart(element, Phone.DatabaseMetaData.PhoneType, phoneType);
            SetPart(element, Phone.DatabaseMetaData.PhoneTypeUid, phoneTypeUid == Guid.Empty ? null : phoneTypeUid.ToString());
            return element.HasAttributes ? element.ToString(SaveOptions.DisableFormatting) : null;
        }

        /// <summary>
        /// A new prescription's message needs its pharmacy (with an NCPDP id), its prescriber and its patient.
        /// On failure msg says what is missing and eRxStatusUid is the failed-validation status.
        /// </summary>
        public bool ValidateNewRX(XmlElement newRx, ref string eRxStatusUid, ref string msg)
        {
            string missing = null;
            XmlElement pharmacy = newRx == null ? null : newRx.SelectSingleNode("pharmacy") as XmlElement;
            if (newRx == null)
            {
                missing = "The prescription message is empty";
            }
            else if (pharmacy == null || string.IsNullOrEmpty(pharmacy.GetAttribute("NCPDPID")))
            {
                missing = "Pharmacy's NCPDP ID is required";
            }
            else if (newRx.SelectSingleNode("prescriber") == null)
            {
                missing = "Prescriber is required";
            }
            else if (newRx.SelectSingleNode("patient") == null)
            {
                missing = "Patient is required";
            }
            if (missing == null)
            {
                return true;
            }
            msg = missing;
            eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid.ToString();
            return false;
        }

        /// <summary>
        /// A social security number must have nine digits (dashes and spaces aside) and may not be all zeros.
        /// </summary>
        public bool ValidatePatientSSN(string ssn, ref string msg)
        {
            string digits = new string((ssn ?? "").Where(c => c != '-' && c != ' ').ToArray());
            if (digits.Length == 9 && digits.All(char.IsDigit) && digits != "000000000")
            {
                return true;
            }
            msg = "Patient's social security number is invalid";
            return false;
        }

        /// <summary>
        /// Records how a medication history (or benefits) download for the patient and provider ended, for the
        /// request given by its order number, dates and period; the database keeps it through its procedure.
        /// </summary>
        public static void UpdateeRxMedicationHistoryDownloadStatus(Neo.Core.ObjectContext objectContext, Guid patientUid, Guid providerUid, Guid eRxStatusUid,
            string orderNumber, DateTime orderDateTime, DateTime? requestDateFrom, DateTime? requestDateTo, bool successful, string response)
        {
            objectContext.DbDataStore.FetchDataSet("eRx_UpdateMedicationHistoryDownloadStatus", "@PatientUid", patientUid, "@ProviderUid", providerUid,
                "@eRxStatusUid", eRxStatusUid, "@OrderNumber", orderNumber, "@OrderDateTime", orderDateTime,
                "@RequestDateFrom", (object)requestDateFrom ?? DBNull.Value, "@RequestDateTo", (object)requestDateTo ?? DBNull.Value,
                "@Successful", successful, "@Response", response ?? string.Empty).Dispose();
        }

        /// <summary>Queues the patient's prescription benefit eligibility request for the provider, by the user, through the database's procedure.</summary>
        public static void RetrieveEligibility(Neo.Core.ObjectContext objectContext, Guid patientUid, Guid providerUid, Guid userUid)
        {
            objectContext.DbDataStore.FetchDataSet("eRx_RetrieveEligibility", "@PatientUid", patientUid, "@ProviderUid", providerUid, "@UserUid", userUid).Dispose();
        }

        private static void SetPart(XElement element, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.SetAttributeValue(name, value);
            }
        }
    }
}
