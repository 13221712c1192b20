/*
 * Holds a diagnosis as ICD-9 and ICD-10 codes with short and long descriptions. The three-argument
 * constructor passes an empty ICD-10 code to the four-argument one.
 */
using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
	[Serializable]
	public class DrugDiagnosisItem
	{
		public string ICD9Code = "";
		public string ICD10Code = "";
		public string ShortDescription = "";
		public string LongDescription = "";

		public DrugDiagnosisItem()
		{
		}

		public DrugDiagnosisItem(string icd9Code, string shortDescription, string longDescription)
            : this(icd9Code, "", shortDescription, longDescription)
		{
		}

		public DrugDiagnosisItem(string icd9Code, string icd10Code, string shortDescription, string longDescription)
		{
			ICD9Code = icd9Code;
			ICD10Code = icd10Code;
			ShortDescription = shortDescription;
			LongDescription = longDescription;
		}
	}
}
