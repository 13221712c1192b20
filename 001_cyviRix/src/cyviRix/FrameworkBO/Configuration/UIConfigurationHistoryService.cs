/*
 * Provides get, save and discard operations on UI configuration history, and wraps each private
 * helper's result in a CommandResult that fails when the helper returns null. Each helper builds a
 * fresh UIConfigurationHistoryUtility from the configuration id, the UIConfigurationUid column
 * name, the caller's ObjectContext and the optional user id, then maps the returned history entity
 * to a DTO through the injected mapper. Save and discard call SaveChanges on the context after
 * mapping, but get does not. A fixed id list decides which configurations IsHistoryConfig reports
 * as history-backed.
 */
using AppService.Core.Models.Configuration;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.History.UIConfiguration;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Configuration
{
    public class UIConfigurationHistoryService : IUIConfigurationHistoryService
    {
        // UI Configuration column name mapping
        protected const string UIConfigurationColumnName = nameof(UIConfiguration.UIConfigurationUid);
        private readonly IAutoTypeMapper<UIConfigurationHistory, UIConfigurationHistoryDto> _uiConfigurationHistoryMapper;
        /// <summary>
        /// Filled once in the constructor and never changed, so IsHistoryConfig answers against a
        /// fixed set.
        /// </summary>
        private readonly List<Guid> _historyIds;
        #region Ctor

        public UIConfigurationHistoryService(
            IAutoTypeMapper<UIConfigurationHistory, UIConfigurationHistoryDto> uiConfigurationHistoryMapper
        )
        {
            _uiConfigurationHistoryMapper = uiConfigurationHistoryMapper;
            // The list has a single entry, so IsHistoryConfig returns true for the form builder
            // data type id alone.
            _historyIds = new List<Guid>
            {
                SystemGuid.UIConfigurationDataTypeFormBuilder
            };
        }

        #endregion

        #region Service methods

        /// <summary>
        /// getCurrentMajorVersion goes unchanged to the utility lookup, and a null mapped result
        /// becomes a failure.
        /// </summary>
        public CommandResult<UIConfigurationHistoryDto> GetCurrentUIConfigHistory(ObjectContext objectContext, Guid configId, bool getCurrentMajorVersion, Guid? userId = null)
        {
            UIConfigurationHistoryDto uiConfigHistoryDto =
                GetCurrentHistoryConfig(objectContext, configId, getCurrentMajorVersion, userId);

            if (uiConfigHistoryDto != null)
            {
                return CommandResult.Success(uiConfigHistoryDto);
            }
            else
            {
                return CommandResult.Failure<UIConfigurationHistoryDto>(
                    "No valid config found for passed Id.");
            }
        }

        public CommandResult<UIConfigurationHistoryDto> SaveUIConfigHistory(ObjectContext objectContext,
            UIConfigurationHistoryDto uiConfigHistoryDto, Guid? userId = null)
        {
            // A null result, for example when DataTypeId is missing, is reported as an invalid
            // data type id.
            UIConfigurationHistoryDto latestHistoryDto = UpdateCurrentHistory(objectContext, uiConfigHistoryDto, userId);

            if (latestHistoryDto != null)
            {
                return CommandResult.Success(latestHistoryDto);
            }
            else
            {
                return CommandResult.Failure<UIConfigurationHistoryDto>(
                    "Invalid DataTypeId passed.");
            }
        }

        public CommandResult<UIConfigurationHistoryDto> DiscardUnpublishedUIConfigHistory(
                ObjectContext objectContext, Guid configId, Guid? userId = null)
        {
            // Null means no current history exists or the current one is already published. When
            // the discard returns no entity, an empty DTO comes back instead, so that case still
            // counts as success.
            UIConfigurationHistoryDto uiConfigHistoryDto = DiscardUnpublishedHistory(objectContext, configId, userId);

            if (uiConfigHistoryDto != null)
            {
                return CommandResult.Success(uiConfigHistoryDto);
            }

            return CommandResult.Failure<UIConfigurationHistoryDto>(
                        "Unable to discard changes.");
        }

        public bool IsHistoryConfig(Guid uiConfigurationUid)
        {
            return _historyIds.Contains(uiConfigurationUid);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Get current UI config
        /// </summary>
        private UIConfigurationHistoryDto GetCurrentHistoryConfig(ObjectContext oc, Guid uiConfigurationUid,
                        bool getCurrentMajorVersion, Guid? userId)
        {
            UIConfigurationHistoryUtility utility = new UIConfigurationHistoryUtility(uiConfigurationUid,
                UIConfigurationColumnName, oc, false, userId);

            UIConfigurationHistory history = utility.GetCurrentUiConfigurationHistory(uiConfigurationUid,
                getCurrentMajorVersion);

            // The null check is on the mapped DTO, not on history, so the null-conditional reads
            // still guard a missing parent UIConfiguration and leave ExternalID and Notes null in
            // that case.
            UIConfigurationHistoryDto uiConfigurationHistoryDto = _uiConfigurationHistoryMapper.Map(history);

            if (uiConfigurationHistoryDto != null)
            {
                uiConfigurationHistoryDto.ExternalID = history?.UIConfiguration?.ExternalID;
                uiConfigurationHistoryDto.Notes = history?.UIConfiguration?.Notes;

            }

            return uiConfigurationHistoryDto;
        }

        private UIConfigurationHistoryDto UpdateCurrentHistory(ObjectContext oc,
            UIConfigurationHistoryDto uiConfigHistoryDto, Guid? userId)
        {
            // This check comes before DataTypeId.Value is read below, and a null here returns
            // without touching the context.
            if (uiConfigHistoryDto.DataTypeId == null)
            {
                return null;
            }

            UIConfigurationHistoryUtility utility = new UIConfigurationHistoryUtility(uiConfigHistoryDto.UIConfigurationId,
                UIConfigurationColumnName, oc, false, userId);

            UIConfigurationHistory UIConfigurationHistory = utility.UpdateUIConfiguration(uiConfigHistoryDto.UIConfigurationId,
                                    uiConfigHistoryDto.DataTypeId.Value, uiConfigHistoryDto.Name, uiConfigHistoryDto.Data,
                                    uiConfigHistoryDto.IsPublished, uiConfigHistoryDto.Inactive, uiConfigHistoryDto.ExternalID,
                                    uiConfigHistoryDto.Notes);

            UIConfigurationHistoryDto uiConfigurationHistoryDto = _uiConfigurationHistoryMapper.Map(UIConfigurationHistory);

            // This commits every pending change tracked by the caller's context, not just this
            // update.
            oc.SaveChanges();

            return uiConfigurationHistoryDto;
        }

        private UIConfigurationHistoryDto DiscardUnpublishedHistory(ObjectContext oc,
            Guid uiConfigId, Guid? userId)
        {
            UIConfigurationHistoryUtility utility = new UIConfigurationHistoryUtility(uiConfigId,
                UIConfigurationColumnName, oc, false, userId);

            UIConfigurationHistory UIConfigurationHistory = utility.GetCurrentUiConfigurationHistory(
                        uiConfigId, false);

            // Return null if already published or deleted
            if ((UIConfigurationHistory?.IsPublished ?? true))
            {
                return null;
            }

            // Discard latest unpublished 
            UIConfigurationHistory = utility.DiscardUnpublishedHistory(uiConfigId);

            // The DTO is built before SaveChanges, and an empty DTO stands in for a null discard
            // result so the caller still sees success.
            UIConfigurationHistoryDto dto = UIConfigurationHistory == null? new UIConfigurationHistoryDto(): 
                    _uiConfigurationHistoryMapper.Map(UIConfigurationHistory);

            oc.SaveChanges();

            return dto;
        }
        #endregion       
    }
}
