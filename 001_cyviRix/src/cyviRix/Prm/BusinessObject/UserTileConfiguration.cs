/*
 * Entity object pairing a user uid and a tile configuration uid with a string Data value, each
 * property read and written through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UserTileConfiguration : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TileConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserTileConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
