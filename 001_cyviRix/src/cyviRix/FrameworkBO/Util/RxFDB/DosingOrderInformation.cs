/*
 * Groups the dosing orders for one indication and one patient age range in days, with a
 * default-order flag.
 */
using System;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
	[Serializable]
	public class DosingOrderInformation
	{
		public int AgeInDaysHigh = 0;
		public int AgeInDaysLow = 0;
		public string AgeRange = "";
		public bool DefaultOrder = false;
		public DosingOrder[] DosingOrders;
		public string HitIndicationDescription = "";
		public string IndicationDescription = "";
	}
}
