/*
 * Reads the medical device status entries that are not inactive and returns them as DTOs sorted by
 * name. The ORM fetch runs through the ObjectContext the caller passes in. Each returned entity is
 * then converted by the injected auto-mapper, which relies on the profile that maps
 * ListMedicalDeviceStatus to MedicalDeviceStatusDto being registered.
 */
using AppService.Core.Models.History;
using AppService.Frameworks.Core.Mappers;
using Neo.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Repositories.History
{
    public class MedicalDeviceStatusRepository : CyviRixlDeviceStatusRepository
    {
        private readonly IAutoTypeMapper<ListMedicalDeviceStatus, MedicalDeviceStatusDto> medicalDeviceStatusMapper;

        public MedicalDeviceStatusRepository(IAutoTypeMapper<ListMedicalDeviceStatus, MedicalDeviceStatusDto> medicalDeviceStatusMapper)
        {
            this.medicalDeviceStatusMapper = medicalDeviceStatusMapper;
        }

        public IList<MedicalDeviceStatusDto> GetMedicalDeviceStatuses(ObjectContext objectContext)
        {
            var medicalDeviceStatuses = new Collection<MedicalDeviceStatusDto>();
            // Keeps only rows whose Inactive column is 0, so any row flagged inactive is left out
            // of the list.
            var qualifier = Qualifier.Format("Inactive = 0");
            var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListMedicalDeviceStatus), true))
            {
                Qualifier = qualifier,
                SortOrderings = new[]
                {
                    new PropertyComparer(ListMedicalDeviceStatus.PropertyNames.Name),
                },
            };
            // When no rows match, the loop below does not run and an empty collection is returned
            // rather than null.
            IEntityObjectList<ListMedicalDeviceStatus> valueDataCacheCollection = objectContext.GetObjects<ListMedicalDeviceStatus>(fetchSpecification);
            foreach (var medicalDeviceStatus in valueDataCacheCollection)
            {
                medicalDeviceStatuses.Add(medicalDeviceStatusMapper.Map(medicalDeviceStatus));
            }

            return medicalDeviceStatuses;
        }
    }
}
