/*
 * Maps stored UI filter records to and from DTOs, and provides a service that reads filters, saves
 * them and keeps each user's default filter link. CreateOrUpdate either creates or loads a
 * ListUIFilter and copies the DTO onto it. It then adds or removes the default link for the same
 * user, filter type and subtype, and saves everything with one SaveChanges call. Default links are
 * looked up by user, filter type and subtype. Report filters use their configuration uid as the
 * subtype, so each configuration can have its own default.
 */
using AppService.Core.Models.Filter;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Filter;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Filters
{
    public class UIFilterMapper : AutoMapper.Profile
    {
        public UIFilterMapper()
        {
            // The stored Data string is parsed into a JObject. IsDefault here is true when the
            // filter has a default link for any user; callers that need the per-user value set it
            // again afterwards.
            CreateMap<ListUIFilter, UIFilterDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.UIFilterUid))
                .ForMember(x => x.FilterTypeId, o => o.MapFrom(s => s.UIFilterTypeUid))
                .ForMember(x => x.Data, o => o.MapFrom(s => JObject.Parse(s.Data)))
                .ForMember(x => x.UIConfigurationId, o => o.MapFrom(s => s.UIConfigurationUid))
                .ForMember(x => x.IsDefault, o => o.MapFrom(s => s.RelUIFilterUserPRMUIFilter.FirstOrDefault() != null));

            // MemberList.Source checks that every DTO member has a destination, and IsDefault is
            // left out of that check because ListUIFilter has no matching member.
            CreateMap<UIFilterDto, ListUIFilter>(AutoMapper.MemberList.Source)
                .ForMember(x => x.UIFilterUid, o => o.MapFrom(s => s.Pk))
                .ForMember(x => x.UIFilterTypeUid, o => o.MapFrom(s => s.FilterTypeId))
                .ForMember(x => x.UIConfigurationUid, o => o.MapFrom(s => s.UIConfigurationId))
                .ForSourceMember(x => x.IsDefault, s => s.DoNotValidate())
                .DisableCtorValidation();
        }
    }

    public class UIFilterService : IUIFilterService
    {
        private readonly IAutoTypeMapper<UIFilterDto, ListUIFilter> _listUIFilterMapper;
        private readonly IAutoTypeMapper<ListUIFilter, UIFilterDto> _uiFilterDtoMapper;

        public UIFilterService(IAutoTypeMapper<UIFilterDto, ListUIFilter> listUIFilterMapper,
            IAutoTypeMapper<ListUIFilter, UIFilterDto> uiFilterDtoMapper)
        {
            _listUIFilterMapper = listUIFilterMapper;
            _uiFilterDtoMapper = uiFilterDtoMapper;
        }

        /// <summary>
        /// Get filter data
        /// </summary>
        /// <param name="oc">Global ObjectContext</param>
        /// <param name="filterId">Id of filter</param>
        /// <param name="userId">Id of user</param>
        /// <returns>Returns filter data</returns>
        public CommandResult<UIFilterDto> GetFilterData(ObjectContext oc, Guid filterId, Guid userId)
        {
            var filter = oc.GetObject<ListUIFilter>(filterId);
            var result = _uiFilterDtoMapper.Map(filter);
            if (filter != null)
            {
                // The mapped IsDefault is replaced with a check for this user only, and only when
                // the filter exists.
                result.IsDefault = filter.RelUIFilterUserPRMUIFilter.Any(x => x.UserPRMUid == userId);
            }

            return CommandResult.Success(result);
        }

        /// <summary>
        /// Get the user's default filter
        /// </summary>
        /// <param name="oc">Global ObjectContext</param>
        /// <param name="filterTypeId">Filter type</param>
        /// <param name="userId">Id of user</param>
        /// <param name="subType">Optional parameter to create settings for different views sharing the same settings type</param>
        public CommandResult<UIFilterDto> GetDefault(ObjectContext oc, Guid filterTypeId, Guid userId, string subType = "")
        {
            // The DTO's IsDefault comes from the mapper, so it reflects links for any user rather
            // than just this user.
            var defaultFilter = GetDefaultFilter(oc, filterTypeId, userId, subType).FirstOrDefault()?.UIFilter;
            // When the user has no default, an empty DTO is returned as a success, not a failure.
            var result = defaultFilter == null ? new UIFilterDto() : _uiFilterDtoMapper.Map(defaultFilter);

            return CommandResult.Success(result);
        }

        public CommandResult<UIFilterDto> CreateOrUpdate(ObjectContext oc, UIFilterDto filterDto, Guid userId)
        {
            // An empty Pk means a new filter; otherwise a non-existent Pk gives null and the
            // "Filter not found" failure.
            var filter = filterDto.Pk == Guid.Empty ? oc.CreateObject<ListUIFilter>() : oc.GetObject<ListUIFilter>(filterDto.Pk);
            if (filter == null)
            {
                return CommandResult.Failure<UIFilterDto>("Filter not found");
            }
            // Names that are whitespace only are rejected as well as null and empty ones.
            if (string.IsNullOrEmpty(filterDto.Name?.Trim()))
            {
                return CommandResult.Failure<UIFilterDto>("Filter name required");
            }

            if (filterDto.Pk == Guid.Empty)
            {
                // Mapping copies the DTO's empty Pk onto UIFilterUid, so the uid assigned by
                // CreateObject is saved first and put back afterwards.
                var uid = filter.UIFilterUid;
                _listUIFilterMapper.Map(filterDto, filter);
                filter.UIFilterUid = uid;
            } else
            {
                _listUIFilterMapper
                    .Map(filterDto, filter);
            }
            

            // Any non-null RestrictedToUid from the client is replaced with the calling user's id,
            // so a filter can only be restricted to its saver.
            if (filterDto.RestrictedToUid != null)
            {
                filter.RestrictedToUid = userId;
            }

            filter.AllowMaintenance = false;
            filter.HasSecurity = false;
            filter.LastModifiedByUid = userId;

            string subType = "";
            // For a report filter with configuration X, the subtype is X's string form; all other
            // filter types use "".
            if (filter.UIFilterTypeUid == SystemGuid.UIFilterType_Report)
            {
                subType = filter.UIConfigurationUid.ToString();
            }

            // The link changes are made before SaveChanges so they are stored together with the
            // filter.
            if (filterDto.IsDefault)
            {
                CreateOrUpdateDefaultFilter(oc, filter, userId, subType);
            }
            else
            {
                DeleteDefaultFilter(oc, filter, userId, subType);
            }

            oc.SaveChanges();

            var result = _uiFilterDtoMapper.Map(filter);
            result.IsDefault = filter.RelUIFilterUserPRMUIFilter.Any(x => x.UserPRMUid == userId);
            return CommandResult.Success(result);
        }

        /// <summary>
        /// Returns every link matching user, filter type and subtype; callers use the first or
        /// filter further.
        /// </summary>
        private IEnumerable<RelUIFilterUserPRM> GetDefaultFilter(ObjectContext oc, Guid filterTypeId, Guid userId, string defaultFilterSubtype = "")
        {
            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition(nameof(RelUIFilterUserPRM.UserPRMUid), userId);
            qualifier.AppendCondition(nameof(RelUIFilterUserPRM.UIFilterTypeUid), filterTypeId);
            // A null subtype is treated as "" so it matches links saved without a subtype.
            qualifier.AppendCondition(nameof(RelUIFilterUserPRM.SubType), defaultFilterSubtype ?? "");

            FetchSpecification fetch = new FetchSpecification(typeof(RelUIFilterUserPRM)) { Qualifier = qualifier.Qualifier };
            IEntityObjectList<RelUIFilterUserPRM> result = oc.GetObjects<RelUIFilterUserPRM>(fetch);
            return result;
        }

        /// <summary>
        /// Returns null when this filter is already the user's default for the key. Otherwise it
        /// repoints the first existing link to this filter, or creates one when none exists, so no
        /// second link is added for the same key. Nothing is saved here.
        /// </summary>
        private RelUIFilterUserPRM CreateOrUpdateDefaultFilter(ObjectContext oc, ListUIFilter filter, Guid userId, string defaultFilterSubtype = "")
        {
            var existingDefaultFilters = GetDefaultFilter(oc, filter.UIFilterTypeUid, userId, defaultFilterSubtype);

            var defaultFilter = existingDefaultFilters.FirstOrDefault();
            Guid? existingFilterId = defaultFilter?.UIFilterUid;
            if (existingFilterId == filter.UIFilterUid)
            {
                return null;
            }

            if (defaultFilter == null)
            {
                defaultFilter = oc.CreateObject<RelUIFilterUserPRM>();
                defaultFilter.UIFilterTypeUid = filter.UIFilterTypeUid;
                defaultFilter.SubType = defaultFilterSubtype;
                defaultFilter.UserPRMUid = userId;
            }

            defaultFilter.UIFilter = filter;
            defaultFilter.LastModifiedByUid = userId;

            return defaultFilter;
        }

        /// <summary>
        /// Only links that point at this filter are deleted; a default set to another filter for
        /// the same key stays. The deletions are stored by the caller's SaveChanges.
        /// </summary>
        private IEnumerable<RelUIFilterUserPRM> DeleteDefaultFilter(ObjectContext oc, ListUIFilter filter, Guid userId, string defaultFilterSubtype = "")
        {
            var result = GetDefaultFilter(oc, filter.UIFilterTypeUid, userId, defaultFilterSubtype)
                .Where(x => x.UIFilterUid == filter.UIFilterUid).ToList();
            result.ForEach(x => x.Delete());

            return result;
        }
    }
}
