/*
 * Runs an add-in's save logic in a separate task and merges the outcome back into the caller's
 * object context. Save serializes the caller's entity objects, extended properties and data store
 * commands, then starts RemoteSave through SyncTaskManagerClient. RemoteSave rebuilds a context
 * from that data, watches it for changes, lets the add-in modify data, saves, and returns a
 * SaveReturnData. That result holds every changed entity object, the keys of deleted rows and a
 * UTC timestamp. Save then loads the changed objects, replays the deletions, stamps last-modified
 * rows and accepts the changes, so the caller's context matches what was saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ApplicationServer.Interfaces;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;
using ObjectId = Neo.Core.ObjectId;

namespace FrameworkBO.Util
{
    /// <summary>
    /// this class implements an AddIn call as a seperate process. This call completely creates, saves and deletes
    /// data inside a new process. This class then returns EOS objects so that they can be easily moved into the calling
    /// process.
    /// </summary>
    public class ObjectContextSave
    {
        /// <summary>
        /// Serializable result carried back from RemoteSave to Save.
        /// </summary>
        [Serializable]
        public class SaveReturnData
        {
            protected bool saveCompleted;
            protected DateTime lastModifiedDate;
            protected EntityObjectSerializer eos;
            protected List<ObjectId> deletedPrimaryKeys;

            public SaveReturnData()
            {
                this.eos = new EntityObjectSerializer();
                this.deletedPrimaryKeys = new List<ObjectId>();
            }

            public SaveReturnData(DateTime lastModifiedDate) : this()
            {
                this.lastModifiedDate = lastModifiedDate;
            }

            public bool SaveCompleted
            {
                get { return this.saveCompleted; }
                // Marking a save as incomplete drops the collected objects and keys, so callers
                // must check SaveCompleted before reading EOS or DeletedPrimaryKeys.
                set
                {
                    this.saveCompleted = value;
                    if (!value)
                    {
                        this.eos = null;
                        this.deletedPrimaryKeys = null;
                    }
                }
            }

            public DateTime LastModifiedDate
            {
                get { return this.lastModifiedDate; }
            }

            public EntityObjectSerializer EOS
            {
                get { return this.eos; }
            }

            public List<ObjectId> DeletedPrimaryKeys
            {
                get { return this.deletedPrimaryKeys; }
            }
        }

        protected ObjectContext objectContext;
        protected SaveReturnData srd;

        /// <summary>
        /// Remote Save is a method that is called inside a new process.
        /// This method receives a serialized EOS object. It then creates and saves objects based on the AddIn
        /// created process and returns the results to save on the calling process.
        /// </summary>
        public SaveReturnData RemoteSave(DBContext dbContext, Guid addInUid, EntityObjectSerializer eosList, ObjectId objectId)
        {
            ObjectContext objectContext = dbContext.GetObjectContext("Find.GetListRemote", true, null);
            try
            {
                // Taken in UTC at the start; Save later uses it to stamp last-modified rows in the
                // calling context.
                this.srd = new SaveReturnData(DateTime.Now.ToUniversalTime());
                this.objectContext = objectContext;

                eosList.SetExtendedProperties(objectContext);
                eosList.SetDataStoreCommands(objectContext);
                // The serialized objects are loaded before the change handlers are registered, so
                // loading itself is not recorded as a change.
                eosList.GetEntityObjects(objectContext);

                // Every table in the dataset is watched, so rows changed or deleted in any table
                // by the add-in or later steps are captured in srd.
                foreach (DataTable table in objectContext.DataSet.Tables)
                {
                    objectContext.RegisterForRowChanges(this.table_RowChanged, table.TableName);
                    objectContext.RegisterForColumnChanges(this.table_ColumnChanged, table.TableName, string.Empty);
                }

                // With an empty add-in uid, no add-in runs and the loaded changes are simply
                // saved.
                if (addInUid != Guid.Empty)
                {
                    ListAddIn addIn = objectContext.GetObjectFromTable<ListAddIn>(addInUid, ObjectContext.LoadRules.IgnoreFilterForcing);
                    IAddInSave saveAddIn = (IAddInSave)TypeResolver.CreateInstance(addIn.AcquirerAssemblyQualifiedName);

                    // A refusing add-in ends the save without an exception: the context is
                    // disposed and a result with SaveCompleted false is returned.
                    if (!saveAddIn.Save(addIn, objectContext, objectId))
                    {
                        objectContext.Dispose();
                        this.srd.SaveCompleted = false;
                        return this.srd;
                    }
                }

                objectContext.SaveChanges(true, 30);
                this.srd.SaveCompleted = true;
                this.srd.EOS.DisposeAfterSerialize(objectContext);

                return this.srd;
            }
            catch (Exception ex)
            {
                // Any failure disposes the context and rethrows with the add-in uid in the
                // message, keeping the original exception as the inner exception.
                if (objectContext != null)
                {
                    objectContext.Dispose();
                }

                throw new ApplicationException("Exception during saving using AddIn " + addInUid, ex);
            }
        }

        private void table_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Deletions are recorded as ObjectIds built from the row, so Save can find and delete
            // the same rows in the calling context.
            if (e.Action == DataRowAction.Delete)
            {
                ObjectId objectId = new ObjectId(e.Row);
                this.srd.DeletedPrimaryKeys.Add(objectId);
            }
        }

        private void table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // Each changed entity object is added once, however many of its columns change.
            IEntityObject eo = this.objectContext.GetObjectForRow(e.Row);
            if (eo != null && !this.srd.EOS.ContainsEntityObject(eo))
            {
                this.srd.EOS.AddEntityObject(eo);
            }
        }

        /// <summary>
        /// This method is used to start a separate process to run an AddIn method (that wants to be a remote save).
        /// </summary>
        /// <param name="objectContext">The current objectContext requesting the save.</param>
        public static bool Save(PRMServerContext context, ObjectContext objectContext, Guid addInUid, ObjectId objectId)
        {
            // Snapshot of the caller's context, sent to the remote task as its starting state.
            EntityObjectSerializer eos = new EntityObjectSerializer(objectContext);
            eos.CopyExtendedProperties(objectContext);
            eos.CopyDataStoreCommands(objectContext); //must replicate the dataStoreCommands to the remote process.
            SaveReturnData srd = SyncTaskManagerClient.StartSyncTaskWithMethod<SaveReturnData>(context, typeof(ObjectContextSave), "RemoteSave", new object[] { addInUid, eos, objectId });

            // A refused add-in leaves the calling context unchanged and reports false.
            if (!srd.SaveCompleted)
            {
                return false;
            }

            // Loads the remote copies of the changed objects into the caller's context.
            srd.EOS.GetEntityObjects(objectContext);

            foreach (ObjectId pk in srd.DeletedPrimaryKeys)
            {
                IEntityObject eo =
                    objectContext.GetObjectFromTable(pk.TableName, pk.PkValues, null, ObjectContext.LoadRules.IgnoreFilterForcing);

                // Deleted keys with no matching object in the calling context are skipped.
                if (eo != null)
                {
                    eo.Delete();
                }
            }

            NeoUtil.UpdateAllLastModifiedRows(objectContext, srd.LastModifiedDate);

            // Changes are accepted rather than saved again, because the remote task has already
            // written them.
            objectContext.AcceptChanges();

            return true;
        }
    }
}
