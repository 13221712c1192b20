/*
 * Turns one replication status view row into a client DTO that holds separate download and upload
 * status DTOs, all filled from that same row. The client map passes the whole source row to its
 * DownloadStatus and UploadStatus members, so AutoMapper fills them through the two status maps
 * declared before it. All three maps must therefore live in the same mapper configuration. Date
 * members go through the MinDateToNull converter instead of being copied directly.
 */
using cyviRix.FrameworkBO.Mappers.ValueConverters;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.HomeDashboard.ReplicationClient;
using AutoMapper;

namespace cyviRix.FrameworkBO.HomeDashboard.ReplicationClient
{
    /// <summary>
    /// The maps take effect only once this profile is added to an AutoMapper configuration.
    /// </summary>
    public class HdReplicationClientMapper : Profile
    {
        /// <summary>
        /// AutoMapper reads a profile's maps from its constructor, so every map for these DTOs is
        /// declared here.
        /// </summary>
        public HdReplicationClientMapper()
        {
            // Each Download-prefixed view column feeds the unprefixed DTO member, for example
            // DownloadPending into Pending. Patients and Messages come from the Null-suffixed
            // source properties rather than from similarly named columns.
            CreateMap<ViewReplicationStatus, ReplicationClientDownloadStatusDto>()
                .ForMember(d => d.StartAt,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.DownloadStartAt))
                .ForMember(d => d.Patients,
                    o => o.MapFrom(s => s.PatientsToDownloadNull))
                .ForMember(d => d.Messages,
                    o => o.MapFrom(s => s.MessagesToDownloadNull))
                .ForMember(d => d.Pending,
                    o => o.MapFrom(s => s.DownloadPending))
                .ForMember(d => d.Failures,
                    o => o.MapFrom(s => s.DownloadFailures))
                .ForMember(d => d.Total,
                    o => o.MapFrom(s => s.DownloadTotal))
                .ForMember(d => d.TableInProgress,
                    o => o.MapFrom(s => s.DownloadTableInProgress))
                .ForMember(d => d.LastCopiedObjectInProgress,
                    o => o.MapFrom(s => s.LastCopiedObjectInDownloadTableInProgress))
                .ForMember(d => d.Status,
                    o => o.MapFrom(s => s.DownloadStatus))
                .ForMember(d => d.LastCompletedFailures,
                    o => o.MapFrom(s => s.LastDownloadCompletedFailures))
                .ForMember(d => d.LastCompletedDate,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.LastDownloadCompletedDate));

            // Mirrors the download map member for member with Upload columns, so a member added to
            // one status DTO needs its line in both maps.
            CreateMap<ViewReplicationStatus, ReplicationClientUploadStatusDto>()
                .ForMember(d => d.StartAt,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.UploadStartAt))
                .ForMember(d => d.Patients,
                    o => o.MapFrom(s => s.PatientsToUploadNull))
                .ForMember(d => d.Messages,
                    o => o.MapFrom(s => s.MessagesToUploadNull))
                .ForMember(d => d.Pending,
                    o => o.MapFrom(s => s.UploadPending))
                .ForMember(d => d.Failures,
                    o => o.MapFrom(s => s.UploadFailures))
                .ForMember(d => d.Total,
                    o => o.MapFrom(s => s.UploadTotal))
                .ForMember(d => d.TableInProgress,
                    o => o.MapFrom(s => s.UploadTableInProgress))
                .ForMember(d => d.LastCopiedObjectInProgress,
                    o => o.MapFrom(s => s.LastCopiedObjectInUploadTableInProgress))
                .ForMember(d => d.Status,
                    o => o.MapFrom(s => s.UploadStatus))
                .ForMember(d => d.LastCompletedFailures,
                    o => o.MapFrom(s => s.LastUploadCompletedFailures))
                .ForMember(d => d.LastCompletedDate,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.LastUploadCompletedDate));

            // CacheMachineUid becomes ReplicationClientId. OwnerData is ignored, so configuration
            // validation does not report it as unmapped, and this mapping leaves it unset.
            CreateMap<ViewReplicationStatus, ReplicationClientDto>()
                .ForMember(d => d.ReplicationClientId,
                    o => o.MapFrom(s => s.CacheMachineUid))
                .ForMember(d => d.InitialReplicationCompletedDate,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.InitialReplicationCompletedDate))
                .ForMember(d => d.LogonAt,
                    o => o.ConvertUsing(new MinDateToNull(), s => s.LogonAt))
                .ForMember(d => d.DownloadStatus,
                    o => o.MapFrom(s => s))
                .ForMember(d => d.UploadStatus,
                    o => o.MapFrom(s => s))
                .ForMember(d => d.OwnerData,
                    o => o.Ignore());
        }
    }
}
