/*
 * Holds one row of a drug-code lookup. Every property reads and writes its value through the
 * GetValue/SetValue store inherited from EntityObject. ViewFindNDCFactory builds these rows
 * against a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindNDC : EntityObject
    {
        public bool DispenseAsWritten { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ObsoleteDate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StatusCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// alt_medid and medid below are int?, so a row with no value reads as null rather than
        /// zero.
        /// </summary>
        public int? alt_medid { get { return GetValue<int?>(); } set { SetValue(value); } }
        public int? medid { get { return GetValue<int?>(); } set { SetValue(value); } }
    }

    public class ViewFindNDCFactory : ObjectFactory<ViewFindNDC>
    {
        public ViewFindNDCFactory(ObjectContext context) : base(context) { }
    }
}
