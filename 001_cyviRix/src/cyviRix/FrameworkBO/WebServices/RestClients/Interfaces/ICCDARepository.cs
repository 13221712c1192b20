/*
 * Validates CCD bytes with a file name at a given base URL and returns an ErrorDto wrapping the
 * validation response; Setup hands in a certificate utility.
 */
using AppService.Core.Models.CCDS.Validation;
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.LogiCoy.DTO;
using FrameworkBO.Util;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface ICCDARepository
    {
        void Setup(NorsaviaCertificateUtil certificateUtil);

        ErrorDto<CCDAValidationResponse> Validate(string baseUrl, byte[] ccd, string fileName);
    }
}
