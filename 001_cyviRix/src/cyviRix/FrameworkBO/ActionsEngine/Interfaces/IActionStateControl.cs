using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using cyviRix.FrameworkBO.Interfaces.ActionsEngine;
using cyviRix.FrameworkBO.ActionsEngine.Dtos;

namespace cyviRix.FrameworkBO.ActionsEngine.Interfaces
{
    /// <summary>
    /// This interface is needed for all consumers of the ActionsService to
    /// be able to add interest for when the actions service returns change results to them so they can modify their actions states
    /// </summary>
    public interface IActionStateControl
    {
        #region properties 

        /// <summary>
        /// The name of this consuming control whether it be a control on a user interface, a class file wrappered
        /// for a SP call, a SP call being replicated by adding xml defined OnTrigger commands
        /// or whatever else you are trying to implement using this service.  This is the "key/index" of your location
        /// </summary>
        string Name { get; }

        /// <summary>
        /// These are the states that will be either visible, required, or disabled for instance
        /// </summary>
        ActionStates ActionStates { get; set; }

        /// <summary>
        /// This is a way to access the service if for when you need the "actionService" graph for setting up a new instance using your own current instance of this
        /// object and it's array of "dependencies" from the original "actionService"
        /// </summary>
        IActionService ActionService { get; }

        #endregion

        #region methods

        /// <summary>
        /// Registers this control with the service, and must run before change notifications can
        /// reach it.
        /// </summary>
        void SetupActionStates(IActionService actionService);

        /// <summary>
        /// This is called with the results of the change from your triggerControlName plus any secondary innoculations.
        /// </summary>
        /// <param name="controlNames"></param>
        void OnActionChange ( List<string> controlNames );

        #endregion 
    }

    /// <summary>
    /// An action state control that exposes its current and default values.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IActionStateControl<out T>: IActionStateControl
    {
        #region properties

        /// <summary>
        /// Covariant in T, so a control of a more derived value type can be used where a less
        /// derived one is expected.
        /// </summary>
        bool Disabled { get; }
        bool Visible { get; }
        /// <summary>
        /// CurrentValue can be compared with DefaultValue to tell whether the user changed the
        /// control.
        /// </summary>
        T CurrentValue { get; }
        T DefaultValue { get; }

        #endregion
    }
}
