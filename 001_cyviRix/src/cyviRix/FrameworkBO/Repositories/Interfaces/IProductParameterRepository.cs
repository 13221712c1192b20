/*
 * Reads and writes product parameters, keyed either by Guid or by name. The reads come in three
 * forms: synchronous calls that manage their own context, synchronous calls given an
 * ObjectContext, and asynchronous calls given an IObjectContextAsync. Methods whose names end in 2
 * return the ListProductParameter business object instead of the DTO.
 */
using System;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Interfaces {
	public interface IProductParameterRepository : IRepositoryBase {
		ProductParameterDto Read(Guid productParameterUid);

		ProductParameterDto ReadByName(string productParameterName);
        
		/// <summary>
		/// Each typed setter writes one value column, chosen by the method, to the parameter with
		/// the given Guid.
		/// </summary>
		void SetIntegerValue(Guid productParameterUid, int integerValue);

		void SetGuidValue(Guid productParameterUid, Guid guidValue);

		void SetBooleanValue(Guid productParameterUid, bool value);

		/// <summary>
		/// renameIfAlreadyExists defaults to false, so a plain call does not ask the implementation
		/// to rename a clashing parameter.
		/// </summary>
		void Create(Guid productParameterUid, string productParameterName, bool renameIfAlreadyExists = false);

        /// <summary>
        /// Both the name and the Guid are passed, so the implementation can identify the parameter
        /// by either one.
        /// </summary>
        void UpdateStringValue(string productParameterName, Guid productParameterUid, string stringValue);
        /// <summary>
        /// Same key as Read(ObjectContext, Guid), but returns the business object, which stays tied
        /// to the given context.
        /// </summary>
        ListProductParameter Read2(ObjectContext objectContext, Guid productParameterUid);
        ProductParameterDto Read(ObjectContext objectContext, Guid productParameterUid);
        ProductParameterDto ReadByName(ObjectContext objectContext, string productParameterName);
        
        /// <summary>
        /// Async counterparts of the context-taking reads; they need an IObjectContextAsync rather
        /// than an ObjectContext.
        /// </summary>
        Task<ListProductParameter> ReadAsync2(IObjectContextAsync objectContext, Guid productParameterUid);
        Task<ProductParameterDto> ReadAsync(IObjectContextAsync objectContext, Guid productParameterUid);
        Task<ProductParameterDto> ReadByNameAsync(IObjectContextAsync objectContext, string productParameterName);
        Task<ListProductParameter> ReadByNameAsync2(IObjectContextAsync objectContext, string productParameterName);
	}
}
