/*
 * Returns active rooms as DTOs, optionally limited to one room type. GetAll turns the request into
 * a filter: Inactive false, plus a RoomType condition when the request carries one. It then
 * fetches ListRoom rows through a factory on the caller's ObjectContext, sorted by Name ascending.
 * Each row is mapped with the injected mapper in that order.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    public class RoomService : IRoomService
    {
        private readonly IAutoTypeMapper<ListRoom, RoomDto> _roomMapper;

        public RoomService(IAutoTypeMapper<ListRoom, RoomDto> roomMapper)
        {
            _roomMapper = roomMapper;
        }

        public CommandResult<List<RoomDto>> GetAll(ObjectContext context, RoomRequestDto request)
        {
            var qualifier = CreateQualifier(request);

            List<ListRoom> sortedRooms = FetchSortedRooms(context, qualifier);

            return MapFromBoToDto(sortedRooms);
        }

        public static DynamicQualifier CreateQualifier(RoomRequestDto request)
        {
            var qualifier = new DynamicQualifier();

            qualifier.AppendCondition(ListRoom.PropertyNames.Inactive, false);

            // A null request and a request without a RoomType both stop here with the active-only
            // filter, so GetAll(context, null) returns every active room.
            if (request == null || !request.RoomType.HasValue)
                return qualifier; //if getting all rooms

            // The requested room type goes through RoomMapper before it becomes a second
            // condition, added after the Inactive one.
            var roomType = RoomMapper.MapFromRoomType(request.RoomType.Value);

            qualifier.AppendCondition(ListRoom.PropertyNames.RoomType, roomType);

            return qualifier;
        }

        private List<ListRoom> FetchSortedRooms(ObjectContext context, DynamicQualifier qualifier)
        {
            var factory = new ListRoomFactory(context);
            var fetchSpec = new FetchSpecification(factory.EntityMap);
            fetchSpec.Qualifier = qualifier.Qualifer;
            // Name is the only sort key, so rooms with equal names keep whatever order the fetch
            // returns.
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer(ListRoom.PropertyNames.Name, SortDirection.Ascending) };

            var sortedRooms = factory.Find(fetchSpec).ToList();
            return sortedRooms;
        }

        private List<RoomDto> MapFromBoToDto(List<ListRoom> list)
        {
            // The output has one DTO per fetched room in name order, and no rooms give an empty
            // list.
            var listMapped = new List<RoomDto>(list.Count);

            foreach (var room in list)
                listMapped.Add(_roomMapper.Map(room));
        
            return listMapped;
        }
    }
}
