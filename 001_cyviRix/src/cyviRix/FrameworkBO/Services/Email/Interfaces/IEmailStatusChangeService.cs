/*
 * Applies email status change requests and records who made each change.
 */
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.Services.Email.Models;
using log4net.Repository.Hierarchy;
using Neo.Core;
using Newtonsoft.Json;
using System;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailStatusChangeService {
		void Process(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid);
		/// <summary>
		/// Takes the repository as an argument so that a caller processing many details can pass in
		/// one shared repository.
		/// </summary>
		void ProcessDetail(IEmailStatusRepository emailStatusRepository, EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid);
	}
}
