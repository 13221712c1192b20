/*
 * Picks one phone number out of the four numbered slots of an IHaveFourPhones, by phone type, SMS
 * flag or presence. Each method scans slot 1 to slot 4 and returns the first match, so slot order
 * is the priority order. The four Guid fields are the type ids that the PhoneTypeN values are
 * compared against.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;

namespace FrameworkBO.Server.InteliChart.Extensions
{
    public static class IHaveFourPhones_Extension
    {
        /// <summary>
        /// Phone-type ids. A slot counts as a given type only when its PhoneTypeN equals one of
        /// these exactly.
        /// </summary>
        public static readonly Guid Home = new Guid("07044F79-126C-4BF5-8A91-5AB4B36AC99A");
        public static readonly Guid Office = new Guid("EBB01F3D-6431-4D3D-9F51-62D8EFA6AE66");
        public static readonly Guid Work = new Guid("01443A53-7345-4327-A43E-9CC7CF82C98C");
        public static readonly Guid Fax = new Guid("48AF7137-1791-48E4-B338-3DD0A7419073");

        /// <summary>
        /// Skips slots whose number is null or whose type is Fax, so any other type qualifies.
        /// Returns null when all four slots are skipped.
        /// </summary>
        public static string GetPhoneFirstNonFax(this IHaveFourPhones fourPhones)
        {
            if (fourPhones.PhoneNumber1 != null && fourPhones.PhoneType1 != Fax) return fourPhones.PhoneNumber1;
            if (fourPhones.PhoneNumber2 != null && fourPhones.PhoneType2 != Fax) return fourPhones.PhoneNumber2;
            if (fourPhones.PhoneNumber3 != null && fourPhones.PhoneType3 != Fax) return fourPhones.PhoneNumber3;
            if (fourPhones.PhoneNumber4 != null && fourPhones.PhoneType4 != Fax) return fourPhones.PhoneNumber4;
            return null;
        }
        /// <summary>
        /// Office and Work both count. The first slot with either type wins even if its number is
        /// null, and later slots are then not tried.
        /// </summary>
        public static string GetPhoneOffice(this IHaveFourPhones fourPhones)
        {
            if (fourPhones.PhoneType1 == Office || fourPhones.PhoneType1 == Work) return fourPhones.PhoneNumber1;
            if (fourPhones.PhoneType2 == Office || fourPhones.PhoneType2 == Work) return fourPhones.PhoneNumber2;
            if (fourPhones.PhoneType3 == Office || fourPhones.PhoneType3 == Work) return fourPhones.PhoneNumber3;
            if (fourPhones.PhoneType4 == Office || fourPhones.PhoneType4 == Work) return fourPhones.PhoneNumber4;
            return null;
        }
        public static string GetPhoneFax(this IHaveFourPhones fourPhones)
        {
            if (fourPhones.PhoneType1 == Fax) return fourPhones.PhoneNumber1;
            if (fourPhones.PhoneType2 == Fax) return fourPhones.PhoneNumber2;
            if (fourPhones.PhoneType3 == Fax) return fourPhones.PhoneNumber3;
            if (fourPhones.PhoneType4 == Fax) return fourPhones.PhoneNumber4;
            return null;
        }
        /// <summary>
        /// Returns the first non-null number regardless of type. For example, slots null, "555",
        /// null, "777" give "555".
        /// </summary>
        public static string GetPhoneFirst(this IHaveFourPhones fourPhones)
            => fourPhones.PhoneNumber1 ?? fourPhones.PhoneNumber2 ?? fourPhones.PhoneNumber3 ?? fourPhones.PhoneNumber4;

        /// <summary>
        /// Falls back to GetPhoneFirst when no slot has the Home type, so the result can then be a
        /// number of any type, fax included.
        /// </summary>
        public static string GetPhoneHome(this IHaveFourPhones fourPhones)
        {
            if (fourPhones.PhoneType1 == Home) return fourPhones.PhoneNumber1;
            if (fourPhones.PhoneType2 == Home) return fourPhones.PhoneNumber2;
            if (fourPhones.PhoneType3 == Home) return fourPhones.PhoneNumber3;
            if (fourPhones.PhoneType4 == Home) return fourPhones.PhoneNumber4;
            return fourPhones.GetPhoneFirst();
        }

        /// <summary>
        /// Reads only the SMS flags. The first enabled slot's number is returned as it is, even
        /// when null, and the phone type is ignored.
        /// </summary>
        public static string GetPhoneSms(this IHaveFourPhones fourpPhones)
        {
            if (fourpPhones.Phone1SMSEnabled)
            {
                return fourpPhones.PhoneNumber1;
            }
            if (fourpPhones.Phone2SMSEnabled)
            {
                return fourpPhones.PhoneNumber2;
            }
            if (fourpPhones.Phone3SMSEnabled)
            {
                return fourpPhones.PhoneNumber3;
            }
            if (fourpPhones.Phone4SMSEnabled)
            {
                return fourpPhones.PhoneNumber4;
            }
            return null;
        }
    }
}
