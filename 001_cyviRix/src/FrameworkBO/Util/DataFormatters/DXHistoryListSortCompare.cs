/*
 * Orders diagnosis history entries by Name, using a culture-sensitive comparison. Entries with the
 * same name are ordered newest LastModifiedDate first.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public class DXHistoryListSortCompare: IComparer
    {
        public DXHistoryListSortCompare()
        {
            
        }


        int IComparer.Compare(object x, object y)
        {
            PatientProblemDiagnosisHistory item1 = (PatientProblemDiagnosisHistory)x;
            PatientProblemDiagnosisHistory item2 = (PatientProblemDiagnosisHistory)y;

            if (item1.Name == item2.Name)//sort by date if Name are same
            {
                // The arguments are swapped, so for two entries with the same name, the one
                // modified later sorts first.
                return DateTime.Compare(item2.LastModifiedDate, item1.LastModifiedDate);
            }
            else//otherwise sort by Name
            {               
                return String.Compare(item1.Name, item2.Name);
            } 
        }
    }
}
