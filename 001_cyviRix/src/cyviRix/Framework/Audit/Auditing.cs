/*
 * Records audit entries for data changes and security events along two paths. The object path
 * creates Audit objects in an ObjectContext: SecurityAudit, WriteAuditServer, StoredProcedureAudit
 * and the WriteAudit helpers. The SQL path, SaveAuditDataSet and SaveAudit, serializes a DataSet
 * and writes rows with plain SQL inside one transaction. SecurityAudit, WriteAuditServer,
 * StoredProcedureAudit and SaveAudit also look up routing rules, which are cached per
 * "server/database" key in a static dictionary, and create an alert message addressed to each
 * configured user or group. On the client, WriteAuditWithChangesAndTable hands this class to the
 * service task runner, and Start unpacks the parameter array into WriteAuditServer.
 * ResetAuditMessageRouting empties the cache so the next audit reloads the routing from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Xml;
using log4net;
using cyviRix.Framework.Context;
using cyviRix.Framework.DB;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;
using Neo.Extensions;
using Neo.Framework;

namespace cyviRix.Framework.Audit
{
    using Audit = cyviRix.Prm.BusinessObject.Audit;

    //reimplement all the logic so works for both client and server
    public class Auditing : IServiceTask
    {
        /// <summary>
        /// Shared logger. SaveAudit writes to it when an audit insert fails and error logging is
        /// enabled.
        /// </summary>
        protected static ILog logger = cyviRix.Framework.Util.Logging.MyLogger;


        #region Write Security Audit
        /// <summary>
        /// Writes a security audit in its own object context. The type starts as "security" and is
        /// narrowed by the message text. WriteAuditMessage creates any alert objects in the same
        /// context before the one SaveChanges call.
        /// </summary>
        public static void SecurityAudit(IDBContext db, Guid userUid, string message, string workstation)
        {

            using (ObjectContext oc = db.GetObjectContext(typeof(Auditing).ToString(), true, null))
            {

                AuditFactory factory = new AuditFactory(oc);

                Audit audit = factory.CreateObject();
                audit.Description = message;
                // For example, "Access denied to chart" becomes "security-denied", while a message
                // matching no rule keeps the type "security".
                audit.Type = RenameAuditTypeKludge("security", message);
                audit.Workstation = workstation;
                // An empty user id leaves UserUid unset instead of storing Guid.Empty.
                if (userUid != Guid.Empty)
                {
                    audit.UserUid = userUid;

                }
                // Must run before SaveChanges, because the alert Message, MessageTask and
                // MessageUser objects are only created in oc here and are persisted by that save.
                WriteAuditMessage(db.Server, db.Database, audit);
                oc.SaveChanges(true, 30);
            }

        }

        #endregion

        /// <summary>
        /// One routing recipient read from AuditEventMessageRoutingGroup. Either id may be
        /// Guid.Empty, and the SQL writer stores an empty id as NULL.
        /// </summary>
        private class user_or_group
        {
            public Guid UserUid;
            public Guid UserGroupUid;
            public user_or_group(Guid userUid, Guid userGroupUid)
            {
                this.UserUid = userUid;
                this.UserGroupUid = userGroupUid;
            }
        }

        /// <summary>
        /// Creates an Audit object in the caller's context and copies every value as given. It does
        /// not rename the type, route alerts or save the context, so the caller's save decides
        /// whether the row is written.
        /// </summary>
        public static void WriteAuditExt(ObjectContext oc, string xmlChanges, Guid userUid, Guid patientUid, string type, string description, string workstation)
        {
            AuditFactory factory = new AuditFactory(oc);
            Audit audit = factory.CreateObject();
            audit.Type = type;
            audit.Workstation = workstation;
            audit.UserUid = userUid;
            audit.PatientUid = patientUid;
            audit.Changes = xmlChanges;
            audit.Description = description;


        }
        /// <summary>
        /// Fills only the values that are supplied. UserUid also becomes LastModifiedByUid,
        /// ChangeDate defaults to local DateTime.Now, and blank or whitespace strings leave their
        /// fields unset. Workstation falls back to the machine name only when it is null, so an
        /// empty string is stored as is. The context is not saved here.
        /// </summary>
        public static void WriteAuditFull(
            ObjectContext oc, Guid? UserUid = null, Guid? PatientUid = null, Guid? RowPrimaryUid = null, DateTime? ChangeDate = null, string TableName = null, string XmlChanges = null, string Type = null,
            string Description = null, string Workstation = null)
        {
            AuditFactory factory = new AuditFactory(oc);
            Audit audit = factory.CreateObject();
            if (UserUid.HasValue) audit.UserUid = UserUid.Value;
            if (UserUid.HasValue) audit.LastModifiedByUid = UserUid.Value;
            if (PatientUid.HasValue) audit.PatientUid = PatientUid.Value;
            if (RowPrimaryUid.HasValue) audit.RowPrimaryUid = RowPrimaryUid.Value;
            audit.ChangeDate = ChangeDate ?? DateTime.Now;
            if (!string.IsNullOrWhiteSpace(TableName)) audit.TableName = TableName;
            if (!string.IsNullOrWhiteSpace(XmlChanges)) audit.Changes = XmlChanges;
            if (!string.IsNullOrWhiteSpace(Type)) audit.Type = Type;
            audit.Workstation = Workstation ?? Environment.MachineName;
            if (!string.IsNullOrWhiteSpace(Description)) audit.Description = Description;
        }
        /// <summary>
        /// Same as WriteAuditExt except that a null workstation is replaced by
        /// Environment.MachineName. The object is only created in oc; nothing here saves it.
        /// </summary>
        public static void WriteAudit(ObjectContext oc, string xmlChanges, Guid userUid, Guid patientUid, string type, string description, string workstation)
        {
            AuditFactory factory = new AuditFactory(oc);
            Audit audit = factory.CreateObject();
            audit.Type = type;
            audit.Workstation = workstation ?? Environment.MachineName;
            audit.UserUid = userUid;
            audit.PatientUid = patientUid;
            audit.Changes = xmlChanges;
            audit.Description = description;


        }

        /// <summary>
        /// Removes message payload attributes from audit XML for the HL7Message and ViewMessages
        /// tables. Only the structural rows stay, so the Audit Changes column and alert bodies do
        /// not hold whole messages. Any input it cannot handle comes back unchanged.
        /// </summary>
        public static string RemoveHL7RawMessage(string auditType, string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return xml;
            // Cheap substring tests skip XML parsing for the most common case, audit XML for other
            // tables.
            if (!xml.Contains("<HL7Message") && !xml.Contains("<ViewMessages"))
                return xml;
            // If neither payload name appears anywhere, there is nothing to strip.
            if (!xml.Contains("RawMessage") && !xml.Contains("XmlMessage"))
                return xml;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
                // The audit root is expected to be "audit", with the table element directly under
                // it.
                XmlNode nodeHL7Message = doc.SelectSingleNode("/audit/HL7Message");
                XmlNode nodeViewMessages = doc.SelectSingleNode("/audit/ViewMessages/modified");
                if (nodeHL7Message != null || nodeViewMessages != null)
                {
                    XmlNodeList nodeViewMessagesModified = doc.SelectNodes("/audit/ViewMessages/modified");
                    XmlNodeList nodeHL7MessageDeleted = doc.SelectNodes("/audit/HL7Message/deleted");
                    XmlNodeList nodeHL7MessageInserted = doc.SelectNodes("/audit/HL7Message/inserted");

                    if (nodeHL7Message != null)
                    {
                        // When inserted rows exist, both payload attributes are removed from each
                        // of them and the method returns, so later branches are not reached.
                        if (nodeHL7MessageInserted.Count > 0)
                        {
                            foreach (XmlNode node in nodeHL7MessageInserted)
                            {
                                if (node.Attributes["XmlMessage"] != null)
                                    node.Attributes.Remove(node.Attributes["XmlMessage"]);

                                if (node.Attributes["RawMessage"] != null)
                                    node.Attributes.Remove(node.Attributes["RawMessage"]);
                            }

                            // OuterXml re-serializes the edited document. Any XML declaration or
                            // formatting in the input is not kept as it was.
                            return doc.OuterXml;
                        }

                        else if (nodeHL7Message.SelectSingleNode("//modified/RawMessage") != null)
                        {
                            // The // path is evaluated from the document root, not from
                            // nodeHL7Message. Only the first RawMessage under any modified element
                            // has its old and new values removed.
                            if (nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes["old"] != null)
                                nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes.Remove(nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes["old"]);

                            if (nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes["new"] != null)
                                nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes.Remove(nodeHL7Message.SelectSingleNode("//modified/RawMessage").Attributes["new"]);

                            // A document that also has a modified XmlMessage returns here without
                            // that element being stripped, because the branches are exclusive.
                            return doc.OuterXml;
                        }
                        else if (nodeHL7Message.SelectSingleNode("//modified/XmlMessage") != null)
                        {
                            // Reached only when no modified RawMessage exists. The first modified
                            // XmlMessage loses its old and new attributes.
                            if (nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes["old"] != null)
                                nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes.Remove(nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes["old"]);

                            if (nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes["new"] != null)
                                nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes.Remove(nodeHL7Message.SelectSingleNode("//modified/XmlMessage").Attributes["new"]);

                            return doc.OuterXml;
                        }
                        else if (nodeHL7Message.SelectSingleNode("//deleted") != null)
                        {
                            // Deleted rows store payloads as attributes of the deleted element
                            // itself, so those attributes are removed directly.
                            foreach (XmlNode node in nodeHL7MessageDeleted)
                            {
                                if (node.Attributes["XmlMessage"] != null)
                                    node.Attributes.Remove(node.Attributes["XmlMessage"]);

                                if (node.Attributes["RawMessage"] != null)
                                    node.Attributes.Remove(node.Attributes["RawMessage"]);
                            }

                            return doc.OuterXml;
                        }

                    }
                    else if (nodeViewMessages != null)
                    {

                        // Each modified ViewMessages row can carry up to four payload child
                        // elements. Each one present loses its old and new attributes.
                        foreach (XmlNode node in nodeViewMessagesModified)
                        {
                            if (node.SelectSingleNode("ViewXmlMessage") != null)
                            {
                                if (node.SelectSingleNode("ViewXmlMessage").Attributes["old"] != null)
                                    node.SelectSingleNode("ViewXmlMessage").Attributes.Remove(node.SelectSingleNode("ViewXmlMessage").Attributes["old"]);

                                if (node.SelectSingleNode("ViewXmlMessage").Attributes["new"] != null)
                                    node.SelectSingleNode("ViewXmlMessage").Attributes.Remove(node.SelectSingleNode("ViewXmlMessage").Attributes["new"]);
                            }

                            if (node.SelectSingleNode("XmlMessageText") != null)
                            {
                                if (node.SelectSingleNode("XmlMessageText").Attributes["old"] != null)
                                    node.SelectSingleNode("XmlMessageText").Attributes.Remove(node.SelectSingleNode("XmlMessageText").Attributes["old"]);

                                if (node.SelectSingleNode("XmlMessageText").Attributes["new"] != null)
                                    node.SelectSingleNode("XmlMessageText").Attributes.Remove(node.SelectSingleNode("XmlMessageText").Attributes["new"]);
                            }

                            if (node.SelectSingleNode("RawMessage") != null)
                            {
                                if (node.SelectSingleNode("RawMessage").Attributes["old"] != null)
                                    node.SelectSingleNode("RawMessage").Attributes.Remove(node.SelectSingleNode("RawMessage").Attributes["old"]);

                                if (node.SelectSingleNode("RawMessage").Attributes["new"] != null)
                                    node.SelectSingleNode("RawMessage").Attributes.Remove(node.SelectSingleNode("RawMessage").Attributes["new"]);
                            }

                            if (node.SelectSingleNode("XmlMessage") != null)
                            {
                                if (node.SelectSingleNode("XmlMessage").Attributes["old"] != null)
                                    node.SelectSingleNode("XmlMessage").Attributes.Remove(node.SelectSingleNode("XmlMessage").Attributes["old"]);

                                if (node.SelectSingleNode("XmlMessage").Attributes["new"] != null)
                                    node.SelectSingleNode("XmlMessage").Attributes.Remove(node.SelectSingleNode("XmlMessage").Attributes["new"]);
                            }
                        }

                        return doc.OuterXml;
                    }
                    // An HL7Message table whose rows match none of the branches comes back as the
                    // original string.
                    return xml;
                }
            }
            catch (Exception)
            {
                // Malformed XML or an XPath failure leaves the audit text as it was, so auditing
                // does not fail.
                return xml;
            }
            return xml;
        }

        /// <summary>
        /// Runs SaveAudit in a new ReadUncommitted transaction. It commits only when SaveAudit
        /// returns true and rolls back otherwise, so the Audit, superbill link, demographics
        /// history and alert rows are kept or discarded together.
        /// </summary>
        public static void SaveAuditDataSet(DataSet ds, string dbHost, string db, string auditType, Guid byUserUid, string machine, string auditDescription, Guid auditPatientUid)
        {
            using (SqlConnection conn = SqlLib.GetConnection(dbHost, db, "SaveAudit"))
            {
                //hoping this reduces any potential deadlock conditions
                using (SqlTransaction xact = conn.BeginTransaction(IsolationLevel.ReadUncommitted))
                {


                    // SaveAudit catches its own exceptions and reports them through the return
                    // value, so a failure on the SQL path becomes a rollback here.
                    if (SaveAudit(xact, ds, auditType, byUserUid, machine, auditDescription, auditPatientUid))
                        xact.Commit();
                    else
                        xact.Rollback();

                }
                if (ds != null)
                    ds.Dispose();
            }
        }

        /// <summary>
        /// Recognises a single-row PatientCareManagement deletion in the audit XML and rewrites the
        /// description, patient and table name, so the entry is filed against the patient. Each ref
        /// value stays unchanged unless the whole pattern matches.
        /// </summary>
        public static void PatientCareManagementFixup(string xml, ref string auditDescription, ref Guid auditPatientUid, ref string auditTableName)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            if (!xml.Contains("<PatientCareManagement"))
                return;
            // The attribute-style deleted marker must be present. Otherwise the XML is not parsed
            // at all.
            if (!xml.Contains("<deleted primaryKey"))
                return;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                //the audit xml extracted is not a valid, ignore it
                return;
            }

            // With no XML declaration, FirstChild is the audit element, its first child is the
            // table, and that table's first child is the first row element.
            XmlNode firstChild = doc.FirstChild;
            if (firstChild == null)
                return;

            XmlNode tableNode = firstChild.FirstChild;
            if (tableNode == null)
                return;

            XmlNode deleted = tableNode.FirstChild;
            if (deleted == null)
                return;
            // Only the first table and its first row are examined. A deletion that is not first is
            // not recognised.
            if (tableNode.Name.CompareTo("PatientCareManagement") == 0 && deleted.Name.CompareTo("deleted") == 0)
            {
                /* format translated for billing as:
                    *     <deleted primaryKey='2b68fdb8-c41d-4183-8fa2-9abdb7cba4fa' ChronicCareStartDate='1/1/2011 12:00:00 AM' PatientUid='093eb371-51c1-41af-a9d3-623cccc0f9e2' DateCreated='1/1/2011 12:00:00 AM'
                 */

                auditDescription = "Delete Patient Care Management (write)";
                // Guid.TryParse assigns Guid.Empty to its out argument on failure, so an
                // unparseable PatientUid clears the patient passed in, and SaveAudit then looks
                // for one in the DataSet.
                XmlAttribute attrPatientUid = deleted.Attributes["PatientUid"];
                if (attrPatientUid != null)
                    Guid.TryParse(attrPatientUid.Value, out auditPatientUid);

                auditTableName = "PatientCareManagement";
            }
        }

        /// <summary>
        /// Writes one audit for a DataSet of changes inside the caller's transaction. It serializes
        /// the changes, works out the patient and superbill, and inserts the Audit row. It may also
        /// add a RelAuditSuperbill link and a PatientDemographicsHistory row, then alert rows.
        /// Returns false after logging any exception, and always disposes ds.
        /// </summary>
        public static bool SaveAudit(SqlTransaction xact, DataSet ds, string auditType, Guid byUserUid, string machine, string auditDescription, Guid auditPatientUid)
        {
            // The using scope lasts for the whole method. It is built from a DBContext for the
            // transaction's own data source and database.
            using (TaskManagerUsing tp = new TaskManagerUsing(new TaskBase(typeof(Auditing), new DBContext(xact.Connection.DataSource, xact.Connection.Database)), false))
            {

                // "user" adds " (write)" and "userRead" adds " (read)". For example, "Patient
                // Demographics" with type "user" becomes "Patient Demographics (write)", which
                // later selects demographics tracking. An empty description gets no suffix.
                if (auditDescription != String.Empty)
                {
                    if (auditType == "user")
                        auditDescription = auditDescription + " (write)";
                    else if (auditType == "userRead")
                        auditDescription = auditDescription + " (read)";
                }

                string now = DateTimeFormatterManager.ToLongString(DateTime.UtcNow);
                // One id shared by the Audit row, the RelAuditSuperbill link and the
                // PatientDemographicsHistory row, which ties them together.
                Guid uid = Guid.NewGuid();
                string changes = string.Empty;
                string tableName = string.Empty;

                // Read audits record no changes. changes stays empty and is later stored as NULL.
                if (auditType != "userRead")
                {
                    using (StringWriter swDs = new StringWriter())
                    {

                        // The writer targets the StringWriter, so the complete XML is only
                        // available after Close in the finally block has flushed it.
                        XmlTextWriter xmlWriter = new XmlTextWriter(swDs);

                        try
                        {
                            StartAudit(ref xmlWriter);
                            // The dataset's contents are written inside the open audit element.
                            // WriteEndElement then closes that element.
                            DataSetAudit.CreateAudit(ref xmlWriter, ds);
                            xmlWriter.WriteEndElement();
                        }
                        finally
                        {
                            xmlWriter.Close();
                        }
                        changes = swDs.ToString();
                    }
                }

                // Runs on the final description and XML, before the patient lookup, so a patient
                // taken from a deleted PatientCareManagement row is not replaced by a dataset
                // search.
                PatientCareManagementFixup(changes, ref auditDescription, ref auditPatientUid, ref tableName);

                Guid patient = auditPatientUid;
                bool personInPatientTable = false;
                // The DataSet is searched only when no patient was given or set by the fixup.
                // personInPatientTable marks a patient found this way so the insert below is
                // guarded.
                if (patient == Guid.Empty && ds != null)
                {
                    patient = FindPatient(ds);
                    if (patient != Guid.Empty)
                        personInPatientTable = true;

                }
               
                Guid superbill = Guid.Empty;
                string auditSource = " ";
                // With no DataSet there is no superbill link, and Source defaults to a single
                // space.
                if (ds != null)
                {
                    superbill = FindSuperbill(ds);
                    auditSource = FindSource(ds);
                }
                string xactDataSource = null;
                try
                {

                    // Kept outside the insert logic so the exception log can name the server even
                    // if later steps fail.
                    xactDataSource = xact.Connection?.DataSource;

                    // Renaming happens after the suffix and the fixup, so the security rules see
                    // the final description text.
                    auditType = RenameAuditTypeKludge(auditType, auditDescription);

                    StringBuilder cmdText = new StringBuilder();
                    // For a patient found in the DataSet, the SQL inserts with PatientUid only
                    // when that person exists in Patient. Otherwise the ELSE branch inserts the
                    // same audit without a patient.
                    if (personInPatientTable)
                    {
                        cmdText.Append("IF EXISTS(SELECT * FROM Patient WHERE PersonUid=@PatientUid)").AppendLine();
                    }
                    cmdText.Append(" INSERT INTO Audit (AuditUid, PatientUid, ChangeDate,Changes,Type,Workstation,UserUid,Description,TableName) VALUES(@AuditUid, @PatientUid, @ChangeDate,@Changes,@Type,@Workstation,@UserUid,@Description,@TableName)").AppendLine();
                    if (personInPatientTable)
                    {
                        cmdText.AppendLine("ELSE");
                        cmdText.Append(" INSERT INTO Audit (AuditUid, ChangeDate,Changes,Type,Workstation,UserUid,Description,TableName) VALUES(@AuditUid, @ChangeDate,@Changes,@Type,@Workstation,@UserUid,@Description,@TableName)").AppendLine();
                    }

                    using (SqlCommand cmd = new SqlCommand(cmdText.ToString(), xact.Connection, xact))
                    {

                        // Payloads are stripped just before binding. The stripped text is also
                        // what the alert message receives, unless the demographics block below
                        // replaces changes.
                        changes = RemoveHL7RawMessage(auditType, changes);
                        cmd.Parameters.Add("@AuditUid", SqlDbType.UniqueIdentifier).Value = uid;
                        // Guid.Empty and empty strings are bound as DBNull, so missing values
                        // become NULL columns rather than zero ids or empty text.
                        cmd.Parameters.Add("@PatientUid", SqlDbType.UniqueIdentifier).Value = (patient == Guid.Empty) ? System.DBNull.Value : (object)patient;
                        // ChangeDate is set from UtcNow here, separately from the local time
                        // WriteAuditFull uses by default.
                        cmd.Parameters.Add("@ChangeDate", SqlDbType.DateTime).Value = DateTime.UtcNow;
                        cmd.Parameters.Add("@Changes", SqlDbType.Text).Value = (changes == string.Empty) ? System.DBNull.Value : (object)changes;
                        cmd.Parameters.Add("@Type", SqlDbType.VarChar, 25).Value = auditType;
                        cmd.Parameters.Add("@Workstation", SqlDbType.VarChar, 50).Value = machine;
                        cmd.Parameters.Add("@UserUid", SqlDbType.UniqueIdentifier).Value = (byUserUid == Guid.Empty) ? System.DBNull.Value : (object)byUserUid;
                        cmd.Parameters.Add("@Description", SqlDbType.VarChar, 2000).Value = auditDescription;
                        cmd.Parameters.Add("@TableName", SqlDbType.VarChar, 50).Value = tableName;
                        cmd.ExecuteNonQuery();
                    }

                    // The superbill link is inserted only when that SuperbillUid exists in
                    // Superbill. It records the first DataSet table name as Source.
                    if (superbill != Guid.Empty)
                    {
                        cmdText.Clear();
                        cmdText.Append("IF EXISTS(SELECT * FROM Superbill WHERE SuperbillUid=@SuperbillUid)").AppendLine();
                        cmdText.Append(" INSERT INTO RelAuditSuperbill (AuditUid, SuperbillUid, Source) VALUES(@AuditUid, @SuperbillUid, @Source)").AppendLine();

                        using (SqlCommand cmd = new SqlCommand(cmdText.ToString(), xact.Connection, xact))
                        {
                            cmd.Parameters.Add("@AuditUid", SqlDbType.UniqueIdentifier).Value = uid;
                            cmd.Parameters.Add("@SuperbillUid", SqlDbType.UniqueIdentifier).Value = superbill;
                            // No size is given, so the parameter size is inferred from the value.
                            cmd.Parameters.Add("@Source", SqlDbType.VarChar).Value = auditSource;
                            cmd.ExecuteNonQuery();
                        }
                    }

                    // there is heavy logic wrapping this, as for a long time patient demographic tracking was the only (write) type audit log.
                    if (auditDescription.Contains("Patient Demographics") && auditDescription.Contains("(write)") ||
                        auditDescription.Contains("New Patient -") && auditDescription.Contains("(write)"))
                    {
                        // Also runs for "New Patient -" writes. TrackDemographics writes the
                        // tracked fields inside a "track" element and reports whether it found
                        // any.
                        bool foundDemographics = false;
                        using (StringWriter swDs = new StringWriter())
                        {
                            XmlTextWriter xmlWriter = new XmlTextWriter(swDs);
                            try
                            {
                                xmlWriter.WriteStartElement("track");
                                foundDemographics = TrackDemographics.CreateTrackDemographics(ref xmlWriter, ds);
                                xmlWriter.WriteEndElement();
                            }
                            finally
                            {
                                xmlWriter.Close();
                            }
                            // From here on changes holds the track XML, and the alert message
                            // below receives that XML instead of the audit changes.
                            changes = swDs.ToString();
                        }

                        // The history row is written only when demographic fields were found, so
                        // an empty track element is never stored.
                        if (foundDemographics)
                        {
                            string sql = "INSERT INTO PatientDemographicsHistory (PatientDemographicsHistoryUid, PatientUid, Changes, LastModifiedByUid) " +
                                         "VALUES(@PatientDemographicsHistoryUid, @PatientUid, @Changes,@LastModifiedBy)";
                            using (SqlCommand cmd2 = new SqlCommand(sql, xact.Connection, xact))
                            {
                                // The history row reuses the audit id as its own key.
                                cmd2.Parameters.Add("@PatientDemographicsHistoryUid", SqlDbType.UniqueIdentifier).Value = uid;
                                cmd2.Parameters.Add("@PatientUid", SqlDbType.UniqueIdentifier).Value = (patient == Guid.Empty) ? System.DBNull.Value : (object)patient;
                                cmd2.Parameters.Add("@Changes", SqlDbType.Text).Value = (changes == string.Empty) ? System.DBNull.Value : (object)changes;
                                cmd2.Parameters.Add("@LastModifiedBy", SqlDbType.UniqueIdentifier).Value = (byUserUid == Guid.Empty) ? System.DBNull.Value : (object)byUserUid;
                                cmd2.ExecuteNonQuery();
                            }
                        }
                    }

                    // The alert rows use the same transaction, so a routing or message failure is
                    // caught below and rolls back the audit as well.
                    WriteAuditMessage(xact, auditType, byUserUid, machine, changes, auditDescription, patient);
                    return true;
                }
                catch (Exception e)
                {
                    // The log line includes the data source, the user and the changes XML, to
                    // identify the failed audit.
                    if (logger.IsErrorEnabled)
                        Logging.LogException(logger, String.Format("Exception in creating audit record from {0}, by User {1}, XML:{2}.", xactDataSource, byUserUid, changes), e);
                    return false;
                }
                finally
                {
                    // ds is disposed on success and on failure, so callers must not use the
                    // DataSet after this call.
                    if (ds != null)
                        ds.Dispose();
                }
            }
        }

        /// <summary>
        /// Overload for calls with no name change. It passes null names, so demographics tracking
        /// is skipped.
        /// </summary>
        public static void StoredProcedureAudit(string dbServer, string dbDatabase,
                                                ObjectContext objectContext,
                                                string storedProcedure,
                                                string tableName,
                                                Guid rowPrimaryUid,
                                                string changes,
                                                Guid userPRMUid,
                                                string workstation,
                                                string description)
        {
            StoredProcedureAudit(dbServer, dbDatabase, objectContext, storedProcedure, tableName, rowPrimaryUid, changes, userPRMUid, workstation, description, null, null);
        }
        /// <summary>
        /// Audits a stored procedure change as a "User" audit in the caller's object context. The
        /// rename rules only affect "security", so the type stays "User". For the Patient table the
        /// row id is also the patient, and a supplied original or new name triggers demographics
        /// tracking. Alert objects are created in the same context, which this method does not
        /// save.
        /// </summary>
        public static void StoredProcedureAudit(string dbServer, string dbDatabase,
                                                ObjectContext objectContext,
                                                string storedProcedure,
                                                string tableName,
                                                Guid rowPrimaryUid,
                                                string changes,
                                                Guid userPRMUid,
                                                string workstation,
                                                string description,
                                                string originalName,
                                                string newName)
        {


            AuditFactory factory = new AuditFactory(objectContext);
            Audit audit = factory.CreateObject();
            audit.Type = RenameAuditTypeKludge("User", description);
            audit.TableName = tableName;
            audit.RowPrimaryUid = rowPrimaryUid;
            audit.Workstation = workstation;
            audit.UserUid = userPRMUid;
            audit.Changes = changes;
            audit.Description = description;
            if (tableName == "Patient")
            {
                audit.PatientUid = rowPrimaryUid;
                if (string.IsNullOrEmpty(newName) == false || string.IsNullOrEmpty(originalName) == false)
                {
                    TrackDemographics.StoredProcedureDemographicsTracking(objectContext, rowPrimaryUid, newName, originalName, tableName);
                }
            }
            WriteAuditMessage(dbServer, dbDatabase, audit);
        }
        #region Get Audit Changes
        /// <summary>
        /// Start the Audit block.
        /// </summary>
        /// <param name="xmlWriter">XML writer to write data to</param>
        protected static void StartAudit(ref XmlTextWriter xmlWriter)
        {
            // Opens the root audit element that RemoveHL7RawMessage and PatientCareManagementFixup
            // expect. The caller must close it with WriteEndElement.
            xmlWriter.WriteStartElement("audit");
            // DateTime.ToString without a format uses the current culture, so the text of this
            // attribute depends on the culture.
            xmlWriter.WriteAttributeString("date", DateTime.UtcNow.ToString());
        }

        public static void WriteAuditServer(IDBContext dbContext, string workstation, string message, string auditType, Guid patientUid, string changes, Guid currentUid)
        {
            // Overload without a table. tableName null makes the table and row fields be skipped.
            WriteAuditServer(dbContext, workstation, message, auditType, patientUid, changes, currentUid, null, Guid.Empty);
        }

        public static void WriteAuditServer(IDBContext dbContext, string workstation, string message, string auditType, Guid patientUid, string changes, Guid currentUid, string tableName, Guid uid)
        {
            // Uses a dedicated "Audit" object context modified by NoAudit and saves it once at the
            // end, together with any alert objects created by WriteAuditMessage.
            using (ObjectContext oc = dbContext.GetObjectContext("Audit", true, null).NoAudit())
            {

                Audit audit = new AuditFactory(oc).CreateObject();
                audit.Description = message;
                audit.Type = RenameAuditTypeKludge(auditType, message);
                audit.Workstation = workstation;


                if (patientUid != Guid.Empty)
                {

                    audit.PatientUid = patientUid;

                }
                // Only an exact empty string is skipped. A null changes value is assigned as null.
                if (changes != string.Empty)
                {

                    audit.Changes = changes;

                }
                // Client requests send Guid.Empty, so the user is taken from the server's runtime
                // context here.
                if (currentUid == Guid.Empty)
                {
                    currentUid = ServerRuntimeContext.CurrentUser;
                }

                audit.UserUid = currentUid;

                // The table and row id are recorded only together. A row id without a table name
                // is dropped.
                if (string.IsNullOrEmpty(tableName) == false)
                {
                    audit.TableName = tableName;
                    audit.RowPrimaryUid = uid;
                }
                WriteAuditMessage(dbContext.Server, dbContext.Database, audit);
                oc.SaveChanges(true, 30);
            }
        }



        /// <summary>
        /// Returns true when a Patient row with this PersonUid is visible to the transaction.
        /// </summary>
        protected static bool IsPersonAPatient(Guid personId, SqlTransaction xact)
        {
            using (SqlCommand cmd = new SqlCommand("SELECT PersonUid FROM Patient WHERE PersonUid = @PersonUid", xact.Connection, xact))
            {
                cmd.Parameters.Add("@PersonUid", SqlDbType.UniqueIdentifier).Value = personId;
                object result = cmd.ExecuteScalar();
                // ExecuteScalar returns null when no row matches, and DBNull is also treated as
                // "not a patient".
                return (result == null || result == DBNull.Value) ? false : true;
            }
        }

        /// <summary>
        /// Finds the first patient id reachable from the DataSet through the replication rule
        /// config. A table's Patient element lists steps, and each step reads localColumn from the
        /// current row. A step without foreignTableName returns that id. Otherwise the row in
        /// foreignTable whose foreignColumn equals the id becomes the current row. Example: a step
        /// (X, T, Y), then a step (Z): row.X=g1 selects T's row with Y='g1', and its Z value g2 is
        /// returned.
        /// </summary>
        protected static Guid FindPatient(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                XmlElement config = (XmlElement)ReplicationRuleConfig.XmlDocument.SelectSingleNode(
                    String.Format("//tables/table[@name='{0}']/Patient", table.TableName)
                    );
                if (null != config)
                {
                    foreach (DataRow currentRow in table.Rows)
                    {
                        DataRow row = currentRow;
                        // Deleted and detached rows are skipped, so only current data determines
                        // the patient.
                        if (currentRow.RowState == DataRowState.Deleted || currentRow.RowState == DataRowState.Detached)
                            continue;

                        foreach (XmlElement childElement in config.ChildNodes)
                        {
                            string column = childElement.GetAttribute("localColumn");
                            Guid id = row.GetGuid(column);
                            // An empty id, a missing foreign table or no matching row ends the
                            // chain for this row, and the search moves to the next row.
                            if (id == Guid.Empty)
                                break;

                            string foreignTableName = childElement.GetAttribute("foreignTableName");
                            string foreignColumn = childElement.GetAttribute("foreignColumn");
                            if (String.IsNullOrEmpty(foreignTableName))
                                return id;

                            DataTable foreignTable = ds.Tables[foreignTableName];
                            if (null == foreignTable)
                                break;

                            // The id is formatted into a DataTable filter expression, so
                            // foreignColumn must be a valid column name in that table.
                            DataRow[] foreignRows = foreignTable.Select(String.Format("{0}='{1}'", foreignColumn, id.ToString()));
                            if (null == foreignRows)
                                break;

                            if (foreignRows.Length == 0)
                                break;

                            // Only the first matching foreign row is followed.
                            row = foreignRows[0];
                        }
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// True when the table has a SuperbillUid column, matched without regard to case.
        /// </summary>
        static bool isSuperbillUidTracking(DataTable dataTable)
        {
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                //a few tables used for superbill have a superbillId.  We need to make sure that superbillId is explicitly used the tracker table
                if (string.Equals(dataColumn.ColumnName, "superbilluid", StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first non-empty SuperbillUid from the non-deleted rows of any table that has
        /// that column. RelAuditSuperbill is skipped so the link table is not read as a source.
        /// Returns Guid.Empty if none is found.
        /// </summary>
        public static Guid FindSuperbill(DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                if (table.TableName != "RelAuditSuperbill")
                {
                    if (isSuperbillUidTracking(table))
                    {
                        foreach (DataRow currentRow in table.Rows)
                        {
                            DataRow row = currentRow;
                            if (currentRow.RowState == DataRowState.Deleted || currentRow.RowState == DataRowState.Detached)
                                continue;

                            Guid id = row.GetGuid("SuperbillUid");
                            if (id != Guid.Empty)
                                return id;

                        }
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Returns the name of the first table, or a single space when the DataSet has no tables.
        /// SaveAudit stores it as the superbill link's Source.
        /// </summary>
        protected static string FindSource(DataSet ds)
        {
            string tableName = " ";

            foreach (DataTable table in ds.Tables)
            {

                //single table
                tableName = table.TableName;
                break;
            }
            return tableName;
        }


        #endregion

        #region IServiceTask Members

        /// <summary>
        /// Service task entry point. It needs a DBContext among the contexts and throws without
        /// one. Parameters: 0 workstation, 1 message, 2 audit type, 3 patient, 4 changes, 5 user,
        /// and optionally 6 table name and 7 row id. WriteAuditWithChangesAndTable sends all eight.
        /// </summary>
        public virtual object Start(object[] parameters, IContext[] contexts)
        {
            DBContext dbContext = null;

            foreach (IContext context in contexts)
            {
                if (context is DBContext)
                {
                    dbContext = context as DBContext;
                    break;
                }
            }

            if (null == dbContext)
            {
                throw new ApplicationException("Audit async task called w/o a db context");
            }

            string workstation = (string)parameters[0];
            string message = (string)parameters[1];
            string auditType = (string)parameters[2];
            // Unboxing casts require these slots to hold Guid values. A null or a value of another
            // type throws.
            Guid patientUid = (Guid)parameters[3];
            string changes = (string)parameters[4];
            Guid currentUid = (Guid)parameters[5];
            string tableName = String.Empty;
            Guid uid = Guid.Empty;
            // When fewer than eight parameters are given, the table name stays empty, so
            // WriteAuditServer records no table or row.
            if (parameters.Length >= 8)
            {
                tableName = (string)parameters[6];
                uid = (Guid)parameters[7];
            }
            WriteAuditServer(dbContext, workstation, message, auditType, patientUid, changes, currentUid, tableName, uid);

            return null;
        }

        /// <summary>
        /// Cancellation is not supported. The setter discards the value and the getter always
        /// reports false.
        /// </summary>
        public virtual bool Cancel
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        /// <summary>
        /// The task always reports itself as complete, because Start finishes its work before it
        /// returns.
        /// </summary>
        public virtual string StatusMessage
        {
            get
            {
                return "Complete";
            }
        }

        public virtual int StatusPercentComplete
        {
            get
            {
                return 100;
            }
        }

        #endregion

        #region client generated server side Audit Entry
        /// <summary>
        /// Client-only shortcut with no patient, changes or table.
        /// </summary>
        public static void WriteAudit(string message, string auditType)
        {
            WriteAudit(message, auditType, Guid.Empty);
        }

        /// <summary>
        /// Passes an empty changes string, which WriteAuditServer treats as "no changes".
        /// </summary>
        public static void WriteAudit(string message, string auditType, Guid patientUid)
        {
            WriteAuditWithChangesAndTable(message, auditType, patientUid, string.Empty, null, Guid.Empty);
        }

        public static void WriteAuditWithChanges(string message, string auditType, Guid patientUid, string changes)
        {
            WriteAuditWithChangesAndTable(message, auditType, patientUid, changes, null, Guid.Empty);
        }

        /// <summary>
        /// Client entry point. It throws unless the AppDomain holds a ClientRuntimeContext, then
        /// hands the audit to the service task runner with the client's PRM database as its
        /// context.
        /// </summary>
        public static void WriteAuditWithChangesAndTable(string message, string auditType, Guid patientUid, string changes, string tableName, Guid uid)
        {

            ClientRuntimeContext clientCtx = System.AppDomain.CurrentDomain.GetData("RuntimeContext") as ClientRuntimeContext;

            if (null == clientCtx)
            {
                throw new ApplicationException("Write Audit may only be called from the PRM Client");
            }

            // The user slot is sent as Guid.Empty so the server fills it from its own current
            // user. MachineName records the client workstation.
            ServiceTaskManagerClient.RunAsyncTask(clientCtx, typeof(Auditing).AssemblyQualifiedName,
                new IContext[] { clientCtx.Server.PrmDatabase },
                new object[] { System.Environment.MachineName, message, auditType, patientUid, changes, Guid.Empty, tableName, uid });
        }
        #endregion

        #region Audit Message Logic
        /// <summary>
        /// Routing cache: "server/database" key, then audit event name matched against the audit
        /// Type, then recipients. A present name with an empty list means the event is configured
        /// without alerts. Reads and resets lock on this dictionary, and loads run inside that
        /// lock.
        /// </summary>
        private static Dictionary<string, Dictionary<string, List<user_or_group>>> alertMessageUserAndGroups = new Dictionary<string, Dictionary<string, List<user_or_group>>>();

        /// <summary>
        ///  the limitted number of messages that could be generated by the audit will be limited to only (security) - importantly not even a message sub type, just the Audit.TYpe to filter by
        /// </summary>
        private static string RenameAuditTypeKludge(string auditType, string auditDescription)
        {
            // Only "security" is refined, by case-insensitive tests on the description in this
            // order. Example: "Access to patient chart granted" becomes
            // "security-chart-emergency", and "Access to patient chart" without "granted" becomes
            // "security-chart-denied". Other types pass through unchanged, so the refined names
            // are what routing configurations must use.
            if (auditType == "security")
            {
                string lower = auditDescription.ToLower();
                if (lower.Contains("failed to validate"))
                {
                    return "security-validation";
                }
                else if (lower.Contains("access denied to"))
                {
                    return "security-denied";
                }
                else if (lower.Contains("access to patient") && lower.Contains("granted"))
                {
                    return "security-chart-emergency";
                }
                else if (lower.Contains("access to patient"))
                {
                    return "security-chart-denied";
                }
            }

            return auditType;
        }
        /// <summary>
        /// Clears routing for every database. Each key reloads on its next audit.
        /// </summary>
        public static void ResetAuditMessageRouting()
        {
            lock (alertMessageUserAndGroups)
            {
                alertMessageUserAndGroups.Clear();
            }
        }

        // the idea is to populate the client class dynamically, so that any changes to message routing are immediately applied to any following audit log events
        // vs the compiled time initialization we had originally crafted, which requires an upgrade to adjust routing rules.
        public object ResetAuditMessageRouting_Instance(IDBContext dbContext)
        {
            // The object context is opened and disposed around the reset, and the cache is cleared
            // for all databases, not only dbContext's. Returns null.
            using (dbContext.GetObjectContext("ContentSourceBase", true, null))
            {

                ResetAuditMessageRouting();

            }
            return null;
        }

        /// <summary>
        /// Must be called under the cache lock with dbKey absent, because Dictionary.Add throws on
        /// a key that already exists.
        /// </summary>
        protected static void LoadMessageRouting(string dbKey, ObjectContext objectContext)
        {
            alertMessageUserAndGroups.Add(dbKey, new Dictionary<string, List<user_or_group>>());

            AuditEventMessageRoutingGroupFactory factory = new AuditEventMessageRoutingGroupFactory(objectContext);
            IEntityObjectList<AuditEventMessageRoutingGroup> groups = factory.FindAllObjects();

            ListAuditEventConfigurationFactory ListAuditconfigFactory = new ListAuditEventConfigurationFactory(objectContext);
            IEntityObjectList<ListAuditEventConfiguration> conifgs = ListAuditconfigFactory.FindAllObjects();

            foreach (ListAuditEventConfiguration config in conifgs)
            {

                // When several configurations share a Name, only the first one read is used,
                // including its recipients.
                if (!alertMessageUserAndGroups[dbKey].ContainsKey(config.Name))
                {
                    alertMessageUserAndGroups[dbKey].Add(config.Name, new List<user_or_group>());

                    // Recipients are attached only when SendAlertMessage is set. Otherwise the
                    // name maps to an empty list.
                    if (config.SendAlertMessage)
                    {
                        foreach (AuditEventMessageRoutingGroup group in groups)
                        {
                            if (group.AuditEventConfigurationUid == config.AuditEventConfigurationUid)
                            {
                                alertMessageUserAndGroups[dbKey][config.Name].Add(new user_or_group(group.UserUid, group.UserGroupUid));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads routing for dbKey on first use. If loading fails, the partial entry is removed
        /// before rethrowing, so the next call retries rather than seeing incomplete routing.
        /// </summary>
        private static List<user_or_group> GetMessageUserAndGroup(string dbKey, string auditType, ObjectContext objectContext)
        {
            lock (alertMessageUserAndGroups)
            {

                if (!alertMessageUserAndGroups.ContainsKey(dbKey))
                {
                    try
                    {
                        LoadMessageRouting(dbKey, objectContext);
                    }
                    catch
                    {
                        alertMessageUserAndGroups.Remove(dbKey);
                        throw;
                    }
                }
                if (alertMessageUserAndGroups[dbKey].ContainsKey(auditType))
                {
                    // Returns the cached list itself, not a copy, so callers only read it.
                    return alertMessageUserAndGroups[dbKey][auditType];
                }
                else
                {
                    return new List<user_or_group>();
                }
            }
        }

        /// <summary>
        /// Issue:  the spring/neo layers build the save and update statements,  modifying a work around (for every insert to the body, then remove it)
        /// to this design is not a long term long hanging though, since it could be a very long wait to get support would be to support a SaveAndGetNewUid call
        /// with the restored UID logic, and to introduce a serializable ISOLATION for new/update uid hit counts..
        /// </summary>
        private static void WriteAuditMessage(string dbServer, string dbDatabase, Audit audit)
        {
            // Builds an alert for the audit in the audit's own context when routing lists
            // recipients for its type. It creates a Message, a MessageTask whose note is the
            // formatted body, and one MessageUser per recipient. The caller's save persists them
            // with the audit.
            if (audit == null)
            {
                return;
            }
            //1. using an auditEvent perspective ...sendMessageToUser or sendMessageToGroup
            List<user_or_group> user_or_groups = GetMessageUserAndGroup(dbServer + "/" + dbDatabase, audit.Type, audit.Context);
            if (user_or_groups.Count == 0)
            {
                return;
            }

            MessageFactory factory = new MessageFactory(audit.Context);
            Message message = factory.CreateObject();
            message.CreatedByUid = audit.UserUid;
            message.PersonUid = audit.PatientUid;
            message.MessageTypeUid = SystemGuid.TaskMessageType;
            message.MessageSubTypeUid = SystemGuid.SecurityAlertMessageSubType;
            message.MessageUrgencyUid = SystemGuid.RoutineMessageUrgency;
            message.LastModifiedByUid = audit.UserUid;

            MessageTaskFactory messageTaskFactory = new MessageTaskFactory(audit.Context);
            // The task is created for this message's id, which links the note to the message.
            MessageTask task = messageTaskFactory.CreateObject(message.MessageUid);
            task.Note = AuditMessageBody(audit.Type,
                                            audit.Description,
                                            audit.TableName,
                                            audit.RowPrimaryUid, //Guid auditRowPrimaryUid,
                                            audit.Changes, //string auditChanges,
                                            audit.Workstation); //string auditWorkstation

            task.LastModifiedByUid = audit.UserUid;

            MessageUserFactory userMessageFactory = new MessageUserFactory(audit.Context);
            foreach (user_or_group user_or_group in user_or_groups)
            {
                MessageUser user = userMessageFactory.CreateObject();
                user.MessageUid = message.MessageUid;
                user.UserUid = user_or_group.UserUid;
                user.UserGroupUid = user_or_group.UserGroupUid;
                user.LastModifiedByUid = audit.UserUid;
            }
        }

        /// <summary>
        /// SQL variant of the routing load, reading both tables inside the caller's transaction.
        /// Unlike the object-context loader, a repeated Name here merges recipients from every
        /// configuration with that name.
        /// </summary>
        internal static void LoadMessageRouting(string dbKey, SqlTransaction xact)
        {
            alertMessageUserAndGroups.Add(dbKey, new Dictionary<string, List<user_or_group>>());

            SqlDataReader reader;
            Dictionary<Guid, string> auditEvents = new Dictionary<Guid, string>();
            string SqlText = "SELECT * FROM ListAuditEventConfiguration";
            using (SqlCommand cmd2 = new SqlCommand(SqlText, xact.Connection, xact))
            {
                cmd2.CommandType = CommandType.Text;

                using (reader = cmd2.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = (string)reader["Name"];
                        if (!alertMessageUserAndGroups[dbKey].ContainsKey(name))
                        {
                            alertMessageUserAndGroups[dbKey].Add(name, new List<user_or_group>());
                        }

                        // Only configurations that send alerts are mapped from id to name, so
                        // routing rows of other configurations are ignored below.
                        bool SendAlertMessage = (bool)reader["SendAlertMessage"];
                        if (SendAlertMessage)
                        {
                            Guid AuditEventConfigurationUid = (Guid)reader["AuditEventConfigurationUid"];
                            auditEvents.Add(AuditEventConfigurationUid, name);
                        }
                    }
                    reader.Close();
                }
            }

            SqlText = "SELECT * FROM AuditEventMessageRoutingGroup";
            using (SqlCommand cmd = new SqlCommand(SqlText, xact.Connection, xact))
            {
                cmd.CommandType = CommandType.Text;

                using (reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Guid AuditEventConfigurationUid = (Guid)reader["AuditEventConfigurationUid"];
                        if (auditEvents.ContainsKey(AuditEventConfigurationUid))
                        {
                            string name = auditEvents[AuditEventConfigurationUid];
                            // NULL user or group ids become Guid.Empty and are written back as
                            // NULL when the alert rows are inserted.
                            Guid userUid = reader["UserUid"] == DBNull.Value ? Guid.Empty : (Guid)reader["UserUid"];
                            Guid groupUid = reader["userGroupUid"] == DBNull.Value ? Guid.Empty : (Guid)reader["userGroupUid"];
                            alertMessageUserAndGroups[dbKey][name].Add(new user_or_group(userUid, groupUid));
                        }
                    }
                    reader.Close();

                }
            }
        }

        /// <summary>
        /// Same contract as the object-context overload, but a first load reads through the
        /// transaction. Both overloads fill the same cache.
        /// </summary>
        private static List<user_or_group> GetMessageUserAndGroup(string dbKey, string auditType, SqlTransaction xact)
        {
            lock (alertMessageUserAndGroups)
            {

                if (!alertMessageUserAndGroups.ContainsKey(dbKey))
                {
                    try
                    {
                        LoadMessageRouting(dbKey, xact);
                    }
                    catch
                    {
                        alertMessageUserAndGroups.Remove(dbKey);
                        throw;
                    }
                }
                if (alertMessageUserAndGroups[dbKey].ContainsKey(auditType))
                {
                    return alertMessageUserAndGroups[dbKey][auditType];
                }
                else
                {
                    return new List<user_or_group>();
                }
            }
        }

        /// <summary>
        /// Issue:  the spring/neo layers build the save and update statements,  modifying a work around (for every insert to the body, then remove it)
        /// to this design is not a long term long hanging though, since it could be a very long wait to get support would be to support a SaveAndGetNewUid call
        /// with the restored UID logic, and to introduce a serializable ISOLATION for new/update uid hit counts..
        /// </summary>
        private static void WriteAuditMessage(SqlTransaction xact, string auditType, Guid byUserUid, string auditWorkstation, string auditChanges, string auditDescription, Guid patientUid)
        {
            //1. using an auditEvent perspective ...sendMessageToUser or sendMessageToGroup
            List<user_or_group> user_or_groups = GetMessageUserAndGroup(xact.Connection.DataSource + "/" + xact.Connection.Database, auditType, xact);
            if (user_or_groups.Count == 0)
            {
                return;
            }

            string body = AuditMessageBody(auditType, auditDescription, null, Guid.Empty, auditChanges, auditWorkstation);

            // A new id is generated here because the message rows are inserted directly and do not
            // come from a factory.
            Guid newMessageUid = Guid.NewGuid();
            string SqlText = "INSERT INTO Message (MessageUid, CreatedByUid, PersonUid, MessageTypeUid, MessageSubTypeUid, MessageUrgencyUid, Header, LastModifiedByUid)" +
                                            "VALUES(@MessageUid, @CreatedByUid, @PersonUid, @MessageTypeUid, @MessageSubTypeUid, @MessageUrgencyUid, @Header, @LastModifiedByUid)";

            using (SqlCommand cmd = new SqlCommand(SqlText, xact.Connection, xact))
            {
                cmd.Parameters.Add("@MessageUid", SqlDbType.UniqueIdentifier).Value = newMessageUid;
                cmd.Parameters.Add("@CreatedByUid", SqlDbType.UniqueIdentifier).Value = byUserUid == Guid.Empty ? System.DBNull.Value : (object)byUserUid;
                cmd.Parameters.Add("@PersonUid", SqlDbType.UniqueIdentifier).Value = patientUid == Guid.Empty ? System.DBNull.Value : (object)patientUid;
                cmd.Parameters.Add("@MessageTypeUid", SqlDbType.UniqueIdentifier).Value = SystemGuid.TaskMessageType;
                cmd.Parameters.Add("@MessageSubTypeUid", SqlDbType.UniqueIdentifier).Value = SystemGuid.SecurityAlertMessageSubType;
                cmd.Parameters.Add("@MessageUrgencyUid", SqlDbType.UniqueIdentifier).Value = SystemGuid.RoutineMessageUrgency;
                cmd.Parameters.Add("@Header", SqlDbType.Text).Value = body;
                cmd.Parameters.Add("@LastModifiedByUid", SqlDbType.UniqueIdentifier).Value = byUserUid == Guid.Empty ? System.DBNull.Value : (object)byUserUid;
                cmd.ExecuteNonQuery();
            }

            SqlText = "INSERT INTO MessageTask (MessageUid, Note, LastModifiedByUid) VALUES(@MessageUid, @Note, @LastModifiedByUid)";
            using (SqlCommand cmd = new SqlCommand(SqlText, xact.Connection, xact))
            {
                cmd.Parameters.Add("@MessageUid", SqlDbType.UniqueIdentifier).Value = newMessageUid;
                cmd.Parameters.Add("@Note", SqlDbType.Text).Value = body;
                cmd.Parameters.Add("@LastModifiedByUid", SqlDbType.UniqueIdentifier).Value = byUserUid == Guid.Empty ? System.DBNull.Value : (object)byUserUid;
                cmd.ExecuteNonQuery();
            }

            foreach (user_or_group user_or_group in user_or_groups)
            {
                SqlText = "INSERT INTO MessageUser (MessageUid, UserUid, UserGroupUid, LastModifiedByUid) VALUES(@MessageUid, @UserUid, @UserGroupUid, @LastModifiedByUid)";
                using (SqlCommand cmd = new SqlCommand(SqlText, xact.Connection, xact))
                {
                    cmd.Parameters.Add("@MessageUid", SqlDbType.UniqueIdentifier).Value = newMessageUid;
                    cmd.Parameters.Add("@UserUid", SqlDbType.UniqueIdentifier).Value = user_or_group.UserUid == Guid.Empty ? System.DBNull.Value : (object)user_or_group.UserUid;
                    cmd.Parameters.Add("@UserGroupUid", SqlDbType.UniqueIdentifier).Value = user_or_group.UserGroupUid == Guid.Empty ? System.DBNull.Value : (object)user_or_group.UserGroupUid;
                    cmd.Parameters.Add("@LastModifiedByUid", SqlDbType.UniqueIdentifier).Value = byUserUid == Guid.Empty ? System.DBNull.Value : (object)byUserUid;
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// Formats the alert text as "type: description", then optional lines for table, primary
        /// key and changes, always ending with the workstation. Example: "security-denied", "Access
        /// denied to X", no table, empty row id, no changes, "WS1" gives "security-denied: Access
        /// denied to X\nworkstation: WS1".
        /// </summary>
        private static string AuditMessageBody(string auditType, string auditDescription, string auditTableName, Guid auditRowPrimaryUid, string auditChanges, string auditWorkstation)
        {
            StringBuilder body = new StringBuilder();
            body.Append(auditType);
            body.Append(": ");
            if (!string.IsNullOrEmpty(auditDescription))
            {
                body.Append(auditDescription);
                body.Append("\n");
            }
            if (!string.IsNullOrEmpty(auditTableName))
            {
                body.Append("Table: "); body.Append(auditTableName);
                body.Append("\n");
            }
            if (auditRowPrimaryUid != Guid.Empty)
            {
                body.Append("primary key: "); body.Append(auditRowPrimaryUid.ToString());
                body.Append("\n");
            }
            if (!string.IsNullOrEmpty(auditChanges))
            {
                body.Append(auditChanges);
                body.Append("\n");
            }
            body.Append("workstation: "); body.Append(auditWorkstation);

            return body.ToString();
        }


        #endregion
    }
}
