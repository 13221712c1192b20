/*
 * Returns rooms as DTOs, selected by a request DTO and wrapped in a CommandResult for the given
 * context.
 */
using AppService.Core.Models.Appointments;
using AppService.Frameworks.Validation;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.Appointments
{
    public interface IRoomService
    {
        CommandResult<List<RoomDto>> GetAll(ObjectContext context, RoomRequestDto request);
    }
}
