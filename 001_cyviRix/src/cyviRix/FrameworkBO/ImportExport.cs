/*
 * Exports an entity object and the records it reaches into one XML document, and imports such a
 * document back into an object context. On export, ExportBusinessObject first follows parent
 * relations through ExportRelations and ExportRelation, then writes the object itself, gives form
 * layouts extra handling, and finally follows cascade-delete child relations unless a find-table
 * export list restricts the walk. ExportFromObjectContext sets the visited list,
 * includeSystemObjects and the export list before the recursion starts, so one instance runs one
 * export at a time. On import, the root element's name and uid are checked, each child element
 * creates or updates one object, and a single SaveChanges follows.
 */
using cyviRix.Prm.BusinessObject.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using FrameworkBO.Util;
using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Framework;

namespace cyviRix.FrameworkBO
{
	public class ImportExport
	{
		protected static readonly ILog logger = Logging.MyLogger;

		/// <summary>
		/// Holds the names parsed from the find table's ExportBusinessObjectList. While it is null,
		/// child relations are exported. Once it is set, ExportBusinessObject returns after writing
		/// the object itself, and parent relations are filtered by ExportRelations.
		/// </summary>
		protected IList _exportBusinessObjectList;
		/// <summary>
		/// When true, the list names parent entities to skip. When false, it names the only parent
		/// relations to follow.
		/// </summary>
		protected bool exportListExclude;

		/// <summary>
		/// Holds the ids already visited in the current export, which stops cycles and duplicate
		/// elements. ExportFromObjectContext replaces it on each run, and ExportBusinessObject
		/// needs it to be set first.
		/// </summary>
		protected List<ObjectId> entityObjects;
		protected bool includeSystemObjects;

		/// <summary>
		/// Looks up the ListFindTable with the given uid and splits its ExportBusinessObjectList
		/// property on ';'. If the table or the property is missing, it returns without touching
		/// either list field.
		/// </summary>
		private void InitExportBusinessObjectList(ObjectContext objectContext, Guid findTableUid)
		{
			Type type = TypeResolver.GetTypeWithPartialName("ListFindTable", true);
			ObjectFactory factory = new ObjectFactory(objectContext, type);
			
			var findTable = factory.FindObject(findTableUid);
			if (findTable == null)
			{
				return;
			}

			object obj = ((IGeneralObject)findTable).GetProperty("ExportBusinessObjectList");
			if (obj == null)
			{
				return;
			}
			// Example: "A;~;B" gives exclude mode with the list {A, B}. The "~" marker can stand
			// anywhere in the list and is compared before trimming, while the other entries are
			// trimmed.
			String[] list = ((string)obj).Split(new char[] { ';' });
			exportListExclude = false;
			_exportBusinessObjectList = new List<string>();
			foreach (string business in list)
			{
				if (business == "~")
				{
					exportListExclude = true;
				}
				else
				{
					_exportBusinessObjectList.Add(business.Trim());
				}
			}
		}


        /// <summary>
        /// Recursively handles the relationship exports
        /// </summary>
        /// <param name="relation">The relationship</param>
        /// <param name="eo">The entity object</param>
        /// <param name="em">The entity map</param>
        /// <param name="parent">True if it is a parent relation, false if its a child</param>
        /// <param name="doc">The document handling the specific exports</param>
        protected void ExportRelation(string relation, IEntityObject eo, IEntityMap em, bool parent, XmlDocument doc)
		{
            if (logger.IsDebugEnabled)
            {
                logger.Debug(parent ? "Parent" : "Child relationship " + relation);
            }
            // The relation property is either a single entity (to-one) or a list (to-many). Any
            // other value, including null, exports nothing.
            object relEo = ((IGeneralObject)eo).GetProperty(relation);
            if (relEo is IEntityObject)
            {
                ExportBusinessObject((IEntityObject)relEo, doc, parent);
                return;
            }

            if (relEo is IList)
            {
				IList relEoList = (IList)relEo;
				for (int i = 0; i < relEoList.Count; i++)
                {
                    IEntityObject ent = relEoList[i] as IEntityObject;
                    if (logger.IsDebugEnabled)
                    {
						// The log line shows only the first primary key column of the row.
						logger.Debug("Export Relation List for " + ent.Row.Table.TableName + " (" + i.ToString() + " out of " + relEoList.Count.ToString() + "):  " + ent.Row[ent.Row.Table.PrimaryKey[0]].ToString());
                    }
                    ExportBusinessObject(ent, doc, parent);
                }
            }
        }


        /// <summary>
        /// Handles the relationship exports
        /// </summary>
        /// <param name="eo">The entity object</param>
        /// <param name="tableName">The current table name</param>
        /// <param name="em">The entity map</param>
        /// <param name="parent">True if it is a parent relation, false if its a child</param>
        /// <param name="doc">The document handling the specific exports</param>
        protected void ExportRelations(IEntityObject eo, string tableName, IEntityMap em, bool parent, XmlDocument doc)
		{
			// Decides for each relation of the map whether to follow it in the requested
			// direction, then hands the accepted relations to ExportRelation.
			foreach(string relation in em.Relations)
			{
				// Relations named LastModifiedBy (case-insensitive) are never followed, and
				// neither are those that StringLib.BeginsWith matches against ClinicCenter or
				// Provider.
				if (String.Compare(relation, "LastModifiedBy", true) == 0 || 
					StringLib.BeginsWith("ClinicCenter", relation) ||
					StringLib.BeginsWith("Provider", relation))
				{
					continue;
				}
				RelationInfo info = em.GetRelationInfo(relation);
				// The export list only filters parent relations. Children are filtered by their
				// delete rule alone.
				if (parent && _exportBusinessObjectList != null)
				{
					if (exportListExclude && _exportBusinessObjectList.Contains(info.ParentEntity))
					{
						continue;
					}
					// In include mode, a relation is kept when the list holds its name, "List"
					// plus its name, or its name with a table-name-length suffix removed, with or
					// without "List". Example: table Visit and relation PatientVisit give
					// "Patient", so either "Patient" or "ListPatient" in the list admits it.
					if (!exportListExclude && !_exportBusinessObjectList.Contains(relation) &&
						!_exportBusinessObjectList.Contains("List" + relation) &&
						! (
						relation.Length > tableName.Length && 
						(
						_exportBusinessObjectList.Contains(relation.Substring(0, relation.Length - tableName.Length))  ||
						_exportBusinessObjectList.Contains("List" + relation.Substring(0, relation.Length - tableName.Length))
						)
						)
						)
					{
						continue;
					}
				}
				// Child relations are followed only when deleting the parent cascades to them.
				if (parent == false && info.DeleteRule != Rule.Cascade) 
				{
					continue;
				}
				// Three cases are handled. In the parent direction where this map is the
				// relation's child, the parent is exported unless the parent is a view. In the
				// parent direction where the child key is part of the child's primary key, the
				// relation is exported unless the child is a view. In the child direction where
				// this map is the parent, the relation is exported.
				if (parent && info.ChildEntity == em)
				{
					if (!info.ParentEntity.IsView)
					{
						ExportRelation(relation, eo, em, parent, doc);
					}
				}
				else if (parent && info.ChildEntity.PropertyInPrimaryKey(info.ChildKey))
				{
					if (!info.ChildEntity.IsView)
					{
						ExportRelation(relation, eo, em, parent, doc);
					}
				}
				else if (!parent && info.ParentEntity == em)
				{
					ExportRelation(relation, eo, em, parent, doc);
				}
			}
		}

		/// <summary>
		/// Handles the entity object export generation
		/// </summary>
		/// <param name="eo">The entity object</param>
		/// <param name="doc">The document being generated</param>
		/// <param name="parentsOnly">True if only the parents relationship should be traversed</param>
		protected void ExportBusinessObject(IEntityObject eo, XmlDocument doc, bool parentsOnly)
		{
			// make sure we don't infinately loop
			ObjectId objectId = new ObjectId(eo);
			// The id is recorded before any recursion, so a relation that leads back here stops at
			// this check.
			if (entityObjects.Contains(objectId))
			{
				return;
			}
			entityObjects.Add(objectId);

			// Parent elements are written before the object's own element, so they come earlier in
			// the document.
			IEntityMap em = (IEntityMap)eo.EntityMap;
			if (logger.IsDebugEnabled)
			{
				logger.Debug("ExportBusinessObject: " + em.TableName + " " + ((object)((IGeneralObject)eo).GetProperty(em.PrimaryKeyColumns[0])).ToString());
			}
		
			//Export the parents first
			ExportRelations(eo, em.TableName, em, true, doc);

			//Export the actual table information; standard, system objects and user defined objects
			if (includeSystemObjects || 
				!eo.EntityMap.HasColumn("UserDefined") || 
				((IGeneralObject)eo).GetProperty<Int16>("UserDefined") == 1)
			{
				// The element is written only when system objects are included, the table has no
				// UserDefined column, or UserDefined equals 1. Parents are traversed either way.
				ImportExportUtil.GenerateXmlForEntityObject(doc, eo);
				HandleSpecialExportBusinessObject(doc, eo, includeSystemObjects);
			}

			// When an export list is active, children are never exported, even if parentsOnly is
			// false.
			if (_exportBusinessObjectList != null)
			{
				return;
			}

			// Export all the children
			if (!parentsOnly)
			{
				ExportRelations(eo, em.TableName, em, false, doc);
			}
		}

		protected void HandleSpecialExportBusinessObject(XmlDocument doc, IEntityObject eo, bool includeSystemObjects)
		{
			// Only ListFormLayout objects get extra export handling.
			ListFormLayout fl = eo as ListFormLayout;
			if (fl != null)
			{
				Export_FormLayout(doc, fl, includeSystemObjects);
			}
		}

		protected void Export_FormLayout(XmlDocument doc, ListFormLayout fl, bool includeSystemObjects)
		{
			if (String.IsNullOrEmpty(fl.Data))
			{
				return;
			}

			//Export the User Defined Control Group Information Information
			XmlDocument xmlFormLayout = new XmlDocument();
			xmlFormLayout.LoadXml(fl.Data);
			// Selecting "udc" relative to the document only matches when udc is the root element
			// of the layout XML.
			XmlElement userDefinedData = (XmlElement)xmlFormLayout.SelectSingleNode("udc");
			if (userDefinedData != null)
			{
				Guid udcUid = XmlUtil.GetAttributeValue<Guid>(userDefinedData, "uid");
				if (udcUid != Guid.Empty)
				{
					// The referenced control group is exported with its children, because
					// parentsOnly is false here.
					ListUserDefinedControlGroup udcGroup = fl.Context.GetObjectFromTable<ListUserDefinedControlGroup>(udcUid, ObjectContext.LoadRules.PopulateAll);
					if (udcGroup != null)
					{
						ExportBusinessObject(udcGroup, doc, false);
					}
				}
			}

			//Export all the FindTextControls Controls
			XmlNodeList xlnFindTextControls = xmlFormLayout.SelectNodes("//Object[contains(@type,'cyviRix.Prm.Client.UI.BaseControls.FindTextControl')]");
			// For each FindTextControl object in the layout, the FindTableName property is matched
			// against a ListFindTable Id.
			foreach (XmlElement element in xlnFindTextControls)
			{
				XmlElement propertyElement = (XmlElement)element.SelectSingleNode("Property[@name='FindTableName']");
				if (propertyElement != null)
				{
					FetchSpecification fetchSpec = new FetchSpecification(typeof(ListFindTable));
					fetchSpec.Qualifier = Qualifier.Format("Id={0}", propertyElement.InnerText);
					ListFindTable findTable = (ListFindTable)fl.Context.GetObject(fetchSpec, GetObjectsRules.PopulateAll);
					if (findTable == null)
					{
						continue;
					}
					// Only user-defined find tables (UserDefined == 1) are exported, and they are
					// exported parents-only.
					if (findTable.UserDefined != 1)
					{
						continue;
					}
					ExportBusinessObject(findTable, doc, true);

					// The entity map comes from EditBusinessObject when that is set, and from
					// BusinessObject otherwise. Views and UDF views are skipped.
					IEntityMap em = ObjectContext.EntityMapFactory.GetMap(findTable.EditBusinessObject != null ? findTable.EditBusinessObject : findTable.BusinessObject);
					if (em.IsView || em.IsUDFView)
					{
						continue;
					}
					fetchSpec = new FetchSpecification(em);
					DynamicQualifier dynQualifier = new DynamicQualifier();
					// ListUserDefinedData rows are limited to this find table's uid. When system
					// objects are excluded, rows with UserDefined equal to 0 are left out as well.
					if (fetchSpec.EntityMap.ObjectType == typeof(ListUserDefinedData))
					{
						dynQualifier.AppendCondition("FindTableUid", findTable.FindTableUid);
					}
					if (!includeSystemObjects && fetchSpec.EntityMap.HasColumn("UserDefined"))
					{
						dynQualifier.AppendCondition("UserDefined", DynamicQualifier.ComparisonType.NotEquals, 0);
					}
					fetchSpec.Qualifier = dynQualifier.Qualifer;
					// This local list hides the entityObjects field. Visited tracking still goes
					// through the field inside ExportBusinessObject.
					IList entityObjects = fl.Context.GetObjects(fetchSpec, false, GetObjectsRules.PopulateAll);
				
					//Export all the findtable business objects to display   
					foreach (IEntityObject entityObject in entityObjects)
					{
						ExportBusinessObject(entityObject, doc, true);
					}
				}
			}
		}

		/// <summary>
		/// The element name is resolved to a business object type, and the uid attribute is the
		/// key. An existing object with that uid is updated; otherwise a new one is created with
		/// that uid. Each attribute that matches a table column is then converted to the column's
		/// type and assigned.
		/// </summary>
		protected void ImportEntityObject(XmlElement element, ObjectContext objectContext)
		{
			string type = element.Name;
			Type businessObject = TypeResolver.GetTypeWithPartialName(type, true);
			Guid uid = new Guid(element.GetAttribute("uid"));

			ObjectFactory factory = new ObjectFactory(objectContext, businessObject);
			
			//find the object
			IEntityObject eo = factory.FindObject(uid);
			if (eo == null)
			{
				eo = (IEntityObject) objectContext.CreateObject(businessObject, uid);
			}
			
			//load the object
			DataTable table = eo.Row.Table;
			foreach(XmlAttribute attribute in element.Attributes)
			{
				// The uid and tsql attributes are never assigned. Attributes that match no column
				// are ignored.
				if (String.Compare(attribute.Name, "uid", true) == 0 || String.Compare(attribute.Name, "tsql", true) == 0)
				{
					continue;
				}
				DataColumn column = table.Columns[attribute.Name];
				if (column != null)
				{
					// "NULL" in any letter case becomes DBNull. This check comes before type
					// conversion, so a string column can never receive the literal text NULL.
					// Conversion failures, such as non-numeric text for an int column, throw.
					if (String.Compare(attribute.Value, "NULL", true) == 0)
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, DBNull.Value);
					}
					else if (column.DataType == typeof(Guid))
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, new Guid(attribute.Value));
					}
					else if (column.DataType == typeof(int))
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, Convert.ToInt32(attribute.Value));
					}
					else if (column.DataType == typeof(bool))
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, Convert.ToBoolean(attribute.Value));
					}
					else if (column.DataType == typeof(DateTime))
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, Convert.ToDateTime(attribute.Value));
					}
					else if (column.DataType == typeof(byte[]))
					{
						((IGeneralObject)eo).SetProperty(attribute.Name, ImportExportUtil.StringToByteArray(attribute.Value));
					}
					else
					{
						// For other column types, XmlProperty-typed properties are updated through
						// their Set method and everything else receives the raw string.
						Type propertyType = eo.EntityMap.GetPropertyType(attribute.Name);
						if (typeof(XmlProperty).IsAssignableFrom(propertyType))
						{
							XmlProperty xmlProperty = ((IGeneralObject)eo).GetProperty<XmlProperty>(attribute.Name);
							xmlProperty.Set(attribute.Value);
						}
						else
						{
							((IGeneralObject)eo).SetProperty(attribute.Name, attribute.Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// An XML parse failure is rethrown as an ImportExportException. The object context is
		/// disposed once the import returns, and the result is the boxed Guid.
		/// </summary>
		public Object Import(DBContext dbContext, string rootName, Guid rootUid, string data)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml(data);
			}
			catch (Exception e)
			{
				throw new ImportExportException("The selected file was not a valid XML file", e);
			}
			using (ObjectContext objectContext = dbContext.GetObjectContext("ImportExport", true))
			{
				return ImportFromObjectContext(objectContext, rootName, rootUid, doc);
			}
		}

		/// <summary>
		/// Runs checks in order: the first child must be an element, its name must equal rootName,
		/// and its uid attribute must be present and equal rootUid. The uid of the last child
		/// element is the return value. Every child is then imported and saved in a single
		/// SaveChanges.
		/// </summary>
		public Guid ImportFromObjectContext(ObjectContext objectContext, string rootName, Guid rootUid, XmlDocument doc)
		{
			
			// FirstChild is used, so a document that starts with an XML declaration or a comment
			// fails this check.
			XmlElement root = doc.FirstChild as XmlElement;
			Guid objectUid = Guid.Empty;
			if (root == null)
			{
				throw new ImportExportException("The XML file is not properly formatted for Import");
			}
			
			if (root.Name != rootName)
			{
				throw new ImportExportException("This item cannot be imported from this location, the exported occurred from " + root.Name + " and this import is for " + rootName);
			}

			String rootUidString = root.GetAttribute("uid");
			if (!String.IsNullOrEmpty(rootUidString))
			{
				Guid tempGuid = new Guid(rootUidString);
				if (tempGuid != rootUid)
				{
					throw new ImportExportException("This item cannot be imported from this location, the exported occurred from " + rootUidString + " and this import is for " + rootUid.ToString());
				}
			}
			else
			{
				throw new ImportExportException("The XML file is not properly formatted for Import, it is missing the type Uid");
			}

			// Example: for root children A, B and C, the returned uid is C's uid attribute.
			rootUidString = ((XmlElement)root.LastChild).GetAttribute("uid");
			if (!String.IsNullOrEmpty(rootUidString))
			{
				objectUid = new Guid(rootUidString);
			}
			else
			{
				throw new ImportExportException("The XML root attirbute doesn't contain the expected unique identifier " + root.InnerText);
			}

			// Elements are applied in document order, and nothing is saved until all of them have
			// been applied.
			foreach (XmlElement child in root.ChildNodes)
			{
				ImportEntityObject(child, objectContext);
			}
			
			objectContext.SaveChanges();

			return objectUid;
		}



		/// <summary>
		/// Exports the specified <code>businessObject</code>
		/// </summary>
		/// <param name="dbContext">The current database context</param>
		/// <param name="businessObject">The business object to export</param>
		/// <param name="uid">The business object primary key</param>
		/// <param name="rootName">The XML root element name</param>
		/// <param name="rootUid">The root element type uid</param>
		/// <param name="includeSystemObjects">True if the system objects should be included</param>
		/// <returns></returns>
		public Object Export(DBContext dbContext, string businessObject, Guid uid, string rootName, Guid rootUid, bool includeSystemObjects)
		{
			// The object context is created for this call alone and disposed after the XML string
			// is built.
			using (ObjectContext objectContext = dbContext.GetObjectContext("ImportExport", true))
			{
				return ExportFromObjectContext(objectContext, businessObject, uid, rootName, rootUid, includeSystemObjects);
			}
		}

		/// <summary>
		/// businessObject may take the form "Type:Condition". Exactly one ':' splits off a where
		/// clause, while any other count leaves the whole string as the type name. The visited list
		/// and includeSystemObjects are reset here, and the export list is loaded from the find
		/// table whose uid is rootUid.
		/// </summary>
		public string ExportFromObjectContext(ObjectContext objectContext, string businessObject, Guid uid, string rootName, Guid rootUid, bool includeSystemObjects)
		{
			string whereClause = string.Empty;
			string[] businessObjectParts = businessObject.Split(new char[] { ':' });
			if (businessObjectParts.Length == 2)
			{
				businessObject = businessObjectParts[0];
				whereClause = businessObjectParts[1];
			}
			EntityMap entityMap = (EntityMap)ObjectContext.EntityMapFactory.GetMap(businessObject);

			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(rootName);
			root.SetAttribute("uid", rootUid.ToString());
			doc.AppendChild(root);

			entityObjects = new List<ObjectId>();
			this.includeSystemObjects = includeSystemObjects;

            InitExportBusinessObjectList(objectContext, rootUid);
			
            // An empty uid exports every row matching the clause and the UserDefined filter.
            // Example: clause "Active=1" with system objects excluded gives "Active=1 AND
            // UserDefined != 0".
            if (uid == Guid.Empty)
			{
				FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(businessObject));
				if (!string.IsNullOrEmpty(whereClause))
				{
					if (!includeSystemObjects && fetchSpec.EntityMap.HasColumn("UserDefined"))
					{
						fetchSpec.Qualifier = Qualifier.Format(whereClause + " AND UserDefined != 0");
					}
					else
					{
						fetchSpec.Qualifier = Qualifier.Format(whereClause);
					}
				}
				else if (!includeSystemObjects && fetchSpec.EntityMap.HasColumn("UserDefined"))
				{
					fetchSpec.Qualifier = Qualifier.Format("UserDefined != 0");
				}
				IList boObjects = objectContext.GetObjects(fetchSpec, false, GetObjectsRules.PopulateAll);
				foreach (IEntityObject eo in boObjects)
				{
					if (logger.IsDebugEnabled)
					{
						logger.Debug("Starting export: " + businessObject + " " + uid.ToString());
					}
					ExportBusinessObject(eo, doc, false);
				}
			}
			else
			{
				// With a uid, exactly one object is exported, and an ApplicationException is
				// thrown if it cannot be loaded.
				IEntityObject eo = (IEntityObject) objectContext.GetObjectFromTable(businessObject, uid, null, ObjectContext.LoadRules.PopulateAll);
				if (eo == null)
				{
					throw new ApplicationException("Could not load the object " + businessObject + " with primary key of " + uid.ToString());
				}
				if (logger.IsDebugEnabled)
				{
					logger.Debug("Starting export: " + businessObject + " " + uid.ToString());
				}
				ExportBusinessObject(eo, doc, false);
			}
			if (logger.IsDebugEnabled)
			{
				logger.Debug("Returning document: " + doc.OuterXml);
			}

			return doc.OuterXml;
		}

		public Object ExportGeneric(DBContext dbContext, string businessObject, Guid uid, string rootName, Guid rootUid, bool includeSystemObjects)
		{
			using (ObjectContext objectContext = dbContext.GetObjectContext("ImportExport", true))
			{
				return ExportGenericFromObjectContext(objectContext, businessObject, uid, rootName, rootUid, includeSystemObjects);
			}
		}

		/// <summary>
		/// Builds the same root element, but leaves out the visited list, the export list and the
		/// UserDefined filter. The whole walk is delegated to ImportExportUtil.ExportGeneric for
		/// the single loaded object.
		/// </summary>
		public string ExportGenericFromObjectContext(ObjectContext objectContext, string businessObject, Guid uid, string rootName, Guid rootUid, bool includeSystemObjects)
		{
			EntityMap entityMap = (EntityMap)ObjectContext.EntityMapFactory.GetMap(businessObject);

			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(rootName);
			root.SetAttribute("uid", rootUid.ToString());
			doc.AppendChild(root);

			IEntityObject eo = (IEntityObject)objectContext.GetObjectFromTable(businessObject, uid, null, ObjectContext.LoadRules.PopulateAll);
			if (eo == null)
			{
				throw new ApplicationException("Could not load the object " + businessObject + " with primary key of " + uid.ToString());
			}
			ImportExportUtil util = new ImportExportUtil();
			util.ExportGeneric(doc, eo, true);
			if (logger.IsDebugEnabled)
			{
				logger.Debug("Returning document: " + doc.OuterXml);
			}

			return doc.OuterXml;
		}
	}
}
