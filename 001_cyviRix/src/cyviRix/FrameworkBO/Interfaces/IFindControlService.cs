using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// IFindControlService
    /// </summary>
    public interface IFindControlService
    {
        #region Interface for Page Level Find Control
        /// <summary>
        /// InitializeUIBehavior
        /// </summary>
        CommandResult<FindControlUIBehaviorDto> GetInitializeUIBehavior();

        /// <summary>
        /// Search
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto);

        /// <summary>
        /// Search returning entity objects (Global Search in Find Control)
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="searchDto"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        CommandResult<IEntityObjectList> GetSearchEntityObjects(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols);

        /// <summary>
        /// GetMFUList
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="maxRows"></param>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        CommandResult<FindControlResultDto> GetMFUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto);

        /// <summary>
        /// GetMRUList
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="maxRows"></param>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        CommandResult<FindControlResultDto> GetMRUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto);

        /// <summary>
        /// Update_MFU_MRU_List
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="selectedIds"></param>
        /// <returns></returns>
        CommandResult<IEnumerable<Guid>> Update_MFU_MRU_List(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds);

        /// <summary>
        /// GetSelectedItems
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="selectedIds"></param>
        /// <returns></returns>
        CommandResult<FindControlResultDto> GetSelectedItems(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds);

        /// <summary>
        /// GetMFU List revised for Global Search Recent and Most Frequently Used
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objectContext"></param>
        /// <param name="userId"></param>
        /// <param name="maxRows"></param>
        /// <param name="searchDto"></param>
        /// <returns></returns>
        IEntityObjectList<T> GetMFUListAsEntityObjects<T>(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto) where T : IGeneralObject;
        #endregion
    }
}
