using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;
using Neo.Core;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FrameworkBO.Server.Util
{
    public static class PhoneUtils
    {
        /// <summary>
        /// Format as (xxx)xxx-xxxx everywhere that PhoneNumber1 appears.
        /// </summary>
        /// <param name="objects"></param>
        public static void FormatPhones(JArray objects)
        {
            // Every item must be a JObject, or the cast in the loop throws.
            foreach (JObject obj in objects)
            {
                string newPhoneNumber = FormatAsPhone(obj["PhoneNumber1"]?.ToString());

                // Only a null or missing PhoneNumber1 is left unchanged. Any other value is
                // overwritten by the formatted text.
                if (newPhoneNumber != null)
                {
                    obj["PhoneNumber1"] = newPhoneNumber;
                }
            }
        }

        public static string FormatAsPhone(string phone)
        {
            // Define the regex pattern for the correct phone format
            string correctFormat = @"^(([0-9]{3}-[0-9]{4})|((\([0-9]{3}\)[0-9]{3}-[0-9]{4})( x[0-9]{1,7})?))$";

            // Check if the phone number is already in the correct format
            if (string.IsNullOrEmpty(phone) || Regex.IsMatch(phone, correctFormat))
            {
                // Null, empty and already formatted input are returned as is.
                return phone;
            }

            // Extract digits from the phone number
            StringBuilder phoneBuilder = new StringBuilder(new string(phone.Where(char.IsDigit).ToArray()));

            // Check for different phone number formats and modify accordingly
            if (phoneBuilder.Length == 7)
            {
                phoneBuilder.Insert(3, '-');
            }
            else if (phoneBuilder.Length >= 10)
            {
                // Check for phone number with extension
                if (phoneBuilder.Length > 10)
                {
                    // The extension is marked first, at index 10, so the later inserts at 6 and 3
                    // do not shift it. For "555123456789", the result is "(555)123-4567 x89".
                    phoneBuilder.Insert(10, " x");
                }

                // Format the phone number
                phoneBuilder.Insert(6, '-');
                phoneBuilder.Insert(3, ')');
                phoneBuilder.Insert(0, '(');
            }

            // Return the formatted phone number
            return phoneBuilder.ToString();
        }
        /// <summary>
        /// Extension-method form of FormatAsPhone.
        /// </summary>
        public static string FormatAsPhoneNumber(this string phone) 
        {
            return FormatAsPhone(phone);
        }

        public static Phone MapToPhone(IEntityObject entityObject, FcPhoneDto itemDto, string name)
        {
            // Unlike MapToAddress, a non-null DTO always yields a Phone, even when every field is
            // empty.
            if (itemDto == null) return null;
            var phone = new Phone(entityObject, name);
            phone.PhoneNumber = itemDto.PhoneNumber;
            phone.PhoneType = itemDto.PhoneType;
            phone.PhoneTypeUid = itemDto.PhoneTypeUid;
            return phone;
        }

    }
}
