/*
 * Links a fax cover sheet item to its cover sheet through the FaxCoverSheetUid key, which both the
 * getter and the setter use.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FaxCoverSheetItem : EntityObject
    {
        public ListFaxCoverSheet FaxCoverSheet { get { return GetRelatedObject<ListFaxCoverSheet>("FaxCoverSheetUid"); } set { SetRelatedObject("FaxCoverSheetUid", value); } }
    }

    public class FaxCoverSheetItemFactory : ObjectFactory<FaxCoverSheetItem>
    {
        public FaxCoverSheetItemFactory(ObjectContext context) : base(context) { }
    }
}
