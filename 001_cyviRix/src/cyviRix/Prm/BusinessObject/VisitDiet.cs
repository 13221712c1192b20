/*
 * Links one diet from ListDiet to a visit, keeping a Name column of its own and marking removal
 * with IsDelete; no factory is declared here.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitDiet : EntityObject
    {
        public const string CurrentEntityName = "VisitDiet";
        public Guid VisitDietUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid DietUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes through the DietUid column, the same one the Guid property exposes.
        /// </summary>
        public ListDiet Diet { get { return GetRelatedObject<ListDiet>("DietUid"); } set { SetRelatedObject("DietUid", value); } }
    }
}
