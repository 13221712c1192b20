/*
 * Routes a serialized credit card request message to ProcessClientRequest, which does the
 * validation and processing. There are two entry points, and both lead to the same private helper.
 * Start is used when the class runs as a sync task and takes the message from its first parameter.
 * ClientRequest takes the message string directly. A new ProcessClientRequest is built for every
 * call, so nothing is kept between requests.
 */
using System;

using cyviRix.Framework.Exceptions;

using cyviRix.Framework.Service;
using cyviRix.Framework.Interfaces;
using AppService.Core.Repositories;

namespace FrameworkBO.Util.CreditCard
{
	/// <summary>
	/// Class that serves as the generic starting point to call the appropriate
	/// amount and Credit Calls functionality.
	/// 
	/// Note: This object allows for the calling of AMOUNT class functions directly
	/// or to call EasyPay Credit Card Class functions
	/// Inputs : IDBContext Object, XML Processing Instruction (PROCESSING_INSTRUCTION)
	/// </summary>
	public class CreditCardUtilities : SecuredSyncTask, ICreditCardUtilities
	{
		#region Public Methods

		/// <summary>
		/// Starts the task with the first entry of the parameter list as the request message
		/// from <see cref="cyviRix.Framework.Service.ISyncTask"/>
		/// </summary>
		/// <param name="idbContext">
		/// The database connection instance 
		/// <see cref="cyviRix.Framework.Interfaces.IDBContext">cyviRix.Framework.Interfaces.IDBContext</see>
		/// </param>
		/// <param name="parameters">The list of parameters to be used to start the task</param>
		/// <returns>The result of the operation.</returns>
		public override object Start(IDBContext idbContext, params object[] parameters)
		{
			// A null or empty parameter list returns this plain text string instead of a
			// serialized response message, and no processor is created.
			if (parameters == null || parameters.Length == 0)
				return "Parameter list is empty.";

			// Only the first parameter is used, turned into the request message with ToString; any
			// further entries are ignored.
			return processRequest(idbContext, parameters[0].ToString());
		}

		/// <summary>
		/// This method validates the query request for an EasyPay query, an AMOUNT query or a batch settlement query and
		/// then calls the appropriate method to validate and process the request.
		/// </summary>
		/// <param name="idbContext">
		/// The database connection instance 
		/// <see cref="cyviRix.Framework.Interfaces.IDBContext">cyviRix.Framework.Interfaces.IDBContext</see>
		/// </param>
		/// <param name="requestMessage">
		/// A serialized instance of a 
		/// <see cref="CreditCard.RequestMessageType">
		/// CreditCard.RequestMessageType
		/// </see>
		/// </param>
		/// <returns>A serialized instance of a <see cref="CreditCard.ResponseMessageType">CreditCard.ResponseMessageType</see></returns>
		public string ClientRequest(IDBContext idbContext, string requestMessage)
		{
			// Follows the same path as Start but skips the parameter list check, so the string is
			// handed on exactly as given.
			return processRequest(idbContext, requestMessage);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method hands the request over to the client request processing.
		/// </summary>
		/// <param name="idbContext">
		/// The database connection instance 
		/// <see cref="cyviRix.Framework.Interfaces.IDBContext">cyviRix.Framework.Interfaces.IDBContext</see>
		/// </param>
		/// <param name="requestMessage">
		/// A serialized instance of a 
		/// <see cref="CreditCard.RequestMessageType">
		/// CreditCard.RequestMessageType
		/// </see>
		/// </param>
		/// <returns>A serialized instance of a <see cref="CreditCard.ResponseMessageType">CreditCard.ResponseMessageType</see></returns>
		private string processRequest(IDBContext idbContext, string requestMessage)
		{
			// Created per call and not kept, so each request starts with fresh processor state.
			ProcessClientRequest processRequest = new ProcessClientRequest();
			return processRequest.ProcessRequest(idbContext, requestMessage);
		}

		#endregion
	}
}
