using System;

namespace AppService.Core.Models.Common
{
    /// <summary>
    /// Clearinghouse that routes prescriptions to a pharmacy.
    /// </summary>
    public class PharmacyClearinghouseDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [test mode].
        /// </summary>
        /// <value><c>true</c> if [test mode]; otherwise, <c>false</c>.</value>
        public bool TestMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PharmacyClearinghouse"/> is inactive.
        /// </summary>
        /// <value><c> true </c> if inactive; otherwise, <c> false </c>.</value>
        public bool Inactive { get; set; }

        /// <summary>
        /// Gets or sets the assembly qualified name.
        /// </summary>
        /// <value>The assembly qualified name.</value>
        public string AssemblyQualifiedName { get; set; }

        /// <summary>
        /// Gets or sets the external id.
        /// </summary>
        /// <value>The external id.</value>
        public string ExternalId { get; set; }
    }
}
