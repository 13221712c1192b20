using cyviRix.FrameworkBO.FollowUp;
using System;

namespace cyviRix.FrameworkBO.Interfaces.FollowUp
{
    /// <summary>
    /// Interface implemented by FollowUpUtil
    /// </summary>
    public interface IFollowUpUtil : IDisposable
    {
        /// <summary>
        /// Add a delegate
        /// </summary>
        /// <param name="callbackType">The type of delegate to add</param>
        /// <param name="callback">The delegate</param>
        /// <returns>True/False on delegate successfully added</returns>
        bool RegisterCanSaveCallback(FollowUpUtil.FollowupSliderCallbackType callbackType, Func<Guid, FollowUpUtil.FollowupSliderActionType, bool> callback);

        /// <summary>
        /// Executes all stored delegates of a given type
        /// </summary>
        /// <param name="callbackType">The type of delegates to execute</param>
        /// <param name="guid">A Guid to pass to the delegate</param>
        /// <param name="actionType">A FollowupSliderActionType to pass to the delegate</param>
        /// <returns>The AND result of all executed delegates</returns>
        bool ExecuteCanSaveCallbacks(FollowUpUtil.FollowupSliderCallbackType callbackType, Guid guid, FollowUpUtil.FollowupSliderActionType actionType);

        /// <summary>
        /// Remove a stored delegate
        /// </summary>
        /// <param name="callbackType">The type of delegate to remove</param>
        /// <param name="callback">The delegate</param>
        /// <returns>True/False on delegate successfully removed</returns>
        bool RemoveCallback(FollowUpUtil.FollowupSliderCallbackType callbackType, Func<Guid, FollowUpUtil.FollowupSliderActionType, bool> callback);
    }
}
