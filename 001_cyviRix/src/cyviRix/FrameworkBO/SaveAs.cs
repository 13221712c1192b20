/*
 * Clones one database row, and the rows that depend on it, by building a single T-SQL batch in a
 * StringBuilder and running it with one ExecuteNonQuery. The batch declares a table variable
 * @mapTable that pairs each original uid with the uid of its copy, per table. CreateMapTable has
 * to write that declaration first, because every later INSERT joins against it. CopyTable then
 * walks the entity map's relations recursively; for each table it first adds map rows and then an
 * INSERT…SELECT that reads the original rows back through the map. Start unpacks the task
 * parameters into fields and returns the new root uid, and the script text keeps accumulating
 * across calls on the same instance.
 */
using System;
using System.Text;
using System.Data;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Framework;
using Neo.Core;
using Neo.Core.Util;

namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// This is intended to be client side SaveAs 
    /// </summary>
    public class SaveAs : SecuredSyncTask
    {
        /// <summary>
        /// The column that receives newName in the saveAsBusinessObject table; Execute overwrites
        /// it with the value that Start takes from its sixth parameter, which defaults to "Name".
        /// </summary>
        private string nameColumnName = "Name";
        private string newName;
        /// <summary>
        /// Table whose name column gets the new name; it is compared case-insensitively. It is also
        /// what lets CopyTableSingle emit the root insert when no foreign key is given.
        /// </summary>
        private string saveAsBusinessObject;
        /// <summary>
        /// Parent tables that are copied on their own, without their children, when CopyTable
        /// reaches them through a relation that does not cascade; this stays null unless Start
        /// receives a seventh, non-null parameter.
        /// </summary>
        private string[] additionalTables;

        /// <summary>
        /// Holds the whole script; every generator method appends here and nothing clears it.
        /// </summary>
        private StringBuilder sb;

        public SaveAs()
        {
            sb = new StringBuilder();
        }


        /// <summary>
        /// Exact, case-sensitive linear scan over the mapped column names.
        /// </summary>
        protected bool HasColumn(IEntityMap entityMap, String column)
        {
            foreach (string c in entityMap.Columns)
            {
                if (column == c)
                {
                    return true;
                }
            }


            return false;
        }

        protected void InsertMapTable(string tableName, string columnName, IEntityMap entityMap, string foreignTableName, string foreignColumnName)
        {
            InsertMapTable(tableName, columnName, entityMap, foreignTableName, foreignColumnName, false);
        }
        /// <summary>
        /// For each row of entityMap's table whose foreignColumnName points at a row already mapped
        /// under foreignTableName, adds a map row under tableName. The new uid is a fresh NEWID(),
        /// or the parent's new uid when the key is shared, so for example an Employer copy keeps
        /// the same uid as its Corporation copy.
        /// </summary>
        protected void InsertMapTable(string tableName, string columnName, IEntityMap entityMap, string foreignTableName, string foreignColumnName, bool isSharedPrimaryKey)
        {
            sb.Append("--Copying table: " + entityMap.TableName + Environment.NewLine);

            sb.Append("INSERT\t@mapTable" + Environment.NewLine);
            // The selected [columnName] value from t is the original uid of the row being mapped.
            sb.Append("SELECT\t'" + tableName + "', [" + columnName + "], " + (isSharedPrimaryKey ? "m.[newUid]" : "NEWID()") + Environment.NewLine);
            sb.Append(string.Format("FROM\t[{0}] t INNER JOIN @mapTable m ON t.[{1}] = m.OriginalUid", entityMap.TableName, foreignColumnName) + Environment.NewLine);
            sb.Append(string.Format("WHERE\tm.[tableName] = '{0}'", foreignTableName) + Environment.NewLine);
            sb.Append(Environment.NewLine);
        }

        /// <summary>
        /// Writes one literal mapping row, used for the root record and for a prequel that shares
        /// its uid.
        /// </summary>
        protected void InsertMapTable(string tableName, Guid originalUid, Guid newUid)
        {
            sb.Append("INSERT\t@mapTable" + Environment.NewLine);
            sb.Append(string.Format("VALUES\t('{0}', '{1}', '{2}')", tableName, originalUid.ToString(), newUid.ToString()) + Environment.NewLine);
            sb.Append(Environment.NewLine);
        }

        /// <summary>
        /// A table variable only lives for one batch, which is why all the SQL is collected and
        /// executed together.
        /// </summary>
        protected void CreateMapTable(IEntityMap entityMap, Guid originalUid, Guid newUid)
        {
            sb.Append("DECLARE @mapTable TABLE (tableName varchar(255), originalUid uniqueidentifier, newUid uniqueidentifier)" + Environment.NewLine);
            sb.Append("--Adding first clone record to the table" + Environment.NewLine);
            InsertMapTable(entityMap.TableName, originalUid, newUid);
        }

        /// <summary>
        /// Appends "INSERT table(keys, columns) SELECT …" for every mapped row of this table. The
        /// primary key comes from m.newUid and the foreign key from mf.newUid, UserDefined is
        /// forced to 1, LastModifiedDate and Inactive are left out of the insert, and the name
        /// column is replaced with newName; all other columns are copied from the original row o.
        /// </summary>
        protected void GenerateInsertQuery(IEntityMap entityMap, string foreignTableName, string foreignColumnName)
        {
            // Only the first primary key column is used, so the copy logic assumes single-column
            // keys.
            string primaryKey = entityMap.PrimaryKeyColumns[0];
            bool hasUserDefinedField = false;
            StringBuilder columns = new StringBuilder();
            StringBuilder fields = new StringBuilder();
            bool firstCloneRecord;
            bool selectFirstKey;

            foreach (string column in entityMap.Columns)
            {

                if (string.Compare(column, "LastModifiedDate") == 0)
                {
                    //LastModifiedDate is not copied
                    continue;
                }
                if (string.Compare(column, "UserDefined") == 0)
                {
                    hasUserDefinedField = true;
                    continue;

                }
                if (System.String.Compare(column, "Inactive") == 0)
                {
                    continue;
                }
                // The primary and foreign keys are written separately, ahead of the other columns,
                // with values taken from the map.
                if (column == primaryKey || column == foreignColumnName)
                {
                    //these will be the generated one
                    continue;
                }
                columns.Append(", ");
                columns.AppendFormat("[{0}]", column);


                if (string.Compare(entityMap.TableName, this.saveAsBusinessObject, true) == 0
                    && string.Compare(column, this.nameColumnName, true) == 0)
                {
                    fields.Append(", ");
                    // Doubling single quotes keeps the literal intact, for example O'Brien becomes
                    // 'O''Brien'.
                    fields.AppendFormat("'{0}'", this.newName.Replace("'", "''"));
                }
                else if (entityMap.TableName == "ListReportRdl" && column == "Name")
                {
                    fields.Append(", ");
                    fields.AppendFormat("'{0}'", this.newName.Replace("'", "''"));
                }
                else
                {
                    fields.Append(", ");
                    fields.AppendFormat("o.[{0}]", column);
                }

            }

            sb.AppendFormat("INSERT\t{0}", entityMap.TableName);

            //insert the pimary key and foreign key
            firstCloneRecord = false;
            // With a shared key the primary key and the foreign column are the same column, so it
            // is listed only once, as the foreign column.
            if (primaryKey != foreignColumnName)
            {
                sb.AppendFormat("([{0}]", primaryKey);
                firstCloneRecord = true;
            }

            if (foreignColumnName != null)
            {
                if (firstCloneRecord)
                    sb.Append(", ");
                else
                    sb.Append("(");

                sb.AppendFormat("[{0}]", foreignColumnName);
                firstCloneRecord = true;
            }
            if (hasUserDefinedField)
            {
                if (firstCloneRecord)
                    sb.Append(", ");
                else
                    sb.Append("(");
                sb.Append("UserDefined");
                firstCloneRecord = true;
            }

            //insert the rest of column names
            sb.AppendFormat("{0})", columns.ToString());


            sb.Append(Environment.NewLine);

            //inser the values now
            selectFirstKey = false;
            // The SELECT list follows the column list exactly: primary key, foreign key,
            // UserDefined, then the copied fields.
            sb.Append("SELECT\t");
            if (primaryKey != foreignColumnName)
            {
                sb.AppendFormat("m.[newUid] AS {0}", primaryKey);
                selectFirstKey = true;
            }

            if (foreignColumnName != null)
            {
                if (selectFirstKey)
                    sb.Append(", ");
                sb.AppendFormat("mf.[newUid] AS {0}", foreignColumnName);
                selectFirstKey = true;
            }
            if (hasUserDefinedField)
            {
                if (selectFirstKey)
                    sb.Append(", ");
                sb.Append("1");
                selectFirstKey = true;
            }

            //insert the rest fo the column values
            sb.AppendFormat("{0}", fields);

            sb.Append(Environment.NewLine);

            //set the other insert values, foreignKey, mapTable
            sb.AppendFormat("FROM\t@mapTable m INNER JOIN {0} o ON m.originalUid = o.{1}", entityMap.TableName, primaryKey);
            sb.Append(Environment.NewLine);

            // The mf join turns each original foreign key value into the new uid of the copied
            // parent.
            if (foreignColumnName != null)
            {
                sb.AppendFormat("\t\tINNER JOIN @mapTable mf ON o.[{0}] = mf.originalUid", foreignColumnName);
                sb.Append(Environment.NewLine);
            }
            // Limits m to this table's mappings; shared-key tables reuse the same uids under
            // different table names, so without this filter rows could be inserted twice.
            sb.AppendFormat("WHERE\tm.[tableName] = '{0}'", entityMap.TableName);
            sb.Append(Environment.NewLine);

            if (foreignTableName != null)
            {
                sb.AppendFormat("\t\tAND mf.[tableName] = '{0}'", foreignTableName);
                sb.Append(Environment.NewLine);
            }


            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
        }
        protected void CopyTableSingle(IEntityMap entityMap, string foreignTableName, string foreignColumnName, bool insertMapTable)
        {
            this.CopyTableSingle(entityMap, foreignTableName, foreignColumnName, insertMapTable, false);
        }
        /// <summary>
        /// Adds the map rows only when insertMapTable is set and both foreign names are given. With
        /// no foreign names, only the root insert is emitted, relying on the mapping that
        /// CreateMapTable already wrote, and only when saveAsBusinessObject is non-empty; otherwise
        /// nothing is written.
        /// </summary>
        protected void CopyTableSingle(IEntityMap entityMap, string foreignTableName, string foreignColumnName, bool insertMapTable, bool isSharedPrimaryKey)
        {

            if (foreignTableName != null && foreignColumnName != null)
            {
                //everything is good
                if (insertMapTable)
                    this.InsertMapTable(entityMap.TableName, entityMap.PrimaryKeyColumns[0], entityMap, foreignTableName, foreignColumnName, isSharedPrimaryKey);

                this.GenerateInsertQuery(entityMap, foreignTableName, foreignColumnName);
            }
            else if (this.saveAsBusinessObject != null && this.saveAsBusinessObject != "")
            {
                this.GenerateInsertQuery(entityMap, null, null);
            }
        }

        protected bool IsSharedPrimaryKey(IEntityMap entityMap, string foreignTableName, string foreignColumnName)
        {
            // Hard-coded pairings where the child's primary key is the parent's key; a composite
            // key never counts. ListLaboratory matches on LaboratoryUid whatever the foreign table
            // is.
            if (entityMap.PrimaryKeyColumns.Length != 1)
                return false;

            // ListSystem, CCSystem
            if (foreignTableName == "ListSystem" &&
                foreignColumnName == "CCSystemUid" &&
                entityMap.TableName == "CCSystem")
                return true;

            //Employer
            if (foreignTableName == "Corporation" &&
                foreignColumnName == "CorporationUid" &&
                (entityMap.TableName == "Employer"
                || entityMap.TableName == "InsuranceCarrier"
                || entityMap.TableName == "MedicalServicesProvider"))
                return true;
            //Ros System
            if (foreignTableName == "RosSystem"
                && foreignColumnName == "RosSystemUid"
                && entityMap.TableName == "RosSystem")
                return true;

            //ListLaboratory, ListLaboratory
            if (foreignColumnName == "LaboratoryUid" &&
                entityMap.TableName == "ListLaboratory")
                return true;
            return false;
        }
        protected void CopyTable(IEntityMap entityMap, string foreignTableName, string foreignColumnName, bool insertMapTable)
        {

            //copy this table

            this.CopyTableSingle(entityMap, foreignTableName, foreignColumnName, insertMapTable, this.IsSharedPrimaryKey(entityMap, foreignTableName, foreignColumnName));
            // Cascade-delete children are copied recursively, with this table as their parent. A
            // child is skipped when its pairing is a shared key, or when it is the table we
            // arrived from, which keeps the recursion from going back up. Relations that do not
            // cascade only copy listed parent tables, one level deep.
            foreach (string relationName in entityMap.Relations)
            {
                RelationInfo ri = entityMap.GetRelationInfo(relationName);

                if (ri.DeleteRule == Rule.Cascade)
                {
                    //follow all the tables down
                    if (!this.IsSharedPrimaryKey(entityMap, ri.ChildEntity.TableName, ri.ParentKey)
                        && ri.ChildEntity.TableName != foreignTableName)
                        this.CopyTable(ri.ChildEntity, ri.ParentEntity.TableName, ri.ChildKey, true);
                }
                else
                {
                    if (this.additionalTables != null
                        && ri.ParentEntity.TableName != entityMap.TableName)
                    {
                        foreach (string additionalTable in this.additionalTables)
                        {
                            //copy just the table and not the child tables
                            if (additionalTable == ri.ParentEntity.TableName)
                                this.CopyTableSingle(ri.ParentEntity, ri.ChildEntity.TableName, ri.ParentKey, true);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Only declares the map and writes the single root mapping row inside a child context; no
        /// table is copied, and the method returns true whenever no exception is thrown.
        /// </summary>
        public bool Execute(ObjectContext objectContext, Guid originalUid, Guid newUid, Type type)
        {

            using (var childObjectContext = ObjectContextFactory.CreateChildContext(objectContext, "SaveAs::Execute"))
            {

                IEntityMap entityMap = DefaultEntityMapFactory.SharedInstance.GetMap(type);

                this.CreateMapTable(entityMap, originalUid, newUid);
                childObjectContext.ExecuteNonQuery(this.sb.ToString());
            }

            return true;
        }

        /// <summary>
        /// Generates the new root uid and writes the map. If a prequel table is given, it is copied
        /// before the root, found through the first relation that links the two. firstCloneRecord
        /// becomes true when the link column is that side's primary key, meaning the prequel row
        /// shares the root's uid and can be mapped directly. Otherwise the prequel's original uid
        /// is read from the root's foreign key column.
        /// </summary>
        public Guid Execute(ObjectContext objectContext, Guid uid, string businessObject, string saveAsBusinessObject, string nameColumnName, string newName, string prequelTable)
        {
            this.nameColumnName = nameColumnName;
            this.newName = newName;
            this.saveAsBusinessObject = saveAsBusinessObject;

            IEntityMap entityMap = DefaultEntityMapFactory.SharedInstance.GetMap(businessObject);


            Guid newUid = Guid.NewGuid();

            this.CreateMapTable(entityMap, uid, newUid);


            if (prequelTable != null && prequelTable != "")
            {
                bool firstCloneRecord = false;
                string foreignKeyColumn = null;//CCSystemUid
                foreach (string relationName in entityMap.Relations)
                {
                    RelationInfo ri = entityMap.GetRelationInfo(relationName);

                    if (ri.ParentEntity.TableName == prequelTable)
                    {
                        firstCloneRecord = ri.ChildEntity.PrimaryKeyColumns[0] == ri.ChildKey;
                        foreignKeyColumn = ri.ChildKey;//CCSystemUid
                        break;
                    }

                    else if (ri.ChildEntity.TableName == prequelTable)
                    {
                        firstCloneRecord = ri.ParentEntity.PrimaryKeyColumns[0] == ri.ParentKey;
                        foreignKeyColumn = ri.ParentKey;//CCSystemUid
                        break;
                    }
                }

                IEntityMap prequelTableMap = DefaultEntityMapFactory.SharedInstance.GetMap(prequelTable);

                if (firstCloneRecord)
                {
                    this.InsertMapTable(prequelTable, uid, newUid);

                    GenerateInsertQuery(prequelTableMap, null, null);
                    this.CopyTable(entityMap, null, null, true);
                }
                else
                {
                    // Maps every prequel row that a mapped root row references through
                    // foreignKeyColumn. The root is then copied with insertMapTable false, because
                    // its mapping already exists, and its foreign key is rewritten to point at the
                    // new prequel uid.
                    this.InsertMapTable(prequelTableMap.TableName, foreignKeyColumn, entityMap, entityMap.TableName, entityMap.PrimaryKeyColumns[0]);
                    this.GenerateInsertQuery(prequelTableMap, null, null);


                    this.CopyTable(entityMap, prequelTableMap.TableName, foreignKeyColumn, false);
                }
            }
            else
            {
                this.CopyTable(entityMap, null, null, true);
            }

            // The whole script runs in one call on the caller's context, and the new root uid is
            // returned.
            objectContext.ExecuteNonQuery(this.sb.ToString());
            return newUid;
        }

        
        /// <summary>
        /// Expected parameters by position: 0 uid (Guid), 1 business object, 2
        /// saveAsBusinessObject, 3 new name, 4 prequel table, an optional 5 name column and an
        /// optional 6 string[] of extra tables. Fewer than five entries throws
        /// IndexOutOfRangeException, and wrong types throw InvalidCastException.
        /// </summary>
        public override object Start(Framework.Interfaces.IDBContext dbContext, params object[] parameters)
        {

            using (var objectContext = dbContext.GetObjectContext(this.GetType().ToString()))
            {
                Guid uid = (Guid)parameters[0];
                string businessObject = (string)parameters[1];
                string saveAsBusinessObject = (string)parameters[2];
                string newName = (string)parameters[3];
                string prequelTable = (string)parameters[4];
                string newNameColumnName = "Name";

                // A Length greater than 5 guarantees that index 5 exists.
                if (parameters.Length > 5)
                    newNameColumnName = (string)parameters[5];

                if (parameters.Length >= 7 && parameters[6] != null)
                    this.additionalTables = (string[])parameters[6];


                Guid saveAsUid = this.Execute(objectContext, uid, businessObject, saveAsBusinessObject, newNameColumnName, newName, prequelTable);


                return saveAsUid;
            }
        }
    }
}
