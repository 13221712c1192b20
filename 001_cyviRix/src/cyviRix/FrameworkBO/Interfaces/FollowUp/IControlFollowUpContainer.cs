namespace cyviRix.FrameworkBO.Interfaces.FollowUp
{
    /// <summary>
    /// Interface for a User Control to expose its FollowUpUtil
    /// </summary>
    public interface IControlFollowUpContainer
    {
        /// <summary>
        /// Exposes the FollowUpUtil of the User Control
        /// </summary>
        IFollowUpUtil FollowUpUtil { get; }
    }
}
