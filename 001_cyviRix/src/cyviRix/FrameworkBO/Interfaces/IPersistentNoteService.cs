using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using PRM = cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using cyviRix.Framework.Interfaces;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// The service that can add, modify, and remove all the persistent notes by patient.
    /// </summary>
    public interface IPersistentNoteService
    {
        #region Service Operations

        /// <summary>
        /// Adds a new persistent note.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="dataTypeId">Note type (DX/ PMH/ CC/ HPI/ etc).</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <param name="html">Html.</param>
        /// <returns>Returns the new persistent note.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when patient uid is not found in the db.</exception>
        PRM.PatientPersistentNoteHistory AddPersistentNote(ObjectContext objectContext,
                                           Guid patientUid,
                                           PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId,
                                           NeoDate asOfDate,
                                           string html);


        /// <summary>
        /// Adds a new persistent note.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="PPDHGroupingUid">The external data type id and the piece of data that made this sentence.</param>
        /// <param name="PPHGroupingUid">Grouping uid for patient persistent note/history.</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <param name="html">Html.</param>
        /// <returns>Returns the new persistent note.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when patient uid is not found in the db.</exception>
        PRM.PatientPersistentNoteHistory AddPersistentNote(ObjectContext objectContext,
                                           Guid patientUid,
                                           Guid PPDHGroupingUid,
                                           Guid PPHGroupingUid,
                                           NeoDate asOfDate,
                                           string html);


        /// <summary>
        /// Gets the current persistent note.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="dataTypeId">Note type (DX/ PMH/ CC/ HPI/ etc).</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <returns>Returns the latest persistent note.</returns>
        PRM.PatientPersistentNoteHistory CurrentPersistentNote(ObjectContext objectContext,
                                               Guid patientUid,
                                               PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId,
                                               NeoDate asOfDate);


        /// <summary>
        /// Gets the current persistent note.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="PPDHGroupingUid">The external data type id and the piece of data that made this sentence.</param>
        /// <param name="PPHGroupingUid">Grouping uid for patient persistent note/history.</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <returns>Returns the latest persistent note.</returns>
        PRM.PatientPersistentNoteHistory CurrentPersistentNote(ObjectContext objectContext,
                                               Guid patientUid,
                                               Guid PPDHGroupingUid,
                                               Guid PPHGroupingUid,
                                               NeoDate asOfDate);


        /// <summary>
        /// Gets the complete persistent note history.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="dataTypeId">Note type (DX/ PMH/ CC/ HPI/ etc).</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <returns>Returns a list of all the persistent note history for the requested patient and data type.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when patient uid is not found in the db.</exception>
        List<PRM.PatientPersistentNoteHistory> CompletePersistentNoteHistory(ObjectContext objectContext,
                                                             Guid patientUid,
                                                             PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId,
                                                             NeoDate asOfDate);


        /// <summary>
        /// Gets the complete persistent note history.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="patientUid">Patient's id.</param>
        /// <param name="PPDHGroupingUid">The external data type id and the piece of data that made this sentence.</param>
        /// <param name="PPHGroupingUid">Grouping uid for patient persistent note/history.</param>
        /// <param name="asOfDate">As Of Date (Effective Date).</param>
        /// <returns>Returns a list of all the persistent note history for the requested patient and data type.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when patient uid is not found in the db.</exception>
        List<PRM.PatientPersistentNoteHistory> CompletePersistentNoteHistory(ObjectContext objectContext,
                                                             Guid patientUid,
                                                             Guid PPDHGroupingUid,
                                                             Guid PPHGroupingUid,
                                                             NeoDate asOfDate);


        /// <summary>
        /// Updates a persistent note.
        /// </summary>
        /// <param name="objectContext">Object context.</param>
        /// <param name="ppnh">The persistence note that we need to update.</param>
        /// <param name="html">The html.</param>
        /// <returns>Returns the updated peristent note.</returns>
        /// <exception cref="System.InvalidOperationException">Thrown when patient uid is not found in the db.</exception>
        PRM.PatientPersistentNoteHistory UpdatePersistentNote(ObjectContext objectContext,
                                              PRM.PatientPersistentNoteHistory ppnh,
                                              string html);

        #endregion
    }
}
