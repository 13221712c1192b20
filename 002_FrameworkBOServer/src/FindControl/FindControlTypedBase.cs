/*
 * Adds a typed layer over the find control service: the JObject-based UpdateItem and CreateItem
 * overrides convert the incoming JSON to T and pass it to abstract typed overloads that each
 * derived service implements. FindControlBaseServiceDependencies bundles the seven collaborators
 * the base constructor copies into its fields, so derived services pass a single argument.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.FindControl;
using FrameworkBO.Server.Interfaces.Merge;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using AppService.Core.Services.Auditing;
using AppService.Core.Services.Users;
using cyviRix.Prm.BusinessObject;
using Neo;
using Neo.Framework;
using AppService.Core.Models.FindControl;

namespace FrameworkBO.Server.FindControl
{
    public abstract class FindControlTypedBase<T> : FindControlBaseService
    {
        protected FindControlTypedBase(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        #region Create Methods

        public override CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject modifyItemDto)
        {
            // ToObject maps JSON properties onto T by name with Json.NET's default settings:
            // properties T lacks are ignored, and missing ones keep T's default values.
            var specificModifyItemDto = modifyItemDto.ToObject<T>();
            // Because the argument is typed T rather than JObject, this call resolves to the
            // abstract typed overload, not back to this override.
            return UpdateItem(objectContext, itemPk, specificModifyItemDto);
        }

        public override CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject modifyItemDto)
        {
            var specificModifyItemDto = modifyItemDto.ToObject<T>();
            return CreateItem(objectContext, specificModifyItemDto);
        }

        #endregion

        /// <summary>
        /// Derived services implement the typed update here; the JSON override above is the entry
        /// point callers use.
        /// </summary>
        public abstract CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, T modifyItemDto);

        public abstract CommandResult<JObject> CreateItem(ObjectContext objectContext, T modifyItemDto);
    }
    
    /// <summary>
    /// Carries the seven services the base constructor reads, one property each, so adding a
    /// collaborator changes this class rather than every derived constructor.
    /// </summary>
    public class FindControlBaseServiceDependencies
    {
        public FindControlBaseServiceDependencies(IAngularFindControlMapperService findControlMapperService, 
            ICurrentUserContext currentUserContext,
            IFindControlSystemPermissionsService findControlSystemPermissionsService,
            IFindControlValidationService findControlValidationService,
            IMergeService mergeService,
            IPrmCurrentUserSettingsRepository prmUserSettingsRepository,
            IWebApiAuditService auditService)
        {
            FindControlMapperService = findControlMapperService;
            CurrentUserContext = currentUserContext;
            FindControlSystemPermissionsService = findControlSystemPermissionsService;
            FindControlValidationService = findControlValidationService;
            MergeService = mergeService;
            AuditService = auditService;
            PrmUserSettingsRepository = prmUserSettingsRepository;
        }
        public IAngularFindControlMapperService FindControlMapperService { get; }
        public ICurrentUserContext CurrentUserContext { get; }
        public IFindControlSystemPermissionsService FindControlSystemPermissionsService { get; }
        public IFindControlValidationService FindControlValidationService { get; }
        public IMergeService MergeService { get; }
        public IPrmCurrentUserSettingsRepository PrmUserSettingsRepository { get; }
        public IWebApiAuditService AuditService { get; }
    }
}
