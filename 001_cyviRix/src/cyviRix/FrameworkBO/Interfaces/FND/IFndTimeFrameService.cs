/*
 * Time frame resolution for non-patient and patient cases, both taking a TimeFrameInputDto and
 * returning a TimeFrameTypeDto.
 */
using AppService.Core.Models.Common;
using System;
using AppService.Frameworks.Validation;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndTimeFrameService
    {
        CommandResult<TimeFrameTypeDto> NonPatientTimeFrame(ObjectContext objectContext, TimeFrameInputDto inDto);
        CommandResult<TimeFrameTypeDto> PatientTimeFrame(ObjectContext objectContext, Guid patientId, Guid visitId, TimeFrameInputDto inDto);
        /// <summary>
        /// Returns nothing and takes a TimeFrame business object rather than a DTO.
        /// </summary>
        void FillInMissingNonPatientValues(ObjectContext objectContext, TimeFrame tf);
    }
}
