/*
 * DPN group entity. It holds a Guid key, a Name, Notes, a MaxNodeLevel count and five fixed text
 * columns that describe node levels 0 to 4. The file declares no factory, so instances come from
 * elsewhere.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDpnGroup : EntityObject
    {
        public Guid DpnGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The class enforces no link between MaxNodeLevel and the five fixed Node0 to Node4
        /// description columns. Any limit on the level count has to come from the caller.
        /// </summary>
        public int MaxNodeLevel { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Node0Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Node1Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Node2Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Node3Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Node4Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
