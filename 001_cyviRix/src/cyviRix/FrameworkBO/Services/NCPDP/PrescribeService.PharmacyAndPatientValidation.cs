/*
 * Checks a pharmacy record and a patient record against ePrescribing requirements and returns
 * readable error strings, where an empty list means the record passed. ValidatePVD_P2 works as a
 * chain of gates: the first pharmacy, master pharmacy, clearinghouse or capability problem ends
 * the check with a single message, and only after all of them pass are the identifier fields
 * checked together. ValidatePTT collects every patient problem it finds, except in the phone
 * section, which validates only the first usable phone. The pharmacy and controlled-drug flag
 * passed to ValidatePTT are used only to get the address line limit from SigAddressMax.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {
        /// <summary>
        /// Each gate reads one level deeper (pharmacy, master pharmacy, clearinghouse, service
        /// level), so their order matters: the null check has to come first, and the master
        /// pharmacy link has to be checked before its fields are read.
        /// </summary>
        public List<string> ValidatePVD_P2(ePrescribeType ePrescribeType, Prm.BusinessObject.ListPharmacy pharmacy, bool isControlledDrug)
        {
            if (null == pharmacy)
            {
                return new List<string>() { "Pharmacy is not valid" };
            }
            // Comparing with == true means only an explicit true blocks the pharmacy here.
            if (pharmacy.Inactive == true)
            {
                return new List<string>() { "Pharmacy inactive" };
            }

            if (pharmacy.MasterPharmacyUid == Guid.Empty)
            {
                return new List<string>() { "Pharmacy not configured for ePrescribing" };
            }

            if (pharmacy.MasterPharmacy.Inactive == true)
            {
                return new List<string>() { "Master Pharmacy inactive" };
            }

            if (pharmacy.MasterPharmacy.PharmacyClearinghouseUid == Guid.Empty)
            {
                return new List<string>() { "Pharmacy not configured for ePrescribing" };
            }

            // Only pharmacies whose master record points at the Surescripts clearinghouse pass.
            // Any other clearinghouse gets the same generic message as an unconfigured one.
            if (pharmacy.MasterPharmacy.PharmacyClearinghouseUid != Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid)
            {
                return new List<string>() { "Pharmacy not configured for ePrescribing" };
            }

            if (pharmacy.MasterPharmacy.PharmacyClearinghouse.Inactive == true)
            {
                return new List<string>() { "Pharmacy not configured for ePrescribing" };
            }


            // The nullable service level has to hold a value before the switch below reads
            // ServiceLevelCode as flags.
            if (pharmacy.MasterPharmacy.ServiceLevelCodeNull.HasValue == false)
            {
                return new List<string>() { "Pharmacy not configured for ePrescribing" };
            }

            // ServiceLevelCode is tested as bit flags, one per message type: NewRx 1, RefillRx 2,
            // ChangeRx 4, CancelRx 16. For example, code 5 (1 + 4) passes NewRx and ChangeRx, but
            // RefillRx fails because 5 & 2 is 0. Any other type falls to default and skips the
            // capability check.
            switch (ePrescribeType)
            {
                case ePrescribeType.NewRx:
                    if ((pharmacy.MasterPharmacy.ServiceLevelCode & 1) != 1)
                    {
                        return new List<string>() { "Pharmacy not configured for ePrescribing" };
                    }
                    break;
                case ePrescribeType.RefillRx:
                    if ((pharmacy.MasterPharmacy.ServiceLevelCode & 2) != 2)
                    {
                        return new List<string>() { "Pharmacy not configured for RefillRx" };
                    }
                    break;
                case ePrescribeType.ChangeRx:
                    if ((pharmacy.MasterPharmacy.ServiceLevelCode & 4) != 4)
                    {
                        return new List<string>() { "Pharmacy not configured for ChangeRx" };
                    }
                    break;
                case ePrescribeType.CancelRx:
                    if ((pharmacy.MasterPharmacy.ServiceLevelCode & 16) != 16)
                    {
                        return new List<string>() { "Pharmacy not configured for CancelRx" };
                    }
                    break;
                default:
                    break;
            }


            // The controlled-substance check runs only after the capability check passes, and only
            // blocks when the drug is controlled and the master pharmacy has the EPCS flag off.
            if (isControlledDrug == true && pharmacy.MasterPharmacy.IsEPCSPharmacy == false)
            {
                return new List<string>() { "Pharmacy does not accept electronic controlled substance prescriptions" };
            }

            // From here on, errors accumulate instead of returning, so one pharmacy can get both
            // an ID message and an NPI message.
            List<string> result = new List<string>();
            if (string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID))
            {
                result.Add("Pharmacy ID is not set");
            }
            // The 35-character limit is checked only when an ID is present, so a missing ID
            // reports only "not set". For example, a 36-character ID produces the "too long"
            // message.
            if (string.IsNullOrEmpty(pharmacy.MasterPharmacy.PharmacyID) == false && pharmacy.MasterPharmacy.PharmacyID.Length > 35)
            {
                result.Add("Pharmacy ID is too long (maximum length allowed for ePrescribing is 35 characters)");
            }
            if (string.IsNullOrEmpty(pharmacy.MasterPharmacy.NPI))
            {
                result.Add("Pharmacy NPI is not set");
            }


            // An empty list here means every gate and field check passed.
            return result;
        }

        /// <summary>
        /// A null patient returns one message. Otherwise every failed rule adds its own entry, so
        /// the caller sees all problems at once.
        /// </summary>
        public List<string> ValidatePTT(Prm.BusinessObject.Patient patient, Prm.BusinessObject.ListPharmacy pharmacy, Guid? visitUid, bool isControlledDrug)
        {
            if (null == patient)
            {
                return new List<string>() { "Patient is not valid" };
            }

            List<string> result = new List<string>();
            // Birthdate is tested with IsDBNullValue on the underlying row rather than through a
            // property, so a database null is what counts as missing.
            if (patient.Person.IsDBNullValue("Birthdate") == true)
            {
                result.Add("Patient's date of birth is required");
            }

            // Pairing ?.Trim() with IsNullOrEmpty treats null, empty and whitespace-only names as
            // missing.
            if (string.IsNullOrEmpty(patient.Person.FirstName?.Trim()))
            {
                result.Add("Patient's first name is required");
            }
            if (string.IsNullOrEmpty(patient.Person.LastName?.Trim()))
            {
                result.Add("Patient's last name is required");
            }

            //   ======= Start - Ensure valid data in the required fields
            if(string.IsNullOrEmpty(patient.Person.Prefix?.Trim()) == false && patient.Person.Prefix.Trim().Length > 10) 
            {
                result.Add("Patient's title is too long (maximum length allowed for ePrescribing is 10 characters)");
            }
            // Lengths are measured after trimming, so "  Anne  " counts as 4. Each length check
            // runs only when the value is present, so a missing name never gets both "required"
            // and "too long".
            if (string.IsNullOrEmpty(patient.Person.FirstName?.Trim()) == false && patient.Person.FirstName.Trim().Length > 35)
            {
                result.Add("Patient's first name is too long (maximum length allowed for ePrescribing is 35 characters)");
            }
            if (string.IsNullOrEmpty(patient.Person.MiddleName?.Trim()) == false && patient.Person.MiddleName.Trim().Length > 35)
            {
                result.Add("Patient's middle name is too long (maximum length allowed for ePrescribing is 35 characters)");
            }
            if (string.IsNullOrEmpty(patient.Person.LastName?.Trim()) == false && patient.Person.LastName.Trim().Length > 35)
            {
                result.Add("Patient's last name is too long (maximum length allowed for ePrescribing is 35 characters)");
            }
            if (string.IsNullOrEmpty(patient.Person.Suffix?.Trim()) == false && patient.Person.Suffix.Trim().Length > 10)
            {
                result.Add("Patient's suffix is too long (maximum length allowed for ePrescribing is 10 characters)");
            }


            // The three gender checks form a ladder: no gender at all, then gender without an ANSI
            // code, then a code whose length is not exactly 1. At most one of the three messages
            // is added.
            if ((patient.Person.Gender == null))
            {
                result.Add("Patient's current sex is required");
            }
            if ((patient.Person.Gender != null) && string.IsNullOrEmpty(patient.Person.Gender.SurescriptsANSICode))
            {
                result.Add("ANSI Code for Patient's current sex is required");
            }

            if ((patient.Person.Gender != null) && (string.IsNullOrEmpty(patient.Person.Gender.SurescriptsANSICode) == false) && patient.Person.Gender.SurescriptsANSICode.Length != 1)
            {
                result.Add("ANSI Code for Patient's current sex is too long (maximum length allowed for ePrescribing is 1 character)");
            }

            // The value returned by CompactWhitespaces is what gets matched and echoed in the
            // message. The pattern accepts "123-45-6789" or "123456789", but not "123-456789",
            // because the dashes must appear in both places or in neither.
            if (string.IsNullOrEmpty(patient.Person.SocialSecurityNumber?.Trim()) == false)
            {
                var strSSN = Prm.BusinessObject.SIGDetail.CompactWhitespaces(patient.Person.SocialSecurityNumber);
                if (!System.Text.RegularExpressions.Regex.IsMatch(strSSN, @"^((\d{3}-\d{2}-\d{4})|(\d{3}\d{2}\d{4}))$", System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace))
                {
                    result.Add($"Patient's social security number must be 9 digits if entered. Please correct or remove the social security number ({strSSN})");
                }
            }
            else
            {
                // ExternalID is checked only when no SSN is entered. Its length is measured on the
                // untrimmed value, unlike the names, so surrounding spaces count toward the 35.
                if(string.IsNullOrEmpty(patient.ExternalID?.Trim()) == false && patient.ExternalID.Length > 35)
                {
                    result.Add("Patient's ExternalID is too long (maximum length allowed for ePrescribing is 35 numeric characters)");
                }
            }


            // A null or empty address adds a single message and skips all the field checks in the
            // else branch.
            if (patient.Person.Address1 == null || patient.Person.Address1.IsEmpty)
            {
                result.Add("Patient's address is required");
            }
            else
            {
                if (string.IsNullOrEmpty(patient.Person.Address1.Address1?.Trim()))
                {
                    result.Add("Patient's address line1 is required");
                }
                if (string.IsNullOrEmpty(patient.Person.Address1.City?.Trim()))
                {
                    result.Add("Patient's city is required");
                }
                if (string.IsNullOrEmpty(patient.Person.Address1.State?.Trim()))
                {
                    result.Add("Patient's state is required");
                }
                if (string.IsNullOrEmpty(patient.Person.Address1.Zip?.Trim()))
                {
                    result.Add("Patient's zip is required");
                }
                // The zip is trimmed before the minimum-length check, so " 1234 " counts as 4 and
                // fails. It also reaches the zipValidate check below, which is a separate rule.
                if (string.IsNullOrEmpty(patient.Person.Address1.Zip?.Trim()) == false && patient.Person.Address1.Zip.Trim().Length < 5)
                {
                    result.Add("Patient's zip is less than 5 digits");
                }

                // The line limit comes from SigAddressMax, which depends on the pharmacy and
                // controlled-drug flag. When the check fails it is called a second time to build
                // the message.
                if (string.IsNullOrEmpty(patient.Person.Address1.Address1?.Trim()) == false && patient.Person.Address1.Address1.Trim().Length > this.SigAddressMax(pharmacy, isControlledDrug))
                {
                    result.Add($"Patient line1 of the primary address is too long (maximum length allowed for ePrescribing is {this.SigAddressMax(pharmacy, isControlledDrug)} characters)");
                }
                if (string.IsNullOrEmpty(patient.Person.Address1.Address2?.Trim()) == false && patient.Person.Address1.Address2.Trim().Length > this.SigAddressMax(pharmacy, isControlledDrug))
                {
                    result.Add($"Patient line2 of the primary address is too long (maximum length allowed for ePrescribing is {this.SigAddressMax(pharmacy, isControlledDrug)} characters)");
                }
                if (string.IsNullOrEmpty(patient.Person.Address1.City?.Trim()) == false && patient.Person.Address1.City.Trim().Length > 35)
                {
                    result.Add("Patient city name of the primary address is too long (maximum length allowed for ePrescribing is 35 characters)");
                }
                // The state limit is 9 characters, measured on the trimmed value.
                if (string.IsNullOrEmpty(patient.Person.Address1.State?.Trim()) == false && patient.Person.Address1.State.Trim().Length > 9)
                {
                    result.Add("Patient state of the primary address is too long (maximum length allowed for ePrescribing is 9 characters)");
                }
                // Whatever zipValidate returns false for is reported as too long, whatever the
                // cause.
                if (string.IsNullOrEmpty(patient.Person.Address1.Zip?.Trim()) == false && this.zipValidate(patient.Person.Address1.Zip) == false)
                {
                    result.Add("Patient zip of the primary address is too long (maximum length allowed for ePrescribing is 9 numeric characters)");
                }
            }

            // Phones are checked in order 1 to 4. The first one that is non-null, not empty and
            // has a non-blank number is validated, and the method returns right after it, so later
            // phones are never checked. Digits are counted after removing every non-digit: "(555)
            // 123-4567" gives 10 and passes, "555-1234" gives 7 and fails, and the valid range is
            // 10 to 18.
            if (patient.Person.Phone1 != null && patient.Person.Phone1.IsEmpty == false)
            {
                if (string.IsNullOrEmpty(patient.Person.Phone1.PhoneNumber?.Trim()) == false)
                {
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone1.PhoneNumber, @"[^0-9]", "").Length < 10)
                    {
                        result.Add("Patient phone #1 is invalid - " + patient.Person.Phone1.PhoneNumber);
                    }
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone1.PhoneNumber, @"[^0-9]", "").Length > 18)
                    {
                        result.Add("Patient phone #1 is too long - " + patient.Person.Phone1.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
                    }
                    return result;
                }
            }
            // Reached only when phone 1 is missing, empty or has a blank number.
            if (patient.Person.Phone2 != null && patient.Person.Phone2.IsEmpty == false)
            {
                if (string.IsNullOrEmpty(patient.Person.Phone2.PhoneNumber?.Trim()) == false)
                {
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone2.PhoneNumber, @"[^0-9]", "").Length < 10)
                    {
                        result.Add("Patient phone #2 is invalid - " + patient.Person.Phone2.PhoneNumber);
                    }
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone2.PhoneNumber, @"[^0-9]", "").Length > 18)
                    {
                        result.Add("Patient phone #2 is too long - " + patient.Person.Phone2.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
                    }
                    return result;
                }
            }
            if (patient.Person.Phone3 != null && patient.Person.Phone3.IsEmpty == false)
            {
                if (string.IsNullOrEmpty(patient.Person.Phone3.PhoneNumber?.Trim()) == false)
                {
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone3.PhoneNumber, @"[^0-9]", "").Length < 10)
                    {
                        result.Add("Patient phone #3 is invalid - " + patient.Person.Phone3.PhoneNumber);
                    }
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone3.PhoneNumber, @"[^0-9]", "").Length > 18)
                    {
                        result.Add("Patient phone #3 is too long - " + patient.Person.Phone3.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
                    }
                    return result;
                }
            }
            // Phone 4 has no early return because the method returns straight after this block
            // anyway.
            if (patient.Person.Phone4 != null && patient.Person.Phone4.IsEmpty == false)
            {
                if (string.IsNullOrEmpty(patient.Person.Phone4.PhoneNumber?.Trim()) == false)
                {
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone4.PhoneNumber, @"[^0-9]", "").Length < 10)
                    {
                        result.Add("Patient phone #4 is invalid - " + patient.Person.Phone4.PhoneNumber);
                    }
                    if (System.Text.RegularExpressions.Regex.Replace(patient.Person.Phone4.PhoneNumber, @"[^0-9]", "").Length > 18)
                    {
                        result.Add("Patient phone #4 is too long - " + patient.Person.Phone4.PhoneNumber + " (maximum length allowed for ePrescribing is 18 digits)");
                    }
                }
            }
            //   ======= End - Ensure valid data in the required fields

            return result;


        }




    }
}
