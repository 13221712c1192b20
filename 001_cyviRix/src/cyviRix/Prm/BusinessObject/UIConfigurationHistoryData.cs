/*
 * Holds the text of one configuration history version, apart from the history row that points to
 * it by key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class UIConfigurationHistoryData : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UIConfigurationHistoryDataUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
