/*
 * Reads the block status of one email address, or every block status keyed by address.
 */
using cyviRix.FrameworkBO.Repositories.Models;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailStatusBlockService {
		EmailBlockStatus ReadBlockStatus(string emailAddress);
		Dictionary<string, EmailBlockStatus> ReadBlockStatusAll();
	}
}
