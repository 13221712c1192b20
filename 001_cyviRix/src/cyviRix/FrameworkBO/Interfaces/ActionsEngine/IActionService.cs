/*
 * Contract for an action-state engine that keeps a list of state controls, raises a change event
 * naming a control, and recalculates states. States move between a string form and an ActionStates
 * object through the parse and serialize members, and a flag can suppress event firing.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.ActionsEngine.Dtos;
using cyviRix.FrameworkBO.ActionsEngine.Enums;
using cyviRix.FrameworkBO.ActionsEngine.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces.ActionsEngine
{
    public interface IActionService : IDisposable
    {
        event cyviRix.FrameworkBO.ActionsEngine.ActionService.ValueChangeEventHandler ValueChangeEvent;
        List<IActionStateControl> ActionControls { get; set;  }
        void FireValueChangeEvent(string controlName);
        void RecalculateStates();
        ActionStates ParseActionStates(string actionStateData);
        string SerializeActionStates(ActionStates actionStates);
        /// <summary>
        /// Takes the names of the controls that fired and returns the state types that need
        /// recalculating.
        /// </summary>
        List<ActionStateType> ActionStatesToRecalculate(ActionStates actionStates, List<string> firedControlNames);
        bool EvaluateState(ActionData actionData);
        bool IgnoreFireEvents { get; set; }
    }
}
