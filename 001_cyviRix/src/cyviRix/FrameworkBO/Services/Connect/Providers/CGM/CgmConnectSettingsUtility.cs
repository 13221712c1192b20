using System;
using System.Linq;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Connect.Providers.CGM
{
    /// <summary>
    /// The appointment-reminder partner's settings (product parameters) and the rules that decide
    /// which appointments go to it: a patient is reached through the channels of his communication
    /// preference.
    /// </summary>
    public class CgmConnectSettingsUtility
    {
        public const string ApiRootUrlParameter = "CgmConnect.ApiRootUrl";
        public const string CustomerInterfaceIdParameter = "CgmConnect.CustomerInterfaceId";
        public const string CustomerInterfaceIdSecurityKeyParameter = "CgmConnect.CustomerInterfaceIdSecurityKey";

        public static CgmConnectApiSettings GetSettings(ObjectContext objectContext)
        {
            return new CgmConnectApiSettings
            {
                ApiRootUrl = ListProductParameter.GetParameterValueString(objectContext, ApiRootUrlParameter),
                CustomerInterfaceId = ListProductParameter.GetParameterValueString(objectContext, CustomerInterfaceIdParameter),
                CustomerInterfaceIdSecurityKey = ListProductParameter.GetParameterValueString(objectContext, CustomerInterfaceIdSecurityKeyParameter)
            };
        }

        /// <summary>
        /// True when the patient has a communication preference with every channel cleared.
        /// </summary>
        public static bool IsOptedOut(AppointmentForConnect appointment)
        {
            CommunicationPreferenceForConnect preference = appointment?.Person?.CommunicationPreference;
            return preference != null && !HasAnyChannel(preference);
        }

        /// <summary>
        /// True when the patient's communication preference names an e-mail, text or voice number.
        /// </summary>
        public static bool HasRecipients(AppointmentForConnect appointment)
        {
            CommunicationPreferenceForConnect preference = appointment?.Person?.CommunicationPreference;
            return preference != null && HasAnyChannel(preference);
        }

        /// <summary>
        /// The person's communication preference; when he has none and create is set, a new one
        /// (unsaved, in the person's context) from his first e-mail address and first phone.
        /// </summary>
        public static CommunicationPreference GetOrCreateCommunicationPreference(Person person, bool create)
        {
            if (person == null)
            {
                return null;
            }
            CommunicationPreference preference = new CommunicationPreferenceFactory(person.Context).FindFirst("PersonUid = {0}", person.PersonUid);
            if (preference != null || !create)
            {
                return preference;
            }
            preference = new CommunicationPreferenceFactory(person.Context).CreateObject(Guid.NewGuid());
            preference.PersonUid = person.PersonUid;
            preference.EmailAddress = person.GetFirstEmailAddress();
            Phone phone = new[] { person.Phone1, person.Phone2, person.Phone3, person.Phone4 }.FirstOrDefault(p => p != null && !p.IsEmpty);
            preference.VoiceNumber = phone?.PhoneNumber;
            preference.SmsNumber = phone != null && phone.IsSmsEnabled() ? phone.PhoneNumber : null;
            return preference;
        }

        private static bool HasAnyChannel(CommunicationPreferenceForConnect preference)
        {
            return !string.IsNullOrEmpty(preference.Email) || !string.IsNullOrEmpty(preference.Sms) || !string.IsNullOrEmpty(preference.Voice);
        }
    }
}
