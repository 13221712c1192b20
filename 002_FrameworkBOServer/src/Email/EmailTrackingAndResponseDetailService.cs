/*
 * Reads the request content stored for an email tracking key and the content of each response
 * recorded against that key, and returns both in one detail object.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using EmailTrackingAndResponseDetail = cyviRix.FrameworkBO.Services.Email.EmailTrackingAndResponseDetail;

namespace FrameworkBO.Server.Email
{
    public class EmailTrackingAndResponseDetailService : IEmailTrackingAndResponseDetailService
    {
        private readonly IEmailResponseRepository _emailResponseRepository;
        private readonly IEmailTrackingRepository _emailTrackingRepository;

        public EmailTrackingAndResponseDetailService(IEmailTrackingRepository emailTrackingRepository,
            IEmailResponseRepository emailResponseRepository)
        {
            _emailTrackingRepository = emailTrackingRepository;
            _emailResponseRepository = emailResponseRepository;
        }

        public EmailTrackingAndResponseDetail Read(System.Guid emailTrackingUid)
        {
            var emailTrackingAndResponseDetail = new EmailTrackingAndResponseDetail();


            var emailTrackingDto = _emailTrackingRepository.ReadEmailTracking(emailTrackingUid);
            // When no tracking row exists the request content keeps its default, but responses are
            // still read and a detail object is returned rather than null.
            if (emailTrackingDto != null)
            {
                emailTrackingAndResponseDetail.TrackingRequestContent = emailTrackingDto.RequestContent;
            }

            var emailResponseDtoList =
                _emailResponseRepository.ReadEmailResponseListByTrackingUid(emailTrackingUid);
            var responseResponseContentList = new List<string>();
            // Response contents keep the order the repository returns them in; if it returns no
            // rows, an empty list is set.
            foreach (var emailResponseDto in emailResponseDtoList)
            {
                responseResponseContentList.Add(emailResponseDto.ResponseContent);
            }

            emailTrackingAndResponseDetail.ResponseResponseContent = responseResponseContentList;


            return emailTrackingAndResponseDetail;
        }
    }
}
