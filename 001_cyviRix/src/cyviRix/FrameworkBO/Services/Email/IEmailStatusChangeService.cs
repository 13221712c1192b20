using System;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Applies email status change requests and records who made each change.
    /// </summary>
    public interface IEmailStatusChangeService
    {
        /// <summary>
        /// Service method that calles job of updating email status based from request.
        /// </summary>
        /// <param name="emailStatusChangeRequest"></param>
        /// <param name="modifiedByUid"></param>
        void Process(EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid);

        /// <summary>
        /// Details email status changes processing
        /// </summary>
        /// <param name="emailStatusRepository">Repository.</param>
        /// <param name="emailStatusChangeRequest">Email status changes Request.</param>
        /// <param name="modifiedByUid">User id who modified.</param>
        void ProcessDetail(IEmailStatusRepository emailStatusRepository, EmailStatusChangeRequest emailStatusChangeRequest, Guid modifiedByUid);
    }
}
