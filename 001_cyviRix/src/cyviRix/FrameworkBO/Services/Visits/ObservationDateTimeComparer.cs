/*
 * Orders ObservationOrder objects by the date and time that ObservationFormatter.GetDateTime gives
 * for them. The newest comes first when descending is true, and the oldest first otherwise. If
 * either argument is not an ObservationOrder, the pair compares as equal.
 */
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using System.Collections;

namespace cyviRix.FrameworkBO.Services.Visits
{
    public class ObservationDateTimeComparer : IComparer
    {
        private readonly bool descending = true;

        public ObservationDateTimeComparer(bool descending)
        {
            this.descending = descending;
        }

        public int Compare(object x, object y)
        {
            var obOrder1 = x as ObservationOrder;
            if (obOrder1 != null)
            {
                var obOrder2 = y as ObservationOrder;
                if (obOrder2 != null)
                {
                    if (descending)
                    {
                        // Descending swaps the arguments, so a later order compares as smaller and
                        // sorts first.
                        return PrmDateTime.Compare((PrmDateTime)global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(obOrder2), (PrmDateTime)global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(obOrder1));
                    }
                    else
                    {
                        return PrmDateTime.Compare((PrmDateTime)global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(obOrder1), (PrmDateTime)global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(obOrder2));
                    }
                }
            }

            return 0;
        }
    }
}
