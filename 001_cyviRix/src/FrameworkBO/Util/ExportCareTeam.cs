/*
 * Runs as a service task that writes selected kdb items and clinic-center care-team rows into one
 * XML document. Start picks the first DBContext, opens an object context that stays open until
 * Dispose, reads three parameters and calls ExportKdb. ExportKdb walks the embedded KdbExport.xml
 * definition: each named kdbitem exports its table's rows and then, recursively, the child tables
 * listed under it. Afterwards every element under cliniccentercareteam exports the rows that
 * belong to the clinic center. exportObjects records what has been written so that an object
 * appears only once, and parent rows are written before the rows that refer to them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using log4net;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util
{
    public class ExportCareTeam : IServiceTask, IDisposable
    {
        public ExportCareTeam()
        {
            // The definition is read from the embedded resource at construction, so KdbDefinition
            // is available before Start is called.
            using (Stream resourceFile = ResourceLoader.GetEmbeddedResource(GetType(), "KdbExport.xml"))
            {
                this.xmlKdbDefinition = new XmlDocument();
                this.xmlKdbDefinition.Load(resourceFile);
                this.exportObjects = new List<IEntityObject>();
            }
        }

        /// <summary>
        /// Read by StatusMessage callers while an export runs; SetStatus and StatusMessage both
        /// access it under lock(this).
        /// </summary>
        protected string status;

        /// <summary>
        /// totalCount and totalIndex drive StatusPercentComplete. ExportKdb resets them for the
        /// clinic-center phase, so the percentage starts again from zero there.
        /// </summary>
        protected int totalCount;

        protected int totalIndex;

        protected bool cancel;

        /// <summary>
        /// Objects already written to xmlExport; it is checked before every write, so shared
        /// parents and repeated rows appear once.
        /// </summary>
        protected List<IEntityObject> exportObjects;

        protected XmlDocument xmlExport;

        protected XmlDocument xmlKdbDefinition;

        protected ObjectContext objectContext;

        /// <summary>
        /// Gets/sets why flag to enable cancelling of the script
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        /// <summary>
        /// Starts the service
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="contexts"></param>
        /// <returns></returns>
        public object Start(object[] parameters, IContext[] contexts)
        {
            // Only the first DBContext in contexts is used.
            DBContext dbContext = null;
            foreach (IContext context in contexts)
            {
                if (context is DBContext)
                {
                    dbContext = (DBContext)context;
                    break;
                }
            }

            if (dbContext == null)
            {
                throw new ApplicationException("The start method requires at least one context be a DBContext");
            }
            this.objectContext = dbContext.GetObjectContext("ExportCareTeam");

            // Exactly three parameters are required, in this order: the clinic center Guid, the
            // includeUserDefined flag and the array of kdbitem names. A value of the wrong type
            // fails at its cast.
            if (parameters.Length != 3)
            {
                throw new ApplicationException("This method expects four arguments Guid ClinicCenterUid, bool IncludeUserDefined, string[] KdbItemsToExport");
            }
            Guid clinicCenterUid = (Guid)parameters[0];
            bool includeUserDefined = (bool)parameters[1];
            string[] kdbItems = (string[])parameters[2];

            this.xmlExport = new XmlDocument();
            this.ExportKdb(clinicCenterUid, includeUserDefined, kdbItems);
            // Returns the finished export as an XML string, the same text the Export property
            // gives.
            return this.Export;
        }

        /// <summary>
        /// Gets the current status message of the service
        /// </summary>
        public string StatusMessage
        {
            get
            {
                lock (this)
                {
                    return this.status;
                }
            }
        }

        /// <summary>
        /// Gets the current status, as a percentage of completion, of the service
        /// </summary>
        public int StatusPercentComplete
        {
            get
            {
                if (this.totalCount == 0)
                {
                    return 0;
                }
                // Integer division: 3 of 8 items done gives 300 / 8 = 37; a zero count returns 0
                // to avoid dividing by zero.
                return this.totalIndex * 100 / this.totalCount;
            }
        }

        /// <summary>
        /// Disposes this object context.
        /// </summary>
        public void Dispose()
        {
            // The object context is created only by Start, so disposing before Start does nothing.
            if (this.objectContext != null)
            {
                this.objectContext.Dispose();
            }
        }

        /// <summary>
        /// Gets the definition of what business objects can be exported
        /// </summary>
        public string KdbDefinition
        {
            get { return xmlKdbDefinition.OuterXml; }
        }

        /// <summary>
        /// Gets the exported XML document
        /// </summary>
        public string Export
        {
            get { return this.xmlExport.OuterXml; }
        }

        /// <summary>
        /// Exports all selected values from the database
        /// </summary>
        /// <param name="clinicCenterUid"></param>
        /// <param name="includeUserDefined"></param>
        /// <param name="kdbItems"></param>
        protected void ExportKdb(Guid clinicCenterUid, bool includeUserDefined, string[] kdbItems)
        {
            this.xmlExport = new XmlDocument();
            XmlElement root = this.xmlExport.CreateElement("careteamexport");
            this.xmlExport.AppendChild(root);

            this.totalCount = kdbItems.Length;
            this.totalIndex = 0;
            foreach (string kdbItem in kdbItems)
            {
                this.SetStatus("Exporting " + kdbItem, this.totalIndex, this.totalCount);
                // The kdbitem name goes into the XPath literal as it is, so it must equal a
                // definition's name attribute exactly; an unknown name stops the whole export with
                // an exception.
                XmlElement elementKdb = (XmlElement)this.xmlKdbDefinition.SelectSingleNode("//kdbExport/kdbitem[@name='" + kdbItem + "']");
                if (elementKdb == null)
                {
                    throw new ApplicationException("Could not find definition for " + kdbItem);
                }
                this.ExportBusinessObjects(includeUserDefined, elementKdb);
                this.totalIndex++;
            }
            // The name of each child element of cliniccentercareteam is used as a table name.
            // These tables are exported after all kdb items.
            XmlNode hintentityNode = this.xmlKdbDefinition.SelectSingleNode("//cliniccentercareteam");
            if (hintentityNode != null)
            {
                this.totalCount = hintentityNode.ChildNodes.Count;
                this.totalIndex = 0;
                foreach (XmlElement hintEntityElement in hintentityNode.ChildNodes)
                {
                    // totalIndex++ is a post-increment, so the first table reports "(0 of n)".
                    this.SetStatus("Exporting " + hintEntityElement.Name, this.totalIndex++, this.totalCount);
                    this.ExportClinicCenter(hintEntityElement.Name, clinicCenterUid);
                }
            }
        }

        /// <summary>
        /// Sets the status
        /// </summary>
        /// <param name="status"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        protected void SetStatus(string status, int index, int count)
        {
            // No space is inserted, so the text reads like "Exporting Foo(2 of 5)"; a zero count
            // leaves the suffix off.
            if (count > 0)
            {
                status = status + "(" + index.ToString() + " of " + count.ToString() + ")";
            }
            lock (this)
            {
                this.status = status;
            }
        }

        protected void ExportClinicCenter(string careteam, Guid clinicCenterUid)
        {
            // Only rows whose ClinicCenterUid equals the given center are fetched. Unlike
            // ExportEntityObject, these rows are written directly, without the UserDefined check
            // and without writing their parent rows first; duplicates are still skipped.
            FetchSpecification fs = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(careteam));
            fs.Qualifier = Qualifier.Format("ClinicCenterUid={0}", clinicCenterUid);

            IList eos = this.objectContext.GetObjects(fs, false);

            int index = 0;
            foreach (IEntityObject eo in eos)
            {
                this.SetStatus("Exporting " + careteam, index++, eos.Count);

                if (this.exportObjects.Contains(eo))
                {
                    logger.Debug("  " + careteam + " (" + eo.PrimaryKeyValues[0].ToString() + ") was already exported");
                }
                else
                {
                    logger.Debug("  " + careteam + " (" + eo.PrimaryKeyValues[0].ToString() + ") is being exported");
                    ImportExportUtil.GenerateXmlForEntityObject(this.xmlExport, eo);
                    this.exportObjects.Add(eo);
                }
            }
       }


        protected void ExportBusinessObjects(bool includeUserDefined, XmlElement elementKdb)
        {
            // tablename names the business object to export; cctablename, when set, names an
            // ancestor table whose Hide flag excludes a row.
            string tableName = elementKdb.GetAttribute("tablename");
            string ccTableName = elementKdb.GetAttribute("cctablename");
            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(tableName);

            FetchSpecification fs = new FetchSpecification(entityMap);
            // This fetch has no qualifier, unlike the clinic-center one; the visibility checks
            // filter the rows afterwards.
            IList eos = objectContext.GetObjects(fs, false);
            int index = 0;

            logger.Debug("Exporting " + eos.Count.ToString() + " rows for business object " + tableName);
            foreach (IEntityObject eo in eos)
            {
                // index = index + 1 yields the incremented value, so this status counts from 1,
                // unlike the clinic-center loop.
                this.SetStatus("Exporting " + tableName, index = index + 1, eos.Count);
                if (!string.IsNullOrEmpty(ccTableName) && !IsVisible(eo, ccTableName))
                {
                    logger.Debug("   PK=" + eo.PrimaryKeyValues[0].ToString() + " was not visible - so skipping");
                    continue;
                }
                this.ExportKdbEntityObject(entityMap, eo, elementKdb);
            }
        }

        /// <summary>
        /// Returns false only when the parent definitions hide the object. The children listed in
        /// the definition are still walked when ExportEntityObject declines to write the object
        /// itself, for example because it is unmodified system data or was already exported.
        /// </summary>
        protected bool ExportKdbEntityObject(IEntityMap entityMap, IEntityObject eo, XmlElement elementKdb)
        {
            if (!this.IsVisible(entityMap, eo, elementKdb))
            {
                logger.Debug("   PK=" + eo.PrimaryKeyValues[0].ToString() + " was not visible - so skipping");
                return false;
            }

            this.ExportEntityObject(entityMap, eo);

            XmlNodeList elementChildren = elementKdb.SelectNodes("child");
            int index = 0;
            foreach (XmlElement elementChild in elementChildren)
            {
                this.SetStatus("Exporting child elements", index = index + 1, elementChildren.Count);
                string tablename = elementChild.GetAttribute("tablename");
                string cctablename = elementChild.GetAttribute("cctablename");
                IEntityMap map = ObjectContext.EntityMapFactory.GetMap(tablename);

                // Child rows come from the relation property whose child table matches; when no
                // relation matches, this child definition is skipped.
                IList childEOs = GetChildEntityObjects(eo, tablename);
                if (childEOs != null)
                {
                    int innerIndex = 0;
                    foreach (IEntityObject childEO in childEOs)
                    {
                        this.SetStatus("Exporting " + childEO.EntityMap.TableName, innerIndex = innerIndex + 1, childEOs.Count);
                        // A child with a cctablename is exported only if that ancestor is not
                        // hidden. The recursion then applies the child element's own parent and
                        // child rules.
                        if (string.IsNullOrEmpty(cctablename) || IsVisible(childEO, cctablename))
                        {
                            this.ExportKdbEntityObject(map, childEO, elementChild);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the object is written. Its parents are written first, so each
        /// parent's XML comes before the XML of the rows that refer to it.
        /// </summary>
        protected bool ExportEntityObject(IEntityMap entityMap, IEntityObject eo)
        {
            if (exportObjects.Contains(eo))
            {
                logger.Debug("  " + entityMap.TableName + " (" + eo.PrimaryKeyValues[0].ToString() + ") was already exported");
                return false;
            }

            // Don't export if not modified
            if (ContainsColumn(entityMap, "UserDefined"))
            {
                // UserDefined is unboxed as a short, so the column must hold a 16-bit value. Any
                // non-zero value lets the row through; 0 skips the row and its parent walk.
                short userDefined = (short)((IGeneralObject)eo).GetProperty("UserDefined");
                if (userDefined == 0)
                {
                    logger.Debug("  " + entityMap.TableName + " (" + eo.PrimaryKeyValues[0].ToString() + ") was unmodified system defined");
                    return false;
                }
            }

            foreach (string relation in entityMap.Relations)
            {
                RelationInfo relationInfo = entityMap.GetRelationInfo(relation);
                // Only relations where this entity is the child are followed, i.e. links to a
                // parent row. LastModifiedByUid links are not followed, so the editing user is not
                // exported with the row.
                if (relationInfo.ChildEntity == entityMap && relationInfo.ChildKey != "LastModifiedByUid")
                {
                    IEntityObject parentEO = this.GetParentEntityObject(eo, relationInfo);
                    if (parentEO != null)
                    {
                        // The parent goes through the same rules, so a system-defined parent is
                        // not written, and its own parents are handled recursively.
                        ExportEntityObject(relationInfo.ParentEntity, parentEO);
                    }
                }
            }
            logger.Debug("  " + entityMap.TableName + " (" + eo.PrimaryKeyValues[0].ToString() + ") was exported");
            // The object is added to exportObjects only after its parents have been handled.
            ImportExportUtil.GenerateXmlForEntityObject(xmlExport, eo);
            exportObjects.Add(eo);
            return true;
        }

        protected bool ContainsColumn(IEntityMap entityMap, string column)
        {
            foreach (string dbColumn in entityMap.Columns)
            {
                // Exact, case-sensitive comparison against the map's column names.
                if (dbColumn == column)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no parent elements the object is visible. Otherwise the first parent element whose
        /// table is found among the object's ancestors decides: the object is visible if that
        /// element has no cctablename, and otherwise it is visible unless the matching ancestor of
        /// that ancestor has Hide set. If no listed parent table is found, the object counts as
        /// visible.
        /// </summary>
        protected bool IsVisible(IEntityMap entityMap, IEntityObject eo, XmlElement xmlBODefinition)
        {
            XmlNodeList ccParentNodes = xmlBODefinition.SelectNodes("parent");
            if (ccParentNodes == null || ccParentNodes.Count == 0)
            {
                return true;
            }
            foreach (XmlElement ccParent in ccParentNodes)
            {
                string tableName = ccParent.GetAttribute("tablename");
                IEntityObject parentEO = this.GetParentEntityObject(eo, tableName);
                if (parentEO != null)
                {
                    string ccTableName = ccParent.GetAttribute("cctablename");
                    if (string.IsNullOrEmpty(ccTableName))
                    {
                        return true;
                    }
                    return this.IsVisible(parentEO, ccTableName);
                }
            }
            return true;
        }

        protected bool IsVisible(IEntityObject eo, string parentBusinessObject)
        {
            // The first ancestor of that table found by the depth-first search decides. Only Hide
            // set to true hides the object; having no such ancestor counts as visible.
            IEntityObject parentEO = this.GetParentEntityObject(eo, parentBusinessObject);
            if (parentEO != null && (bool)((IGeneralObject)parentEO).GetProperty("Hide"))
            {
                return false;
            }
            return true;
        }

        protected IEntityObject GetParentEntityObject(IEntityObject eo, RelationInfo relationInfo)
        {
            // Figure out key to get parent
            string parentKey = (eo.EntityMap.TableName == relationInfo.ParentEntity.TableName) ? relationInfo.ParentKey
                : relationInfo.ChildKey;

            // The key value must be a Guid. Guid.Empty means no parent and returns null; otherwise
            // the parent row is looked up by table and Guid in eo's own context.
            Guid parentUid = (Guid)((IGeneralObject)eo).GetProperty(parentKey);
            if (parentUid == Guid.Empty)
            {
                return null;
            }
            return (IEntityObject)((IGeneralObject)eo).Context.GetObjectFromTable(
                relationInfo.ParentEntity.TableName, parentUid);
        }

        /// <summary>
        /// Searches up the parent chain depth-first for the given table. A relation whose parent
        /// is empty is skipped, and the search goes on with the remaining relations.
        /// </summary>
        protected IEntityObject GetParentEntityObject(IEntityObject eo, string parentTableName)
        {
            IEntityMap eoMap = eo.EntityMap;
            foreach (string relation in eoMap.Relations)
            {
                RelationInfo relationInfo = eoMap.GetRelationInfo(relation);
                // Relations in which eo's table is the parent are skipped, so only upward links
                // are followed; self-referencing relations are skipped too.
                if (relationInfo.ParentEntity.TableName == eo.EntityMap.TableName)
                {
                    continue;
                }

                IEntityObject parentEO = GetParentEntityObject(eo, relationInfo);
                if (parentEO == null)
                {
                    continue;
                }
                if (relationInfo.ParentEntity.TableName == parentTableName)
                {
                    return parentEO;
                }
                // Depth-first: an ancestor found through this parent is returned before the later
                // relations are tried.
                IEntityObject ancestorEO = GetParentEntityObject(parentEO, parentTableName);
                if (ancestorEO != null)
                {
                    return ancestorEO;
                }
            }
            return null;
        }

        protected IList GetChildEntityObjects(IEntityObject eo, string childTableName)
        {
            // The first relation whose child table matches wins, and its property on eo is read as
            // the collection of child objects; null means no relation matches.
            foreach (string relation in eo.EntityMap.Relations)
            {
                RelationInfo relationInfo = eo.EntityMap.GetRelationInfo(relation);
                if (relationInfo.ChildEntity.TableName == childTableName)
                {
                    return (IList)((IGeneralObject)eo).GetProperty(relation);
                }
            }
            return null;
        }

        // Log4Net Logger.
        protected static readonly ILog logger = Logging.MyClassLogger;
    }
}
