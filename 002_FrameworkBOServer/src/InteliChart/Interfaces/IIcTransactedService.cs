/*
 * Manages IcTransacted entries, each tied to an InteliChart API name and to one or two pairs of a
 * Dralano table name and a Uid. Each call takes an ObjectContext. Apart from CreateTransacted and
 * CreateRelTransacted, every operation has two overloads: one for a single table/Uid pair and one
 * for two pairs. Insert returns the IcTransacted, and Locate returns a nullable Guid. The review
 * and delete-sent setters return a Guid.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IIcTransactedService
	{
		IcTransacted CreateTransacted(ObjectContext context, string inteliChartApiName);
		/// <summary>
		/// CreateRelTransacted attaches one table name and Uid to an existing transacted Uid and
		/// returns nothing.
		/// </summary>
		void CreateRelTransacted(ObjectContext context, Guid transactedUid, string dralanoTableName, Guid uid);

		IcTransacted InsertTransactedUid(ObjectContext context, string inteliChartApiName, string dralanoTableName, Guid uid);
		IcTransacted InsertTransactedUid(ObjectContext context, string inteliChartApiName, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2);

		Guid? LocateTransactedUid(ObjectContext context, string inteliChartMessageType, string dralanoTableName, Guid uid);
		Guid? LocateTransactedUid(ObjectContext context, string inteliChartMessageType, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2);

		/// <summary>
		/// The reviewed setters take a review DateTime and a reject reason; the delete-sent setters
		/// below take a DateTime and a bool flag instead.
		/// </summary>
		Guid SetIcTransactedReviewed(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, string rejectReason, string dralanoTableName, Guid uid);
		Guid SetIcTransactedReviewed(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, string rejectReason, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2);

		Guid SetIcTransactedDeleteSent(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, bool deleteSent, string dralanoTableName, Guid uid);
		Guid SetIcTransactedDeleteSent(ObjectContext context, string inteliChartMessageApiName, DateTime reviewed, bool deleteSent, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2);

		/// <summary>
		/// The delete overloads return nothing, so callers get no Uid back.
		/// </summary>
		void DeleteIcTransactedRow(ObjectContext objectContext, string inteliChartMessageApiName, string dralanoTableName, Guid uid);
		void DeleteIcTransactedRow(ObjectContext objectContext, string inteliChartMessageApiName, string dralanoTableName1, Guid uid1, string dralanoTableName2, Guid uid2);
	}
}
