/*
 * Reads an email tracking and response detail by its tracking Guid.
 */
using cyviRix.FrameworkBO.Repositories.Models;
using System;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces {
	public interface IEmailTrackingAndResponseDetailService {
		EmailTrackingAndResponseDetail Read(Guid emailTrackingUid);
	}
}
