/*
 * Converts entity objects to XML and back, using XML definition trees loaded from embedded
 * resources. Export walks a definition node recursively: first the parent relations it names, then
 * the object itself, then the child relations. Each object becomes one element under the output's
 * root, with one attribute per column and a "tsql" INSERT statement. ImportObjectContext reads
 * those elements in document order, finds or creates each object by its "uid", copies its
 * attributes, and settles unique-index clashes through the ImportDuplicateEntityObject event,
 * remapping keys in an EntityObjectPrimaryKeyMap. ExportKdb and ImportObjectContext store
 * clinicCenterUid and providerUid for the kdb override steps; ExportGeneric keeps whatever values
 * an earlier call left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Framework.Xml;

namespace FrameworkBO.Util
{

	#region class: ImportExportUtil
	public partial class ImportExportUtil
	{
		#region class: ImportExportEventArgs
		/// <summary>
		/// Carries the table name of an object being exported or imported and the instance's
		/// running count, which goes up once per raised event.
		/// </summary>
		public class ImportExportEventArgs : EventArgs
		{
			protected string businessObject;
			protected int count;

			public ImportExportEventArgs(string businessObject, int count)
			{
				this.businessObject = businessObject;
				this.count = count;
			}

			public string BusinessObject
			{
				get
				{
					return businessObject;
				}
			}

			public int Count
			{
				get
				{
					return count;
				}
			}
		}
		#endregion class: ImportExportEventArgs

		#region class: DuplicateEntityObjectEventArgs
		/// <summary>
		/// Lets a handler decide what happens to an imported object that matches an existing row on
		/// a unique index. Setting Cancel stops the whole import. Setting ReplacePrimaryKey maps
		/// the import key to the existing row's key and retries. Setting neither keeps the
		/// duplicate as imported. PrimaryKey holds the import key, not the existing row's key.
		/// </summary>
		public class DuplicateEntityObjectEventArgs : EventArgs
		{
			protected IEntityObject eo;
			protected string uniqueIndex;
			protected object primaryKey;
			protected bool cancel;
			protected bool replacePrimaryKey;

			public DuplicateEntityObjectEventArgs(IEntityObject eo, string uniqueIndex, object primarKey)
			{
				this.eo = eo;
				this.uniqueIndex = uniqueIndex;
				this.primaryKey = primarKey;
			}

			public IEntityObject EO
			{
				get
				{
					return eo;
				}
			}

			public string UniqueIndex
			{
				get
				{
					return uniqueIndex;
				}
			}

			public object PrimaryKey
			{
				get
				{
					return primaryKey;
				}
			}

			public bool Cancel
			{
				get
				{
					return cancel;
				}
				set
				{
					cancel = value;
				}
			}

			public bool ReplacePrimaryKey
			{
				get
				{
					return replacePrimaryKey;
				}
				set
				{
					replacePrimaryKey = value;
				}
			}
		}
		#endregion class: DuplicateEntityObjectEventArgs

		public static XmlElement GenerateXmlForEntityObject(XmlDocument document, IEntityObject eo)
		{
			IEntityMap entityMap = eo.EntityMap;
			XmlElement eoElement = document.CreateElement(entityMap.TableName);
			// The document must already have a root element, because every object element is
			// appended under FirstChild; ExportKdb creates "root" for this.
			document.FirstChild.AppendChild(eoElement);
			// Requires the first primary key value to be a Guid, or the cast throws.
			Guid primaryKey = (Guid)((object[])eo.PrimaryKeyValues)[0];
			eoElement.SetAttribute("uid", primaryKey.ToString());

			StringBuilder sbPropList = new StringBuilder();
			StringBuilder sbValueList = new StringBuilder();
			foreach (string propertyName in entityMap.Columns)
			{
				// Hidden columns and the three named columns are written neither to the XML nor to
				// the INSERT statement.
				if (!entityMap.IsHidden(propertyName) &&
					string.Compare(propertyName, "LastModifiedByUid", true) != 0 &&
					string.Compare(propertyName, "ClinicCenterOverride", true) != 0 &&
					string.Compare(propertyName, "ProviderOverride", true) != 0)
				{
					object propertyValue = eo.GetProperty(propertyName);
					if (propertyValue != null && propertyValue != DBNull.Value && propertyValue.ToString() != null)
					{
						// The unboxing to short needs an enum whose underlying type is short. Byte
						// arrays become hex text that StringToByteArray can turn back into bytes.
						if (propertyValue.GetType().IsEnum)
							eoElement.SetAttribute(propertyName, Convert.ToString((short)propertyValue));
						else if (propertyValue.GetType() == typeof(byte[]))
							eoElement.SetAttribute(propertyName, ByteArrayToString((byte[])propertyValue));
						else
							eoElement.SetAttribute(propertyName, propertyValue.ToString());
					}

					// Uses the same test as the attribute block, so the SQL column list and value
					// list stay aligned with the attributes written.
					if (propertyValue != null && propertyValue != DBNull.Value && propertyValue.ToString() != null)
					{
						// SQL Header List
						if (sbPropList.Length > 0)
							sbPropList.Append(",");
						sbPropList.AppendFormat("[{0}]", propertyName);

						// SQL Value List
						if (sbValueList.Length > 0)
							sbValueList.Append(",");
						// Values become T-SQL literals: Int32/Int16 as written, bool as 1 or 0,
						// enums as a short, bytes as quoted hex, Guid.Empty as NULL, and anything
						// else quoted with single quotes doubled. For example, O'Neil becomes
						// 'O''Neil'.
						if (propertyValue is Int32 || propertyValue is Int16)
							sbValueList.Append(propertyValue.ToString());
						else if (propertyValue is bool)
							sbValueList.Append(((bool)propertyValue) ? "1" : "0");
						else if (propertyValue.GetType().IsEnum)
							sbValueList.Append((Int16)propertyValue);
						else if (propertyValue.GetType() == typeof(byte[]))
							sbValueList.AppendFormat("'{0}'", ByteArrayToString((byte[])propertyValue));
						else if (propertyValue is Guid && (Guid)propertyValue == Guid.Empty)
							sbValueList.Append("NULL");
						else
							sbValueList.AppendFormat("'{0}'", propertyValue.ToString().Replace("'", "''"));
					}
				}
			}

			eoElement.SetAttribute("tsql", string.Format("INSERT {0}({1})VALUES({2})", entityMap.TableName, sbPropList.ToString(), sbValueList.ToString()));

			return eoElement;
		}

		/// <summary>
		/// Produces "0x" followed by two uppercase hex digits per byte: {10, 255} gives "0x0AFF",
		/// and an empty array gives just "0x".
		/// </summary>
		public static string ByteArrayToString(byte[] ba)
		{
			StringBuilder hex = new StringBuilder("0x");
			foreach (byte b in ba)
				hex.Append(b.ToString("X2"));

			return hex.ToString();
		}

		public static byte[] StringToByteArray(string val)
		{
			// Expects the "0x" prefix, which is why reading starts at index 2. For "0x0AFF",
			// length 6 gives 6/2-1 = 2 bytes, 0A and FF. A string of length 3 or less, such as
			// "0x", returns null.
			int byteArrayLength = (val.Length/2) - 1;

			// Must have at least one byte to return an array
			if (byteArrayLength < 1)
				return null;

			byte[] byteArray = new byte[byteArrayLength];
			for (int i = 0, j = 2; i < byteArray.Length; i++, j += 2)
			{
				string byteString = new String(new char[] { val[j], val[j + 1] });
				byteArray[i] = byte.Parse(byteString, System.Globalization.NumberStyles.HexNumber);
			}

			return byteArray;
		}

		/// <summary>
		/// Each call loads a fresh document from the embedded resource, so callers may change the
		/// result freely.
		/// </summary>
		public static XmlDocument GetXmlKdbDefinition()
		{
			XmlDocument document = null;

			using (var strm = cyviRix.Framework.Util.ResourceLoader.GetEmbeddedResource(typeof(ImportExportUtil), "KdbExport.xml"))
			{
				document = new XmlDocument();
				document.Load(strm);
			}

			return document;
		}

		public static XmlDocument GetXmlGenericDefinition()
		{
			XmlDocument document = null;

			using (var strm = cyviRix.Framework.Util.ResourceLoader.GetEmbeddedResource(typeof(ImportExportUtil), "GenericExport.xml"))
			{
				document = new XmlDocument();
				document.Load(strm);
			}

			return document;
		}

		public XmlDocument ExportKdb(string kdbItem, IEntityObject eo, Guid clinicCenterUid, Guid providerUid)
		{
			this.clinicCenterUid = clinicCenterUid;
			this.providerUid = providerUid;

			XmlDocument document = GetXmlKdbDefinition();
			// Selects the kdbitem whose name attribute equals kdbItem and throws
			// ApplicationException if none exists. The export always includes system objects.
			XmlElement xmlExportTree = (XmlElement)document.SelectSingleNode("//kdbExport/kdbitem[@name='" + kdbItem + "']");
			if (xmlExportTree == null)
				throw new ApplicationException("Cannot find the definition for " + kdbItem);

			XmlDocument outDoc = new XmlDocument();
			outDoc.AppendChild(outDoc.CreateElement("root"));
			Export(outDoc, xmlExportTree, eo, true);

			return outDoc;
		}

		public XmlDocument ExportGeneric(XmlDocument document, IEntityObject eo, bool includeSystemObjects)
		{
			XmlDocument definitionDoc = GetXmlGenericDefinition();
			// Finds the first definition element anywhere named after the object's table. The
			// caller's document must already have a root element.
			XmlElement element = (XmlElement)definitionDoc.SelectSingleNode("//" + eo.EntityMap.TableName);
			if (element == null)
				throw new ApplicationException("Cannot find the definition for " + eo.EntityMap.TableName);

			Export(document, element, eo, includeSystemObjects);

			return document;
		}

		public bool ImportObjectContext(XmlDocument document, ObjectContext objectContext, bool defaultData)
		{
			// Passing Guid.Empty for both uids turns off the clinic center and provider override
			// handling.
			return ImportObjectContext(document, objectContext, defaultData, Guid.Empty, Guid.Empty);
		}

		public bool ImportObjectContext(XmlDocument document, ObjectContext objectContext, bool defaultData, Guid clinicCenterUid, Guid providerUid)
		{
			this.clinicCenterUid = clinicCenterUid;
			this.providerUid = providerUid;

			// Keep a track of imported objects if they are changed because of conflicts so relations are updated
			EntityObjectPrimaryKeyMap eopkm = new EntityObjectPrimaryKeyMap();

			// Each child of the root is one object: the element name is the table name, and "uid"
			// is its key (Guid.Empty when absent).
			foreach (XmlElement xmlBusinessObject in document.FirstChild.ChildNodes)
			{
				IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(xmlBusinessObject.Name);
				Guid importPrimaryKey = XmlUtil.GetAttributeValue(xmlBusinessObject, "uid", Guid.Empty);
				// Raised before the object is processed, so it also fires for elements that are
				// later ignored or cancelled.
				OnImportedBusinessObject(entityMap.TableName);

				IEntityObject eo = null;
				// Repeats only when a duplicate handler sets ReplacePrimaryKey. The next pass asks
				// eopkm for the key now mapped to the import key, and CheckForRelationships in
				// later elements looks up references through the same map.
				while (true)
				{
					// If an object is not found, then create a new instance.  If an object is found then overwrite it with the import data
					importPrimaryKey = eopkm.GetNewPrimaryKey(entityMap.TableName, importPrimaryKey);
					eo = objectContext.GetObjectFromTable(entityMap.TableName, importPrimaryKey);
					bool created = eo == null;
					if (eo == null)
						eo = objectContext.CreateObject(entityMap.ConcreteObjectType, importPrimaryKey);

					// Import the properties
					bool ignore;
					ImportColumns(eopkm, entityMap, xmlBusinessObject, objectContext, eo, importPrimaryKey, out ignore);
					if (ignore)
					{
						// Undoes this element's effect: a newly created object is deleted, and an
						// existing modified row has its changes rejected. The loop then moves on
						// to the next element.
						if (created)
							eo.Delete();
						else if (eo.Row.RowState == System.Data.DataRowState.Modified)
							eo.Row.RejectChanges();
						eo = null;
						break;
					}

					// Perform kdb specific operations where clinic center or providers are needing to be overrided
					HandleKdbItems(eo, xmlBusinessObject);

					// If the PK's are not conflicting, then check unique indexes
					string uniqueIndex;
					Guid uniquePrimaryKey;
					// CheckUniqueIndex returns true when no other row shares any unique index with
					// this object.
					if (CheckUniqueIndex(objectContext, eo, out uniqueIndex, out uniquePrimaryKey))
						// No Duplicate found
						break;
					else
					{
						// Notify client that found a duplicate row
						DuplicateEntityObjectEventArgs deoea = new DuplicateEntityObjectEventArgs(eo, uniqueIndex, importPrimaryKey);
						OnImportDuplicateEntityObject(deoea);

						// Check if to cancel
						if (deoea.Cancel)
						{
							// Returns at once. Objects imported from earlier elements stay in the
							// object context.
							eo.Delete();
							return false;
						}

						// Check if to replace the pk
						if (!deoea.ReplacePrimaryKey)
							break;
						else
						{
							// Records that the imported key should resolve to the existing row's
							// key, then drops the duplicate before the retry.
							eopkm.Add(entityMap.TableName, ((IGeneralObject)eo).GetPrimaryKeyValue<Guid>(), uniquePrimaryKey);
							eo.Delete();
						}
					}
				}

				// Make sure it is default data
				if (eo != null && defaultData && eo.EntityMap.HasColumn("UserDefined"))
					eo.SetProperty("UserDefined", 0);
			}

			return true;
		}

		protected bool IsUserDefined(IEntityObject eo)
		{
			// Added or modified rows count as user defined. Otherwise the UserDefined column
			// decides, and tables without that column also count as user defined.
			if (eo.Row.RowState == System.Data.DataRowState.Modified || eo.Row.RowState == System.Data.DataRowState.Added)
				return true;

			foreach (string col in eo.EntityMap.Columns)
				if (col == "UserDefined")
					return Convert.ToInt16(eo.GetProperty(col)) != 0;

			return true;
		}

		protected void Export(XmlDocument document, XmlElement xmlExport, IEntityObject eo, bool includeSystemObjects)
		{
			if (eo == null)
				return;

			// Parents are written before the object and children after it, so when the output is
			// imported in document order, referenced rows come first.
			XmlNodeList parents = xmlExport.SelectNodes("parent");
			foreach (XmlElement parent in parents)
				foreach (string relation in eo.EntityMap.Relations)
				{
					RelationInfo rInfo = eo.EntityMap.GetRelationInfo(relation);
					if (rInfo.ParentEntity.TableName == parent.GetAttribute("tablename"))
					{
						IEntityObject parentEO = eo.GetProperty(relation) as IEntityObject;
						if (parentEO != null)
							Export(document, parent, parentEO, includeSystemObjects);
					}
				}

			// export business object
			if (includeSystemObjects || IsUserDefined(eo))
			{
				OnExportedBusinessObject(eo.EntityMap.TableName);
				GenerateXmlForEntityObjectKdb(document, eo);
			}

			// Export all childrent objects recursively
			XmlNodeList children = xmlExport.SelectNodes("child");
			foreach (XmlElement child in children)
				foreach (string relation in eo.EntityMap.Relations)
				{
					RelationInfo rInfo = eo.EntityMap.GetRelationInfo(relation);
					if (rInfo.ChildEntity.TableName == child.GetAttribute("tablename"))
					{
						// The child relation property is cast to IList, and each entry is exported
						// with the child definition node.
						System.Collections.IList childrentEOs = (System.Collections.IList)eo.GetProperty(relation);
						foreach (IEntityObject childEO in childrentEOs)
							Export(document, child, childEO, includeSystemObjects); // Recursive call
					}
				}
		}

		protected void HandleKdbItems(IEntityObject eo, XmlElement xmlBusinessObject)
		{
			IKdb kdb = eo as IKdb;

			// Only applies to Kdb items or if clinic center kdb is specified
			if (kdb == null)
				return;

			// We only handle single xmlnodes (InsertUpdateOverrides are single)
			if (xmlBusinessObject.ChildNodes.Count > 0)
			{
				// If the clinicCenterUid is not set then don't update
				if (clinicCenterUid == Guid.Empty && providerUid == Guid.Empty)
					return;

				IKdbOverride kdbHide;
				if (providerUid != Guid.Empty)
					kdbHide = kdb.GetProviderKdbHide(providerUid, true);
				else
					kdbHide = kdb.GetClinicCenterKdbHide(clinicCenterUid, true);

				XmlElement xElement = (XmlElement)xmlBusinessObject.ChildNodes[0];
				// -1 stands for a missing DisplayOrder attribute, so the property is then left
				// unchanged.
				int displayOrder = XmlUtil.GetAttributeValue<Int32>(xElement, "DisplayOrder", -1);
				if (displayOrder != -1 && eo.EntityMap.HasColumn("DisplayOrder"))
					eo.SetProperty("DisplayOrder", displayOrder);

				XmlUtil.CopyAttributes(xElement, kdbHide.Element, true);
				// Stamps the override with the uid chosen above, so it applies to that provider or
				// clinic center.
				kdbHide.Element.SetAttribute("Uid", Convert.ToString(providerUid != Guid.Empty ? providerUid : clinicCenterUid));
			}
		}

		protected void GenerateXmlForEntityObjectKdb(XmlDocument document, IEntityObject eo)
		{
			XmlElement fullXmlEO = GenerateXmlForEntityObject(document, eo);

			// Only applies to Kdb items or if clinic center kdb is specified
			if (clinicCenterUid == Guid.Empty && providerUid == Guid.Empty)
				return;

			IKdb kdbEo = eo as IKdb;
			if (kdbEo == null)
				return;

			// The merged override is appended as a child element, which HandleKdbItems reads back
			// on import.
			IKdbOverride kdbHide = KdbUtilities.GetMergedKdbOverride(kdbEo, clinicCenterUid, providerUid);
			if (kdbHide != null)
			{
				XmlElement xeNew = (XmlElement)fullXmlEO.OwnerDocument.ImportNode(kdbHide.Element, true);
				fullXmlEO.AppendChild(xeNew);
			}
		}

		protected bool CheckForRelationships(EntityObjectPrimaryKeyMap eopkm, ObjectContext objectContext, IEntityMap entityMap, Guid uid, string propertyName, ref object value)
		{
			// Returns false only when a reference to a key in the related table finds no row.
			// Empty values and properties without a relation always pass.
			if (value == null || value == DBNull.Value || value is string && string.IsNullOrEmpty(((string)value)))
				return true;

			RelationInfo relation = entityMap.GetPropertyRelationInfo(propertyName);
			if (relation == null)
				return true;

			IEntityMap rEntityMap;
			string rPropertyName;
			entityMap.GetForeignRelationInfo(relation, out rEntityMap, out rPropertyName);

			// Only check for the integrity of the values for the relations that are in the primary key
			if (rEntityMap.PropertyInPrimaryKey(rPropertyName))
			{
				// A Guid in text form is parsed and then remapped through eopkm, so ImportColumns
				// receives a Guid. The UNIQUEIDENTIFIER case then leaves that Guid as it is.
				if (rEntityMap.GetPropertyType(rPropertyName) == typeof(Guid) && value is string)
					value = new Guid((string)value);

				// Try to find existing object
				if (value is Guid)
					value = eopkm.GetNewPrimaryKey(rEntityMap.TableName, (Guid)value);

				var rEo = objectContext.GetObjectFromTable(rEntityMap.TableName, value);
				if (rEo == null)
				{
					// For the relations that are not required, then drop value and make sure it's saved with the new id
					if (!entityMap.IsRequired(propertyName))
						value = null;
					return false;
				}
			}

			return true;
		}

		protected bool CheckUniqueIndex(ObjectContext objectContext, IEntityObject eo, out string uniqueIndex, out Guid primaryKey)
		{
			// Check for any unique indexes
			foreach (string index in eo.EntityMap.UniqueIndexes)
			{
				// Each index builds a query matching every index column to this object's value
				// while excluding its own key. The first row found ends the search and is reported
				// through the out parameters.
				FetchSpecification fs = new FetchSpecification(eo.EntityMap);
				Neo.Core.Qualifiers.DynamicQualifier dynamicQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
				foreach (string existIdxCol in eo.EntityMap.GetUniqueIndexColumns(index))
					dynamicQualifier.AppendCondition(existIdxCol, eo.GetProperty(existIdxCol));

				dynamicQualifier.AppendCondition(eo.EntityMap.PrimaryKeyColumn, Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEqual, eo.GetPrimaryKeyValue<Guid>());
				fs.Qualifier = dynamicQualifier.Qualifer;
				fs.FetchLimit = 1;
				IEntityObject teo = objectContext.GetObject(fs);
				if (teo != null)
				{
					uniqueIndex = index;
					primaryKey = teo.GetPrimaryKeyValue<Guid>();
					return false;
				}
			}

			uniqueIndex = null;
			primaryKey = Guid.Empty;
			return true;
		}

		protected void ImportColumns(EntityObjectPrimaryKeyMap eopkm, IEntityMap entityMap, XmlElement xmlBusinessObject, ObjectContext objectContext, IEntityObject eo, Guid primaryKey, out bool ignoreObject)
		{
			ignoreObject = false;
			// Skips the key column, the timestamp columns and the export-only "tsql" and "uid"
			// attributes. Once ignoreObject is set, later attributes are skipped, though the
			// attribute that set it is still written.
			foreach (XmlAttribute xmlAttr in xmlBusinessObject.Attributes)
				if (xmlAttr.Name != entityMap.PrimaryKeyColumns[0] &&
					xmlAttr.Name != "LastModifiedDate" &&
					xmlAttr.Name != "LastModifiedAtLastSync" &&
					xmlAttr.Name != "LastReplicationDate" &&
					xmlAttr.Name != "tsql" &&
					xmlAttr.Name != "uid" &&
					!ignoreObject)
				{
					object value;
					// The literal NULL, in any case, and the empty Guid text both become null
					// before the relation check.
					if (String.Compare(xmlAttr.Value, "NULL", true) == 0)
						value = null;
					else if (String.Compare(xmlAttr.Value, "00000000-0000-0000-0000-000000000000", true) == 0)
						value = null;
					else
						value = xmlAttr.Value;

					if (!CheckForRelationships(eopkm, objectContext, entityMap, primaryKey, xmlAttr.Name, ref value))
						if (value != null)
							ignoreObject = true;

					// Converts by SQL type name. The numeric, BIT and DATE cases read the raw
					// attribute text rather than the value adjusted above.
					switch (entityMap.GetPropertyTypeName(xmlAttr.Name))
					{
						case "UNIQUEIDENTIFIER":
							if (value is string)
								value = value == null ? Guid.Empty : new Guid((string)value);
							break;
						case "TINYINT":
						case "SMALLINT":
							value = Convert.ToInt16(xmlAttr.Value);
							break;
						case "INTEGER":
							value = Convert.ToInt32(xmlAttr.Value);
							break;
						case "DECIMAL":
						case "MONEY":
							value = Convert.ToDecimal(xmlAttr.Value);
							break;
						case "BIT":
							value = Convert.ToBoolean(xmlAttr.Value);
							break;
						case "DATE":
							value = Convert.ToDateTime(xmlAttr.Value);
							break;
					}

					Type propType = eo.EntityMap.GetPropertyType(xmlAttr.Name);
					if (propType == typeof(byte[]) && value is string)
						value = StringToByteArray((string)value);
					// HandleOverride is passed whether the attribute name contains "ClinicCenter",
					// to choose between the clinic center and provider override.
					if (typeof(IKdbOverrideParent).IsAssignableFrom(propType))
						HandleOverride(eo, propType, xmlAttr.Name, xmlAttr.Value, xmlAttr.Name.Contains("ClinicCenter"));

					// An XmlProperty is updated through its existing object instead of being
					// replaced by SetProperty.
					if (typeof(Neo.Framework.XmlProperty).IsAssignableFrom(propType))
					{
						Neo.Framework.XmlProperty xmlProp = eo.GetProperty<Neo.Framework.XmlProperty>(xmlAttr.Name);
						xmlProp.Set((string)value);
					}
					else
						eo.SetProperty(xmlAttr.Name, value);
				}
		}

		#region Events
		public event EventHandler<ImportExportEventArgs> ExportedBusinessObject;
		/// <summary>
		/// The counter increases only when a handler is attached, and export and import share it on
		/// the same instance, so Count is a running total across both.
		/// </summary>
		protected virtual void OnExportedBusinessObject(string businessObject)
		{
			if (ExportedBusinessObject != null)
				ExportedBusinessObject(this, new ImportExportEventArgs(businessObject, ++businessObjectCount));
		}

		public event EventHandler<ImportExportEventArgs> ImportedBusinessObject;
		protected virtual void OnImportedBusinessObject(string businessObject)
		{
			if (ImportedBusinessObject != null)
				ImportedBusinessObject(this, new ImportExportEventArgs(businessObject, ++businessObjectCount));
		}

		public delegate void ImportDuplicateEntityObjectHandler(object sender, DuplicateEntityObjectEventArgs deoea);
		public event EventHandler<DuplicateEntityObjectEventArgs> ImportDuplicateEntityObject;
		protected virtual void OnImportDuplicateEntityObject(DuplicateEntityObjectEventArgs deoea)
		{
			if (ImportDuplicateEntityObject != null)
				ImportDuplicateEntityObject(this, deoea);
		}
		#endregion Events

		/// <summary>
		/// Set by ExportKdb and ImportObjectContext and read by HandleKdbItems and
		/// GenerateXmlForEntityObjectKdb. Guid.Empty in both turns off override handling.
		/// </summary>
		protected Guid clinicCenterUid;
		protected Guid providerUid;
		/// <summary>
		/// Never reset, so a reused instance keeps counting from where earlier calls stopped.
		/// </summary>
		protected int businessObjectCount = 0;
	}
	#endregion class: ImportExportUtil
}
