/*
 * Keeps a serializable, ordered list of DrugItem objects. Each item's Order field holds its
 * 1-based position: Add assigns it, and RemoveByOrder rewrites it for every item.
 */
using FirstDataBank;
using System;
using System.Collections;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    #region DrugItemCollection Class
    [Serializable]
    public class DrugItemCollection : CollectionBase
    {
        public DrugItemCollection()
        {
        }

        public void Add(DrugItem drugItem)
        {
            List.Add(drugItem);
            // Count already includes the new item, so the first item added gets Order 1 and the
            // third gets 3.
            drugItem.Order = Count;
        }

        public void RemoveByOrder(int Order)
        {
            // Only the first item with a matching Order is removed. If none matches, the
            // renumbering below still runs.
            for (int count = 0; count < Count; count++)
            {
                if (((DrugItem)(List[count])).Order == Order)
                {
                    List.RemoveAt(count);
                    break;
                }
            }
            // Closes the gap: removing Order 2 from 1,2,3 leaves 1,2.
            for (int count = 0; count < Count; count++)
            {
                ((DrugItem)(List[count])).Order = (count + 1);
            }
        }
        public DrugItem Item(int Index)
        {
            // An out-of-range index returns null instead of throwing.
            if (Index >= 0 && Index < Count)
            {
                return (DrugItem)List[Index];
            }

            return null;
        }

        public void SetItem(int Index, DrugItem Item)
        {
            if (Index >= 0 && Index < Count)
            {
                List[Index] = Item;
            }
        }
    }
    #endregion //DrugItemCollection Class
}
