/*
 * Checks whether a pharmacy, a patient and a medication SIG can go into an ePrescribing message,
 * and returns a list of readable error messages for each, where an empty list means the input
 * passed. The pharmacy check stops at the first configuration problem and returns one message, and
 * only gathers several messages in its final ID checks. The patient and SIG checks, once past
 * their null guards, gather every problem they find. The three methods share no state and can be
 * called in any order. Many checks cap string lengths at the sizes allowed for ePrescribing
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Neo;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        /// <summary>
        /// Validates the pharmacy for the given message type. The guards are ordered so that each
        /// one vouches for what the next one reads: the master pharmacy UID is checked before
        /// MasterPharmacy is used, the clearinghouse UID before PharmacyClearinghouse, and the
        /// nullable service level before its bits are tested.
        /// </summary>
        private static List<string> ValidatePVD_P2(ePrescribeType ePrescribeType, ListPharmacy pharmacy, bool isControlledDrug)
        {
            if (pharmacy == null)
                return new List<string> { "Pharmacy is not valid" };

            if (pharmacy.Inactive)
                return new List<string> { "Pharmacy inactive" };

            // An empty master UID means there is no master record, so this check must come before
            // the MasterPharmacy lookups that follow.
            if (pharmacy.MasterPharmacyUid == Guid.Empty)
                return new List<string> { "Pharmacy not configured for ePrescribing" };

            if (pharmacy.MasterPharmacy.Inactive)
                return new List<string> { "Master Pharmacy inactive" };

            if (pharmacy.MasterPharmacy.PharmacyClearinghouseUid == Guid.Empty)
                return new List<string> { "Pharmacy not configured for ePrescribing" };

            // Only the SureScripts clearinghouse, identified by its SystemGuid constant, is
            // accepted. Any other configured clearinghouse gets the same generic message.
            if (pharmacy.MasterPharmacy.PharmacyClearinghouseUid != SystemGuid.PharmacyClearinghouseSureScriptsUid)
                return new List<string> { "Pharmacy not configured for ePrescribing" };

            if (pharmacy.MasterPharmacy.PharmacyClearinghouse.Inactive)
                return new List<string> { "Pharmacy not configured for ePrescribing" };

            // ServiceLevelCode is only read after this confirms that the nullable form has a
            // value.
            if (!pharmacy.MasterPharmacy.ServiceLevelCodeNull.HasValue)
                return new List<string> { "Pharmacy not configured for ePrescribing" };

            // ServiceLevelCode is a bitmask with one bit per transaction type. For example, a code
            // of 7 (1|2|4) passes NewRx, RefillRx and ChangeRx, but fails CancelRx because 16 & 7
            // is 0. Message types not listed here skip the service-level test.
            switch (ePrescribeType)
            {
                case ePrescribeType.NewRx:
                    if ((1 & pharmacy.MasterPharmacy.ServiceLevelCode) != 1)
                        return new List<string> { "Pharmacy not configured for ePrescribing" };
                    break;
                case ePrescribeType.RefillRx:
                    if ((2 & pharmacy.MasterPharmacy.ServiceLevelCode) != 2)
                        return new List<string> { "Pharmacy not configured for RefillRx" };
                    break;
                case ePrescribeType.ChangeRx:
                    if ((4 & pharmacy.MasterPharmacy.ServiceLevelCode) != 4)
                        return new List<string> { "Pharmacy not configured for ChangeRx" };
                    break;
                case ePrescribeType.CancelRx:
                    if ((16 & pharmacy.MasterPharmacy.ServiceLevelCode) != 16)
                        return new List<string> { "Pharmacy not configured for CancelRx" };
                    break;
            }

            // This runs after the service-level test, so a pharmacy that lacks the required bit
            // reports that problem first, even for a controlled drug.
            if (isControlledDrug)
                if (!pharmacy.MasterPharmacy.IsEPCSPharmacy)
                    return new List<string> { "Pharmacy does not accept electronic controlled substance prescriptions" };

            var lstErrorMsgs = new List<string>();

            // These two ID checks exclude each other, so a missing ID and an overlong ID never
            // both appear. An ID of 36 characters or more fails the limit.
            if (string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID))
                lstErrorMsgs.Add("Pharmacy ID is not set");
            if (!string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID) && pharmacy.MasterPharmacy.PharmacyID.Length > 35)
                lstErrorMsgs.Add("Pharmacy ID is too long (maximum length allowed for ePrescribing is 35 characters)");

            return lstErrorMsgs;
        }

        /// <summary>
        /// Validates the patient's demographics. A null patient returns one message. Otherwise
        /// every failing rule adds its own message. Person is used without a null check.
        /// </summary>
        private static List<string> ValidatePTT(Patient patient)
        {
            if (patient == null)
                return new List<string> { "Patient is not valid" };

            var lstErrorMsgs = new List<string>();

            // The birthdate is tested on the underlying field by name rather than through a typed
            // property.
            if (patient.Person.IsDBNullValue("Birthdate"))
                lstErrorMsgs.Add("Patient's date of birth is required");

            if (string.IsNullOrEmpty(patient.Person.FirstName))
                lstErrorMsgs.Add("Patient's first name is required");

            if (string.IsNullOrEmpty(patient.Person.LastName))
                lstErrorMsgs.Add("Patient's last name is required");

            // Length limits apply only to non-empty values, so blank optional parts such as the
            // prefix or suffix pass. A missing first or last name is already reported above, so
            // each field produces at most one message.
            if (!string.IsNullOrEmpty(patient.Person.Prefix) && patient.Person.Prefix.Length > 10)
                lstErrorMsgs.Add("Patient's title is too long (maximum length allowed for ePrescribing is 10 characters)");
            if (!string.IsNullOrEmpty(patient.Person.FirstName) && patient.Person.FirstName.Length > 35)
                lstErrorMsgs.Add("Patient's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
            if (!string.IsNullOrEmpty(patient.Person.MiddleName) && patient.Person.MiddleName.Length > 35)
                lstErrorMsgs.Add("Patient's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
            if (!string.IsNullOrEmpty(patient.Person.LastName) && patient.Person.LastName.Length > 35)
                lstErrorMsgs.Add("Patient's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
            if (!string.IsNullOrEmpty(patient.Person.Suffix) && patient.Person.Suffix.Length > 10)
                lstErrorMsgs.Add("Patient's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");

            // The ANSI gender code must be present and exactly one character long. The second test
            // only runs when the first would pass, so at most one gender message is added.
            if (patient.Person.Gender == null || string.IsNullOrEmpty(patient.Person.Gender.ANSICode))
                lstErrorMsgs.Add("Patient's ANSI gender code is required");
            if (patient.Person.Gender != null && !string.IsNullOrEmpty(patient.Person.Gender.ANSICode) && patient.Person.Gender.ANSICode.Length != 1)
                lstErrorMsgs.Add("Patient's ANSI gender code is too long (maximum length allowed for ePrescribing is 1 character)");

            // A Social Security number is optional, but if entered it must be either ddd-dd-dddd
            // or nine plain digits. For example, "123-45-6789" and "123456789" match, while "123
            // 45 6789" and "12-345-6789" do not.
            if (!string.IsNullOrEmpty(patient.Person.SocialSecurityNumber))
            {
                if (!Regex.IsMatch(patient.Person.SocialSecurityNumber, @"^((\d{3}-\d{2}-\d{4})|(\d{3}\d{2}\d{4}))$", RegexOptions.IgnorePatternWhitespace))
                {
                    lstErrorMsgs.Add("Patient's social security number must be 9 digits if entered. Please correct or remove the social security number");
                }
            }
            else
            {
                // ExternalID length is only checked when no Social Security number is present.
                if (!string.IsNullOrEmpty(patient.ExternalID) && patient.ExternalID.Length > 35)
                    lstErrorMsgs.Add("Patient's ExternalID is too long (maximum length allowed for ePrescribing is 35 numeric characters)");

            }

            // A missing or empty address produces a single message, and the checks for each field
            // are skipped.
            if (patient.Person.Address1 == null || patient.Person.Address1.IsEmpty)
            {
                lstErrorMsgs.Add("Patient's address is required");
            }
            else
            {
                if (string.IsNullOrEmpty(patient.Person.Address1.Address1))
                    lstErrorMsgs.Add("Patient's address line1 is required");
                if (string.IsNullOrEmpty(patient.Person.Address1.City))
                    lstErrorMsgs.Add("Patient's city is required");
                if (string.IsNullOrEmpty(patient.Person.Address1.State))
                    lstErrorMsgs.Add("Patient's state is required");
                if (string.IsNullOrEmpty(patient.Person.Address1.Zip))
                    lstErrorMsgs.Add("Patient's zip is required");
                // The minimum length counts the raw string, hyphens included.
                if (!string.IsNullOrEmpty(patient.Person.Address1.Zip) && patient.Person.Address1.Zip.Length < 5)
                    lstErrorMsgs.Add("Patient's zip is less than 5 digits");

                if (!string.IsNullOrEmpty(patient.Person.Address1.Address1) && patient.Person.Address1.Address1.Length > 35)
                    lstErrorMsgs.Add("Patient line1 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
                if (!string.IsNullOrEmpty(patient.Person.Address1.Address2) && patient.Person.Address1.Address2.Length > 35)
                    lstErrorMsgs.Add("Patient line2 of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
                if (!string.IsNullOrEmpty(patient.Person.Address1.City) && patient.Person.Address1.City.Length > 35)
                    lstErrorMsgs.Add("Patient city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
                if (!string.IsNullOrEmpty(patient.Person.Address1.State) && patient.Person.Address1.State.Length > 9)
                    lstErrorMsgs.Add("Patient state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
                // The maximum length is counted after hyphens are removed. For example,
                // "12345-6789" becomes "123456789", which is 9 characters and passes.
                if (!string.IsNullOrEmpty(patient.Person.Address1.Zip) && patient.Person.Address1.Zip.Replace("-", "").Length > 9)
                    lstErrorMsgs.Add("Patient zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
            }

            // Only the first populated phone among Phone1 to Phone4 is validated. Later numbers
            // are ignored even if they are malformed. Length counts only digits and X/x after all
            // other characters are stripped. For example, "(555) 123-4567 x12" becomes
            // "5551234567x12", which is 13 characters.
            if (patient.Person.Phone1 != null && !patient.Person.Phone1.IsEmpty && !string.IsNullOrEmpty(patient.Person.Phone1.PhoneNumber))
            {
                // A number with no digits and no X at all, such as "N/A", reduces to an empty
                // string and is reported as invalid.
                if (Regex.Replace(patient.Person.Phone1.PhoneNumber, "[^0-9Xx]", "").Length < 1)
                {
                    lstErrorMsgs.Add("Patient phone #1 is invalid - " + patient.Person.Phone1.PhoneNumber);
                }
                else if (Regex.Replace(patient.Person.Phone1.PhoneNumber, "[^0-9Xx]", "").Length > 25)
                {
                    lstErrorMsgs.Add("Patient phone #1 is too long - " + patient.Person.Phone1.PhoneNumber + " (maximum length allowed for ePrescribing is 25 characters)");
                }
            }
            else if (patient.Person.Phone2 != null && !patient.Person.Phone2.IsEmpty && !string.IsNullOrEmpty(patient.Person.Phone2.PhoneNumber))
            {
                if (Regex.Replace(patient.Person.Phone2.PhoneNumber, "[^0-9Xx]", "").Length < 1)
                {
                    lstErrorMsgs.Add("Patient phone #2 is invalid - " + patient.Person.Phone2.PhoneNumber);
                }
                else if (Regex.Replace(patient.Person.Phone2.PhoneNumber, "[^0-9Xx]", "").Length > 25)
                {
                    lstErrorMsgs.Add("Patient phone #2 is too long - " + patient.Person.Phone2.PhoneNumber + " (maximum length allowed for ePrescribing is 25 characters)");
                }
            }
            else if (patient.Person.Phone3 != null && !patient.Person.Phone3.IsEmpty && !string.IsNullOrEmpty(patient.Person.Phone3.PhoneNumber))
            {
                if (Regex.Replace(patient.Person.Phone3.PhoneNumber, "[^0-9Xx]", "").Length < 1)
                {
                    lstErrorMsgs.Add("Patient phone #3 is invalid - " + patient.Person.Phone3.PhoneNumber);
                }
                else if (Regex.Replace(patient.Person.Phone3.PhoneNumber, "[^0-9Xx]", "").Length > 25)
                {
                    lstErrorMsgs.Add("Patient phone #3 is too long - " + patient.Person.Phone3.PhoneNumber + " (maximum length allowed for ePrescribing is 25 characters)");
                }
            }
            else if (patient.Person.Phone4 != null && !patient.Person.Phone4.IsEmpty && !string.IsNullOrEmpty(patient.Person.Phone4.PhoneNumber))
            {
                if (Regex.Replace(patient.Person.Phone4.PhoneNumber, "[^0-9Xx]", "").Length < 1)
                {
                    lstErrorMsgs.Add("Patient phone #4 is invalid - " + patient.Person.Phone4.PhoneNumber);
                }
                else if (Regex.Replace(patient.Person.Phone4.PhoneNumber, "[^0-9Xx]", "").Length > 25)
                {
                    lstErrorMsgs.Add("Patient phone #4 is too long - " + patient.Person.Phone4.PhoneNumber + " (maximum length allowed for ePrescribing is 25 characters)");
                }
            }

            return lstErrorMsgs;
        }

        /// <summary>
        /// Validates a medication SIG for ePrescribing. A null SIG or one with no detail rows
        /// returns a single message. Otherwise every failing rule is gathered, and most
        /// detail-level rules read only the first detail row.
        /// </summary>
        internal static List<string> ValidateDRU(MedicationSIG medicationSIG)
        {
            if (medicationSIG == null)
                return new List<string> { "SIG is not valid" };

            if (medicationSIG.SIGDetailMedicationSIG.Count == 0)
                return new List<string> { "SIG Detail is not valid" };

            var lstErrorMsgs = new List<string>();

            // Only the first detail row is validated. Having more than one row is reported
            // separately below as a compound drug.
            SIGDetail sigDetail = medicationSIG.SIGDetailMedicationSIG[0];

            // An empty schedule is treated as an unknown drug class. It also matches no case in
            // the schedule switch below, so no refill rule is applied to it.
            if (string.IsNullOrEmpty(medicationSIG.ScheduleEPCS))
                lstErrorMsgs.Add("Unknown drug class CANNOT be ePrescribed");

            // Supply items are exempt from the NDC requirement.
            if (string.IsNullOrEmpty(medicationSIG.NDC) && !medicationSIG.IsSupply)
                lstErrorMsgs.Add("NDC Required for non-supply ePrescibe");
            // Several detail rows means a compound or complex drug, which is rejected even when
            // the first row is valid.
            if (medicationSIG.SIGDetailMedicationSIG.Count > 1)
                lstErrorMsgs.Add("Compound/Complex drug CANNOT be ePrescribed");

            if (sigDetail.IsUserDefinedDrug)
                lstErrorMsgs.Add("User defined drug CANNOT be ePrescribed");
            // The name limit is 105 characters, and it is tested only when the underlying field is
            // not null.
            if (!medicationSIG.IsDBNullValue("Name") && medicationSIG.Name.Length > 105)
                lstErrorMsgs.Add("Medication can not be ePrescribed because drug name is too long");


            // A quantity fails when it is null or when the shared isQuantityNumeric helper rejects
            // its trimmed text.
            if (sigDetail.IsDBNullValue("Quantity") || !RelVisitMedication.isQuantityNumeric(sigDetail.QuantityTrim, false))
                lstErrorMsgs.Add("Prescription quantity not valid for ePrescribing");
            if (!sigDetail.IsDBNullValue("Comment") && sigDetail.Comment.Length > 210)
                lstErrorMsgs.Add("Prescription CANNOT be ePrescribed because the comment is too long");

            // Directions have a 140-character limit. This check and the two emptiness checks below
            // all read the first row's DirectionEPrescribe, so empty directions add two messages.
            if (sigDetail.DirectionEPrescribe.Length > 140)
                lstErrorMsgs.Add("Medication CANNOT be ePrescribed because drug direction is too long");
            if (string.IsNullOrEmpty(sigDetail.DirectionEPrescribe))
                lstErrorMsgs.Add("Medication CANNOT be ePrescribed because drug direction is empty");

            if (string.IsNullOrEmpty(medicationSIG.SIGDetailMedicationSIG[0].DirectionEPrescribe))
                lstErrorMsgs.Add("SIG Patient Directions can not be blank");

            if (!string.IsNullOrEmpty(medicationSIG.AuthorCode) && medicationSIG.AuthorCode.Length > 35)
                lstErrorMsgs.Add("Prescription authorization code is too long (maximum length allowed for ePrescribing is 35 characters)");

            // The unit of measure counts as unspecified when it has no UID or when its NCIt code
            // is blank. The wording then depends on PotencyUnitCode: "C38046" gets the plain
            // message, and any other code names its FDB description as the default.
            if (medicationSIG.SIGQuantityUnitOfMeasureUid == Guid.Empty || string.IsNullOrEmpty(medicationSIG.SIGQuantityUnitOfMeasure.NCItCode))
            {
                if (medicationSIG.PotencyUnitCode == "C38046")
                    lstErrorMsgs.Add("Medication Unit of Measure is unspecified");
                else
                    lstErrorMsgs.Add("Medication Unit of Measure is unspecified - using FDB default of " + medicationSIG.PotencyUnitCodeDescription + " ");
            }

            // Controlled drugs also need a start date on the first detail row.
            if (medicationSIG.IsControlledDrug)
            {
                if (!medicationSIG.SIGDetailMedicationSIG[0].ItemStartDate.HasValue)
                    lstErrorMsgs.Add("Medication Start Date required for EPCS");
            }

            // Refill rules depend on the schedule. Schedule "1" is always rejected. Schedule "2"
            // passes only when refills are explicitly set to 0. Schedules "3" to "5" allow 0 to 5
            // refills, so 5 passes and 6 fails. A null refill count fails for schedules 2 to 5.
            // Any other schedule value adds nothing here.
            switch (medicationSIG.ScheduleEPCS)
            {
                case "1":
                    lstErrorMsgs.Add("Schedule I drugs can not be ePrescribed");
                    break;
                case "2":
                    if (!medicationSIG.RefillQuantityNull.HasValue || medicationSIG.RefillQuantity > 0)
                        lstErrorMsgs.Add("Refills not allowed on Schedule II drugs");
                    break;
                case "3":
                    if (!medicationSIG.RefillQuantityNull.HasValue || medicationSIG.RefillQuantity > 5)
                        lstErrorMsgs.Add("Maximum refills of 5 exceeded for Schedule III drug (6 total dispenses)");
                    break;
                case "4":
                    if (!medicationSIG.RefillQuantityNull.HasValue || medicationSIG.RefillQuantity > 5)
                        lstErrorMsgs.Add("Maximum refills of 5 exceeded for Schedule IV drug (6 total dispenses)");
                    break;
                case "5":
                    if (!medicationSIG.RefillQuantityNull.HasValue || medicationSIG.RefillQuantity > 5)
                        lstErrorMsgs.Add("Maximum refills of 5 exceeded for Schedule V drug (6 total dispenses)");
                    break;
            }

            // An empty list means the SIG passed every check.
            return lstErrorMsgs;
        }

    }
}
