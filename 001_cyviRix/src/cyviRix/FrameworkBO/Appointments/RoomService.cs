/*
 * Returns rooms that are not inactive, optionally narrowed to one room type, ordered by name and
 * mapped to DTOs. GetAll runs three steps in order. CreateQualifier builds the filter,
 * FetchSortedRooms queries through a ListRoomFactory bound to the caller's ObjectContext, and
 * MapFromBoToDto converts each row with the injected mapper.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.AppointmentQueue;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.Appointments
{
    public class RoomService : IRoomService
    {
        private readonly IAutoTypeMapper<ListRoom, RoomDto> _roomMapper;

        public RoomService(IAutoTypeMapper<ListRoom, RoomDto> roomMapper)
        {
            _roomMapper = roomMapper;

        }

        /// <summary>
        /// The list from the mapping step becomes the CommandResult through an implicit conversion;
        /// a query with no rows yields an empty list.
        /// </summary>
        public CommandResult<List<RoomDto>> GetAll(ObjectContext context, RoomRequestDto request)
        {

            var qualifier = CreateQualifier(request);

            var roomList = FetchSortedRooms(context, qualifier);

            return MapFromBoToDto(roomList);
        }

        public static DynamicQualifier CreateQualifier(RoomRequestDto request)
        {
            var qualifier = new DynamicQualifier();
            // The inactive condition is added first, so a null request or missing room type still
            // excludes inactive rooms.
            qualifier.AppendCondition("Inactive", false);
            if (request == null || request.RoomType == null)
            {
                return qualifier;
            }
            // The request's room type is converted by RoomMapper before it is used as a query
            // condition.
            var roomtype = RoomMapper.MapFromRoomType(request.RoomType.Value);
            qualifier.AppendCondition("RoomType", roomtype);
            return qualifier;
        }

        List<ListRoom> FetchSortedRooms(ObjectContext context, DynamicQualifier qualifier)
        {
            ListRoomFactory listRoomFactory = new ListRoomFactory(context);
            FetchSpecification fs = new FetchSpecification(listRoomFactory.EntityMap);
            fs.Qualifier = qualifier.Qualifer;
            // The query itself sorts by Name ascending, and the mapping loop keeps that order.
            fs.SortOrderings = new PropertyComparer[] { new PropertyComparer("Name", SortDirection.Asc) };

            var mrooms = listRoomFactory.Find(fs).ToList();

            return mrooms;
        }

        List<RoomDto> MapFromBoToDto(List<ListRoom> list)
        {
            var mrooms = list;

            // Capacity is preset to the row count because exactly one DTO is added per room.
            var dtos = new List<RoomDto>(list.Count);

            foreach (var mrm in mrooms)
            {
                var dto = _roomMapper.Map(mrm);
                dtos.Add(dto);
            }

            return dtos;
        }



    }



}
