using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.ClincalDocument.DocumentData;
using FrameworkBO.Util.ClincalDocument.Hint.CcdHint;
using FrameworkBO.Util.ClincalDocument.Interface;
using Neo.Core;

namespace FrameworkBO.Util.ClincalDocument.FieldMapping
{
    /// <summary>
    /// Turns the practice settings into OrganizationData for the document header (custodian).
    /// </summary>
    public class OrganizationDataMapper
    {
        private readonly IBuilderHelpers helpers;

        public OrganizationDataMapper(IBuilderHelpers helpers)
        {
            this.helpers = helpers;
        }

        /// <summary>
        /// The practice settings the hint names, or the practice's settings when it names none; null when there
        /// are none. The customer number is the registration's (product parameter RegistrationCustomerNumber); the
        /// time zone offset is the server's offset from UTC plus the practice's adjustment in hours.
        /// </summary>
        public OrganizationData CreateOrganizationData(ObjectContext objectContext, CcdHintItem practiceSettingsHint)
        {
            Guid practiceSettingsUid;
            PracticeSettings practiceSettings = practiceSettingsHint != null && Guid.TryParse(practiceSettingsHint.Uid, out practiceSettingsUid)
                ? new PracticeSettingsFactory(objectContext).FindObject(practiceSettingsUid)
                : PracticeSettings.GetPracticeSettings(objectContext);
            if (practiceSettings == null)
            {
                return null;
            }

            var organizationData = new OrganizationData
            {
                CustomerNumber = GetCustomerNumber(objectContext),
                Name = practiceSettings.Name,
                TimeZoneOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours + practiceSettings.InTimeZoneAdj,
                PhoneNumbers = new List<PhoneData>()
            };
            Address mainAddress = practiceSettings.MainAddress;
            if (mainAddress != null && !mainAddress.IsEmpty)
            {
                organizationData.Address = new AddressData
                {
                    StreetAddress1 = mainAddress.Address1,
                    StreetAddress2 = mainAddress.Address2,
                    City = mainAddress.City,
                    State = mainAddress.State,
                    ZipCode = mainAddress.Zip,
                    Country = mainAddress.Country,
                    Use = "WP"
                };
            }
            Phone mainPhone = practiceSettings.MainPhone;
            if (mainPhone != null && !mainPhone.IsEmpty)
            {
                organizationData.PhoneNumbers.Add(new PhoneData { Number = mainPhone.PhoneNumber, Type = mainPhone.PhoneType, Use = "WP" });
            }
            return organizationData;
        }

        private static string GetCustomerNumber(ObjectContext objectContext)
        {
            ListProductParameter customerNumber = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", "RegistrationCustomerNumber");
            return customerNumber == null ? "" : customerNumber.StringValue;
        }
    }
}
