using System;
using System.Collections.Generic;
using FrameworkBO.Server.AiDocumentLinking.Models;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	/// <summary>
	/// IMappingItemRepository
	/// </summary>
	public interface IMappingItemRepository
	{
		/// <summary>
		/// Load All Mapping by Mapsource
		/// </summary>
		void LoadMappings(ObjectContext objectContext, Guid mapSourceUid);

		/// <summary>
		/// Get the Mapping Source list by the given Mapsource
		/// </summary>
		/// <param name="fromName">From Name</param>
		/// <returns>MappingItem list</returns>
		List<MappingSourceToDestinationDto> GetRowsByFromName(string fromName);

		/// <summary>
		/// Get the Mapping Source list by the given Mapsource
		/// </summary>
		/// <param name="fromUid">From Uid</param>
		/// <returns>MappingItem list</returns>
		List<MappingSourceToDestinationDto> GetRowsByFromUid(Guid fromUid);

		/// <summary>
		/// Get All MappingItem
		/// </summary>
		List<MappingSourceToDestinationDto> GetAllItems();
	}
}
