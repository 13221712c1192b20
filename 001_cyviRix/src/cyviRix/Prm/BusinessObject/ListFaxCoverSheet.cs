/*
 * Fax cover sheet list entity that exposes only its Guid key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFaxCoverSheet : EntityObject
    {
        public Guid FaxCoverSheetUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
