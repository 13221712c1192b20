/*
 * Collects the user and user-group Guids allowed to see a visit from three sources: access rows
 * for the visit, default rows for a given provider, and default rows for the visit's patient. They
 * are merged in that order into one list that skips Guid.Empty and duplicates.
 * GetUserGroupUsersWithAccess then loads the matching ViewFindUserAndUserGroup rows in one query,
 * maps them to UserGroupUserDto and sorts them by Name. The three lookups use factories built on
 * visit.Context, while the final view query uses the ObjectContext passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Lists;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Services.ChartAccess.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.ChartAccess
{
	public class VisitAccessService : IVisitAccessService
	{
		/// <summary>
		/// Injected through the constructor and used only to turn the found view rows into DTOs.
		/// </summary>
		private readonly IAutoTypeMapper<IEnumerable<ViewFindUserAndUserGroup>, IEnumerable<UserGroupUserDto>>
			viewFindUserAndUserGroupMapper;

		public VisitAccessService(IAutoTypeMapper<IEnumerable<ViewFindUserAndUserGroup>, IEnumerable<UserGroupUserDto>>
				viewFindUserAndUserGroupMapper)
		{
			this.viewFindUserAndUserGroupMapper = viewFindUserAndUserGroupMapper;
		}

		public IEnumerable<UserGroupUserDto> GetUserGroupUsersWithAccess(ObjectContext objectContext, Visit visit,
			Guid providerUid)
		{
			if (visit == null)
			{
				throw new ArgumentNullException(nameof(visit), "Visit is required");
			}

			var mergedVisitAccessUids = GetMergedVisitAccessUids(visit, providerUid).ToList();

			var users = GetUserAndUserGroups(objectContext, mergedVisitAccessUids);
			// GetUserAndUserGroups returns null when no Guids were merged, so callers get either
			// null or a list sorted by name.
			if (users == null)
			{
				return null;
			}

			var mappedUsers = viewFindUserAndUserGroupMapper.Map(users);
			// Cast expects the mapper to yield UserGroupUserDto items. ToList runs the sort once,
			// so the result is not re-sorted each time it is enumerated.
			return mappedUsers.Cast<UserGroupUserDto>().OrderBy(e => e.Name).ToList();
		}

		public IEnumerable<Guid> GetMergedVisitAccessUids(Visit visit, Guid providerUid)
		{
			return GetMergedVisitAccessUids(new List<Guid>(), visit, providerUid);
		}

		/// <summary>
		/// Adds to the caller's list and returns that same list. Guids already in accessUids keep
		/// their place and are not added again, although duplicates the caller put in stay.
		/// </summary>
		public IEnumerable<Guid> GetMergedVisitAccessUids(List<Guid> accessUids, Visit visit, Guid providerUid)
		{
			if (visit == null)
			{
				throw new ArgumentNullException(nameof(visit), "Visit is required");
			}

			// Order sets the list order. A group found in both the visit rows and the patient
			// defaults stays once, at its visit position.
			MergeVisitAccess(accessUids, visit);
			MergeProviderDefaultChartAccess(accessUids, visit, providerUid);
			MergePatientDefaultChartAccess(accessUids, visit);
			return accessUids;
		}

		private IEntityObjectList<ViewFindUserAndUserGroup> GetUserAndUserGroups(ObjectContext objectContext,
			List<Guid> userAndUserGroupUids)
		{
			// An empty list returns null instead of running a query with no UId conditions.
			if (!userAndUserGroupUids.Any())
			{
				return null;
			}

			var findViewFindUserAndUserGroupFactory = new ViewFindUserAndUserGroupFactory(objectContext);
			var dynamicQualifier = new DynamicQualifier();

			// Puts one Equal condition on UId per merged Guid, joined by OR, so a single query
			// covers users and groups alike.
			dynamicQualifier.AppendMultipleOrCondition("UId", DynamicQualifier.ComparisonType.Equal,
				userAndUserGroupUids);

			var users = findViewFindUserAndUserGroupFactory.Find(new FetchSpecification(
				ObjectContext.EntityMapFactory.GetMap(typeof(ViewFindUserAndUserGroup), true))
			{
				Qualifier = dynamicQualifier.Qualifer
			});

			return users;
		}

		/// <summary>
		/// A row may hold a user Guid, a group Guid or both. Each non-empty one not yet in the list
		/// is appended. List.Contains is a linear scan, so merge time grows with the square of the
		/// list size.
		/// </summary>
		private static void MergeVisitAccess(ICollection<Guid> accessUids, Visit visit)
		{
			var visitAccessFactory = new VisitAccessFactory(visit.Context);

			var visitAccessList = visitAccessFactory.Find("(VisitUid = {0})", visit.VisitUid);

			foreach (var visitAccess in visitAccessList)
			{
				if (visitAccess.UserUid != Guid.Empty && !accessUids.Contains(visitAccess.UserUid))
				{
					accessUids.Add(visitAccess.UserUid);
				}

				if (visitAccess.UserGroupUid != Guid.Empty && !accessUids.Contains(visitAccess.UserGroupUid))
				{
					accessUids.Add(visitAccess.UserGroupUid);
				}
			}
		}

		/// <summary>
		/// Same merge rule as MergeVisitAccess, keyed on the visit's PatientUid.
		/// </summary>
		private static void MergePatientDefaultChartAccess(List<Guid> accessUids, Visit visit)
		{
			var patientDefaultVisitAccessFactory = new PatientDefaultVisitAccessFactory(visit.Context);

			var patientDefaultVisitAccessList =
				patientDefaultVisitAccessFactory.Find("(PatientUid={0})", visit.PatientUid);

			foreach (var patientDefaultChartAccess in patientDefaultVisitAccessList)
			{
				if (patientDefaultChartAccess.UserUid != Guid.Empty &&
				    !accessUids.Contains(patientDefaultChartAccess.UserUid))
				{
					accessUids.Add(patientDefaultChartAccess.UserUid);
				}

				if (patientDefaultChartAccess.UserGroupUid != Guid.Empty &&
				    !accessUids.Contains(patientDefaultChartAccess.UserGroupUid))
				{
					accessUids.Add(patientDefaultChartAccess.UserGroupUid);
				}
			}
		}

		/// <summary>
		/// Looks rows up by the providerUid argument, not by any provider on the visit.
		/// </summary>
		private static void MergeProviderDefaultChartAccess(List<Guid> accessUids, Visit visit, Guid providerUid)
		{
			var providerDefaultVisitAccessFactory =
				new ProviderDefaultVisitAccessFactory(visit.Context);

			var providerDefaultVisitAccessList =
				providerDefaultVisitAccessFactory.Find("(ProviderUid = {0})", providerUid);

			foreach (var providerDefaultChartAccess in providerDefaultVisitAccessList)
			{
				if (providerDefaultChartAccess.UserUid != Guid.Empty &&
				    !accessUids.Contains(providerDefaultChartAccess.UserUid))
				{
					accessUids.Add(providerDefaultChartAccess.UserUid);
				}

				if (providerDefaultChartAccess.UserGroupUid != Guid.Empty &&
				    !accessUids.Contains(providerDefaultChartAccess.UserGroupUid))
				{
					accessUids.Add(providerDefaultChartAccess.UserGroupUid);
				}
			}
		}
	}
}
