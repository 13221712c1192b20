/*
 * Turns raw address, phone and fax strings, which may hold XML fragments, or an Address business
 * object into an AddressDefinitionDto. The string overload parses each XML input with LoadXml,
 * reads fixed XPath nodes and passes phone and fax text through PhoneFilter. Input that cannot be
 * parsed leaves its fields empty instead of throwing.
 */
using System.Text.RegularExpressions;
using System.Xml;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    public static class AddressCreator
    {
        public static AddressDefinitionDto CreateAddress(string address, string email = null, string phone = null,
            string fax = null)
        {
            var result = new AddressDefinitionDto();
            // Null is returned only when all four inputs are null; any one of them, even an empty
            // string, yields a DTO.
            if (address == null && email == null && phone == null && fax == null)
            {
                return null;
            }

            // Email is kept as given and never parsed; a null or malformed address document makes
            // every address field below null.
            var addressXml = LoadXml(address);
            var phoneXml = LoadXml(phone);
            var faxXml = LoadXml(fax);
            result.AddressLine1 = addressXml?.SelectSingleNode(@"//Address/Address1")?.InnerText;
            result.AddressLine2 = addressXml?.SelectSingleNode(@"//Address/Address2")?.InnerText;
            result.City = addressXml?.SelectSingleNode(@"//Address/City")?.InnerText;
            result.State = addressXml?.SelectSingleNode(@"//Address/State")?.InnerText;
            result.PostalCode = addressXml?.SelectSingleNode(@"//Address/Zip")?.InnerText;
            result.Country = addressXml?.SelectSingleNode(@"//Address/Country")?.InnerText;
            result.County = addressXml?.SelectSingleNode(@"//Address/CountyName")?.InnerText;
            result.Email = email;
            // If the phone input is not XML, or lacks a Phone/PhoneNumber node, the raw string
            // itself is filtered instead.
            var phoneNumberXml = phoneXml?.SelectSingleNode(@"//Phone/PhoneNumber")?.InnerText ?? phone;
            result.Phone = PhoneFilter(phoneNumberXml);
            var faxNumberXml = faxXml?.SelectSingleNode(@"//Phone/PhoneNumber")?.InnerText ?? fax;
            result.Fax = PhoneFilter(faxNumberXml);

            return result;
        }

        public static XmlDocument LoadXml(string source)
        {
            if (source == null)
            {
                return null;
            }
            // With no resolver set, no external resources are fetched while parsing.
            var document = new XmlDocument { XmlResolver = null };
            try
            {
                document.LoadXml(source);
            }
            catch (XmlException exception)
            {
                return null;
            }
            return document;
        }

        public static string PhoneFilter(string phone)
        {
            if (phone == null)
                return null;
            // Keeps digits only, then at most the first ten: "(555) 123-4567 x89" becomes
            // "555123456789", cut to "5551234567"; input with no digits, such as "n/a", gives
            // null.
            var newPhone = Regex.Replace(phone, @"[^0-9]", "");
            if (newPhone.Length == 0)
                return null;
            return newPhone.Substring(0, newPhone.Length > 9 ? 10 : newPhone.Length);
        }

        public static AddressDefinitionDto CreateAddress(Address a)
        {
            if (a == null)
            {
                return null;
            }

            // An object with all seven fields null maps to null rather than an empty DTO; Zip
            // becomes PostalCode and CountyName becomes County.
            if (a.Address1 == null && a.Address2 == null && a.City == null && a.State == null && a.Zip == null &&
                a.Country == null && a.CountyName == null)
            {
                return  null;
            }
            
            return new AddressDefinitionDto
            {
                AddressLine1 = a.Address1,
                AddressLine2 = a.Address2,
                City = a.City,
                State = a.State,
                PostalCode = a.Zip,
                Country = a.Country,
                County = a.CountyName
            };
        }
    }
}
