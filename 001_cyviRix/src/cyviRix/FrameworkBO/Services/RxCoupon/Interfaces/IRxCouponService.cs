using System;
using System.Xml;
using System.Threading.Tasks;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.RxCoupon;

namespace cyviRix.FrameworkBO.Services.RxCoupon.Interfaces
{
	/// <summary>
	/// Interface for RxCoupon document printing services
	/// </summary>
	public interface IRxCouponService
	{
		/// <summary>
		/// Gets RxCoupon documents for a single medication
		/// </summary>
		/// <param name="objContext">ObjectContext for database access</param>
		/// <param name="rvm">RelVisitMedication</param>
		/// <param name="loginName">User's login name</param>
		/// <returns>Download response</returns>
		Task<RxCouponDownloadResponseDto> GetRxDocumentsAsync(ObjectContext objContext, RelVisitMedication rvm, string loginName);

		/// <summary>
		/// Gets RxCoupon documents by RelVisitMedication UID
		/// </summary>
		/// <param name="objContext">ObjectContext for database access</param>
		/// <param name="relVisitMedicationUid">RelVisitMedication UID</param>
		/// <param name="loginName">User's login name</param>
		/// <returns>Download response</returns>
		Task<RxCouponDownloadResponseDto> GetRxDocumentsAsync(ObjectContext objContext, Guid relVisitMedicationUid, string loginName);

		/// <summary>
		/// Sends confirmation back to OptimizeRx
		/// </summary>
		bool SendOptimizeRxConfirmation(string transId, string method);

		/// <summary>
		/// Sends confirmation back to LDM
		/// </summary>
		bool SendLdmConfirmation(string transId, string type, string programId);

		/// <summary>
		/// Sends confirmation to Doceree
		/// </summary>
		bool SendDocereeConfirmation(XmlDocument xml);
	}
}
