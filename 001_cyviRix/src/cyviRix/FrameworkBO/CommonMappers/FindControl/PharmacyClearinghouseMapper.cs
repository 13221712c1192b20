/*
 * AutoMapper profile that maps a pharmacy clearinghouse list item to its find-control DTO. Id
 * comes from PharmacyClearinghouseUid and the related providers are flattened into a Guid array.
 * The production and QA gateway and mailbox fields are grouped into two mode-settings objects
 * under InterfaceDetails.
 */
using System;
using System.Linq;
using AutoMapper;
using cyviRix.FrameworkBO.CommonMappers.FindControl;
using AppService.Core.Models.FindControl;
using cyviRix.Prm.BusinessObject;


namespace cyviRix.FrameworkBO.CommonMappers.FindControl
{
    public class PharmacyClearinghouseMapper : Profile
    {
        public PharmacyClearinghouseMapper()
        {
            CreateMap<ListPharmacyClearinghouse, FcPharmacyClearinghouseDto>()
                .ForMember(d => d.Providers, o => o.MapFrom(s => GetProviders(s)))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.PharmacyClearinghouseUid))
                .ForMember(d => d.InterfaceDetails, o => o.MapFrom(s => MapInterfaceDetails(s)));
        }

        private FcPharmacyClearinghouseDto.InterfaceDetailsDto MapInterfaceDetails(ListPharmacyClearinghouse ph)
        {
            // TestMode is read by property name through GetProperty. The production columns fill
            // ProductionModeSettings and the QA columns fill TestModeSettings.
            return new FcPharmacyClearinghouseDto.InterfaceDetailsDto()
            {
                TestMode = ph.GetProperty<bool>("TestMode"),
                ProductionModeSettings = new FcPharmacyClearinghouseDto.InterfaceDetailsDto.ModeSettings()
                {
                    GatewayUrl = ph.ProductionGatewayUrl,
                    GatewayLoginID = ph.ProductionHTTPUserName,
                    GatewayPassword = ph.ProductionHTTPPassword,
                    MailboxUrl = ph.ProductionMailboxUrl,
                    MailboxName = ph.ProductionMailboxName,
                    MailboxPassword = ph.ProductionMailboxPassword
                },
                TestModeSettings = new FcPharmacyClearinghouseDto.InterfaceDetailsDto.ModeSettings()
                {
                    GatewayUrl = ph.QAGatewayUrl,
                    GatewayLoginID = ph.QAHTTPUserName,
                    GatewayPassword = ph.QAHTTPPassword,
                    MailboxUrl = ph.QAMailboxUrl,
                    MailboxName = ph.QAMailboxName,
                    MailboxPassword = ph.QAMailboxPassword
                }
            };
        }

        /// <summary>
        /// Reads the provider relation by property name. When the relation is null, the result is
        /// an empty array, so Providers is set to an empty array rather than null.
        /// </summary>
        private Guid[] GetProviders(ListPharmacyClearinghouse pharmacyClearinghouse)
        {
            RelProviderPharmacyClearinghouseRelation relation = pharmacyClearinghouse.GetProperty<RelProviderPharmacyClearinghouseRelation>("RelProviderPharmacyClearinghousePharmacyClearinghouse");

            if (relation != null)
            {
                return relation.Select(p => p.ProviderUid).ToArray();
            }

            return Array.Empty<Guid>();
        }

    }
}
