/*
 * Turns a corporation's stored contact record into a notification contact with separate email and
 * SMS recipient lists. GetContact returns null when the repository has no record. Otherwise the
 * name and uid are copied, and each non-empty email or phone slot becomes one entry marked as
 * allowed. Slots are checked in a fixed order, Email1 then Email2 and Phone1 through Phone4, so
 * list order follows slot order and empty slots leave no gaps.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.Repositories.Notifications
{
	public class NotificationCorporationContactService : INotificationCorporationContactService
	{
		#region Private Members

		private readonly ICorporationContactRepository corporationContactRepository;

		#endregion

		public NotificationCorporationContactService(ICorporationContactRepository corporationContactRepository)
        {
			this.corporationContactRepository = corporationContactRepository;
        }

	    public NotificationCorporationContactDto GetContact(System.Guid corporationUid)
	    {
			// No record means no contact at all: callers get null, not an object with empty lists.
			var contactInformation = corporationContactRepository.GetCorporationContact(corporationUid);
			if (contactInformation == null)
			{
				return null;
			}

	        return CreateContactInformation(contactInformation);
	    }

		#region Create

		private NotificationCorporationContactDto CreateContactInformation(CorporationContactInformationDto corporationContactInformationDto)
		{
			return new NotificationCorporationContactDto
			{
				CorporationUid = corporationContactInformationDto.CorporationUid,
				Name = corporationContactInformationDto.Name,
				EmailContacts = CreateEmailContacts(corporationContactInformationDto),
				SmsContacts = CreateSmsContacts(corporationContactInformationDto)
			};
		}
		
		/// <summary>
		/// Both email entries use the corporation name as display name. Example: Email1 empty and
		/// Email2 set gives a one-item list holding Email2.
		/// </summary>
		private List<NotificationCorporationContactDto.EmailContactInfo> CreateEmailContacts(CorporationContactInformationDto corporationContactInformationDto)
		{
			var list = new List<NotificationCorporationContactDto.EmailContactInfo>();
			// IsNullOrEmpty lets whitespace-only values through, so a blank-looking address still
			// produces an entry.
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Email1))
			{
				list.Add(new NotificationCorporationContactDto.EmailContactInfo
				{
					EmailRecipient = new EmailAddress
					{
						Email = corporationContactInformationDto.Email1,
						Name = corporationContactInformationDto.Name
					},
					IsEmailAllowed = true,
				});
			}
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Email2))
			{
				list.Add(new NotificationCorporationContactDto.EmailContactInfo
				{
					EmailRecipient = new EmailAddress
					{
						Email = corporationContactInformationDto.Email2,
						Name = corporationContactInformationDto.Name
					},
					IsEmailAllowed = true,
				});
			}
			return list;
		}

		/// <summary>
		/// Builds up to four entries, one per non-empty phone slot; with none set, the list is
		/// empty rather than null.
		/// </summary>
		private List<NotificationCorporationContactDto.SmsContactInfo> CreateSmsContacts(CorporationContactInformationDto corporationContactInformationDto)
		{
			var list = new List<NotificationCorporationContactDto.SmsContactInfo>();
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Phone1))
			{
				list.Add(new NotificationCorporationContactDto.SmsContactInfo
				{
					PhoneNumber = corporationContactInformationDto.Phone1,
					IsSmsMessageAllowed = true,
				});
			}
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Phone2))
			{
				list.Add(new NotificationCorporationContactDto.SmsContactInfo
				{
					PhoneNumber = corporationContactInformationDto.Phone2,
					IsSmsMessageAllowed = true,
				});
			}
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Phone3))
			{
				list.Add(new NotificationCorporationContactDto.SmsContactInfo
				{
					PhoneNumber = corporationContactInformationDto.Phone3,
					IsSmsMessageAllowed = true,
				});
			}
			if (!string.IsNullOrEmpty(corporationContactInformationDto.Phone4))
			{
				list.Add(new NotificationCorporationContactDto.SmsContactInfo
				{
					PhoneNumber = corporationContactInformationDto.Phone4,
					IsSmsMessageAllowed = true,
				});
			}

			return list;
		}

		#endregion
	}
}
