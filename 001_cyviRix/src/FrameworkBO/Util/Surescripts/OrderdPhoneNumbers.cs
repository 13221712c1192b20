/*
 * Ranks up to maxPhones phones into named slots for a directory entry. Callers Add phones, which
 * are numbered 1, 2, … in call order, and then call Order. Order moves the first work-type phone
 * to key "work", the first fax-type phone to key "fax", and the rest to keys "3", "4", … in add
 * order. GetOrderedPhoneNumber then reads a slot and returns null if it is empty. Each step
 * removes the phone it takes from the available set, so no phone fills two slots.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.Surescripts
{
    public class OrderdPhoneNumbers
    {
        /// <summary>
        /// This is the capacity; it also bounds the index scans in Order and caps the numbered keys
        /// at maxPhones + 2.
        /// </summary>
        private readonly int maxPhones;
        /// <summary>
        /// Running index used as the key of the next added phone; it starts at 1 after Clear.
        /// </summary>
        private int addedCount;
        private readonly Dictionary<int, Phone> availablePhoneNumbers = new Dictionary<int, Phone>();
        private readonly Dictionary<string, Phone> orderedPhoneNumbers = new Dictionary<string, Phone>();

        public OrderdPhoneNumbers(int maxPhones)
        {
            this.maxPhones = maxPhones;
            Clear();
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException once the available set already holds maxPhones
        /// phones.
        /// </summary>
        public void Add(Phone phone)
        {
            if (availablePhoneNumbers.Count >= maxPhones)
            {
                throw new ArgumentOutOfRangeException("OrderdPhoneNumbers.Add Too Many Phones, already added maxPhones: " + maxPhones);
            }
            ++addedCount;
            availablePhoneNumbers.Add(addedCount, phone);
        }

        public void Clear()
        {
            orderedPhoneNumbers.Clear();
            availablePhoneNumbers.Clear();
            addedCount = 0;
        }

        public Phone GetOrderedPhoneNumber(string id)
        {
            Phone pd;
            orderedPhoneNumbers.TryGetValue(id, out pd);
            return pd;
        }

        public bool IsFaxNumber(Guid phoneTypeUid)
        {
            return phoneTypeUid == SystemGuid.PhoneType_Fax;
        }

        public bool IsWorkNumber(Guid phoneTypeUid)
        {
            return phoneTypeUid == SystemGuid.PhoneType_Work;
        }

        /// <summary>
        /// Work and fax are claimed first, so only the phones left after them, including any second
        /// work or fax phone, get numbered keys.
        /// </summary>
        public void Order()
        {
            orderedPhoneNumbers.Clear();
            FindWorkNumber();
            FindFaxNumber();

            OrderRemaininPhoneNumbers();
        }

        private Phone GetAvailablePhoneNumber(int id)
        {
            Phone pd;
            availablePhoneNumbers.TryGetValue(id, out pd);
            return pd;
        }

        private bool AvailablePhoneNumberExists(int id)
        {
            Phone pd;
            availablePhoneNumbers.TryGetValue(id, out pd);
            return pd != null;
        }

        /// <summary>
        /// Scans indexes 1 to maxPhones so the earliest-added work phone wins; phones with empty
        /// numbers are skipped.
        /// </summary>
        private void FindWorkNumber()
        {
            for (var i = 1; i <= maxPhones; i++)
            {
                var pd = GetAvailablePhoneNumber(i);
                if (pd != null && !string.IsNullOrEmpty(pd.PhoneNumber) && IsWorkNumber(pd.PhoneTypeUid))
                {
                    orderedPhoneNumbers.Add("work", pd);

                    availablePhoneNumbers.Remove(i);
                    return;
                }
            }
        }

        private void FindFaxNumber()
        {
            for (var i = 1; i <= maxPhones; i++)
            {
                var pd = GetAvailablePhoneNumber(i);
                if (pd != null && !string.IsNullOrEmpty(pd.PhoneNumber) && IsFaxNumber(pd.PhoneTypeUid))
                {
                    orderedPhoneNumbers.Add("fax", pd);

                    availablePhoneNumbers.Remove(i);
                    return;
                }
            }
        }

        private void OrderRemaininPhoneNumbers()
        {
            var orderedIndex = 3;
            for (var i = 1; i <= maxPhones; i++)
            {
                orderedIndex = OrderRemaininPhoneNumber(i, orderedIndex);
            }
        }

        /// <summary>
        /// Gives the phone at one add index the next numbered key and returns the advanced key. It
        /// returns the key unchanged if that index is empty, was already taken, or the key would
        /// pass maxPhones + 2. Example with maxPhones 4: work at 1, fax at 3 and other phones at 2
        /// and 4 give keys "3" and "4".
        /// </summary>
        private int OrderRemaininPhoneNumber(int availablePhoneIndex, int orderedIndex)
        {
            if (orderedIndex > maxPhones + 2)
            {
                return orderedIndex;
            }
            var pd = GetAvailablePhoneNumber(availablePhoneIndex);
            if (pd == null || string.IsNullOrEmpty(pd.PhoneNumber))
            {
                return orderedIndex;
            }

            orderedPhoneNumbers.Add(orderedIndex.ToString(), pd);

            availablePhoneNumbers.Remove(availablePhoneIndex);

            ++orderedIndex;
            return orderedIndex;
        }
    }
}
