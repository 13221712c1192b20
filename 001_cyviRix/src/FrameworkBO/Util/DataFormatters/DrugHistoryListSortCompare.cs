/*
 * Orders patient medications by building a sort string for each item and comparing the strings
 * case-insensitively. The string holds an active or inactive flag, the drug description, and the
 * stop and start dates turned into remaining-tick counts. Active medications come first, then drug
 * description, then later stop dates and later start dates. An item with no SIG details gets an
 * empty string and sorts before all others.
 */
using System;
using System.Collections;

using Neo.Core;

using cyviRix.Prm.BusinessObject;


namespace FrameworkBO.Util.DataFormatters
{
	/// <summary>
	/// Sorts patient medications by status, drug description and dates.
	/// </summary>
	public class DrugHistoryListSortCompare: IComparer
	{
		/// <summary>
		/// The date used to decide whether a medication is active. The constructor always replaces
		/// the initial value of today.
		/// </summary>
		private NeoDate asOfDate = NeoDate.Today;

		public DrugHistoryListSortCompare( NeoDate inAsOfDate)
		{			
			this.asOfDate = inAsOfDate;
		}

		private string BuildTag( RelPatientMedication item)
		{
            string sortTag = string.Empty;

			// Only medications with at least one SIG detail get a tag, since the description is
			// read from the first detail.
			if ( item.MedicationSIG.SIGDetailMedicationSIG.Count > 0 )
			{
                // A missing start date becomes MinValue and a missing stop date becomes MaxValue,
                // so an open-ended medication counts as stopping latest.
                DateTime startDate = DateTime.MinValue;
				DateTime stopDate = DateTime.MaxValue;

				if ( ! item.MedicationSIG.IsDBNullValue("OverallStartDate")) 
				{
					startDate = (DateTime)item.MedicationSIG.OverallStartDate;
				}
				if ( ! item.MedicationSIG.IsDBNullValue("OverallStopDate")) 
				{
					stopDate = (DateTime)item.MedicationSIG.OverallStopDate;
				}            

				// "A " sorts before "I ", which puts active medications ahead of inactive ones.
				sortTag = ( item.MedicationSIG.GetMedicationStatus( (DateTime)asOfDate) == MedicationStatus.Active ? "A " : "I " );
                sortTag += DrugDescription(item.MedicationSIG.SIGDetailMedicationSIG[0], false);

                // Subtracting from MaxValue inverts the order: a later stop date leaves fewer
                // ticks, and the zero-padded number then sorts earlier. A missing stop date gives
                // zero ticks and sorts first.
                TimeSpan tc = DateTime.MaxValue - stopDate;
                sortTag += tc.Ticks.ToString("00000000000000000000000000#");
                // Start dates get the same inversion, so among otherwise equal tags the later
                // start date comes first.
                tc = DateTime.MaxValue - startDate;
                sortTag += tc.Ticks.ToString("00000000000000000000000000#");
			}
			return sortTag;
		}


		int IComparer.Compare( object x, object y)
		{
			RelPatientMedication item1 = (RelPatientMedication)x;
			RelPatientMedication item2 = (RelPatientMedication)y;

			// CaseInsensitiveComparer uses the current culture, so drug names differing only in
			// case compare equal.
			CaseInsensitiveComparer compare = new CaseInsensitiveComparer();           
            return compare.Compare( BuildTag(item1), BuildTag( item2));
		}

        /// <summary>
        /// Builds the drug description of a SIG detail.
        /// </summary>
        /// <param name="sigDetail"></param>
        /// <param name="includeFrequency"></param>
        /// <returns></returns>
        private string DrugDescription(SIGDetail sigDetail, bool includeFrequency)
        {
            // Joins drug name, route, strength and strength units with spaces, skipping
            // database-null fields. Frequency is added only when requested, and the comparer never
            // requests it.
            System.Text.StringBuilder desc = new System.Text.StringBuilder();

            if (sigDetail != null)
            {
                if (!sigDetail.MedicationSIG.IsDBNullValue("DrugName"))
                {
                    desc.Append(sigDetail.MedicationSIG.DrugName);
                }

                if (!sigDetail.MedicationSIG.IsDBNullValue("Route"))
                {
                    desc.Append(" " + sigDetail.MedicationSIG.Route);
                }

                if (!sigDetail.MedicationSIG.IsDBNullValue("Strength"))
                {
                    desc.Append(" " + sigDetail.MedicationSIG.Strength);
                }

                if (!sigDetail.MedicationSIG.IsDBNullValue("StrengthUnits"))
                {
                    desc.Append(" " + sigDetail.MedicationSIG.StrengthUnits);
                }

                if (includeFrequency && !sigDetail.IsDBNullValue("Frequency"))
                {
                    desc.Append(" " + sigDetail.Frequency);
                }
            }

            return desc.ToString();
        }
	}
}
