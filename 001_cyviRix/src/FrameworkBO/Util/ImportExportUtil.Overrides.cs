using System;
using System.Xml;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace FrameworkBO.Util
{
	public partial class ImportExportUtil
	{
		/// <summary>
		/// An imported override column (the XML of a clinic center's or a provider's override of a knowledge-base row)
		/// is laid over that row's override for the clinic center or provider this import is for.
		/// </summary>
		protected void HandleOverride(IEntityObject eo, Type propType, string propertyName, string value, bool isClinicCenter)
		{
			IKdb kdb = eo as IKdb;
			if (kdb == null || string.IsNullOrEmpty(value) || (isClinicCenter ? clinicCenterUid : providerUid) == Guid.Empty)
				return;

			IKdbOverride kdbOverride = isClinicCenter ? kdb.GetClinicCenterKdbHide(clinicCenterUid, true) : kdb.GetProviderKdbHide(providerUid, true);
			XmlDocument imported = new XmlDocument();
			imported.LoadXml(value);
			XmlUtil.CopyAttributes(imported.DocumentElement, kdbOverride.Element, true);
		}
	}
}
