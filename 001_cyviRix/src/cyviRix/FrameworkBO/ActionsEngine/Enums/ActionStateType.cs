namespace cyviRix.FrameworkBO.ActionsEngine.Enums
{
    /// <summary>
    /// The visible attributes of a control that can register with the action service
    /// </summary>
    public enum ActionStateType
    {
        /// <summary>
        /// Each value names one control attribute the actions service can switch.
        /// </summary>
        Visible,
        Required,
        Disabled,
    }
}
