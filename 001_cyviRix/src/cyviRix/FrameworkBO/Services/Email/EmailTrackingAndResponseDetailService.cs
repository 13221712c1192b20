/*
 * Builds a detail view for one tracking uid from the request content in the tracking repository
 * and the contents of every response stored under that uid.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailTrackingAndResponseDetailService : IEmailTrackingAndResponseDetailService
    {
        private readonly IEmailResponseRepository _emailResponseRepository;
        private readonly IEmailTrackingRepository _emailTrackingRepository;

        public EmailTrackingAndResponseDetailService(IEmailTrackingRepository emailTrackingRepository, IEmailResponseRepository emailResponseRepository)
        {

            _emailTrackingRepository = emailTrackingRepository;
            _emailResponseRepository = emailResponseRepository;
        }

        public EmailTrackingAndResponseDetail Read(Guid emailTrackingUid)
        {
            var detail = new EmailTrackingAndResponseDetail();

            var emailTrackingDto = _emailTrackingRepository.ReadEmailTracking(emailTrackingUid);
            // A missing tracking row leaves TrackingRequestContent null, but responses are still
            // read.
            if (emailTrackingDto != null)
            {
                detail.TrackingRequestContent = emailTrackingDto.RequestContent;
            }

            var emailResponseList = _emailResponseRepository.ReadEmailResponseListByTrackingUid(emailTrackingUid);

            var normalizedResponseResponseContent = new List<string>();

            // Keeps only each response's ResponseContent, in the order the repository returns
            // them.
            foreach (var emailResponse in emailResponseList)
            {
                normalizedResponseResponseContent.Add(
                    emailResponse.ResponseContent);
            }

            detail.ResponseResponseContent = normalizedResponseResponseContent;

            return detail;
        }
    }
}
