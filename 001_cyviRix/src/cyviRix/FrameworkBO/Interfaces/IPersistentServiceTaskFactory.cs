using cyviRix.Framework.Interfaces;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// PersistentServiceTaskFactory contract.
    /// </summary>
    public interface IPersistentServiceTaskFactory
    {
        #region Methods

        /// <summary>
        /// Create persistent service task by type.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>Returns service task.</returns>
        IServiceTask CreatePersistentServiceTask(Type type);

        #endregion
    }
}
