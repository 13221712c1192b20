/*
 * Loads every appointment status not marked Inactive and returns it as a list of DTOs. GetAll
 * builds the filter with CreateQualifier, fetches the matching ListAppointmentStatus objects
 * sorted by FetchSortedRooms, and then converts each one with the mapper injected through the
 * constructor. The fetch order is kept through the mapping step.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments.SubTypes;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Appointments;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;
using Neo.Core;

namespace cyviRix.FrameworkBO.Appointments
{
    public class AppointmentStatusUpdater: IAppointmentStatusUpdater
    {
        /// <summary>
        /// Runs three steps in order: filter, fetch and map. The mapped list is returned as the
        /// CommandResult.
        /// </summary>
        public CommandResult<List<AppointmentStatusDto>> GetAll(ObjectContext context)
        {
            var qualifier = CreateQualifier();
            List<ListAppointmentStatus> list = FetchSortedRooms(context, qualifier);
            return MapFromBoToDto(list);
        }

        /// <summary>
        /// Public and static, so other code can reuse the same Inactive = false filter.
        /// </summary>
        public static DynamicQualifier CreateQualifier()
        {
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("Inactive", false);
            return qualifier;
        }

        private List<ListAppointmentStatus> FetchSortedRooms(ObjectContext context,  DynamicQualifier qualifier)
        {
            var roomFactory = new ListAppointmentStatusFactory(context);
            var fetchSpecification = new FetchSpecification(roomFactory.EntityMap);
            fetchSpecification.Qualifier = qualifier.Qualifer;
            // DisplayOrder is the primary sort key. Name only breaks ties between statuses that
            // share a DisplayOrder.
            fetchSpecification.SortOrderings = new PropertyComparer[]
            {
                new PropertyComparer("DisplayOrder", SortDirection.Ascending),
                new PropertyComparer("Name", SortDirection.Ascending)
            };
            var rooms = roomFactory.Find(fetchSpecification).ToList();
            return rooms;
        }

        /// <summary>
        /// Set once in the constructor and used by MapFromBoToDto for each item.
        /// </summary>
        private readonly IAutoTypeMapper<ListAppointmentStatus, AppointmentStatusDto> _appointmentStatusMapper;
        public AppointmentStatusUpdater( IAutoTypeMapper<ListAppointmentStatus, AppointmentStatusDto> appointmentStatusMapper)
        {
            _appointmentStatusMapper = appointmentStatusMapper;
        }

        private List<AppointmentStatusDto> MapFromBoToDto(List<ListAppointmentStatus> list)
        {
            // The list is pre-sized to the input count. Items are appended in input order, so the
            // sort order survives.
            var resultList = new List<AppointmentStatusDto>(list.Count);
            foreach (var item in list)
            {
                resultList.Add(_appointmentStatusMapper.Map(item));
            }
            return resultList;
        }
     }
}
