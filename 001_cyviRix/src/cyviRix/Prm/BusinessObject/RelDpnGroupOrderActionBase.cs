/*
 * Abstract base that declares only the OrderActionTimes enum, numbered 0 to 3.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class RelDpnGroupOrderActionBase : EntityObject
    {
        public enum OrderActionTimes { EveryChange = 0, OnClose = 1, OnSave = 2, Orderable = 3 }
    }
}
