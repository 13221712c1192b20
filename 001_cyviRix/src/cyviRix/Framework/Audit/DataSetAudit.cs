/*
 * Serializes the pending changes in a DataSet into audit XML. CreateAudit walks each table except
 * a fixed set of excluded ones. It opens an element named after the table and, by row state, hands
 * added, deleted and modified rows to the three Extract methods, each of which writes one child
 * element keyed by the row's first primary-key column. Column types come from the Neo entity map
 * through GetSqlType. ObjectToString turns each value into text, putting a placeholder in place of
 * binary data and oversized text unless full audit applies. The caller owns the writer and any
 * enclosing element.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Neo.Core.Util;
using System.Xml;
using log4net;
using System.Text;

using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Util;

namespace cyviRix.Framework.Audit
{
	/// <summary>
	/// Summary description for DataSetAudit.
	/// </summary>
	public abstract class DataSetAudit
	{
		protected const string 	NULL = "NULL";
		/// <summary>
		/// Text and Xml values longer than this many characters are replaced by
		/// CONTENTS_NOT_RECORDED unless full audit applies; a value of exactly 8192 characters is
		/// still recorded.
		/// </summary>
		public const int		MAX_TEXT_LENGTH = 8192;		/// These fields are to Large to record
		public const string		CONTENTS_NOT_RECORDED = "(contents not recorded)";
		protected static readonly ILog logger = Logging.MyLogger;

		/// <summary>
		/// A null DataSet or one with no tables writes nothing. Rows that are Unchanged or Detached
		/// are skipped, but every table that is not excluded still gets its element, so a table
		/// with no changes yields an empty element.
		/// </summary>
		public static void	CreateAudit ( ref XmlTextWriter xmlWriter, DataSet ds)
		{
			
			if ( ds == null  ||  ds.Tables.Count == 0 ) 
			{
				return;
			}

			foreach ( DataTable dt in ds.Tables)
			{
                // These tables are never audited; the names are compared case-sensitively.
                if ((dt.TableName == "Audit") || (dt.TableName == "ReplicationQueue") || (dt.TableName== "RelFindTableMRU") || (dt.TableName== "RelFindTableMFU"))
                    continue;

                xmlWriter.WriteStartElement(dt.TableName);
				
				foreach (DataRow row in dt.Rows)
				{
					switch (row.RowState)
					{

						case  DataRowState.Added:
							ExtractFromInserted( ref xmlWriter, row);
							break;

						case  DataRowState.Deleted:
							ExtractFromDeleted( ref xmlWriter, row);
							break;
						case DataRowState.Modified:
							ExtractFromModified( ref xmlWriter, row);
							break;
					}
				}

				xmlWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes one modified element with a child per column whose current value differs from its
		/// original, holding old and new text. A row whose values all compare equal still yields an
		/// empty modified element.
		/// </summary>
		public static void ExtractFromModified( ref XmlTextWriter xmlTextWriter, DataRow row)
		{

			
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;
            string      fullAuditProperty   = string.Empty;

            
            // The FullAudit extended property names the single column whose binary data or long
            // text is recorded in full; every other column follows the placeholder rules in
            // ObjectToString.
            if(row.Table.ExtendedProperties.Contains("FullAudit"))
            {
                fullAuditProperty = row.Table.ExtendedProperties["FullAudit"].ToString();
            }

			xmlTextWriter.WriteStartElement("modified");
				xmlTextWriter.WriteAttributeString("primaryKey", row[ GetPrimaryKeyColumn(row.Table.TableName) ].ToString());
				

				for ( int index = 0; index < cols.Count; index++)
				{
					SqlDbType	sqlTyp	= GetSqlType( tableName, cols[index].ColumnName);

					object newValue = row[index];
					object origValue = row[index, DataRowVersion.Original];
				
					// Equals compares the boxed values, so DBNull against a real value counts as a
					// change, while two DBNull values do not.
					if( !newValue.Equals( origValue))
					{
                        bool fullAudit  = (fullAuditProperty == cols[index].ColumnName);

						xmlTextWriter.WriteStartElement( cols[index].ColumnName);
							xmlTextWriter.WriteAttributeString( "old", ObjectToString( origValue, sqlTyp, fullAudit));
							xmlTextWriter.WriteAttributeString( "new", ObjectToString( newValue, sqlTyp, fullAudit));
						xmlTextWriter.WriteEndElement();
					}
				}

			xmlTextWriter.WriteEndElement();
		}

		/// <summary>
		/// Each non-null column becomes an attribute named after the column, so a missing attribute
		/// means the inserted value was null. Full audit is never applied to inserts.
		/// </summary>
		public static void ExtractFromInserted( ref XmlTextWriter xmlTextWriter, DataRow row)
		{
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;

			xmlTextWriter.WriteStartElement("inserted");
			
			xmlTextWriter.WriteAttributeString("primaryKey", row[ GetPrimaryKeyColumn(row.Table.TableName) ].ToString());

			for ( int index = 0; index < cols.Count; index++)
			{
				SqlDbType	sqlTyp	= GetSqlType( tableName, cols[index].ColumnName);

				if( row[index] != DBNull.Value && row[index] != null )
				{
					xmlTextWriter.WriteAttributeString( cols[index].ColumnName, ObjectToString( row[index], sqlTyp, false));
				}
			}
			
			xmlTextWriter.WriteEndElement();
		}

		public static void ExtractFromDeleted( ref XmlTextWriter xmlTextWriter, DataRow row)
		{
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;

			xmlTextWriter.WriteStartElement("deleted");
			
			// A deleted row's current version can't be read, so the key and every column value
			// here come from the Original version.
			xmlTextWriter.WriteAttributeString("primaryKey", row[GetPrimaryKeyColumn(row.Table.TableName), DataRowVersion.Original].ToString( ) );
			
			for (int index = 0; index < cols.Count; index++)
			{
				SqlDbType	sqlTyp	= GetSqlType( tableName, cols[index].ColumnName);

				object o = row[index, DataRowVersion.Original];
				if( o != DBNull.Value && o != null )
				{
					xmlTextWriter.WriteAttributeString( cols[index].ColumnName, ObjectToString( o, sqlTyp, false));
				}
			}
			
			xmlTextWriter.WriteEndElement();
		}

		/// <summary>
		/// Looks up the SqlDbType of a column in the Neo entity map
		/// </summary>
		/// <param name="table"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		public static SqlDbType GetSqlType( string table, string column)
		{	
			var map = DefaultEntityMapFactory.SharedInstance.GetMap(table);

			return map.GetPropertySqlType( column );
		}

		/// <summary>
		/// Only the first key column is used, so for a composite key the primaryKey attribute holds
		/// that column's value alone.
		/// </summary>
		public static string GetPrimaryKeyColumn(string tableName)
		{
			return NeoUtil.GetPrimaryKey(tableName)[0];

		}

		/// <summary>
		/// Returns the object as a string since pulling out actual values out of the DataSet object
		/// is a problem do to the fact that we do not have the original schema to contruct the ds from
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static string ObjectToString( object o, SqlDbType type, bool fullAudit, bool shortDate)
		{
			// Only DateTime values are shortened: the value's string form is parsed and, if that
			// succeeds, replaced by its short date string before the common conversion. Otherwise
			// the value passes through unchanged.
			if ( type == SqlDbType.DateTime  && shortDate == true)
			{
				DateTime time;
				if (DateTime.TryParse(o.ToString(), out time) == true)
				{
					o = Convert.ToDateTime(o.ToString()).ToShortDateString();
				}
			}	
			
			return ObjectToString(o, type, fullAudit);
		}

		public static string ObjectToString( object o, SqlDbType type, bool fullAudit)
		{
			string val;

			// Binary columns give the placeholder for null, DBNull, or whenever fullAudit is
			// false; with fullAudit set, the bytes are decoded as ASCII text.
			if( type == SqlDbType.VarBinary || type == SqlDbType.Image || type == SqlDbType.Binary)
			{	/// For now just show that it is Binary Data without the data
				return o == null || DBNull.Value == o ? CONTENTS_NOT_RECORDED : fullAudit ? Encoding.ASCII.GetString( (byte[]) o ) : CONTENTS_NOT_RECORDED;
			}
			else
			{
				val = o.ToString();

				// Example: without fullAudit, a 9000-character Text value becomes
				// CONTENTS_NOT_RECORDED, while an 8192-character value is kept. All other types
				// are returned as ToString gives them.
				if( type == SqlDbType.Text || type == SqlDbType.Xml )
				{	
					if(!fullAudit)
					{
						val = val.Length > DataSetAudit.MAX_TEXT_LENGTH ? CONTENTS_NOT_RECORDED : val;
					}
				}
			}
	
			return val; 
		}
	}
}
