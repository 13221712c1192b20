/*
 * Maps a procedure row to typed properties and links it to the rows around it. These are a history
 * group, a ListMisc row used as its procedure group, up to four ListProcedureModifier rows in
 * separate columns, and the category, laboratory order and vaccine type link rows found by
 * ProcedureUid. Each related-object property and its Guid partner rest on the same key column.
 * ListProcedureFactory creates and finds these objects in a given ObjectContext.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListProcedure : EntityObject, cyviRix.Prm.BusinessObject.Interfaces.IProcedure
    {
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DefaultDontClaim { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public int FDB_MEDID { get { return GetValue<int>(); } set { SetValue(value); } }
        public bool GenerateObservationOrder { get { return GetValue<bool>(); } set { SetValue(value); } }
        public HistoryGroup HistoryGroup { get { return GetRelatedObject<HistoryGroup>("HistoryGroupUid"); } set { SetRelatedObject("HistoryGroupUid", value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// IDDescription and IDDescriptionWithModifiers are separate stored columns. Nothing here
        /// derives either one from the other or from the modifier links.
        /// </summary>
        public string IDDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string IDDescriptionWithModifiers { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsCreated is a stored column here, not the row-state check that ListQuestion.IsCreated
        /// uses.
        /// </summary>
        public bool IsCreated { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsEM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LongDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ProcedureCodeTypeName is stored beside ProcedureCodeTypeUid, and this class does not
        /// keep the two in step.
        /// </summary>
        public string ProcedureCodeTypeName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProcedureCodeTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMisc ProcedureGroup { get { return GetRelatedObject<ListMisc>("ProcedureGroupUid"); } set { SetRelatedObject("ProcedureGroupUid", value); } }
        public Guid ProcedureGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The four modifier slots are independent key columns. Nothing here stops one modifier
        /// from appearing in two slots, and nothing requires the slots to be filled in order.
        /// </summary>
        public ListProcedureModifier ProcedureModifier1 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier1Uid"); } set { SetRelatedObject("ProcedureModifier1Uid", value); } }
        public Guid ProcedureModifier1Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier2 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier2Uid"); } set { SetRelatedObject("ProcedureModifier2Uid", value); } }
        public Guid ProcedureModifier2Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier3 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier3Uid"); } set { SetRelatedObject("ProcedureModifier3Uid", value); } }
        public Guid ProcedureModifier3Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedureModifier ProcedureModifier4 { get { return GetRelatedObject<ListProcedureModifier>("ProcedureModifier4Uid"); } set { SetRelatedObject("ProcedureModifier4Uid", value); } }
        public Guid ProcedureModifier4Uid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// These three lists are read through the link rows whose ProcedureUid column matches this
        /// procedure.
        /// </summary>
        public IEntityObjectList<RelProcedureCategory> RelProcedureCategoryProcedure { get { return GetRelatedObjects<RelProcedureCategory>("ProcedureUid"); } }
        public IEntityObjectList<RelProcedureLaboratoryOrder> RelProcedureLaboratoryOrderProcedure { get { return GetRelatedObjects<RelProcedureLaboratoryOrder>("ProcedureUid"); } }
        public IEntityObjectList<RelProcedureTypeofVaccine> RelProcedureTypeofVaccineProcedure { get { return GetRelatedObjects<RelProcedureTypeofVaccine>("ProcedureUid"); } }
        public bool RequireDpn { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ShortDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Unit { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// UnitNull reads the same Unit column as a nullable int, so an empty unit comes back as
        /// null. Assigning null through it clears the column, which Unit cannot express.
        /// </summary>
        public int? UnitNull { get { return GetValue<int?>("Unit"); } set { SetValue(value, "Unit"); } }

        /// <summary>The types of vaccine the procedure is linked to.</summary>
        public List<Guid> GetTypeOfVaccinesRelatedToProcedure()
        {
            // Each link row contributes one TypeofVaccineUid, and duplicates are kept. A procedure
            // with no vaccine links gives an empty list.
            return RelProcedureTypeofVaccineProcedure.Select(r => r.TypeofVaccineUid).ToList();
        }
    }

    public class ListProcedureFactory : ObjectFactory<ListProcedure>
    {
        public ListProcedureFactory(ObjectContext context) : base(context) { }
    }
}
