/*
 * Reads a user's security data. Access-control rows come through AccessControlFactory's
 * LoadAccessControl fetch on an object context, user groups come through a Dapper query on a new
 * SQL connection, and user-type flags come from a Person that is already loaded. Access-control
 * rows are turned into Permission values through a lookup built once in the constructor from each
 * enum member's description.
 */
using AppService.Core.Models.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using AppService.Core.Security;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Dapper;
using FrameworkBO.Server.Interfaces.Security;

namespace FrameworkBO.Server.Security
{
    public class SecurityRepository : ISecurityRepository
    {
        private readonly IAppServerDbContext _dbContextProvider;
        /// <summary>
        /// Maps each Permission description to its value; filled in the constructor and only read
        /// afterwards.
        /// </summary>
        private readonly IDictionary<string, Permission> _permissionList = new Dictionary<string, Permission>();

        public SecurityRepository(IAppServerDbContext dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
            // Dictionary.Add throws when two Permission members share a description, so
            // descriptions must be unique for the repository to be constructed at all.
            foreach (int value in Enum.GetValues(typeof(Permission)))
            {
                var description = ((Permission)value).GetDescription();
                _permissionList.Add(description, (Permission) value);
            }
        }
        public IEnumerable<SecurityAccessControlDto> GetUserAccessControl(Guid userId)
        {
            IList<SecurityAccessControlDto> accessControlDtos = new List<SecurityAccessControlDto>();

            // The list is fully built before return, so callers never need the object context,
            // which is disposed when the using block ends.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("Access Control", null))
            {
                var factory = new AccessControlFactory(objectContext);

                IEnumerable<AccessControl> control = factory.FetchEntityList("LoadAccessControl", "@UserPRMUid", userId);

                foreach (var ac in control)
                {
                    // The key lookup lowercases ObjectName, so a row matches only when a
                    // Permission description equals that lowercase form.
                    if (_permissionList.ContainsKey(ac.ObjectName.ToLower()))
                    {
                        accessControlDtos.Add(new SecurityAccessControlDto
                                              {
                                                  Id = ac.ObjectUid,
                                                  ParentId = ac.ParentObjectUid.AsNullable(),
                                                  Permission = _permissionList[ac.ObjectName.ToLower()],
                                                  SecurityMaskNumber = ac.Permission
                                              });
                    }
                    else
                    {
                        // Rows without a known Permission are kept only for
                        // SystemGuid.SecurityListEditorObjects, with a null Permission.
                        // SecurityService can still find them by object id, and all other
                        // unmatched rows are dropped.
                        if (ac.SecurityUid == SystemGuid.SecurityListEditorObjects)
                        {
                            accessControlDtos.Add(new SecurityAccessControlDto
                                {
                                    Id = ac.ObjectUid,
                                    ParentId = ac.ParentObjectUid.AsNullable(),
                                    Permission = null,
                                    SecurityMaskNumber = ac.Permission
                                });
                        }
                    }
                }

                return accessControlDtos;
            }
        }

        public IEnumerable<UserGroupDto> GetUserGroups(Guid userId)
        {
            // The connection string comes from the shared DB context. Dapper opens the closed
            // connection for the query, and the buffered Query result is complete before the using
            // block disposes the connection.
            using (var connection = new SqlConnection(_dbContextProvider.DBContext.ConnectString))
            {
                // UserGroupUid is aliased to UserGroupId so Dapper maps it onto the DTO property
                // of that name.
                return connection.Query<UserGroupDto>(@"
            select UserGroupUid as UserGroupId, Name
            from GetUserGroups(@id)", new {id = userId});
            }
        }

        /// <summary>
        /// Flags combine: a person with a PRM user record and patient web access yields Prm |
        /// Patient. A null person, or one with neither link, yields None.
        /// </summary>
        public DralanoUserType GetUserType(Person person)
        {
            var dralanoUserType = DralanoUserType.None;
            if (person != null)
            {
                if (person.UserPRMPerson != null)
                    dralanoUserType |= DralanoUserType.Prm;
                if (person.PersonWebPerson != null)
                {
                    if (person.PersonWebPerson.PatientWebAccess)
                        dralanoUserType |= DralanoUserType.Patient;
                    if (person.PersonWebPerson.FacilityPortalWebAccess)
                        dralanoUserType |= DralanoUserType.Facility;
                }
            }
            
            return dralanoUserType;
        }
    }
}
