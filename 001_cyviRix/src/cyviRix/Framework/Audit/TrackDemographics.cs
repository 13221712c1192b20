/*
 * Builds demographic-change history as flat item elements, each giving a table, primary key,
 * column name, and old and new values. CreateTrackDemographics resets a per-thread flag, picks the
 * tables marked for tracking, and sends each added, deleted or modified row to the matching
 * Extract method. Those methods write items only for columns named as keys in the table's extended
 * properties, and they set the flag whenever they write. Column types, key names and value text
 * come from DataSetAudit, with dates reduced to short dates. StoredProcedureDemographicsTracking
 * separately builds a single merge item for a PatientDemographicsHistory object.
 */
using log4net;
using Neo.Core;
using Neo.Core.Util;

using System;
using System.Data;
using System.Xml;
using System.IO;
using System.Collections;

using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Util;

using cyviRix.Prm.BusinessObject;

namespace cyviRix.Framework.Audit
{
	/// <summary>
	/// Summary description for TrackDemographics.
	/// </summary>
	public abstract class TrackDemographics
	{
		#region Data Members
		protected const string 	NULL = "NULL";
		protected const int MAX_TEXT_LENGTH = 100;
		protected const string	CONTENTS_NOT_RECORDED = "(contents not recorded)";

		protected static readonly ILog logger = Logging.MyLogger;

		/// <summary>
		/// ValuesChanged is thread-static, so calls on different threads do not share it. CreateTrackDemographics
		/// resets it at the start and returns it at the end.
		/// </summary>
		protected static Hashtable sqlTypes = new Hashtable();

		/// <summary>
		/// Set by the Extract methods whenever they write an item. Because it is thread-static, the
		/// initializer takes effect on only one thread, so the reset at the start of
		/// CreateTrackDemographics is what gives each call a clean value; calling an Extract method
		/// directly does not reset it.
		/// </summary>
		[ThreadStatic]
		protected static bool ValuesChanged = false;
		
		#endregion


		#region XML Helpers

		/// <summary>
		/// Writes items straight into the caller's writer with no wrapping element, so the caller
		/// must open and close any root. Returns true only if at least one item was written; a null
		/// or empty DataSet returns false.
		/// </summary>
		public static bool CreateTrackDemographics (  ref XmlTextWriter xmlWriter, DataSet ds)
		{
			ValuesChanged = false;

			if ( ds == null  ||  ds.Tables.Count == 0 ) 
			{
				return ValuesChanged;
			}

			foreach ( DataTable dt in ds.Tables)
			{
				// Unlike DataSetAudit, only these two tables are excluded. After that, a table is
				// tracked only if some extended property has the value Track; that test checks
				// values, while the column tests below check keys.
				if ((dt.TableName == "Audit") || (dt.TableName == "ReplicationQueue") )
					continue;
				
				//Only if table's extended property contains "Track"
				if (!dt.ExtendedProperties.ContainsValue("Track"))				
					continue;				
				
				foreach (DataRow row in dt.Rows)
				{
					switch (row.RowState)
					{
						case DataRowState.Added:
							ExtractFromInserted( ref xmlWriter, row);
							break;
						case DataRowState.Deleted:
							ExtractFromDeleted( ref xmlWriter, row);
							break;
						case DataRowState.Modified:
							ExtractFromModified( ref xmlWriter, row);
							break;
							
						default:
							break;
					}
				}
			}
			
			return ValuesChanged;
		}

		/// <summary>
		/// Writes one item per tracked column whose current and original values differ, with
		/// primaryKey taken from the current key value. Equals on the boxed values treats DBNull
		/// against a real value as a change.
		/// </summary>
		public static void ExtractFromModified( ref XmlTextWriter xmlTextWriter, DataRow row)
		{
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;
			
			string		fullAuditProperty = string.Empty;

			for ( int index = 0; index < cols.Count; index++)
			{
				// A column is tracked when its name is a key in the table's ExtendedProperties;
				// the property's value is not read here.
				if (row.Table.ExtendedProperties.Contains(cols[index].ColumnName))
				{
					SqlDbType	sqlTyp	= DataSetAudit.GetSqlType( tableName, cols[index].ColumnName );

					object newValue = row[index];
					object origValue = row[index, DataRowVersion.Original];
				
					if( !newValue.Equals( origValue))
					{
						xmlTextWriter.WriteStartElement("item");
							xmlTextWriter.WriteAttributeString("table", row.Table.TableName);
							xmlTextWriter.WriteAttributeString("primaryKey", row[DataSetAudit.GetPrimaryKeyColumn(row.Table.TableName)].ToString());
							xmlTextWriter.WriteAttributeString("name", cols[index].ColumnName);
							xmlTextWriter.WriteAttributeString("old", DataSetAudit.ObjectToString( origValue, sqlTyp, false, true));
							xmlTextWriter.WriteAttributeString("new", DataSetAudit.ObjectToString( newValue, sqlTyp, false, true ) );
						xmlTextWriter.WriteEndElement();

						ValuesChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Empty strings are skipped along with null and DBNull, so an insert records only columns
		/// that hold visible text, each with an empty old attribute.
		/// </summary>
		public static void ExtractFromInserted ( ref XmlTextWriter xmlTextWriter, DataRow row)
		{
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;

			for ( int index = 0; index < cols.Count; index++)
			{
				if (row.Table.ExtendedProperties.Contains(cols[index].ColumnName))
				{
					SqlDbType	sqlTyp	= DataSetAudit.GetSqlType( tableName, cols[index].ColumnName);

					
					object o = row[index, DataRowVersion.Current];

					if( o != DBNull.Value && o != null && !string.IsNullOrEmpty(o.ToString()))
					{
						xmlTextWriter.WriteStartElement("item");
							xmlTextWriter.WriteAttributeString("table", row.Table.TableName);
							xmlTextWriter.WriteAttributeString("primaryKey", row[DataSetAudit.GetPrimaryKeyColumn(row.Table.TableName)].ToString());							
							xmlTextWriter.WriteAttributeString("name", cols[index].ColumnName);
							xmlTextWriter.WriteAttributeString("old", "");
							xmlTextWriter.WriteAttributeString("new", DataSetAudit.ObjectToString( o, sqlTyp, false, true));
						xmlTextWriter.WriteEndElement();

						ValuesChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Reads the Original version because a deleted row's current values can't be accessed.
		/// Unlike inserts, empty strings are still recorded here, and the new attribute is empty.
		/// </summary>
		public static void ExtractFromDeleted( ref XmlTextWriter xmlTextWriter, DataRow row)
		{
			string		tableName = row.Table.TableName;
			DataColumnCollection cols = row.Table.Columns;

			
			for (int index = 0; index < cols.Count; index++)
			{
				if (row.Table.ExtendedProperties.Contains(cols[index].ColumnName))
				{
					SqlDbType	sqlTyp	= DataSetAudit.GetSqlType( tableName, cols[index].ColumnName );

					
					object o = row[index, DataRowVersion.Original];
					
					if( o != DBNull.Value && o != null )
					{
						xmlTextWriter.WriteStartElement("item");
							xmlTextWriter.WriteAttributeString("table", row.Table.TableName);
							xmlTextWriter.WriteAttributeString("primaryKey", row[DataSetAudit.GetPrimaryKeyColumn(row.Table.TableName), DataRowVersion.Original ].ToString());
							xmlTextWriter.WriteAttributeString("name", cols[index].ColumnName);
							xmlTextWriter.WriteAttributeString("old", DataSetAudit.ObjectToString( o, sqlTyp, false, true));
							xmlTextWriter.WriteAttributeString("new", "");
						xmlTextWriter.WriteEndElement();

						ValuesChanged = true;
					}
				}
			}
		}
		#endregion
		
		#region StoredProcedure Helpers

		///<summary>		
		///This method creates PatientHistory record for patients that are 
		///merged automatically or manually.		
		///</summary>
		///<param name="objectContext"></param>
		///<param name="rowPrimaryUid"> current Uid</param>
		///<param name="newName"> name of the new Merged patient</param>
		///<param name="originalName"> original name of the patient</param>
		///<param name="tableName"></param>
		public static void StoredProcedureDemographicsTracking(ObjectContext objectContext, Guid rowPrimaryUid, string newName, string originalName, string tableName)
		{

			// The history object is created through the factory on objectContext; this method
			// fills in its PatientUid and Changes.
			PatientDemographicsHistoryFactory	factory	=	new	PatientDemographicsHistoryFactory(objectContext);
			PatientDemographicsHistory			history	=	factory.CreateObject();
			string demographicsContent; 
			
			using (StringWriter sw = new StringWriter())
			{
				XmlTextWriter xmlWriter = new XmlTextWriter(sw);
			
				try
				{
					history.PatientUid = rowPrimaryUid;
					
					xmlWriter.WriteStartElement("track");
					xmlWriter.WriteStartElement("item");
					xmlWriter.WriteAttributeString("table", tableName);
					// With UniqueIdentifier, neither the date nor the binary/text branches apply,
					// so this yields the Guid's ToString text.
					xmlWriter.WriteAttributeString("primaryKey", DataSetAudit.ObjectToString(rowPrimaryUid, SqlDbType.UniqueIdentifier, false, true));
					// A fixed label goes in the name attribute, where column items carry a column
					// name.
					xmlWriter.WriteAttributeString("name", "Name - (Patients Merged)");
					xmlWriter.WriteAttributeString("old", originalName);
					xmlWriter.WriteAttributeString("new", newName);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndElement();
				}
				finally
				{
					// Close in finally ends the writer even if writing throws, and it flushes
					// buffered output so that sw.ToString below sees the complete XML.
					xmlWriter.Close();
				}

				demographicsContent = sw.ToString();
				history.Changes	=	demographicsContent;
			}
		}

		#endregion
	}
}
