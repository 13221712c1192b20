using SqlHelper = cyviRix.FrameworkBO.Util.InteliChart.SqlHelper;
using System;
using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.Framework.Util;

using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// Reads patient contacts from PersonContact for the portal contact definitions.
	/// </summary>
	public class ContactHelper : IContactHelper
	{
		/// <summary>
		/// Get the first row for the PersonContact table described in ContactDefinitionDto.
		/// This matches the contactType being recived.
		/// </summary>
		public ContactDefinitionDto GetContact(ObjectContext context, Guid personUid, ContactDefinitionType contactType)
		{
			// Overload for callers that do not need the row count; the count is discarded.
			return GetContact(context, personUid, contactType, out int contactCount);
		}

		/// <summary>
		/// Get the first row for the PersonContact table described in ContactDefinitionDto.
		/// This matches the contactType being recived. Supply the size of the query being returned for diagnostics.
		/// </summary>
		public ContactDefinitionDto GetContact(ObjectContext context, Guid personUid, ContactDefinitionType contactType, out int contactCount)
		{
			// The count stays 0 when no rows come back, so callers can tell no contact from one
			// contact.
			contactCount = 0;

			string sql = GetContactQuery(contactType);
			(string contextName, string tableName) = SqlHelper.GetNames(context);
			List<PersonContactDto> personContactDtoList = SqlHelper.SelectSingleResultSet<PersonContactDto>(sql, "@PersonUid", personUid, (contextName, tableName));
			if (personContactDtoList == null || personContactDtoList.Count == 0)
			{
				return null;
			}

			// Convert the first row to a ContactDefinitionDto
			contactCount = personContactDtoList.Count;
			// Only the row with the lowest DisplayOrder is mapped. The other rows are reflected
			// only in contactCount.
			return new ContactDefinitionDto()
			{
				VendorContactId = personContactDtoList[0].ContactPersonUid.ToString(),
				LastName = personContactDtoList[0].ContactLastName,
				FirstName = personContactDtoList[0].ContactFirstName,
				Phone = personContactDtoList[0].ContactPhone,
				Email = personContactDtoList[0].ContactEmail,
				Relationship = personContactDtoList[0].ContactRelationShip
			};
		}

		/// <summary>
		/// Get the string used as the Query for the PersonContact table.
		/// This matches the contactType being recived.
		/// </summary>
		private static string GetContactQuery(ContactDefinitionType contactType)
		{
			// The relationship uses a left join so that a contact with no relationship is still
			// returned, with a null relationship name.
			string sqlBase = @"select
    pc.PersonUid, pc.ContactPersonUid, pc.DisplayOrder,
    pc.EmergencyContact, pc.AuthorizedToMaklanleRialDecisions,
    pSource.LastName  [PatientLastName], pSource.FirstName  [PatientFirstName],
    PContact.LastName [ContactLastName], PContact.FirstName [ContactFirstName],
    PContact.Phone1 [ContactPhone], PContact.Email1 [ContactEmail],
    lr.Name [ContactRelationShip]
  from PersonContact pc
    join Person pSource on pSource.personUid = pc.PersonUid
    join Person PContact on PContact.PersonUid = pc.ContactPersonUid
    left join ListRelationship lr on lr.RelationshipUid = pc.ContactRelationshipUid";

			string sqlPrimaryContact = sqlBase + @"  where pc.AuthorizedToMaklanleRialDecisions = 1 and pc.PersonUid = @PersonUid
  order by pc.DisplayOrder asc";

			string sqlEmergencyContact = sqlBase + @"  where pc.EmergencyContact = 1 and pc.PersonUid = @PersonUid
  order by pc.DisplayOrder asc";

			// Any type other than PrimaryContact, including values added later, falls back to the
			// emergency contact query.
			switch (contactType)
			{
				case ContactDefinitionType.PrimaryContact:
					return sqlPrimaryContact;
				case ContactDefinitionType.EmergencyContact:
				default:
					return sqlEmergencyContact;
			}
		}
	}
}
