/*
 * Builds a secure-message DTO from a patient portal appointment request. Convert creates one
 * MessageConversionDbParameters and fills in the message. The body is an HTML fragment of labelled
 * lines separated by HTML line breaks, with looked-up names and request text HTML-encoded. Object
 * initializer members run in the order written, so the body is built before the recipient list.
 * That way the patient, site, calendar and provider found for the body are already cached when
 * routing reads them.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using cyviRix.FrameworkBO.DravaTo.Messages;
using FrameworkBO.Server.InteliChart.Models;
using Neo.Core;


namespace FrameworkBO.Server.InteliChart.PatientInteraction.Appointments
{
    public class IcAppointmentRequestToMessageConverter:IcAppointmentRequestMessageConverterBase ,IIcAppointmentRequestToMessageConverter
    { 
        private const string MessageSubjectName = "Patient Portal Appointment Request";

        public IcAppointmentRequestToMessageConverter(IcMessageRoutingService icMessageRoutingService) : base(icMessageRoutingService)
        {
        }
        
        /*
            * 1. Map required dto over to the message object
            * 2. Find VendorUserId's to form UserList
         */
        public IcMessageDto Convert(ObjectContext objectContext, PayloadContext payloadContext, AppointmentRequestDto request)
        {
            // One cache per call, so records found for one request never carry over into another.
            var dbParameters = new MessageConversionDbParameters { ObjectContext = objectContext };

            // FromVendorPersonId and PracticeOfInterestVendorId copy the raw request ids rather
            // than resolved names, and the sender name is null when the requester id is not a
            // Guid.
            var message = new IcMessageDto
            {
                Id = new IcMessageIdDto{EncryptedValue = null}, // Created from inbound vendor message primary encrypted id
                Subject = MessageSubjectName,
                Body = CreateBodyFromRequest(dbParameters, request),
                CreateDate = request.RequestDate,
                PracticeOfInterestVendorId = request.VendorPracticeId,
                ToVendorUserList = GetVendorUserListFromRequest(dbParameters, cyviRix.Prm.BusinessObject.SystemGuid.PremiumPortalAppointmentMessageSubType),
                FromVendorPersonId = request.VendorAppointmentForPersonId,
                IsOnlyViewableByPatient = false,
                FromSenderName = GetSenderName(dbParameters.ObjectContext, request.VendorRequesterPersonId)
            };
            return message;
        }

        /// <summary>
        /// The order of lines matters. GetRequestedPatient, GetServiceSiteName and GetCalendarName
        /// fill the cache, and GetProviderName, running after GetCalendarName, reuses the calendar
        /// and its default provider. The two date lines are not encoded because they come from
        /// fixed date formats.
        /// </summary>
        private string CreateBodyFromRequest(MessageConversionDbParameters dbParameters, AppointmentRequestDto request)
        {
            var body = new StringBuilder();
            body.Append($"{MessageSubjectName}<br/>");
            body.Append($"Requested on: {GetRequestedDate(request.RequestDate)}<br/>");
            body.Append($"Requested for: {HtmlText(GetRequestedPatient(dbParameters, request.VendorAppointmentForPersonId))}<br/>");
            body.Append($"Practice Name: {HtmlText(GetPracticeName(dbParameters.ObjectContext, request.VendorPracticeId))}<br/>");
            body.Append($"Service Site: {HtmlText(GetServiceSiteName(dbParameters, request.VendorLocationId))}<br/>");
            body.Append($"Calendar: {HtmlText(GetCalendarName(dbParameters, request.VendorAppointmentResourceId))}<br/>");
            body.Append($"Provider: {HtmlText(GetProviderName(dbParameters, request.VendorAppointmentResourceId))}<br/>");            
            body.Append($"Appointment Type: {HtmlText(GetAppointmentType(dbParameters.ObjectContext, request.VendorAppointmentReasonId))}<br/>");
            body.Append($"Patient Insurance: {HtmlText(GetPatientInsuranceName(dbParameters.ObjectContext, request.VendorInsurancePolicyId))}<br/>");
            body.Append($"Details: {HtmlText(request.Details)}<br/>");
            body.Append($"Requested Appointment Time: {GetRequestedAppointmentTime(request.StartDate)}<br/>");
            // With no patient block, the body ends after the appointment time line.
            body.Append($"{GetPatientDemographics(request) ?? ""}");
              
            return body.ToString();
        }        
        /// <summary>
        /// Returns null when the request carries no patient details. BirthDate, PhoneType and
        /// PhoneFrequency go through formatters instead of HtmlText.
        /// </summary>
        private string GetPatientDemographics(AppointmentRequestDto request)
        {
            if (request.Patient == null) return null;

            var message = new StringBuilder();
            message.Append($"<br/>Patient:<br/><br/>FirstName: {HtmlText(request.Patient.FirstName)}<br/>");
            message.Append($"LastName: {HtmlText(request.Patient.LastName)}<br/>");
            message.Append($"BirthDate: {GetBirthDateOnly(request.Patient.BirthDate)}<br/>");
            message.Append($"Gender: {HtmlText(request.Patient.Gender)}<br/>");
            message.Append($"AddressLine1: {HtmlText(request.Patient.AddressLine1)}<br/>");
            message.Append($"City: {HtmlText(request.Patient.City)}<br/>");
            message.Append($"State: {HtmlText(request.Patient.State)}<br/>");
            message.Append($"Zip: {HtmlText(request.Patient.Zip)}<br/>");
            message.Append($"PhoneNumber: {HtmlText(request.Patient.PhoneNumber)}<br/>");
            message.Append($"PhoneType: {GetPhoneType(request.Patient.PhoneType)}<br/>");
            message.Append($"PhoneFrequency: {GetPhoneFrequency(request.Patient.PhoneFrequency)}<br/>");
            message.Append($"EmailAddress: {HtmlText(request.Patient.EmailAddress)}<br/>");
            return message.ToString();
        }

        /// <summary>
        /// Encodes the value's ToString, so markup typed into request fields shows as text. A null
        /// value encodes to null, and the interpolation then prints nothing.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(value?.ToString());
        }

        /// <summary>
        /// Codes 1 to 3 map to labels; any other value, 0 included, prints an empty label.
        /// </summary>
        private string GetPhoneType(int phoneType)
        {
            switch (phoneType)
            {
                case 1:
                    return "Mobile";
                case 2:
                    return "Home";
                case 3:
                    return "Work";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 1 marks a one-time number and 2 a replacement for the number on record; any other value
        /// prints nothing.
        /// </summary>
        private string GetPhoneFrequency(int frequency)
        {
            switch (frequency)
            {
                case 1:
                    return "Patient submitted phone number for one time use.";
                case 2:
                    return "Patient submitted phone number to replace number on record.";
                default:
                    return "";
            }
        }
    }
}
