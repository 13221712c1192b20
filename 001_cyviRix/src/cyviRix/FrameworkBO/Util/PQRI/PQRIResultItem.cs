/*
 * Holds one PQRI measure applied to a visit. PQRIResultComparer implements the non-generic
 * IComparer and orders such items case-insensitively by disease group, then by name, ascending or
 * descending.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using Neo.Core;

namespace cyviRix.FrameworkBO.Util.PQRI
{
    /// <summary>
    /// A class that is returned from the PQRI rule engine when processing visit data.
    /// This class contains the PQRI measure that is to be applied against a visit.
    /// </summary>
    public class PQRIMeasureResultItem
  {
        /// <summary>
        /// Strings start empty and Guids as Guid.Empty, so the comparer can pad DiseaseGroup and
        /// append Name without null checks; Order and PassRecurrenceInterval keep their defaults.
        /// </summary>
        public PQRIMeasureResultItem()
      {
            PQRIMeasureUid = Guid.Empty;
            DiseaseGroup = string.Empty;
            Name = string.Empty;
            Notes = string.Empty;
            QualifyingVisitDiagnosisUid = Guid.Empty;
            VisitProcedureUid = Guid.Empty;
      }

        public PQRIMeasureResultItem(Guid pqriMeasureUid)
      {
            PQRIMeasureUid = pqriMeasureUid;
            DiseaseGroup = string.Empty;
            Name = string.Empty;
            Notes = string.Empty;
            QualifyingVisitDiagnosisUid = Guid.Empty;
            VisitProcedureUid = Guid.Empty;
      }

        public Guid PQRIMeasureUid;
        public string DiseaseGroup;
        public string Name;
        public string Notes;
        public Guid QualifyingVisitDiagnosisUid;
        public Guid VisitProcedureUid;
        public NeoDate PassRecurrenceInterval;
        public int Order;
             
    }

    public class PQRIResultComparer : IComparer
    {
        private bool descending;

        public PQRIResultComparer(bool descending)
        {
            this.descending = descending;
        }

        int IComparer.Compare(object x, object y)
        {
            // Both arguments must be PQRIMeasureResultItem instances; anything else becomes null
            // here and the next line throws.
            PQRIMeasureResultItem item1 = x as PQRIMeasureResultItem;
            PQRIMeasureResultItem item2 = y as PQRIMeasureResultItem; 
            // Padding the group to 300 characters puts Name at a fixed offset, so the group
            // decides first: "A" vs "AB" compares ' ' with 'B' at index 1, and "A" sorts first
            // whatever the names. A group of 300 or more characters is not padded, so its name
            // follows directly.
            string itemX = item1.DiseaseGroup;
            itemX = itemX.PadRight(300, ' ');
            itemX += item1.Name;
            string itemY = item2.DiseaseGroup;
            itemY = itemY.PadRight(300, ' ');
            itemY += item2.Name;
            // Descending swaps the operands instead of negating the result.
            if (descending)
                return new CaseInsensitiveComparer().Compare(itemY, itemX);
            return new CaseInsensitiveComparer().Compare(itemX, itemY);
        }
    }
};
