/*
 * Builds an AutoMapper profile that turns NDD_DrugPackageSizes records into DrugPackageSizeDto,
 * filling the quantity fields from their nullable counterparts. When no dosage unit identifier is
 * stored, it finds one from the record's DosageUnitOfMeasure value.
 */
using AppService.Core.Models.Medication;
using AppService.Frameworks.Core.Extensions;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Rx
{
    public class RxDrugMapper : Profile
    {
        public RxDrugMapper()
        {
            CreateMap<NDD_DrugPackageSizes, DrugPackageSizeDto>()
                .ForMember(d => d.DosageQuantity, o =>
                    o.MapFrom(s => s.DosageQuantityNull))
                .ForMember(d => d.DosageUnitOfMeasureId, o =>
                    o.MapFrom(s => MapDosageUnitOfMeasureId(s)))
                .ForMember(d => d.PackageQuantity, o =>
                    o.MapFrom(s => s.PackageQuantityNull))
                .ForMember(d => d.RxQuantity, o =>
                    o.MapFrom(s => s.RxQuantityNull))
                .ForMember(d => d.RxUnitOfMeasureId, o =>
                    o.MapFrom(s => s.RxUnitOfMeasureId.AsNullable()));
        }

        private static Guid? MapDosageUnitOfMeasureId(NDD_DrugPackageSizes nddDrugPackageSize)
        {
            // An empty Guid means no identifier is stored, so DosageUnitOfMeasure is resolved
            // through ViewFindDispensable instead. Whatever that call returns, including null,
            // becomes DosageUnitOfMeasureId on the DTO.
            if (nddDrugPackageSize.DosageUnitOfMeasureId != Guid.Empty)
                return nddDrugPackageSize.DosageUnitOfMeasureId;

            return ViewFindDispensable.GetMedicationUnitUid(nddDrugPackageSize.DosageUnitOfMeasure);
        }
    }
}
