using AppService.Core.Models.FacilityPortal;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FacilityPortal;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Extensions;


namespace cyviRix.FrameworkBO.FacilityPortal
{
    public class FacilityPortalServiceSiteService : IFacilityPortalServiceSiteService
    {
        /// <summary>
        /// Add the user to the userGroup of the specific Service Site
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="personId"></param>
        /// <returns></returns>
        public CommandResult<CreateServiceSiteAccountDto> CreateAccount(ObjectContext oc, Guid personId, Guid serviceSiteId)
        {
            // Validate if the object of the person exists or not
            Person person = new PersonFactory(oc).FindObject(personId);
            // An inactive person is rejected the same way as a missing one.
            if (person == null || person.Inactive)
            {
                return CommandResult.Failure<CreateServiceSiteAccountDto>("Invalid person id personId");
            }
            // Validate if personWeb exists for the current person
            PersonWeb personWeb = new PersonWebFactory(oc).FindObject(personId);
            if (personWeb == null)
            {
                return CommandResult.Failure<CreateServiceSiteAccountDto>("PersonWeb does not exist for " + person.FullName);
            }
            // A PersonWeb row is not enough; Facility Portal access must be switched on as well.
            if (!personWeb.FacilityPortalWebAccess)
            {
                return CommandResult.Failure<CreateServiceSiteAccountDto>(person.FullName + " is not a Facility Portal user");
            }            
            // Validate if the object of the serviceSite exists or not
            ListServiceSite serviceSite = new ListServiceSiteFactory(oc).FindObject(serviceSiteId);
            // An inactive site is treated the same as a missing one, so no group is created for
            // it.
            if (serviceSite == null || serviceSite.Inactive)
            {
                return CommandResult.Failure<CreateServiceSiteAccountDto>("Invalid service site id serviceSiteId");
            }
            // Create the relation of service side person web
            RelServiceSitePersonWeb serviceSitePersonWeb = new RelServiceSitePersonWebFactory(oc).CreateObject();
            serviceSitePersonWeb.ServiceSiteUid = serviceSiteId;
            serviceSitePersonWeb.PersonUid = personId;
            // Create Account
            Guid userGroupId = AddUserToUserGroup(oc, personId, serviceSite);
            // The new objects only exist in the object context. The caller must commit it for the
            // account to be saved.
            return new CreateServiceSiteAccountDto
            {
                Success = true,
                PersonId = personId,
                ServiceSiteId = serviceSiteId,
                UserGroupId = userGroupId
            };
        }

        private Guid AddUserToUserGroup(ObjectContext oc, Guid personId, ListServiceSite serviceSite)
        {
            ListUserGroup userGroup = null;
            // Check if the service site user relation exists
            RelServiceSiteUserGroup serviceSiteUserGroup = new RelServiceSiteUserGroupFactory(oc).FindFirst("ServiceSiteUid = {0}", serviceSite.ServiceSiteUid);
            // If not the service site user group, then create a new user group with tags
            if (serviceSiteUserGroup == null) 
            {
                userGroup = new ListUserGroupFactory(oc).CreateObject();
                userGroup.ExternalID = null;
                userGroup.Inactive = false;
                userGroup.Name = serviceSite.Name;
                userGroup.Notes = $"User group for facility {serviceSite.Name}";
                userGroup.UserDefined = 1; // true

                serviceSiteUserGroup = new RelServiceSiteUserGroupFactory(oc).CreateObject();
                serviceSiteUserGroup.ServiceSiteUid = serviceSite.ServiceSiteUid;
                // The group's key is read right after CreateObject and before any save, so the
                // relation and the member depend on the factory assigning UserGroupUid at
                // creation.
                serviceSiteUserGroup.UserGroupUid = userGroup.UserGroupUid;
                serviceSiteUserGroup.Inactive = false;
            }
            else 
            {
                userGroup = new ListUserGroupFactory(oc).FindObject(serviceSiteUserGroup.UserGroupUid);
            }
            
            // Add the user to the user group
            var userGroupMember = new UserGroupMemberFactory(oc).CreateObject();
            userGroupMember.UserGroupUid = userGroup.UserGroupUid;
            userGroupMember.MemberUserUid = personId;
            // Guid.Empty marks this member as a user rather than a nested group.
            userGroupMember.MemberUserGroupUid = Guid.Empty;
            userGroupMember.UserDefined = 1; // true
            return userGroup.UserGroupUid;
        }

        /// <summary>
        /// deletes relation of user to service site from the RelServiceSitePersonWeb table
        /// </summary>
        /// <param name="oc"></param>
        /// <param name="serviceSitePersonWeb"></param>
        public void DeleteRelation(ObjectContext oc, RelServiceSitePersonWeb serviceSitePersonWeb)
        {
            if (serviceSitePersonWeb is null)
            {
                return;
            }

            // When the site has no group, only the link row is removed.
            var userGroupuid = new RelServiceSiteUserGroupFactory(oc).FindFirst("ServiceSiteUid = {0}", serviceSitePersonWeb.ServiceSiteUid)?.UserGroupUid;
            if (userGroupuid.HasValue)
            {

                // Remove the user from the user group
                FluentDynamicQualifier fqueryUsergMember = new FluentDynamicQualifier();
                // Only this person's membership in this site's group is removed. Memberships in
                // other groups are kept.
                fqueryUsergMember.AppendCondition("MemberUserUid", serviceSitePersonWeb.PersonUid);
                fqueryUsergMember.AppendCondition("UserGroupUid", userGroupuid.Value);
                var userGroupMembers = new UserGroupMemberFactory(oc).Find(fqueryUsergMember.Qualifier);
                foreach (UserGroupMember userGroupMember in userGroupMembers)
                {
                    userGroupMember.Delete();
                }
            }
            serviceSitePersonWeb.Delete();
        }

        /// <summary>
        /// Deletes the service site user group.
        /// </summary>
        /// <param name="oc">The object context to use for the database operation.</param>
        /// <param name="serviceSiteId">The ID of the service site to remove.</param>
        /// <returns> A CommandResult containing successful or failure messages</returns>
        public CommandResult<string> DeleteServiceSiteUserGroup(ObjectContext oc, Guid serviceSiteId)
        {
            // When the site has no group, the result is Success and nothing is deleted. The person
            // links are then left in place as well.
            var result = DoesServiceSiteUserGroupExist(oc, serviceSiteId);
            if (result.IsSuccess)
            {
                // Refuses to delete while a message user or a patient still references the site or
                // group.
                result = CanDeleteServiceSiteUserGroup(oc, serviceSiteId);
                if (!result.IsSuccess)
                {
                    return result;
                }
                var serviceSiteName = string.Empty;
                try
                {
                    FetchSpecification<RelServiceSiteUserGroup> fetchUserGroup = new FetchSpecification<RelServiceSiteUserGroup>(oc);
                    fetchUserGroup.Qualifier = Qualifier.Format("ServiceSiteUid={0}", serviceSiteId);
                    fetchUserGroup.Spans = new string[] {
                            "ListServiceSite",
                            "ServiceSite.RelServiceSitePersonWeb",
                            "ListUserGroup",
                            "UserGroup.UserGroupMember" };

                    // Validate has service site user group 
                    RelServiceSiteUserGroup relServiceSiteUserGroup = fetchUserGroup.GetObject();
                    // Covers the relation disappearing between the checks above and this fetch.
                    if (relServiceSiteUserGroup == null)
                    {
                        return CommandResult.Success("Success");
                    }

                    Guid userGroupUid = relServiceSiteUserGroup.UserGroupUid;
                    // The name is taken early so the catch block can name the site in its message.
                    serviceSiteName = relServiceSiteUserGroup.ServiceSite.Name;

                    // Delete all service site members
                    FetchSpecification<UserGroupMember> userGroupFetch = new FetchSpecification<UserGroupMember>(oc);
                    userGroupFetch.Qualifier = Qualifier.Format("UserGroupUid={0}", userGroupUid);
                    var members = userGroupFetch.GetObjects();
                    // Members go first, then the group, then the relation. Deletions are only
                    // registered in the object context, and the caller commits them.
                    foreach (var member in members)
                    {
                        member.Delete();
                    }
                    // Delete user userGroup
                    relServiceSiteUserGroup.UserGroup.Delete();
                    relServiceSiteUserGroup.Delete();

                    // Delete 'RelServiceSitePersonWeb'
                    FetchSpecification<RelServiceSitePersonWeb> serviceSitePersonWebFetch = new FetchSpecification<RelServiceSitePersonWeb>(oc);
                    serviceSitePersonWebFetch.Qualifier = Qualifier.Format("ServiceSiteUid={0}", serviceSiteId);
                    var ssPersonWebs = serviceSitePersonWebFetch.GetObjects();
                    foreach (var ssPersonWeb in ssPersonWebs)
                    {
                        ssPersonWeb.Delete();
                    }
                }
                catch (Exception e)
                {
                    var message = $"Cannot delete user group associated with service site '{serviceSiteName}.'";
                    var validationResults = new List<ValidationResult>
                    {
                        new ValidationResult(message)
                    };
                    // Populate validation result
                    while(e != null)
                    {
                        validationResults.Add(new ValidationResult(e.Message));
                        e = e.InnerException;
                    }
                    var vr = new ValidationResults(validationResults);
                    return CommandResult.Failure<string>(vr, message);
                }
            }

            return CommandResult.Success("Success");
        }

        /// <summary>
        /// Checks if a relationship exists between a ServiceSite and a UserGroup.
        /// </summary>
        /// <param name="oc">The ObjectContext object used to interact with the database.</param>
        /// <param name="serviceSiteId"> The ID of the ServiceSite you want to check.</param>
        /// <returns> A <see cref="CommandResult{T}"/> object indicating success or failure.
        /// The message indicates if the ServiceSite has a UserGroup or exists</returns>
        private CommandResult<string> DoesServiceSiteUserGroupExist(ObjectContext oc, Guid serviceSiteId)
        {
            RelServiceSiteUserGroup relServiceSiteUserGroup = new RelServiceSiteUserGroupFactory(oc).FindFirst("ServiceSiteUid={0}", serviceSiteId);
            if (relServiceSiteUserGroup != null) // If found by return the true message
            {
                return CommandResult.Success($"A user group exists for the service site '{relServiceSiteUserGroup.ServiceSite.Name}.'");
            }

            // If not found return failure
            return CommandResult.Failure<string>("Service site user group does not exist.");
        }

        /// <summary>
        /// Determines if a service site user group can be deleted.
        /// </summary>
        /// <param name="oc">The object context to use for the database query.</param>
        /// <param name="serviceSiteId">The ID of the service site to check.</param>
        /// <returns> A CommandResult containing a string indicating whether the service site user group can be deleted.</returns>
        private CommandResult<string> CanDeleteServiceSiteUserGroup(ObjectContext oc, Guid serviceSiteId)
        {
            RelServiceSiteUserGroup relServiceSiteUserGroup = new RelServiceSiteUserGroupFactory(oc)
                    .FindFirst("ServiceSiteUid={0}", serviceSiteId);
            if (relServiceSiteUserGroup == null)
            {
                return CommandResult.Success("Can delete service site user group.");
            }

            // check if there is a message for this user group
            var messageUser = new MessageUserFactory(oc).FindFirst("UserGroupUid={0}", relServiceSiteUserGroup.UserGroupUid);
            if (messageUser != null)
            {
                return CommandResult.Failure<string>($"A message exists for this service site user group.");
            }

            // check if there is a patient using this service site
            var serviceSitePatient = new PatientFactory(oc).FindFirst("ServiceSiteUid={0}", serviceSiteId);
            if (serviceSitePatient != null)
            {
                return CommandResult.Failure<string>($"A patient is associated to this service site.");
            }

            return CommandResult.Success("Can delete service site user group.");
        }
    }
}
