/*
 * Reads the tracking and response detail for one email tracking uid.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Email
{
    public interface IEmailTrackingAndResponseDetailService
    {
        EmailTrackingAndResponseDetail Read(Guid emailTrackingUid);
    }
}
