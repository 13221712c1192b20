/*
 * Offers desktop clients the three "New ... Message" entries, one per definition in the fixed
 * list, each tied to its message type through a selector and a MessageType parameter. All entries
 * share this item's Name and differ by ActionName, and only the first gets a divider before it.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class PatientMessageMenuItem : PatientMenuItemBase
    {
        /// <summary>
        /// List order is menu order, and the first definition is the one that receives the divider.
        /// </summary>
        private readonly List<MessageMenuItemDefinition> messageMenuItems = new List<MessageMenuItemDefinition>()
        {
            new MessageMenuItemDefinition {Name = "newCallMessage", MenuText = "New Call Message", MessageType = SystemGuid.TCMessageType },
            new MessageMenuItemDefinition {Name = "newTaskMessage", MenuText = "New Task Message", MessageType = SystemGuid.TaskMessageType },
            new MessageMenuItemDefinition {Name = "newAuthorizationMessage", MenuText = "New Authorization Message", MessageType = SystemGuid.AuthorizationMessageType }
        };

        public PatientMessageMenuItem()
            : base("patientMessage", PatientMenuItemDisplayOrder.PatientMessageDisplayOrder)
        {

        }

        public override Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            if (!createContext.IncludeWinFormsItems)
            {
                return Task.FromResult(details);
            }
            var isFirst = true;
            // Select is lazy, so the lambda reads isFirst only as each element is pulled. The
            // first entry is built while isFirst is still true, and the rest are built after the
            // loop body has cleared it. Materialising the Select before the loop would give every
            // entry a divider.
            foreach (var detail in messageMenuItems.Select(item => CreateMenuDetail(item, isFirst)))
            {
                details.Add(detail);
                isFirst = false;
            }
            return Task.FromResult(details);
        }

        private ActionMenuDetailDto CreateMenuDetail(MessageMenuItemDefinition item, bool isFirst)
        {
            var detail = new ActionMenuDetailDto()
            {
                MenuText = item.MenuText,
                Name = Name,
                ActionName = item.Name,
                ShowDividerBefore = isFirst
            };
            // The appointment-queue filter is the only filter set on these entries.
            detail.Filters[ActionMenuFilterType.HasAppointmentQueueFilter] = ActionMenuFilterShowHideTypes.Show;
            detail.SelectorIds = new List<Guid>() { item.MessageType };
            detail.Parameters.Add("MessageType", item.MessageType.ToString());
            return detail;
        }
    }
}
