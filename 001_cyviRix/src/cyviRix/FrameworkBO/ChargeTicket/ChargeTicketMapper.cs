/*
 * Registers AutoMapper maps that turn charge ticket category rows, charge ticket procedure rows,
 * procedure lookup rows and list procedures into charge ticket DTOs, and turn a service order DTO
 * into an order service detail. The row types carry an SP or SO suffix, and each pair gets
 * near-identical maps that differ only in the ticket type stamped on category details. The private
 * static helpers are called from inside the map expressions. They take the lab from a procedure's
 * first lab order link, gather up to four numbered modifier slots into a list, and spread a
 * modifier list back into four numbered name/uid pairs by position.
 */
using System;
using System.Linq;
using AppService.Core.Models.ChargeTicket;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FND.History;
using AppService.Core.Utilities;

namespace cyviRix.FrameworkBO.ChargeTicket
{
    /// <summary>
    /// AutoMapper runs the constructor when the profile is added to a configuration, so every map
    /// below exists only after that registration.
    /// </summary>
    public class ChargeTicketMapper : Profile
    {
        public ChargeTicketMapper()
        {
            // IsHidden and IsDefaultSelectedCategory are always false here, whatever the row
            // holds; Color stays null when ColorNull has no value, otherwise the stored integer is
            // converted to an RGBA string.
            CreateMap<RelChargeTicketCategorySP, ChargeTicketCategoryDto>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.CategoryName))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Uid))
                .ForMember(d => d.IsHidden, o => o.MapFrom(s => false))
                .ForMember(d => d.IsDefaultSelectedCategory, o => o.MapFrom(s => false))
                .ForMember(d => d.Color, o => o.MapFrom(s => s.ColorNull.HasValue ? CustomColorConverter.ConvertFromIntegerToRGBAString(s.ColorNull.Value) : null));

            // TicketType is fixed to ChargeTicket for these rows. ChargeTicketCategory is mapped
            // from the whole row, so AutoMapper resolves it through whatever map exists from this
            // row type to that member's type. Every other member is ignored, so configuration
            // validation does not report them as unmapped.
            CreateMap<RelChargeTicketCategorySP, ChargeTicketCategoryDetail>()
                .ForMember(d => d.TicketType, o =>
                                                    o.MapFrom(s => ChargeTicketCategoryDetail.ChargeTicketType.ChargeTicket))
                                                .ForMember(d => d.ChargeTicketId, o =>
                                                    o.MapFrom(s => s.ChargeTicketUid))
                                                .ForMember(d => d.ChargeTicketCategory, o =>
                                                    o.MapFrom(s => s))
                                                .ForAllOtherMembers(d => d.Ignore());

            // A row points either at a procedure or at a procedure panel; Description falls back
            // to the panel name only when Procedure is null, while the other members read from
            // Procedure. ProcedureTypeofVaccine gets a new empty DTO on each mapping.
            CreateMap<RelChargeTicketSP, IChargeTicketProcItemDto>()
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Procedure != null ? s.Procedure.IDDescriptionWithModifiers : s.ProcedurePanel.Name))
                .ForMember(d => d.ProcedureId, o => o.MapFrom(s => s.ProcedureUid))
                .ForMember(d => d.ProcedurePanelId, o => o.MapFrom(s => s.ProcedurePanelUid))
                .ForMember(d => d.ShortDescription, o => o.MapFrom(s => s.Procedure.ShortDescription))
                .ForMember(d => d.Code, o => o.MapFrom(s => s.Procedure.Code))
                .ForMember(d => d.IsEM, o => o.MapFrom(s => s.Procedure.IsEM))
                .ForMember(d => d.LaboratoryId, o => o.MapFrom(s => MapLaboratoryIdForProcedure(s.Procedure)))
                .ForMember(d => d.Lab, o => o.MapFrom(s => MapLabNameForProcedure(s.Procedure)))
                .ForMember(d => d.Qty, o => o.MapFrom(s => s.Procedure.Unit))
                .ForMember(d => d.AddToHistoryGroupId, o => o.MapFrom(s => s.Procedure.HistoryGroupUid))
                .ForMember(d => d.HistoryGroupName, o => o.MapFrom(s => s.Procedure.HistoryGroup != null ? s.Procedure.HistoryGroup.Name : null))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.Procedure.Notes))
                .ForMember(d => d.ProcedureTypeofVaccine, o => o.MapFrom(s => new ProcedureTypeofVaccineDto()))
                .ForMember(d => d.Modifiers, o => o.MapFrom(s => MapModifiersToDto(s.Procedure)))
                .ForMember(d => d.MedId, o => o.MapFrom(s => s.Procedure.FDB_MEDID));

            // Same category rules as the map for the SP row type: both flags forced false and
            // Color converted only when ColorNull has a value.
            CreateMap<RelChargeTicketCategorySO, ChargeTicketCategoryDto>()
                .ForMember(d => d.Name, o => o.MapFrom(s => s.CategoryName))
                .ForMember(d => d.Id, o => o.MapFrom(s => s.Uid))
                .ForMember(d => d.IsHidden, o => o.MapFrom(s => false))
                .ForMember(d => d.IsDefaultSelectedCategory, o => o.MapFrom(s => false))
                .ForMember(d => d.Color, o => o.MapFrom(s => s.ColorNull.HasValue ? CustomColorConverter.ConvertFromIntegerToRGBAString(s.ColorNull.Value) : null));

            // Differs from the SP category detail map only in TicketType, which is SpecificOrder
            // here.
            CreateMap<RelChargeTicketCategorySO, ChargeTicketCategoryDetail>()
                .ForMember(d => d.TicketType, o =>
                    o.MapFrom(s => ChargeTicketCategoryDetail.ChargeTicketType.SpecificOrder))
                .ForMember(d => d.ChargeTicketId, o =>
                    o.MapFrom(s => s.ChargeTicketUid))
                .ForMember(d => d.ChargeTicketCategory, o =>
                    o.MapFrom(s => s))
                .ForAllOtherMembers(d => d.Ignore());


            // Member-for-member copy of the SP procedure item map; a change made to one is not
            // applied to the other.
            CreateMap<RelChargeTicketSO, IChargeTicketProcItemDto>()
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Procedure != null ? s.Procedure.IDDescriptionWithModifiers : s.ProcedurePanel.Name))
                .ForMember(d => d.ProcedureId, o => o.MapFrom(s => s.ProcedureUid))
                .ForMember(d => d.ProcedurePanelId, o => o.MapFrom(s => s.ProcedurePanelUid))
                .ForMember(d => d.ShortDescription, o => o.MapFrom(s => s.Procedure.ShortDescription))
                .ForMember(d => d.Code, o => o.MapFrom(s => s.Procedure.Code))
                .ForMember(d => d.IsEM, o => o.MapFrom(s => s.Procedure.IsEM))
                .ForMember(d => d.LaboratoryId, o => o.MapFrom(s => MapLaboratoryIdForProcedure(s.Procedure)))
                .ForMember(d => d.Lab, o => o.MapFrom(s => MapLabNameForProcedure(s.Procedure)))
                .ForMember(d => d.Qty, o => o.MapFrom(s => s.Procedure.Unit))
                .ForMember(d => d.AddToHistoryGroupId, o => o.MapFrom(s => s.Procedure.HistoryGroupUid))
                .ForMember(d => d.HistoryGroupName, o => o.MapFrom(s => s.Procedure.HistoryGroup != null ? s.Procedure.HistoryGroup.Name : null))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.Procedure.Notes))
                .ForMember(d => d.ProcedureTypeofVaccine, o => o.MapFrom(s => new ProcedureTypeofVaccineDto()))
                .ForMember(d => d.Modifiers, o => o.MapFrom(s => MapModifiersToDto(s.Procedure)))
                .ForMember(d => d.MedId, o => o.MapFrom(s => s.Procedure.FDB_MEDID));

            // Lab id and name come straight from view columns here rather than through the lab
            // helpers. DisplayOrder is always 0 and ProcedurePanelId is left unset. For
            // Description, Code "A1" with ShortDescription "Visit" gives "(A1) Visit", and an
            // empty or null code gives just "Visit".
            CreateMap<ViewFindProcedure_DST, IChargeTicketProcItemDto>()
                .ForMember(d => d.Description,
                    o => o.MapFrom(s => string.IsNullOrEmpty(s.Code) ? s.ShortDescription : $"({s.Code}) {s.ShortDescription}"))
                .ForMember(d => d.ProcedureId, o => o.MapFrom(s => s.ProcedureUid))
                .ForMember(d => d.LaboratoryId, o => o.MapFrom(s => s.LaboratoryUid))
                .ForMember(d => d.Lab, o => o.MapFrom(s => s.LaboratoryName))
                .ForMember(d => d.Qty, o => o.MapFrom(s => s.Unit))
                .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => 0))
                .ForMember(d => d.ProcedurePanelId, o => o.Ignore())
                .ForMember(d => d.AddToHistoryGroupId, o => o.MapFrom(s => s.HistoryGroupUid))
                .ForMember(d => d.ProcedureTypeofVaccine, o => o.MapFrom(s => new ProcedureTypeofVaccineDto()))
                .ForMember(d => d.Modifiers, o => o.MapFrom(s => MapModifiersForDstToDto(s)))
                .ForMember(d => d.MedId, o => o.MapFrom(s => s.FDB_MEDID));

            // Reads the procedure's own fields rather than going through a charge ticket row.
            // DisplayOrder is 0 and ProcedurePanelId is ignored, so a panel id has to be set by
            // the caller or by the sortable wrapper map below.
            CreateMap<ListProcedure, IChargeTicketProcItemDto>()
                .ForMember(d => d.Description, o => o.MapFrom(s => s.IDDescriptionWithModifiers))
                .ForMember(d => d.ProcedureId, o => o.MapFrom(s => s.ProcedureUid))
                .ForMember(d => d.ShortDescription, o => o.MapFrom(s => s.ShortDescription))
                .ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
                .ForMember(d => d.IsEM, o => o.MapFrom(s => s.IsEM))
                .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => 0))
                .ForMember(d => d.ProcedurePanelId, o => o.Ignore())
                .ForMember(d => d.LaboratoryId, o => o.MapFrom(s => MapLaboratoryIdForProcedure(s)))
                .ForMember(d => d.Lab, o => o.MapFrom(s => MapLabNameForProcedure(s)))
                .ForMember(d => d.Qty, o => o.MapFrom(s => s.Unit))
                .ForMember(d => d.AddToHistoryGroupId, o => o.MapFrom(s => s.HistoryGroupUid))
                .ForMember(d => d.HistoryGroupName, o => o.MapFrom(s => s.HistoryGroup != null ? s.HistoryGroup.Name : null))
                .ForMember(d => d.Notes, o => o.MapFrom(s => s.Notes))
                .ForMember(d => d.ProcedureTypeofVaccine, o => o.MapFrom(s => new ProcedureTypeofVaccineDto()))
                .ForMember(d => d.Modifiers, o => o.MapFrom(s => MapModifiersToDto(s)))
                .ForMember(d => d.MedId, o => o.MapFrom(s => s.FDB_MEDID));


            // Item is built from Procedure through the map registered for that type. ForPath then
            // writes ProcedurePanelUid into the nested Item.ProcedurePanelId, which the item maps
            // above ignore for procedure sources.
            CreateMap<ProcedureWPanelUidMapperDto, SortableChargeTicketProcItemDto>()
                .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => s.DisplayOrder))
                .ForMember(d => d.Item, o => o.MapFrom(s => s.Procedure))
                .ForPath(d => d.Item.ProcedurePanelId, o => o.MapFrom(s => s.ProcedurePanelUid));

            // The Modifiers list is not copied as a list. Positions 0 to 3 are spread into the
            // four ModifierName/ProcedureModifierUid pairs, and a missing position yields an empty
            // name and Guid.Empty. A null TypeOfVaccineId becomes Guid.Empty. Ignored members are
            // never written, so when mapping onto an existing detail object those members keep
            // their current values.
            CreateMap<IChargeTicketServiceOrderDto, AppService.Core.Models.FND.DST.OrderServiceDetailDto>()
                .ForMember(d => d.Pk, o => o.MapFrom(s => s.Pk))
                .ForMember(d => d.ProcedureUid, o => o.MapFrom(s => s.ProcedureId))
                .ForMember(d => d.Modifiers, o => o.Ignore())
                .ForMember(d => d.ModifierName1, o => o.MapFrom(s => MapProcedureModifierName(s, 0)))
                .ForMember(d => d.ProcedureModifier1Uid, o => o.MapFrom(s => MapProcedureModifierId(s, 0)))
                .ForMember(d => d.ModifierName2, o => o.MapFrom(s => MapProcedureModifierName(s, 1)))
                .ForMember(d => d.ProcedureModifier2Uid, o => o.MapFrom(s => MapProcedureModifierId(s, 1)))
                .ForMember(d => d.ModifierName3, o => o.MapFrom(s => MapProcedureModifierName(s, 2)))
                .ForMember(d => d.ProcedureModifier3Uid, o => o.MapFrom(s => MapProcedureModifierId(s, 2)))
                .ForMember(d => d.ModifierName4, o => o.MapFrom(s => MapProcedureModifierName(s, 3)))
                .ForMember(d => d.ProcedureModifier4Uid, o => o.MapFrom(s => MapProcedureModifierId(s, 3)))
                .ForMember(d => d.LaboratoryUid, o => o.MapFrom(s => s.LaboratoryId))
                .ForMember(d => d.Negation, o => o.Ignore())
                .ForMember(d => d.NegationReasonUid, o => o.MapFrom(s => s.NegationReasonId))
                .ForMember(d => d.Include, o => o.Ignore())
                .ForMember(d => d.AddToHistoryGroupUid, o => o.MapFrom(s => s.AddToHistoryGroupId))
                .ForMember(d => d.ProcedurePanelUid, o => o.MapFrom(s => s.ProcedurePanelId))
                .ForMember(d => d.ProcedureCategoryId, o => o.MapFrom(s => s.ProcedureCategoryId))
                .ForMember(d => d.DisplayOrder, o => o.Ignore())
                .ForMember(d => d.IsEM, o => o.MapFrom(s => s.IsEM))
                .ForMember(d => d.IsStrikeoutLabOrder, o => o.MapFrom(s => s.IsStrikeoutLabOrder))
                // for frmOrderService: something explicitly set demographics to null
                .ForMember(x => x.Demographics, o => o.Ignore())
                .ForMember(d => d.VisitProcedureDXAssociation, o => o.Ignore())
                .ForMember(d => d.TypeOfVaccineId,
                    o => o.MapFrom((s => s.TypeOfVaccineId.HasValue ? s.TypeOfVaccineId : Guid.Empty)))
                .ForMember(x => x.ABN, o => o.Ignore())
                .ForMember(x => x.IsDPNPresent, o => o.Ignore())
                .ForMember(x => x.IsImmunizationProcedureComplete, o => o.Ignore())
                .ForMember(x => x.UserDefinedTemplateList, o => o.Ignore())
                .ForMember(x => x.DpnList, o => o.Ignore())
                .ForMember(x => x.DpnGroupUid, o => o.Ignore())
                .ForMember(x => x.UserDefinedTemplateUid, o => o.Ignore())
                .ForMember(x => x.AucCdsmStatus, o => o.Ignore())
                .ForMember(x => x.CanSendOrder, o => o.Ignore());
        }

        /// <summary>
        /// Returns the id of the modifier at the given zero-based position, or Guid.Empty when
        /// there is no list or no element there. For example, with two modifiers, index 2 gives
        /// Empty.
        /// </summary>
        private static Guid MapProcedureModifierId(IChargeTicketServiceOrderDto source, int index)
        {
            if (source.Modifiers == null)
            {
                return Guid.Empty;
            }

            // ElementAtOrDefault returns the default (null) instead of throwing when the index is
            // past the end; that covers lists shorter than four.
            var result = source.Modifiers.ElementAtOrDefault(index);
            if (result != null)
            {
                return result.Id;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Name counterpart of MapProcedureModifierId, using the same position rules; a missing
        /// list or position gives string.Empty rather than null.
        /// </summary>
        private static string MapProcedureModifierName(IChargeTicketServiceOrderDto source, int index)
        {
            if (source.Modifiers == null)
            {
                return string.Empty;
            }

            var result = source.Modifiers.ElementAtOrDefault(index);
            if (result != null)
            {
                return result.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the first lab order link is read, so a procedure linked to several lab orders
        /// reports the first one's lab. Guid.Empty stands for "no lab" when there are no links or
        /// the first link's lab uid is null.
        /// </summary>
        private static Guid MapLaboratoryIdForProcedure(ListProcedure procedure)
        {
            if (procedure.RelProcedureLaboratoryOrderProcedure.Count == 0)
            {
                return Guid.Empty;
            }

            // The null-conditional turns a missing LaboratoryOrder into a null uid, which falls
            // into the Empty branch below.
            var laboratoryUid = procedure.RelProcedureLaboratoryOrderProcedure[0].LaboratoryOrder?.LaboratoryUid;
            if (laboratoryUid == null) // not sure if this applies 100% of time, but seems right
            {
                return Guid.Empty;
            }
            return laboratoryUid.Value;
        }


        /// <summary>
        /// Uses the same first-link rule as MapLaboratoryIdForProcedure but returns null, not an
        /// empty string, when there is no link, no lab order or no laboratory.
        /// </summary>
        private static string MapLabNameForProcedure(ListProcedure procedure)
        {
            if (procedure.RelProcedureLaboratoryOrderProcedure.Count == 0)
            {
                return null;
            }
            return procedure.RelProcedureLaboratoryOrderProcedure[0].LaboratoryOrder?.Laboratory?.Name;
        }

        /// <summary>
        /// Checks modifier slots 1 to 4 in order and skips any slot whose uid is Guid.Empty, so the
        /// list is compacted. For example, with slots 1 and 3 set the list has two entries and slot
        /// 3's modifier sits at index 1. Names come from the ProcedureModifierN navigation objects,
        /// so each set slot needs its related modifier loaded.
        /// </summary>
        private static System.Collections.Generic.List<ChargeTicketModifierDto> MapModifiersToDto(ListProcedure procedure)
        {
            // A procedure with no modifiers yields an empty list, not null.
            var result = new System.Collections.Generic.List<ChargeTicketModifierDto>();

            if (procedure.ProcedureModifier1Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = procedure.ProcedureModifier1Uid,
                    Name = procedure.ProcedureModifier1.Modifier
                });
            }
            if (procedure.ProcedureModifier2Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = procedure.ProcedureModifier2Uid,
                    Name = procedure.ProcedureModifier2.Modifier
                });
            }
            if (procedure.ProcedureModifier3Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = procedure.ProcedureModifier3Uid,
                    Name = procedure.ProcedureModifier3.Modifier
                });
            }
            if (procedure.ProcedureModifier4Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = procedure.ProcedureModifier4Uid,
                    Name = procedure.ProcedureModifier4.Modifier
                });
            }

            return result;
        }

        /// <summary>
        /// Same slot order and skipping rules as MapModifiersToDto, but the names are plain string
        /// columns on the view row, so no related objects are needed.
        /// </summary>
        private static System.Collections.Generic.List<ChargeTicketModifierDto> MapModifiersForDstToDto(ViewFindProcedure_DST dst)
        {
            var result = new System.Collections.Generic.List<ChargeTicketModifierDto>();

            if (dst.ProcedureModifier1Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = dst.ProcedureModifier1Uid,
                    Name = dst.ProcedureModifier1
                });
            }
            if (dst.ProcedureModifier2Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = dst.ProcedureModifier2Uid,
                    Name = dst.ProcedureModifier2
                });
            }
            if (dst.ProcedureModifier3Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = dst.ProcedureModifier3Uid,
                    Name = dst.ProcedureModifier3
                });
            }
            if (dst.ProcedureModifier4Uid != Guid.Empty)
            {
                result.Add(new ChargeTicketModifierDto
                {
                    Id = dst.ProcedureModifier4Uid,
                    Name = dst.ProcedureModifier4
                });
            }

            // As in MapModifiersToDto, the result is an empty list rather than null when all four
            // uids are Guid.Empty.
            return result;
        }

    }
}
