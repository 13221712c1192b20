/*
 * Serves external material sources to users and records which sources a user has viewed. Settings
 * come from a stored procedure that loads categories with their sources. A location strategy is
 * picked per category through the injected factory, and each source is mapped into a DTO by the
 * AutoMapper profile below. To mark a source viewed, the code checks for an existing user link
 * row, loads the source with its category, and adds and saves a link row only when the category is
 * trackable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Ardalis.GuardClauses;
using AppService.Core.Models.ExternalMaterial;
using FrameworkBO.Server.Interfaces.ExternalMaterial;
using Neo.Core;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.ExternalMaterial.Strategies;
using static FrameworkBO.Server.Interfaces.ExternalMaterial.ExternalMaterialServiceArguments;

namespace FrameworkBO.Server.ExternalMaterial
{
	/// <summary>
	/// AutoMapper profile that flattens a source, its per-user view flag and its location into the
	/// DTO; category fields are read through the source's category navigation, so that navigation
	/// must be loaded.
	/// </summary>
	public class ExternalMaterialMappers: Profile
	{
		/// <summary>
		/// Intermediate object holding one source together with the values computed for the current
		/// user before mapping.
		/// </summary>
		public class ExternalMaterialSourceDetail
		{
			public bool IsViewed { get; set; }
			public ExternalMaterialLocationType Location { get; set; }
			public ExternalMaterialSource EMS { get; set; }
		}
		public ExternalMaterialMappers()
		{
			// PublishedDate becomes a month/day/four-digit-year string; in a custom format, '/'
			// takes the current culture's date separator.
			CreateMap<ExternalMaterialSourceDetail, ExternalMaterialSourceDto>()
			.ForMember(d => d.ExternalMaterialSourceId, 
				o => o.MapFrom(s => s.EMS.ExternalMaterialSourceUid))
			.ForMember(d => d.Name, 
				o => o.MapFrom(s => s.EMS.Name))
			.ForMember(d => d.URL, 
				o => o.MapFrom(s => s.EMS.URL))
			.ForMember(d => d.PublishedDate, 
				o => o.MapFrom(s => s.EMS.PublishedDate.ToString("MM/dd/yyyy")))
			.ForMember(d => d.CategoryId, 
				o => o.MapFrom(s => s.EMS.ExternalMaterialSourceCategoryUid))
			.ForMember(d => d.CategoryName, 
				o => o.MapFrom(s => s.EMS.ExternalMaterialSourceCategory.CategoryName))
			.ForMember(d => d.IsViewed, 
				o => o.MapFrom(s => s.IsViewed))
			.ForMember(d => d.IsTrackable, 
				o => o.MapFrom(s => s.EMS.ExternalMaterialSourceCategory.IsTrackable))
			.ForMember(d => d.Location, 
				o => o.MapFrom(s => s.Location))
			.ForMember(d => d.AdditionalData, 
				o => o.MapFrom(s => s.EMS.ExternalMaterialSourceCategory.AdditionalData));
		}	
	}

	public class ExternalMaterialService : IExternalMaterialService
	{
		private readonly IAutoTypeMapper<ExternalMaterialMappers.ExternalMaterialSourceDetail, ExternalMaterialSourceDto> _externalMaterialMapper;
		private readonly IExternalMaterialStrategyFactory _externalMaterialStrategyFactory;

		public ExternalMaterialService(IAutoTypeMapper<ExternalMaterialMappers.ExternalMaterialSourceDetail, ExternalMaterialSourceDto> externalMaterialMapper, IExternalMaterialStrategyFactory externalMaterialStrategyFactory)
		{
			_externalMaterialMapper = externalMaterialMapper;
			_externalMaterialStrategyFactory = externalMaterialStrategyFactory;
		}
		
		public async Task<ExternalMaterialSettingsDto> GetExternalMaterialSettingsAsync(ObjectContext objectContext, GetSettingArgs args)
		{
			var settings = new ExternalMaterialSettingsDto()
			{
				ExternalMaterialSource = await GetCurrentSettingsAsync(objectContext, args)
			};

			return settings;
		}

		/// <summary>
		/// Returns true only when a new view row was written, false for an already viewed or
		/// non-trackable source, and a failure when the source is not found.
		/// </summary>
		public async Task<CommandResult<bool>> SetExternalMaterialIsViewedAsync(ObjectContext objectContext, Guid externalMaterialSourceUid, Guid userId)
		{
			// Guard.Against.NullOrEmpty throws for Guid.Empty, so both ids must be real before any
			// query runs.
			Guard.Against.NullOrEmpty(externalMaterialSourceUid, nameof(externalMaterialSourceUid));
			Guard.Against.NullOrEmpty(userId, nameof(userId));
			
			var relViewed = await GetRelExternalMaterialSourceUserPrmAsync(objectContext, externalMaterialSourceUid, userId);

			// An existing row returns before the source is even loaded, so repeat calls write
			// nothing.
			if (relViewed != null)
			{
				return CommandResult.Success(false);
			}
			
			var externalMaterialSource = await GetExternalMaterialSourceAsync(objectContext, externalMaterialSourceUid);
			
			if (externalMaterialSource == null) 
			{
				return CommandResult.Failure<bool>("Unable to mark External Material as viewed, ExternalMaterialSource not defined.");
			}
			
			// IsTrackable comes from the category span requested in
			// GetExternalMaterialSourceAsync.
			if (!externalMaterialSource.ExternalMaterialSourceCategory.IsTrackable)
			{
				return CommandResult.Success(false);
			}
			
			await AddRelExternalMaterialSourceUserPrmRowForUserAsync(objectContext, externalMaterialSourceUid, userId);

			return CommandResult.Success(true);
		}

		private async Task<IEnumerable<ExternalMaterialSourceDto>> GetCurrentSettingsAsync(
			ObjectContext objectContext,
			GetSettingArgs args
			)
		{
			var categories = await GetCurrentExternalMaterialSourceFromDatabaseAsync(objectContext, args);

			return await MapCategories(objectContext, categories, args.UserId);
		}

		private async Task<List<ExternalMaterialSourceCategory>> GetCurrentExternalMaterialSourceFromDatabaseAsync(
			ObjectContext objectContext,
			GetSettingArgs args
		)
		{
			// The stored procedure takes version, build number and user; each category it returns
			// is later read through its source collection in ConvertCategoryToDetailsAsync.
			var categories = await objectContext
				.GetObjectsAsync<ExternalMaterialSourceCategory>(
					"ExternalMaterialSource_Get", 
					"@SearchVersion", args.SearchVersion,
					"@SearchBuildNumber", args.SearchBuildNumber,
					"@UserPRMUid", args.UserId);
			
			return categories.ToList();
		}

		private async Task<IEnumerable<ExternalMaterialSourceDto>> MapCategories(
			ObjectContext objectContext,
			IEnumerable<ExternalMaterialSourceCategory> categories,
			Guid userUid)
		{
			// Flattens the sources of all categories into one list, in category order and then in
			// source order within each category.
			var list = new List<ExternalMaterialSourceDto>();
			
			foreach (var category in categories)
			{
				var detail = await ConvertCategoryToDetailsAsync(objectContext, category, userUid);
				// Select is lazy, but AddRange enumerates it at once, so each detail is mapped
				// exactly once here.
				var mappings = detail.Select(source => _externalMaterialMapper.Map(source));
				
				list.AddRange(mappings);
			}
			
			return list;
		}

		private async Task<List<ExternalMaterialMappers.ExternalMaterialSourceDetail>> ConvertCategoryToDetailsAsync(
			ObjectContext objectContext,
			ExternalMaterialSourceCategory category,
			Guid userUid
			)
		{
			var details = new List<ExternalMaterialMappers.ExternalMaterialSourceDetail>();
			// The strategy is fetched once per category; a null result leaves every source in that
			// category at location None.
			var strategy = _externalMaterialStrategyFactory.GetStrategy(category.ExternalMaterialSourceCategoryUid);

			// The same input object goes to the strategy for every source, so all sources in a
			// category are judged on the same user id.
			var data = new ExternalMaterialStrategyData
			{
				UserUid = userUid
			};
			
			foreach (var ems in category.ExternalMaterialSourceExternalMaterialSourceCategory.ToList())
			{
				// Location awaits the strategy once per source, so a strategy that queries the
				// database does so for each source. A source counts as viewed when it arrived with
				// at least one view link row.
				var dto = new ExternalMaterialMappers.ExternalMaterialSourceDetail()
				{
					IsViewed = ems.RelExternalMaterialSourceUserPRMExternalMaterialSource.Count > 0,
					Location = strategy == null ? ExternalMaterialLocationType.None 
						: await strategy.DetermineLocationAsync(objectContext, data),
					EMS = ems
				};

				details.Add(dto);
			}

			return details;
		}

		private Task<RelExternalMaterialSourceUserPRM> GetRelExternalMaterialSourceUserPrmAsync(
			ObjectContext objectContext, 
			Guid externalMaterialSourceUid, 
			Guid userId
		)
		{
			// Matches the user link row on both ids; the caller reads a null result as not yet
			// viewed.
			var spec = new FetchSpecification<RelExternalMaterialSourceUserPRM>()
			{
				Qualifier = Qualifier.Format("ExternalMaterialSourceUid={0} AND UserPRMUid={1}", externalMaterialSourceUid, userId),
			};
			
			return objectContext.GetObjectAsync(spec);
		}
		
		private Task<ExternalMaterialSource> GetExternalMaterialSourceAsync(
			ObjectContext objectContext, 
			Guid externalMaterialSourceUid
		)
		{
			// Spans loads the category along with the source, which the trackable check needs.
			var spec = new FetchSpecification<ExternalMaterialSource>
			{
				Qualifier = Qualifier.Format("ExternalMaterialSourceUid={0}", externalMaterialSourceUid),
				Spans = new [] { "ExternalMaterialSourceCategory" }
			};
			
			return objectContext.GetObjectAsync(spec);
		}
		
		
		
		private async Task AddRelExternalMaterialSourceUserPrmRowForUserAsync(ObjectContext objectContext, Guid externalMaterialSourceUid, Guid userId)
		{
			// The new row must be registered in the context before the save, which is what writes
			// it.
			CreateNewRelExternalMaterialSourceUserPrmRow(objectContext, externalMaterialSourceUid, userId);
			
			await objectContext.SaveChangesAsync(true);
		}
		
		/// <summary>
		/// Creates the row inside the context without returning it; it is persisted only when the
		/// context is saved.
		/// </summary>
		private static void CreateNewRelExternalMaterialSourceUserPrmRow(ObjectContext objectContext, Guid externalMaterialSourceUid, Guid userId)
		{
			var newRow = objectContext.CreateObject<RelExternalMaterialSourceUserPRM>();
			newRow.ExternalMaterialSourceUid = externalMaterialSourceUid;
			newRow.UserPRMUid = userId;
		}	
	}
}
