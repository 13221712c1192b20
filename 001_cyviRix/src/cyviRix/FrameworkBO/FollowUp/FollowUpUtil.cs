using cyviRix.FrameworkBO.Interfaces.FollowUp;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FollowUp
{
    /// <summary>
    /// Holds yes/no save checks per callback type. Its Dictionary and HashSets are not
    /// synchronized, so calls must not overlap across threads.
    /// </summary>
    public class FollowUpUtil : IFollowUpUtil, IDisposable
    {
        private bool _disposed = false;
        public enum FollowupSliderCallbackType
        {
            /// <summary>
            /// This callback event will be triggered 
            /// when new assessment has been added.
            /// </summary>
            AssessmentFormChanged
        }

        public enum FollowupSliderActionType
        {
            Added,
            /// <summary>
            /// Tells a check whether the assessment form was added or removed, since both raise
            /// AssessmentFormChanged.
            /// </summary>
            Removed
        }

        // Dictionary to store registered callbacks
        private readonly Dictionary<FollowupSliderCallbackType, HashSet<Func<Guid, FollowupSliderActionType, bool>>> _callbacks
            = new Dictionary<FollowupSliderCallbackType, HashSet<Func<Guid, FollowupSliderActionType, bool>>>();

        /// <summary>
        /// Register a callback to be invoked when data is changed for a specific callback type
        /// </summary>
        /// <param name="callbackType">Type of callback to register</param>
        /// <param name="callback">Callback function to be registered</param>
        /// <returns>True if registration is successful, false if callback already exists</returns>
        public bool RegisterCanSaveCallback(FollowupSliderCallbackType callbackType, Func<Guid, FollowupSliderActionType, bool> callback)
        {
            ThrowIfDisposed();
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            // Sets are created only on first registration. Removing callbacks never deletes a set.
            if (!_callbacks.ContainsKey(callbackType))
            {
                _callbacks[callbackType] = new HashSet<Func<Guid, FollowupSliderActionType, bool>>();
            }
            // Delegates compare by target and method, so registering an equal delegate again
            // returns false and the check still runs once per execution.
            return _callbacks[callbackType].Add(callback);
        }

        /// <summary>
        /// Execute all registered callbacks for a specific callback type
        /// </summary>
        /// <param name="callbackType">Type of callback to execute</param>
        /// <param name="guid">Assessment ID to pass to callbacks</param>
        /// <param name="actionType">Action type (Added/Removed)</param>
        /// <returns>True if all callbacks return true, false if any callback fails</returns>
        public bool ExecuteCanSaveCallbacks(FollowupSliderCallbackType callbackType, Guid guid, FollowupSliderActionType actionType)
        {
            // A check must not register or remove checks of this type while it runs. The set's
            // enumerator would then throw from the loop, outside the try, and the exception would
            // reach the caller instead of counting as a refusal.
            ThrowIfDisposed();
            // Check if callback type exists
            if (!_callbacks.TryGetValue(callbackType, out var callbacks))
            {
                return true; // No callbacks registered, consider it successful
            }
            // If no callbacks registered, consider it successful
            if (callbacks.Count == 0)
            {
                // A type whose checks were all removed keeps an empty set, and it allows the save
                // just like a type that was never registered.
                return true;
            }
            // Execute each callback and check results
            foreach (var callback in callbacks)
            {
                // Checks run in HashSet order, which is not the registration order. After the
                // first refusal the remaining checks do not run, so which checks ran before a
                // refusal can vary.
                try
                {
                    bool result = callback(guid, actionType);
                    if (!result)
                    {
                        return false; // Stop if any callback fails
                    }
                }
                catch
                {
                    // Any exception from a check is swallowed and treated as a refusal, so the
                    // save is blocked and the exception does not reach the caller.
                    return false; // Stop if any callback throws an exception
                }
            }
            return true; // All callbacks passed
        }

        /// <summary>
        /// Clear all callbacks for specified callback type
        /// </summary>
        /// <param name="callbackType">callback type</param>
        private void ClearCallbacks(FollowupSliderCallbackType callbackType)
        {
            ThrowIfDisposed();
            if (_callbacks.ContainsKey(callbackType))
            {
                _callbacks[callbackType].Clear();
            }
        }

        /// <summary>
        /// Remove a specific callback for a specific callback type
        /// </summary>
        /// <param name="callbackType">Type of callback to remove from</param>
        /// <param name="callback">Callback to remove</param>
        /// <returns>True if removed, false if not found</returns>
        public bool RemoveCallback(FollowupSliderCallbackType callbackType, Func<Guid, FollowupSliderActionType, bool> callback)
        {
            ThrowIfDisposed();
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            if (!_callbacks.ContainsKey(callbackType))
            {
                return false;
            }
            // Removal needs a delegate equal to the registered one, so a lambda must be kept in a
            // variable if it is to be removed later.
            return _callbacks[callbackType].Remove(callback);
        }

        /// <summary>
        /// Clear all callbacks for all callback types
        /// </summary>
        private void ClearAllCallbacks()
        {
            ThrowIfDisposed();
            _callbacks.Clear();
        }

        /// <summary>
        /// Get the number of registered callbacks for a specific type
        /// </summary>
        /// <param name="callbackType">callback type</param>
        /// <returns>callback types count</returns>
        private int GetCallbackCount(FollowupSliderCallbackType callbackType)
        {
            ThrowIfDisposed();
            if (!_callbacks.ContainsKey(callbackType))
            {
                return 0;
            }
            return _callbacks[callbackType].Count;
        }

        /// <summary>
        /// Checks if the object has been disposed and throws an exception if it has
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Release all managed and unmanaged resources held by the FollowUpUtil instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release the managed and unmanaged resources. If disposing is true, also release managed resources.
        /// </summary>
        /// <param name="disposing">Indicates whether to release managed resources in addition to unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing. Every other public method throws
            // ObjectDisposedException once this has run.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Release managed resources
                    if (_callbacks != null)
                    {
                        foreach (var callbackSet in _callbacks.Values)
                        {
                            callbackSet?.Clear();
                        }
                        _callbacks.Clear();
                    }
                }
                _disposed = true;
            }
        }
    }
    
}
