using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Intelichart
{
    /// <summary>
    /// An interface that defines how to update entities in the database from an InteliChart message
    /// You inherit this into new classes bound specifically to ONE message type and apply the appropriate changes to each individual piece of data in the DB
    /// </summary>
    /// <typeparam name="T">Input type of the ApplyChanges method</typeparam>
    public interface IIcMessageUpdate<in T>
    {
        /// <summary>
        /// Applies the appropriate changes to the entities in the database
        /// </summary>
        /// <param name="objectContext">The object context for the DB connection</param>
        /// <param name="localPerson">The person associated with the current DB user</param>
        /// <param name="updateDto">The dto specific to the message type</param>
        /// <returns>Did we succeed?</returns>
        bool ApplyChanges(ObjectContext objectContext, Person localPerson, T updateDto);
    }

    /// <summary>
    /// An interface that defines how to update entities in the database using a NewSelfRegistrationDto
    /// </summary>
    public interface IIcMessageUpdateSelfRegistration
    {
        /// <summary>
        /// Applies the appropriate changes to the entities in the database from the dto input
        /// </summary>
        /// <param name="objectContext">The object context for the DB connection</param>
        /// <param name="localPerson">The person associated with the current DB user</param>
        /// <param name="selfRegistrationDto">The dto specific to the message type</param>
        (bool success, Guid patientUid) ApplySelfRegistrationChanges(
            ObjectContext objectContext,
            Person localPerson,
            NewSelfRegistrationDto selfRegistrationDto);
    }
}
