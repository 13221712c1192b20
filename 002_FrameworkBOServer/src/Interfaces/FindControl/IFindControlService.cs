using System;
using System.Collections.Generic;
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Validation;
using Neo.Core;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Server.Interfaces.FindControl
{
    /// <summary>
    /// A server find control: set up from its behavior row, it searches, keeps the user's most
    /// frequently and recently used items, and reads, creates, updates, deletes and merges items.
    /// </summary>
    public interface IFindControlService
    {
        void Initialize(cyviRix.Prm.BusinessObject.ListFindControlBehavior find);
        CommandResult<FindControlInitDto> GetInitializeUIBehavior();
        CommandResult<FindControlResultDto> Search(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto);
        CommandResult<IEntityObjectList> GetSearchEntityObjects(ObjectContext objectContext, Guid userId, FindControlSearchDto searchDto, out FindControlColumnsConfigDto cols);
        CommandResult<FindControlResultDto> GetMFUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto);
        CommandResult<FindControlResultDto> GetMRUList(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto);
        CommandResult<IEnumerable<Guid>> Update_MFU_MRU_List(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds);
        CommandResult<FindControlResultDto> GetSelectedItems(ObjectContext objectContext, Guid userId, IEnumerable<Guid> selectedIds);
        IEntityObjectList<T> GetMFUListAsEntityObjects<T>(ObjectContext objectContext, Guid userId, int maxRows, FindControlSearchDto searchDto) where T : IGeneralObject;
        CommandResult<FindControlDeleteItemResultDto> CanDeleteItem(ObjectContext objectContext, Guid userId, Guid itemId);
        CommandResult<FindControlDeleteItemResultDto> DeleteItem(ObjectContext objectContext, Guid userId, Guid itemId);
        CommandResult<FindControlDeleteItemResultDto> MergeItem(ObjectContext objectContext, Guid userId, Guid originalId, Guid newId);
        CommandResult<JObject> GetItem(ObjectContext objectContext, Guid itemPk);
        CommandResult<JObject> UpdateItem(ObjectContext objectContext, Guid itemPk, JObject itemDto);
        CommandResult<JObject> CreateItem(ObjectContext objectContext, JObject itemDto);
    }
}
