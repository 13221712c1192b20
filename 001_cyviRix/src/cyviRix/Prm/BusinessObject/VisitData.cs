/*
 * Keeps a free-form data string for a visit, reached through the VisitUid column; no factory or
 * Guid key property is declared here.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitData : EntityObject
    {
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
    }
}
