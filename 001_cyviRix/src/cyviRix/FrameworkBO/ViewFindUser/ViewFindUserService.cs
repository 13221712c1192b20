/*
 * Serves user lookups against the ViewFindUser view, either by quick-search text or by PersonUid,
 * and returns DTOs produced by the injected mapper. Search trims the text, builds a qualifier,
 * fetches at most 50 active users sorted by name, and maps each row. Plain lists and DTOs are
 * returned where a CommandResult is expected, so CommandResult must convert them implicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.Users;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces.ViewFindUser;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.ViewFindUser
{
    using ViewFindUser = cyviRix.Prm.BusinessObject.ViewFindUser;

    public class ViewFindUserService : IViewFindUserService
    {
        /// <summary>
        /// Supplied by the caller, and used for every row-to-DTO conversion.
        /// </summary>
        private readonly IAutoTypeMapper<ViewFindUser, ViewFindUserDto> _viewFindUserMapper;

        public ViewFindUserService(IAutoTypeMapper<ViewFindUser, ViewFindUserDto> viewFindUserMapper)
        {
            _viewFindUserMapper = viewFindUserMapper;
        }

        public CommandResult<IEnumerable<ViewFindUserDto>> Get(ObjectContext objectContext, string quickSearch)
        {
            // A null quickSearch throws here, before any query runs.
            string trimmedSearch = quickSearch.Trim();
            
            if (string.IsNullOrEmpty(trimmedSearch))
            {
                // Blank input returns an empty list without touching the database.
                return new List<ViewFindUserDto>(); 
            }

            Qualifier qualifier = BuildQualifier(trimmedSearch);
            List<ViewFindUser> neoList = FetchViewFindUsers(objectContext, qualifier);
            List<ViewFindUserDto> resultDtoList = MapFromNeoToDto(neoList);

            return resultDtoList;
        }

        /// <summary>
        /// Builds the qualifier for searching ViewFindUsers.
        /// </summary>
        private Qualifier BuildQualifier(string quickSearch)
        {
            // Produces "Inactive = false AND (ExternalID = term OR names)". A comma means "Last,
            // First" and a space means "First Last", with the comma taking priority, so "van Dyke,
            // Ann" searches LastName "van Dyke"; parts after the second are ignored.
            DynamicQualifier qualifier = new DynamicQualifier();
            qualifier.AppendCondition("Inactive", false);

            qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            
            // External ID
            qualifier.AppendCondition("ExternalID", quickSearch);

            if (quickSearch.Contains(","))
            {
                string[] arraySearchText = quickSearch.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                // The length checks cover inputs such as "Smith," that split into a single part,
                // which then matches LastName only.
                if (arraySearchText.Length >= 1)
                    qualifier.AppendConditionLike("LastName", arraySearchText[0].Trim());
                if (arraySearchText.Length >= 2)
                    qualifier.AppendConditionLike("FirstName", arraySearchText[1].Trim());
                qualifier.EndGroupCondition();
            }
            else if (quickSearch.Contains(" "))
            {
                string[] arraySearchText = quickSearch.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                if (arraySearchText.Length >= 1)
                    qualifier.AppendConditionLike("FirstName", arraySearchText[0].Trim());
                if (arraySearchText.Length >= 2)
                    qualifier.AppendConditionLike("LastName", arraySearchText[1].Trim());
                qualifier.EndGroupCondition();
            }
            else
            {
                // Without separators the term can match either name, because both conditions sit
                // in the Or group.
                qualifier.AppendConditionLike("FirstName", quickSearch.Trim());
                qualifier.AppendConditionLike("LastName", quickSearch.Trim());
            }

            qualifier.EndGroupCondition();

            // The property is spelled Qualifer on DynamicQualifier.
            return qualifier.Qualifer;
        }

        /// <summary>
        /// Fetches ViewFindUser objects from the database.
        /// </summary>
        private List<ViewFindUser> FetchViewFindUsers(ObjectContext objectContext, Qualifier qualifier)
        {
            // Rows are read with NoLock and capped at 50. The cap applies after sorting by last
            // name and then first name, so the alphabetically earliest matches are the ones kept.
            FetchSpecification fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ViewFindUser)))
            {
                Qualifier = qualifier,
                NoLock = true,
                FetchLimit = 50,
                SortOrderings = new[]
                {
                    new PropertyComparer("LastName", SortDirection.Ascending),
                    new PropertyComparer("FirstName", SortDirection.Ascending)
                }
            };

            List<ViewFindUser> neoList = objectContext.GetObjects(fetchSpecification)
                .Cast<ViewFindUser>()
                .ToList();

            return neoList;
        }

        /// <summary>
        /// Maps neo.core objects to application DTOs.
        /// </summary>
        private List<ViewFindUserDto> MapFromNeoToDto(List<ViewFindUser> neoList)
        {
            // Preallocates the list to the row count and maps the rows one by one, keeping the
            // fetch order.
            List<ViewFindUserDto> resultDtoList = new List<ViewFindUserDto>(neoList.Count);

            foreach (ViewFindUser fromUser in neoList)
            {
                ViewFindUserDto toUser = _viewFindUserMapper.Map(fromUser);
                resultDtoList.Add(toUser);
            }

            return resultDtoList;
        }

        public CommandResult<ViewFindUserDto> Get(ObjectContext objectContext, Guid id)
        {
            // Matches on PersonUid, the column the mapper exposes as the DTO's Id.
            Qualifier qualifier = Qualifier.Format("PersonUid={0}", id);

            FetchSpecification fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ViewFindUser)))
            {
                Qualifier = qualifier,
                NoLock = true,
                FetchLimit = 1
            };

            var neoList = objectContext.GetObjects(fetchSpecification);
            if (neoList.Count < 1)
            {
                // When no row matches, a new empty DTO is returned instead of null.
                return new ViewFindUserDto();
            }

            var neoObj = (ViewFindUser)neoList[0];
            ViewFindUserDto toObj = _viewFindUserMapper.Map(neoObj);
            return toObj;
        }
    }
}
