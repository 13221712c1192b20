/*
 * Orders DosingOrderInformation objects for a non-generic sort by building a text key for each and
 * comparing the keys case-insensitively under the current culture. A key is a space when
 * DefaultOrder is set, followed by IndicationDescription, or by HitIndicationDescription when the
 * first is null or empty.
 */
using System;
using System.Text;
using System.Collections;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    public class SortDosingComparer : IComparer
    {
        public SortDosingComparer()
        {
        }

        int IComparer.Compare(Object x, Object y)
        {
            // Both casts throw InvalidCastException if the sorted list holds any other type.
            DosingOrderInformation xInfo = (DosingOrderInformation)x;
            DosingOrderInformation yInfo = (DosingOrderInformation)y;

            StringBuilder comBonx = new StringBuilder();
            StringBuilder comBony = new StringBuilder();

            // Example: a default entry described as "Pain" gets the key " Pain", and an entry with
            // neither description gets an empty key.
            if (xInfo.DefaultOrder)
            {
                comBonx.Append(" ");
            }

            if (yInfo.DefaultOrder)
            {
                comBony.Append(" ");
            }

            if (!String.IsNullOrEmpty(xInfo.IndicationDescription))
            {
                comBonx.Append(xInfo.IndicationDescription);
            }
            else if (!String.IsNullOrEmpty(xInfo.HitIndicationDescription))
            {
                comBonx.Append(xInfo.HitIndicationDescription);
            }

            if (!String.IsNullOrEmpty(yInfo.IndicationDescription))
            {
                comBony.Append(yInfo.IndicationDescription);
            }
            else if (!String.IsNullOrEmpty(yInfo.HitIndicationDescription))
            {
                comBony.Append(yInfo.HitIndicationDescription);
            }

            return new CaseInsensitiveComparer().Compare(comBonx.ToString(), comBony.ToString());
        }
    }
}
