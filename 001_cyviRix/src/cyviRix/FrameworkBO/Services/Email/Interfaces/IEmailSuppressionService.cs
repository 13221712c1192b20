/*
 * Returns every email block status keyed by address.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailSuppressionService {
		Dictionary<string, EmailBlockStatus> ReadBlockStatusAll();
	}
}
