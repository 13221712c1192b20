/*
 * Declares a single lookup that returns a person's contact information by person Guid.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface IPersonContactInformationRepository {
		PersonContactInformationDto GetContactInformation(Guid personUid);
	}
}
