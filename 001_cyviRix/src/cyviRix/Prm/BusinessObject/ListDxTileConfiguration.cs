/*
 * Dx tile configuration entry with a Guid key, a Name, a Range held as free text and an
 * AutoSyncDxs flag. The file declares no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDxTileConfiguration : EntityObject
    {
        public bool AutoSyncDxs { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid DxTileConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Range { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
