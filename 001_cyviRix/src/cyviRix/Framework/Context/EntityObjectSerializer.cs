using System;
using System.Data;
using System.Runtime.Serialization;
using Neo.Core;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// Carries entity objects out of the context that fetched them, as copies of their rows (one table per
    /// entity) that serialize with the object. A context handed to DisposeAfterSerialize is disposed once the
    /// serializer has been serialized, so a service can return rows of a context it opened for the call.
    /// </summary>
    [Serializable]
    public partial class EntityObjectSerializer
    {
        private readonly DataSet data = new DataSet("EntityObjects");

        [NonSerialized]
        private ObjectContext contextToDispose;

        public EntityObjectSerializer()
        {
        }

        public EntityObjectSerializer(IEntityObjectList entityObjects)
        {
            foreach (IEntityObject entityObject in entityObjects)
            {
                AddRow(entityObject.Row);
            }
        }

        /// <summary>The copied rows, one table per entity.</summary>
        public DataSet Data { get { return data; } }

        public EntityObjectSerializer DisposeAfterSerialize(ObjectContext objectContext)
        {
            contextToDispose = objectContext;
            return this;
        }

        private void AddRow(DataRow row)
        {
            DataTable table = data.Tables[row.Table.TableName];
            if (table == null)
            {
                table = row.Table.Clone();
                data.Tables.Add(table);
            }
            table.ImportRow(row);
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext streamingContext)
        {
            if (contextToDispose != null)
            {
                contextToDispose.Dispose();
                contextToDispose = null;
            }
        }
    }
}
