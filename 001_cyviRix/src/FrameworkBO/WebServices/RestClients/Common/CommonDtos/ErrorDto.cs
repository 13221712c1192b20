/*
 * Generic envelope pairing a call's response with an error flag, error text and readable info.
 */
namespace FrameworkBO.WebServices.RestClients.Common.CommonDtos
{
    public class ErrorDto<T>
    {
        public T Response { get; set; }
        public bool Error { get; set; }
        public string ErrorText { get; set; }
        public string ReadableInfo { get; set; }
    }
}
