using Neo.Core;
using cyviRix.Prm.BusinessObject;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Contains all needed ROS methods.
    /// </summary>
    public interface IRosService
    {
        /// <summary>
        /// Convert to the CppRos entity to a custom dto.
        /// </summary>
        /// <param name="cppRos">CPP ROS entity</param>
        /// <param name="readonlyContext">Create new readonly context if needed.</param>
        /// <returns>Converts the CppRos to PrmRos.</returns>
        PrmRos ConvertToPrmRos(CppRos cppRos, ObjectContext readonlyContext = null);

        /// <summary>
        /// Convert to the ViewFindRosSystemSymptom entity to a custom dto.
        /// </summary>
        /// <param name="cppRos">View Find ROS System Symptom</param>
        /// <returns>Converts the ViewFindRosSystemSymptom to PrmRos.</returns>
        PrmRos ConvertToPrmRos(ViewFindRosSystemSymptom rosSystemSymptom);

        /// <summary>
        /// Convert to the VisitRos entity to a custom dto.
        /// </summary>
        /// <param name="visitRos">Visit ROS entity</param>
        /// <param name="readonlyContext">Create new readonly context if needed.</param>
        /// <returns>Converts the VisitRos to PrmRos.</returns>
        PrmRos ConvertToPrmRos(VisitRos visitRos, ObjectContext readonlyContext = null);
    }
}
