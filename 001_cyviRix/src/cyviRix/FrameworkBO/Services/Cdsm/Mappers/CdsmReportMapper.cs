/*
 * An AutoMapper profile for the reports exchange. Outgoing requests map CustomerUuId and
 * SessionUuId onto the Persivia names, whose casing differs. Incoming results become CdsmReports,
 * with each record converted through the record map.
 */
using cyviRix.FrameworkBO.Services.Cdsm.Models;
using PersiviaCdsmGetReportsResult = cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models.PersiviaCdsmGetReportsResult;
using PersiviaRecord = cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models.PersiviaCdsmGetReportsResult.PersiviaRecord;
using PersiviaCdsmGetReportsRequest = cyviRix.FrameworkBO.WebServices.RestClients.Persivia.Cdsm.Models.PersiviaCdsmGetReportsRequest;
using AutoMapper;

namespace cyviRix.FrameworkBO.Services.Cdsm.Mappers
{
    public class CdsmReportMapper : Profile
    {
        public CdsmReportMapper()
        {
            CreateMap<PersiviaRecord, CdsmReports.CdsmReport>();

            // Records are converted with the PersiviaRecord map above, which must be registered in
            // the same configuration.
            CreateMap<PersiviaCdsmGetReportsResult, CdsmReports>()
                .ForMember(d => d.Records, o => { o.MapFrom(s => s.Records); })
                .ForMember(d => d.Error, o => { o.Ignore(); });

            CreateMap<CdsmGetReportsRequest, PersiviaCdsmGetReportsRequest>()
                .ForMember(d => d.CustomerUUID, o => { o.MapFrom(s => s.CustomerUuId); })
                .ForMember(d => d.SessionUUID, o => { o.MapFrom(s => s.SessionUuId); });
        }
    }
}
