/*
 * Shared validation for polled chart updates. It checks that the update's practice id matches this
 * server's vendor practice id and that the vendor person id names an existing patient. On success
 * it returns the patient's person uid under VendorUpdateIdType.PersonId. Derived creators call it
 * from their own typed Validate methods and log through the protected Logger.
 */
using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
	public abstract class UpdateMessageCreatorBase 
	{
		private readonly IVendorPracticeIdService _vendorPracticeIdService;
		protected readonly IInteliChartLogger Logger;

		protected UpdateMessageCreatorBase(IVendorPracticeIdService vendorPracticeIdService
										 , IInteliChartLogger logger)
		{
			Logger = logger;
			_vendorPracticeIdService = vendorPracticeIdService;
		}

        protected UpdateValidationResult Validate(ObjectContext objectContext, string vendorPracticeId, string vendorPersonId)
        {
            // The comparison ignores case, so abc matches a configured ABC. A null practice id
            // passes only if the configured id is also null.
            if (!string.Equals(vendorPracticeId, _vendorPracticeIdService.VendorPracticeId(), StringComparison.InvariantCultureIgnoreCase))
            {
                return new UpdateValidationResult(false, null)
                {
                    IsSuccess = false,
                    ResultMessage = $"VendorPracticeId not valid - VendorPracticeId: {vendorPracticeId} VendorPersonId: {vendorPersonId}."
                };
            }

            var patient = LookupPatient(objectContext, vendorPersonId);
            if (patient == null)
            {
                return new UpdateValidationResult(false, null)
                {
                    IsSuccess = false,
                    ResultMessage = $"VendorPersonId does not exists as a Patient - VendorPracticeId: {vendorPracticeId} VendorPersonId: {vendorPersonId}."
                };
            }

            // Failure results carry only a message and no ids. Only this success path adds the
            // PersonId.
            var result = new UpdateValidationResult(false, null)
            {
                IsSuccess = true
            };

            result.AddId(VendorUpdateIdType.PersonId, patient.PersonUid);

            return result;
        }
        
        /// <summary>
        /// A null, empty or non-GUID person id returns null, which Validate reports as a missing
        /// patient rather than throwing. Otherwise the patient is looked up by the parsed GUID.
        /// </summary>
        private Patient LookupPatient(ObjectContext objectContext, string personId)
        {
            if (string.IsNullOrEmpty(personId))
            {
                return null;
            }

            if (!Guid.TryParse(personId, out var patientId))
            {
                return null;
            }

            return (new PatientFactory(objectContext)).FindObject(patientId);
        }
    }
}
