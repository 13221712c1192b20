/*
 * Registers two AutoMapper maps that flatten wrapper objects into medical device DTOs. The first
 * builds a MedicalDeviceEntityDto from a MedicalDeviceEntityMappingData, which carries a
 * PatientMedicalDeviceHistoryDto, a visit date and a dictionary of created dates keyed by grouping
 * id. The second builds a MedicalDeviceDto from a MedicalDeviceMappingData, which pairs a
 * MedicalDeviceEntityDto with device data, unique device data and a list of statuses. Because the
 * first map produces the type the second reads, an entity can pass through both. Two static
 * helpers do the lookups: one finds a created date by grouping id, the other a status name by
 * status id.
 */
using AppService.Core.Models.History;
using cyviRix.FrameworkBO.FND.History.MedicalDevice;
using AutoMapper;
using System.Linq;
using System;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Common;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND.History.MedicalDevice
{
    /// <summary>
    /// AutoMapper profile; the constructor only records map definitions, and mapping runs later
    /// through a mapper built from a configuration that includes this profile.
    /// </summary>
    public class MedicalDeviceEntityDataMapper : Profile
    {
        /// <summary>
        /// Every destination member is set explicitly, so each new DTO property needs its own
        /// ForMember line here or it falls back to AutoMapper's name matching against the wrapper
        /// type.
        /// </summary>
        public MedicalDeviceEntityDataMapper()
        {
            // Most members are copied from the nested history DTO, with these exceptions.
            // VisitDate comes from the wrapper itself. A VisitId of Guid.Empty becomes null, so
            // "no visit" always reaches the entity as null. CreatedDateTime is not stored on the
            // history row; GetCreatedDateTime looks it up by GroupingId.
            CreateMap<MedicalDeviceEntityMappingData, MedicalDeviceEntityDto>()

                //History Record properties
                .ForMember(x => x.PatientMedicalDeviceId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.PatientMedicalDeviceId))
                .ForMember(x => x.IsCurrentHistoryRow, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.IsCurrentHistoryRow))
                .ForMember(x => x.PatientId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.PatientId))
                .ForMember(x => x.VisitId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.VisitId == Guid.Empty ? (Guid?)null : s.PatientMedicalDeviceHistoryDto.VisitId))
                .ForMember(x => x.VisitDate, o => o.MapFrom(s => s.VisitDate))
                .ForMember(x => x.GroupingId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.GroupingId))

                //Device Specific Properties
                .ForMember(x => x.DeviceId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceId))
                .ForMember(x => x.BrandName, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.BrandName))
                .ForMember(x => x.GmdnPtName, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.GmdnPtName))
                .ForMember(x => x.DeviceXml, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceXml))
                .ForMember(x => x.UniqueDeviceId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.UniqueDeviceId))
                .ForMember(x => x.UniqueDeviceXml, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.UniqueDeviceXml))
                .ForMember(x => x.DeviceActiveDate, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceActiveDate.HasValue ? s.PatientMedicalDeviceHistoryDto.DeviceActiveDate.Value : (DateTime?)null))
                .ForMember(x => x.DeviceActiveDateTimeFrame, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceActiveDateTimeFrame))
                .ForMember(x => x.DeviceInactiveDate, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceInactiveDate.HasValue ? s.PatientMedicalDeviceHistoryDto.DeviceInactiveDate.Value : (DateTime?)null))
                .ForMember(x => x.DeviceInactiveDateTimeFrame, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.DeviceInactiveDateTimeFrame))
                .ForMember(x => x.IsDelete, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.IsDelete))
                .ForMember(x => x.Inactive, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.Inactive))
                .ForMember(x => x.Notes, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.Notes))
                .ForMember(x => x.ActiveDate, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.ActiveDate))
                .ForMember(x => x.InactiveDate, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.InactiveDate.HasValue ? s.PatientMedicalDeviceHistoryDto.InactiveDate.Value : (DateTime?)null))
                .ForMember(x => x.Sequence, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.Sequence))
                .ForMember(x => x.MedicalDeviceStatusId, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.MedicalDeviceStatusId))
                .ForMember(x => x.LastModifiedById, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.LastModifiedById))
                .ForMember(x => x.LastModifiedDate, o => o.MapFrom(s => s.PatientMedicalDeviceHistoryDto.LastModifiedDate))
                .ForMember(x => x.CreatedDateTime, o => o.MapFrom(s => GetCreatedDateTime(s)));

            // PatientMedicalDeviceHistoryId is filled from the entity's PatientMedicalDeviceId.
            // ErrorMessage is ignored, so configuration validation passes and the value stays at
            // its default. MedicalDeviceStatusName is resolved against the supplied status list.
            // BrandName comes from MedicalDeviceData, not from the entity's own BrandName, so the
            // two sources can disagree.
            CreateMap<MedicalDeviceMappingData, MedicalDeviceDto>()
                // Core device history properties
                .ForMember(x => x.PatientMedicalDeviceHistoryId, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.PatientMedicalDeviceId))
                .ForMember(x => x.IsCurrentHistoryRow, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.IsCurrentHistoryRow))
                .ForMember(x => x.PatientId, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.PatientId))
                .ForMember(x => x.VisitId, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.VisitId))
                .ForMember(x => x.VisitDate, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.VisitDate))
                .ForMember(x => x.GroupingId, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.GroupingId))
                .ForMember(x => x.DeviceActiveDate, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.DeviceActiveDate))
                .ForMember(x => x.DeviceActiveDateTimeFrame, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.DeviceActiveDateTimeFrame))
                .ForMember(x => x.DeviceInactiveDate, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.DeviceInactiveDate))
                .ForMember(x => x.DeviceInactiveDateTimeFrame, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.DeviceInactiveDateTimeFrame))
                .ForMember(x => x.MedicalDeviceStatusId, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.MedicalDeviceStatusId))
                .ForMember(x => x.Notes, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.Notes))
                .ForMember(x => x.IsDelete, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.IsDelete))
                .ForMember(x => x.Inactive, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.Inactive))
                .ForMember(x => x.ErrorMessage, o => o.Ignore())
                .ForMember(x => x.MedicalDeviceStatusName, o => 
                    o.MapFrom(s => GetMedicalDeviceStatusName(s.MedicalDeviceEntityDto.MedicalDeviceStatusId, s.MedicalDeviceStatuses)))
                .ForMember(x => x.ActiveDate, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.ActiveDate))
                .ForMember(x => x.InactiveDate, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.InactiveDate.HasValue ? s.MedicalDeviceEntityDto.InactiveDate.Value : (DateTime?)null))
                .ForMember(x => x.Sequence, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.Sequence))
                .ForMember(x => x.CreatedDateTime, o => 
                    o.MapFrom(s => s.MedicalDeviceEntityDto.CreatedDateTime))
                
                // Medical device specific properties
                .ForMember(x => x.BrandName, o => 
                    o.MapFrom(s => s.MedicalDeviceData.BrandName))
                .ForMember(x => x.CompanyName, o => 
                    o.MapFrom(s => s.MedicalDeviceData.CompanyName))
                .ForMember(x => x.ContainsNaturalRubberLatex, o => 
                    o.MapFrom(s => s.MedicalDeviceData.ContainsNaturalRubberLatex))
                .ForMember(x => x.DeviceDescription, o => 
                    o.MapFrom(s => s.MedicalDeviceData.DeviceDescription))
                .ForMember(x => x.DeviceHctp, o => 
                    o.MapFrom(s => s.MedicalDeviceData.DeviceHctp))
                .ForMember(x => x.DeviceName, o => 
                    o.MapFrom(s => s.MedicalDeviceData.DeviceName))
                .ForMember(x => x.ModelNumber, o => 
                    o.MapFrom(s => s.MedicalDeviceData.ModelNumber))
                    .ForMember(x => x.MriSafetyStatus, o => 
                    o.MapFrom(s => s.MedicalDeviceData.MriSafetyStatus))
                    
                    // Unique device identifier properties
                    .ForMember(x => x.DeviceIdentifier, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.DeviceIdentifier))
                .ForMember(x => x.DonationId, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.DonationId))
                .ForMember(x => x.ExpirationDate, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.ExpirationDate))
                .ForMember(x => x.IssuingAgency, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.IssuingAgency))
                .ForMember(x => x.LotNumber, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.LotNumber))
                .ForMember(x => x.ManufacturingDate, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.ManufacturingDate))
                .ForMember(x => x.SerialNumber, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.SerialNumber))
                .ForMember(x => x.UniqueDeviceIdentifier, o => 
                    o.MapFrom(s => s.MedicalDeviceUniqueDeviceData.UniqueDeviceIdentifier));

        }

        /// <summary>
        /// Gives every history row in a group the same created date. For example, if
        /// GroupCreatedDates maps grouping G to a date D, each row whose GroupingId is G gets D.
        /// </summary>
        private static DateTime? GetCreatedDateTime(MedicalDeviceEntityMappingData source)
        {
            // A null or empty dictionary means there is nothing to look up, so the method returns
            // null here. This also guards the TryGetValue call below against a null dictionary.
            if (source.GroupCreatedDates == null || !source.GroupCreatedDates.Any())
                return default;

            // Needed because GroupingId is nullable and reading .Value on a missing value throws.
            // Rows without a grouping id get no created date.
            if (!source.PatientMedicalDeviceHistoryDto.GroupingId.HasValue)
                return default;

            // The bool result is ignored. On a miss, createdDate holds the default of the
            // dictionary's value type, and that value is what gets returned.
            source.GroupCreatedDates.TryGetValue(source.PatientMedicalDeviceHistoryDto.GroupingId.Value, out var createdDate);
            // The returned value is converted to DateTime? if the dictionary stores plain DateTime
            // values.
            return createdDate;
        }

        /// <summary>
        /// Converts medical device status UID to name.
        /// </summary>
        /// <param name="medicalDeviceStatusId">The medical device status UID.</param>
        /// <param name="medicalDeviceStatuses">Available medical device statuses.</param>
        /// <returns>Medical device status name or empty string if not found.</returns>
        private static string GetMedicalDeviceStatusName(Guid? medicalDeviceStatusId, IList<MedicalDeviceStatusDto> medicalDeviceStatuses)
        {
            // A missing id and Guid.Empty are both treated as "no status" and return an empty
            // string. A list entry whose uid is Guid.Empty therefore can never match.
            if (!medicalDeviceStatusId.HasValue || medicalDeviceStatusId.Value == Guid.Empty)
                return string.Empty;

            // A null status list yields an empty name instead of throwing inside Where.
            if (medicalDeviceStatuses == null)
                return string.Empty;

            // Stays empty when no entry matches, so callers get "" rather than null for an unknown
            // id.
            var status = string.Empty;

            // The Guid is compared with the Guid? using lifted equality. Entries are scanned in
            // list order, and the break below stops at the first match.
            foreach (var medicalDeviceStatusDto in medicalDeviceStatuses.Where(item => item.MedicalDeviceStatusUid == medicalDeviceStatusId))
            {
                // If duplicate uids exist, the first entry's Name wins. A null Name is passed
                // through unchanged.
                status = medicalDeviceStatusDto.Name;
                // Stops after the first match, so later entries with the same uid are never read.
                break;
            }

            // Returns the matched name, or the empty string set above when nothing in the list had
            // this id.
            return status;
        }
    }
}
