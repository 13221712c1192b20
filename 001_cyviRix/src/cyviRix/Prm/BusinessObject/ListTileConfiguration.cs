/*
 * Holds a tile's configuration text with the Guid keys of its tile type and its UI configuration,
 * a key that ListUIConfiguration also uses as its own; no factory is declared.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTileConfiguration : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TileConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TileTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UIConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
