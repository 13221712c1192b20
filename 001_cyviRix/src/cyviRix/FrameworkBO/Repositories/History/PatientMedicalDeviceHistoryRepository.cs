/*
 * Loads a patient's medical device history from the ORM and maps each entity to a
 * PatientMedicalDeviceHistoryDto with the injected auto-mapper. One query takes the current
 * devices: a named fetch loads rows for a patient and visit into the ObjectContext, and a local
 * query then reads them back. The other query takes every history row for one patient and
 * grouping, ordered so the current row comes first. Both methods turn their results into lists
 * before returning, so each row is mapped only once.
 */
using AppService.Core.Models.History;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Repositories.History
{
    public class PatientMedicalDeviceHistoryRepository : IPatientMedicalDeviceHistoryRepository
    {
        private readonly IAutoTypeMapper<PatientMedicalDeviceHistory, PatientMedicalDeviceHistoryDto> patientMedicalDeviceHistoryMapper;

        public PatientMedicalDeviceHistoryRepository(IAutoTypeMapper<PatientMedicalDeviceHistory, PatientMedicalDeviceHistoryDto> patientMedicalDeviceHistoryMapper)
        {
            this.patientMedicalDeviceHistoryMapper = patientMedicalDeviceHistoryMapper;
        }

        public IEnumerable<PatientMedicalDeviceHistoryDto> GetCurrentMedicalDevices(ObjectContext objectContext, MedicalDeviceSearchCommand medicalDeviceSearchCommand)
        {
            // Runs the named fetch LoadCurrentMedicalDevices with the patient and visit as
            // parameters, filling the context. The local query below can only return what is
            // already held there, so this call must come first.
            objectContext.FetchEntityList(@"LoadCurrentMedicalDevices", new object[]
            {
                "@patientUid", medicalDeviceSearchCommand.PatientId,
                "@visitUid", medicalDeviceSearchCommand.VisitId,
            });

            var fetchSpecification = new FetchSpecification(typeof(PatientMedicalDeviceHistory));
            var qualifier = new DynamicQualifier();
            // The qualifier filters on patient alone. The visit narrows the result only through
            // the named fetch's parameter above.
            qualifier.AppendCondition(PatientMedicalDeviceHistory.PropertyNames.PatientUid, medicalDeviceSearchCommand.PatientId);
            fetchSpecification.Qualifier = qualifier.Qualifer;
            // GetLocalObjects queries the context's loaded objects rather than issuing a new
            // fetch.
            var currentMedicalDevices = objectContext.GetLocalObjects<PatientMedicalDeviceHistory>(fetchSpecification);

            var paramDtoList =
                currentMedicalDevices.Select(device => patientMedicalDeviceHistoryMapper.Map(device)).ToList();

            return paramDtoList;
        }

        public IEnumerable<PatientMedicalDeviceHistoryDto> GetMedicalDeviceHistoryByGroupingId(
            ObjectContext objectContext,
            Guid patientId,
            Guid groupingId)
        {
            var patientMedicalDeviceFactory = new PatientMedicalDeviceHistoryFactory(objectContext);

            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition(PatientMedicalDeviceHistory.PropertyNames.PatientUid, patientId);
            qualifier.AppendCondition(PatientMedicalDeviceHistory.PropertyNames.GroupingUid, groupingId);

            // IsCurrentHistoryRow descending places the current row (true) ahead of older rows.
            // Sequence descending then orders the rest from latest to earliest. For example, rows
            // with Sequence values of 09:00 and 10:00 come out as 10:00 first.
            var fetchSpecification = new FetchSpecification(patientMedicalDeviceFactory.EntityMap)
                                         {
                                             Qualifier = qualifier.Qualifer,
                                             SortOrderings = new[]
                                                                 {
                                                                     new PropertyComparer(PatientMedicalDeviceHistory.PropertyNames.IsCurrentHistoryRow, SortDirection.Descending),
                                                                     new PropertyComparer(PatientMedicalDeviceHistory.PropertyNames.Sequence, SortDirection.Descending),
                                                                 },
                                         };

            var deviceData = objectContext.GetObjects<PatientMedicalDeviceHistory>(fetchSpecification);

            var paramDtoList =
                deviceData.Select(device => patientMedicalDeviceHistoryMapper.Map(device)).ToList();

            return paramDtoList;
        }
    }
}
