/*
 * Holds one person–contact link for a video lookup: both person Uids plus a flag for whether the
 * contact joins the telehealth call.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindVideoPersonContact : EntityObject
    {
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ContactPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// JoinTelehealthCall is a plain bool, so a row with no stored value cannot read as null.
        /// </summary>
        public bool JoinTelehealthCall { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    /// <summary>
    /// Rows made by this factory belong to the ObjectContext passed in.
    /// </summary>
    public class ViewFindVideoPersonContactFactory : ObjectFactory<ViewFindVideoPersonContact>
    {
        public ViewFindVideoPersonContactFactory(ObjectContext context) : base(context) { }
    }
}
