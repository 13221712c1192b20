using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
	/// <summary>
	/// This class represents an item in a drug allergy list.
    /// FDB_HIC_SEQN is used for allergy classes.
    /// NDDF_ID is used for the specific allergens.
	/// </summary>
	[Serializable]
	public class DrugAllergyItem
	{
		public string Answer = "";
		public string FDBIDType = string.Empty;
		public int FDB_HIC_SEQN = 0;
		public string DrugName = "";
		public int UserDefined = 0;

		public DrugAllergyItem()
		{
		}

		public DrugAllergyItem(string fdbIDType, int fdb_HIC_SEQN, string drugName, string answer, int userDefined)
		{
            FDBIDType = fdbIDType;
			FDB_HIC_SEQN = fdb_HIC_SEQN;
			DrugName = drugName;
			Answer = answer;
			UserDefined = userDefined;
		}
	}
}
