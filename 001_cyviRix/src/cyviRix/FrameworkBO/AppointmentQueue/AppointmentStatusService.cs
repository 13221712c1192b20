/*
 * Returns the active appointment statuses as DTOs. GetAll builds a filter that keeps only rows
 * whose Inactive flag is false. It then fetches the matching ListAppointmentStatus rows through a
 * factory bound to the caller's ObjectContext, sorted by DisplayOrder and then Name. Finally it
 * maps each row with the injected mapper, keeping the fetch order. The mapper is the only state
 * kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments.SubTypes;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    public class AppointmentStatusService : IAppointmentStatusService
    {
        private readonly IAutoTypeMapper<ListAppointmentStatus, AppointmentStatusDto> _appointmentStatusMapper;

        public AppointmentStatusService(IAutoTypeMapper<ListAppointmentStatus, AppointmentStatusDto> appointmentStatusMapper)
        {
            _appointmentStatusMapper = appointmentStatusMapper;
        }

        public CommandResult<List<AppointmentStatusDto>> GetAll(ObjectContext context)
        {
            var qualifier = CreateQualifier();

            List<ListAppointmentStatus> sortedRooms = FetchSortedRooms(context, qualifier);

            return MapFromBoToDto(sortedRooms);
        }

        /// <summary>
        /// Static and stateless, so the same active-only filter can be built without a service
        /// instance.
        /// </summary>
        public static DynamicQualifier CreateQualifier()
        {
            var qualifier = new DynamicQualifier();

            qualifier.AppendCondition(ListAppointmentStatus.PropertyNames.Inactive, false);

            return qualifier;
        }

        private List<ListAppointmentStatus> FetchSortedRooms(ObjectContext context, DynamicQualifier qualifier)
        {
            var factory = new ListAppointmentStatusFactory(context);
            var fetchSpec = new FetchSpecification(factory.EntityMap);
            fetchSpec.Qualifier = qualifier.Qualifer;
            // DisplayOrder is the primary sort and Name only breaks ties: statuses B and A, both
            // with DisplayOrder 1, come back as A then B.
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer(ListAppointmentStatus.PropertyNames.DisplayOrder, SortDirection.Ascending), new PropertyComparer(ListAppointmentStatus.PropertyNames.Name, SortDirection.Ascending) };

            var sortedRooms = factory.Find(fetchSpec).ToList();
            return sortedRooms;
        }

        private List<AppointmentStatusDto> MapFromBoToDto(List<ListAppointmentStatus> list)
        {
            // The list is presized to the fetched count and holds one DTO per row in sorted order;
            // an empty fetch yields an empty list.
            var listMapped = new List<AppointmentStatusDto>(list.Count);

            foreach (var appointmentStatus in list)
                listMapped.Add(_appointmentStatusMapper.Map(appointmentStatus));

            return listMapped;
        }
    }
}
