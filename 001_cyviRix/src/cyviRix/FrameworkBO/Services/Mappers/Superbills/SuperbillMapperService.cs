using AppService.Core.Models.Superbills;
using AppService.Frameworks.Core.Mappers;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Mappers.Superbills
{
    /// <inheritdoc cref="Interfaces.Mappers.Superbills.ISuperbillMapperService" />
    public class SuperbillMapperService : Interfaces.Mappers.Superbills.ISuperbillMapperService
    {
        private readonly IAutoTypeMapper<ChargeCaptureCommandDto, ChargeCaptureDto>
            _chargeCaptureMapper;
        private readonly IAutoTypeMapper<ChargeCaptureCommandDto.ChargeCaptureProcedure, ChargeCaptureDto.ChargeCaptureProcedureDto>
            _chargeCaptureProcedureMapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperbillMapperService"/> class.
        /// </summary>
        /// <param name="chargeCaptureMapper">The charge capture mapper.</param>
        /// <param name="chargeCaptureProcedureMapper">The charge capture procedure mapper.</param>
        public SuperbillMapperService(
            IAutoTypeMapper<ChargeCaptureCommandDto, ChargeCaptureDto> chargeCaptureMapper,
            IAutoTypeMapper<ChargeCaptureCommandDto.ChargeCaptureProcedure, ChargeCaptureDto.ChargeCaptureProcedureDto> chargeCaptureProcedureMapper)
        {
            _chargeCaptureMapper = chargeCaptureMapper;
            _chargeCaptureProcedureMapper = chargeCaptureProcedureMapper;
        }

        /// <summary>
        /// Maps to charge capture dto.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="sessionSupport">if set to <c>true</c> [session support].</param>
        /// <returns>ChargeCaptureDto</returns>
        public ChargeCaptureDto MapToChargeCaptureDto(ChargeCaptureCommandDto command,
            bool sessionSupport)
        {
            var chargeCaptureDto = _chargeCaptureMapper.Map(command);

            // SessionSupport comes from the caller and is not taken from the command, so it
            // overrides whatever the mapper set.
            chargeCaptureDto.SessionSupport = sessionSupport;
            // Collects the IDs of the diagnoses captured on this submission. When the mapped DTO
            // has no diagnoses, this becomes an empty sequence instead of null, so each procedure
            // still gets a non-null list.
            var spdx = chargeCaptureDto.Diagnoses?.Select(x => x.ChargeCaptureDiagnosisId)
                           .ToList()
                       ?? Enumerable.Empty<System.Guid>();
            // Procedures are mapped from the command's own list, not from the AutoMapper output.
            // Each one goes through the fallback below. A null command.Procedures throws here.
            chargeCaptureDto.Procedures = command.Procedures
                .Select(x => Map(x, spdx)).ToList();

            return chargeCaptureDto;
        }

        /// <summary>
        /// Maps the specified procedure.
        /// </summary>
        /// <param name="sp">The sp.</param>
        /// <param name="dxList">The dx list.</param>
        /// <returns>ChargeCaptureProcedureDto</returns>
        private ChargeCaptureDto.ChargeCaptureProcedureDto Map(
            ChargeCaptureCommandDto.ChargeCaptureProcedure sp,
            System.Collections.Generic.IEnumerable<System.Guid> dxList)
        {
            // A procedure with no diagnoses of its own is linked to every captured diagnosis. A
            // procedure that already has a list keeps it, even if that list is empty. The same
            // list instance is shared by every procedure that falls back to it.
            var result = _chargeCaptureProcedureMapper.Map(sp);
            if (result != null && result.DiagnosesList == null)
                result.DiagnosesList = dxList;
            return result;
        }
    }
}
