using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace FrameworkBO.Util
{
	/// <summary>
	/// Import data from an xml document with a certain known structure, with optional constraints on what entityMap's can be imported;
	/// This class can also support importing with a post Import method per entity type
	/// </summary>
	public class InterfaceImportXml : IDisposable
	{
		/// <summary>
		/// Holds the entity maps the caller allows to be imported. The list is created empty and
		/// never set to null, so until SetLimitedEntityMaps is called every element is rejected.
		/// </summary>
		protected IList<IEntityMap> limitedEntityMaps;
		protected ObjectContext objectContext;
		protected XDocument xSpreadColumnDefinitions;

		public InterfaceImportXml(ObjectContext objectContext)
		{
			limitedEntityMaps = new List<IEntityMap>();
			// Works in a child context, so nothing reaches the parent context until Import saves,
			// and Dispose releases the child context.
			this.objectContext = cyviRix.Framework.NeoWrapper.ObjectContextFactory.CreateChildContext(objectContext, "InterfaceImportXml");

			using (Stream strm = ResourceLoader.GetEmbeddedResource(typeof(cyviRix.Prm.BusinessObject.ListFindTable), "cyviRix.Prm.BusinessObject.XML.Spread.xml"))
			{
				if (strm == null)
					throw new DeveloperException("The Spread.xml file could not be loaded from BusinessObject");

				xSpreadColumnDefinitions = XDocument.Load(strm);
			}
		}

		public void Import(XDocument doc)
		{
			if (doc.FirstNode == null)
				throw new DeveloperException("The data to import was Empty");

			foreach (XElement xElement in doc.Elements())
				ImportElement(xElement, null);

			// Changes are saved only after the whole document is processed. An exception partway
			// through leaves nothing saved.
			objectContext.SaveChanges(true);
		}

		public void SetLimitedEntityMaps(params Type[] entityMaps)
		{
			foreach (Type t in entityMaps)
				limitedEntityMaps.Add(ObjectContext.EntityMapFactory.GetMap(t, true));
		}

		/// <summary>
		/// Releases the objectContext object that is used to load this businessobject
		/// </summary>
		public void Dispose()
		{
			if (objectContext != null)
				objectContext.Dispose();
		}

		protected void ImportElement(XElement element, IEntityObject parentEO)
		{
			IEntityObject relatedEo = null;
			// The element name must be an entity map's table name. Nested elements are children of
			// the enclosing element's object.
			IEntityMap eMap = ObjectContext.EntityMapFactory.GetMap(element.Name.ToString());
			string[] primaryKeys = eMap.PrimaryKeyColumns;
			object[] pkValues = new object[eMap.PrimaryKeyColumns.Length];

			// Check if this is type is authorized for import. Note: This only affects the entity object being imported (Not related objects)
			if (limitedEntityMaps != null && !limitedEntityMaps.Contains(eMap))
				throw new DeveloperException(string.Format("The object {0} could not be created because permission hasn't been granted", eMap.TableName));

			// Evaluate PrimaryKey attribute values. Do not stop if a primary key is missing it may be autoincrement
			bool missingPrimaryKeyAttribute = false;
			// Key attributes are converted when present. Any missing key attribute makes this a
			// new object with a generated key, while a present but empty one is an error.
			for (int i = 0; i < primaryKeys.Length; i++)
			{
				string primaryKey = primaryKeys[i];
				XAttribute xAttribute = element.Attribute(primaryKey);
				if (xAttribute == null)
					missingPrimaryKeyAttribute = true;
				else
				{
					string attributeValue = xAttribute.Value;
					if (string.IsNullOrEmpty(attributeValue))
						throw new DeveloperException(string.Format("The value in a primary key attribute {0} is missing a value", primaryKeys[i]));

					pkValues[i] = ObjectHelper.ConvertType(attributeValue, eMap.GetPropertyType(primaryKey));
				}
			}

			IEntityObject eo;
			if (!missingPrimaryKeyAttribute)
			{
				eo = objectContext.GetObjectFromTable(eMap.TableName, pkValues);
				if (eo == null)
					eo = objectContext.CreateObject(eMap.ConcreteObjectType, pkValues);
				else if (element.GetAttributeValue<bool>("delete", false))
				{
					eo.Delete();
					return;
				}
			}
			else
				eo = objectContext.CreateObject(eMap.ConcreteObjectType);

			IImport importingObject = eo as IImport;
			
			// Import Columns
			foreach (string s in eMap.Columns)
			{
				XAttribute xAttribute = element.Attribute(s);
				string attributeValue = xAttribute == null ? null : xAttribute.Value;
				object value = null;

				// If column is a relationship and we are creating our parent then we are done
				RelationInfo relation = eMap.GetPropertyRelationInfo(s);
				// A reference to the enclosing parent takes the parent's first key value even when
				// the attribute is absent.
				if (relation != null && parentEO != null && relation.ParentEntity == parentEO.EntityMap)
					value = ((object[])parentEO.PrimaryKeyValues)[0];
				//Otherwise, skip the value if it was null (handled in the else once we figure out primary key)
				else if (string.IsNullOrEmpty(attributeValue) || eMap.PropertyInPrimaryKey(s))
					continue;

				if (relation != null && (parentEO == null || relation.ParentEntity != parentEO.EntityMap))
				{
					// The object may resolve the reference itself. Otherwise it is looked up by
					// Guid, external id or name, and a failed lookup aborts the import.
					if (importingObject == null || !importingObject.ImportRelatedObject(s, relation.ParentEntity, attributeValue, ref relatedEo))
						relatedEo = GetRelatedObject(relation.ParentEntity, attributeValue);
					// If for some reason we don't find the property return an error
					if (relatedEo == null)
						throw new ArgumentException(string.Format("The property {0} with a value of {1} could not be found in {2}", s, attributeValue, relation.ParentEntity.TableName));

					value = ((object[])relatedEo.PrimaryKeyValues)[0];
				}
				else if (value == null)
					value = ObjectHelper.ConvertType(attributeValue, eMap.GetPropertyType(s));

				if (importingObject != null)
				{
					// ImportProperty returning false means the object did not consume the value,
					// so it is set directly.
					if (!importingObject.ImportProperty(s, value))
						eo.SetProperty(s, value);
				}
				else
					eo.SetProperty(s, value);
			}

			// Travese down each child passing the parent
			foreach (XElement elt in element.Elements())
				ImportElement(elt, eo);

			// if the object requested a post process then call it now
			if (importingObject != null)
				importingObject.ImportComplete(element);
		}

		/// <summary>
		/// Gets the related object based upon the property value passed in.  The propValue
		/// can be either the primary key or the name of the column.  The column is retrieved 
		/// using the spread.xml file and defining the index="name" as the allowable column to be 
		/// use for lookups.
		/// </summary>
		/// <param name="parentEmap"></param>
		/// <param name="propValue"></param>
		/// <returns></returns>
		protected IEntityObject GetRelatedObject(IEntityMap parentEmap, string propValue)
		{
			// Get the xml Information for looking up columns
			XElement xEntityMapDefinition = xSpreadColumnDefinitions.Root.Element(parentEmap.TableName);
			if (xEntityMapDefinition == null)
				xEntityMapDefinition = xSpreadColumnDefinitions.Root.Elements().Where(elt => (string)elt.Attribute("businessObject") == parentEmap.TableName).FirstOrDefault();
			if (xEntityMapDefinition == null)
				return null;

			DynamicQualifier dq = new DynamicQualifier();
			Guid primaryKeyValue;
			// Get by primary key explicitly
			if (Guid.TryParse(propValue, out primaryKeyValue))
				dq.AppendCondition(parentEmap.PrimaryKeyColumns[0], primaryKeyValue);
			else
			{
				dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);

				// Get by external id
				XElement xProp = xEntityMapDefinition.Elements().Where(
					elt => (string)elt.Attribute("index") == "externalid").FirstOrDefault();
				if (xProp != null)
				{
					// Because of duplicate colum names in this XML schema(ILabTest.Name/IProducedService.Name - Not sure why Name,Code & Fee are used for duplicating information[if they are for something?]
					// We can't search based off of the Spread.xml file which is really just a guarantee that the attribute exists right now? These could probably be eliminated completely if
					// used correctly.
					if (xProp.Attribute("propertyname") != null)
						dq.AppendCondition(xProp.Attribute("propertyname").Value, propValue);
					else
						dq.AppendCondition(xProp.Attribute("name").Value, propValue);
				}

				// Get by unique name
				xProp = xEntityMapDefinition.Elements().Where(
					elt => (string)elt.Attribute("index") == "name").FirstOrDefault();
				if (xProp != null)
				{
					if (xProp.Attribute("propertyname") != null)
						dq.AppendCondition(xProp.Attribute("propertyname").Value, propValue);
					else
						dq.AppendCondition(xProp.Attribute("name").Value, propValue);
				}

				dq.EndGroupCondition();
			}

			// Create the select statement
			FetchSpecification fs = new FetchSpecification(parentEmap);
			fs.Qualifier = dq.Qualifer;
			fs.FetchLimit = 1;
			return objectContext.GetObject(fs);
		}
	}
}
