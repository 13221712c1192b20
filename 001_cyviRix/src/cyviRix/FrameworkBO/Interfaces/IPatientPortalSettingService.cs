using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Service that contains methods/functions related to Patient Portal Settings.
    /// </summary>
    public interface IPatientPortalSettingService
    {
        /// <summary>
        /// Function that gets the template id from the chart's visit summary template.  If there is no chart visit summary template <see cref="DBNull"/> needs to be passed.
        /// </summary>
        /// <param name="objectContext">Gets the object context.</param>
        /// <param name="visitId">Gets the visit's id.</param>
        /// <returns>Returns the object context visit's id template id</returns>
        Guid GetVisitSummaryTemplateId(ObjectContext objectContext, Guid visitId);
    }
}
