/*
 * Places a DpnNode in a DpnGroup as one node of a tree. ParentRelDpnGroupDpnNodeUid holds a key of
 * the same kind as RelDpnGroupDpnNodeUid. NodeLevel and IsNodeLeaf record the node's depth and
 * whether it is a leaf. The Effective columns hold the per-placement name, natural language,
 * conjunctor, default and required flags, preselection and display order. AgeGroupUid, GenderUid,
 * Hide and Inactive further qualify the row.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelDpnGroupDpnNode : EntityObject
    {
        public Guid AgeGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListDpnNode DpnNode { get { return GetRelatedObject<ListDpnNode>("DpnNodeUid"); } set { SetRelatedObject("DpnNodeUid", value); } }
        public Guid DpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DpnNodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string EffectiveConjunctor { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// EffectiveDefaultFlag is a string, while EffectiveRequiredFlag and EffectivePreSelected
        /// are bools, so the flags are compared differently.
        /// </summary>
        public string EffectiveDefaultFlag { get { return GetValue<string>(); } set { SetValue(value); } }
        public int EffectiveDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string EffectiveName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EffectiveNaturalLanguage { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GenderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Hide { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool EffectivePreSelected { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool EffectiveRequiredFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsMultiSelect { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsNodeLeaf { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// NodeLevel and IsNodeLeaf are stored, not computed from the parent link, so whoever
        /// writes them has to keep them consistent with it.
        /// </summary>
        public int NodeLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ParentRelDpnGroupDpnNodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelDpnGroupDpnNodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
