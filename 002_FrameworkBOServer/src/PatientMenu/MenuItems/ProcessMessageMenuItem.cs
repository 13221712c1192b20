/*
 * Offers desktop clients entries for processing a selected message: six type-specific entries plus
 * a catch-all "Process Message". Each entry uses the selected-message filter and names its message
 * types in SelectorIds. The catch-all has an empty message type and instead receives the list of
 * the six types that have their own entry.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class ProcessMessageMenuItem : PatientMenuItemBase
    {
        /// <summary>
        /// All seven definitions share the name "mcUpdateMsg", which is also this item's Name, so
        /// the entries differ only by MenuText and SelectorIds. Guid.Empty on the last definition
        /// marks the catch-all.
        /// </summary>
        private readonly List<MessageMenuItemDefinition> messageMenuItems = new List<MessageMenuItemDefinition>()
        {
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Rx", MessageType = SystemGuid.RxMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Electronic Rx Refill", MessageType = SystemGuid.ERxRefillMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Rx Refill", MessageType = SystemGuid.RxRefillMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Call", MessageType = SystemGuid.TCMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Task", MessageType = SystemGuid.TaskMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Attachment Approval", MessageType = SystemGuid.AAMessageType },
            new MessageMenuItemDefinition {Name = "mcUpdateMsg", MenuText = "Process Message", MessageType = Guid.Empty }
        };

        /// <summary>
        /// Selector list for the catch-all entry, holding the same six types as the specific
        /// definitions above.
        /// </summary>
        private readonly List<Guid> MessageTypesWithUniqueMenuItem = new List<Guid>() {
            SystemGuid.RxMessageType,
            SystemGuid.ERxRefillMessageType,
            SystemGuid.RxRefillMessageType,
            SystemGuid.TCMessageType,
            SystemGuid.TaskMessageType,
            SystemGuid.AAMessageType,
        };

        public ProcessMessageMenuItem()
            : base("mcUpdateMsg", PatientMenuItemDisplayOrder.ProcessMessageDisplayOrder)
        {

        }

        public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            if (!createContext.IncludeWinFormsItems)
            {
                return Task.FromResult(details);
            }
            foreach (var item in messageMenuItems)
            {
                var detail = CreateMenuDetail(item);
                details.Add(detail);
            }
            return Task.FromResult(details);
        }

        private ActionMenuDetailDto CreateMenuDetail(MessageMenuItemDefinition item)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = item.MenuText,
                Name = Name
            };
            detail.Filters[ActionMenuFilterType.HasASelectedMessageFilter] = ActionMenuFilterShowHideTypes.Show;
            // The catch-all receives this field's own list instance, so every call hands out the
            // same list. Each specific entry gets a new one-element list.
            detail.SelectorIds = item.MessageType == Guid.Empty ? MessageTypesWithUniqueMenuItem : new List<Guid>() { item.MessageType };
            return detail;
        }
    }
}
