/*
 * Declares starting a prescription from a CppMedication and a Visit, using ConsentParameters, a
 * SigWriterType and the current user Guid, and returning SigwriterResultsDto.
 */
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface ICppRxService
    {
        SigwriterResultsDto StartPrescriptionFromCpp(ConsentParameters consentParams, SigWriterType sigType, Guid currentUserId, CppMedication cppMedication, Visit visit);
    }
}
