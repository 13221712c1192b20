/*
 * Exercises the master side of replication through ReplicationUtilities and ReplicationMigration,
 * using the ListMessageUrgency table. Row builds one uploaded change in the column layout that the
 * replication config gives for that table. The tests wrap such rows in CacheTableValues, call
 * SaveChanges or PopulateExternalIDs, and then read the table through a new ObjectContext to see
 * what was stored. The external-id test changes the shared ReplicationRuleConfig, so it deletes
 * its rule and reloads the config at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Replication;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class ReplicationTests
    {
        /// <summary>
        /// One database context is shared by every test in the class and is passed to each
        /// replication call.
        /// </summary>
        static readonly DBContext Database = new DBContext("127.0.0.1", "cyviRix");

        /// <summary>
        /// Builds one change for a ListMessageUrgency row. The array is sized to the table's column
        /// count, and only the uid, Name and DisplayOrder slots are filled, at their configured
        /// ordinals; every other column stays null. DisplayOrder is always 3 here.
        /// </summary>
        static ClientCacheManager.ChangeValues Row(ChangeValueOperations operation, Guid uid, string name)
        {
            var values = new object[ReplicationConfigUtil.ColumnsLength("ListMessageUrgency")];
            values[ReplicationConfigUtil.GetPropertyOrdinal("ListMessageUrgency", "MessageUrgencyUid")] = uid;
            values[ReplicationConfigUtil.GetPropertyOrdinal("ListMessageUrgency", "Name")] = name;
            values[ReplicationConfigUtil.GetPropertyOrdinal("ListMessageUrgency", "DisplayOrder")] = 3;
            return new ClientCacheManager.ChangeValues(operation, values, string.Empty, 7);
        }

        // The master's side of an upload: the cache's changed rows are committed through the data model (a changed row
        // updated, a new one inserted), and the delete item the retriever wrote removes its row and reports its queue item.
        [Fact]
        public void UploadedChangesAreCommittedAndDeletesApplied()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListMessageUrgency changed = new ListMessageUrgencyFactory(context).CreateObject();
                changed.Name = "Routine";
                ListMessageUrgency deleted = new ListMessageUrgencyFactory(context).CreateObject();
                deleted.Name = "Obsolete";
                context.SaveChanges();
                Guid added = Guid.NewGuid(), queueItem = Guid.NewGuid();

                var table = new ClientCacheManager.CacheTableValues("ListMessageUrgency", false, true, false);
                table.Values.Add(Row(ChangeValueOperations.Update, changed.MessageUrgencyUid, "Urgent"));
                table.Values.Add(Row(ChangeValueOperations.Insert, added, "Stat"));
                // The delete item names the table, the key column, the key value and a replication
                // queue uid. That queue uid is what SaveChanges must report back in deletedItems.
                string deleteXml = string.Format("<root>\r\n\t<DeleteItem>\r\n\t\t<object>\r\n\t\t\t<table name=\"ListMessageUrgency\" column=\"MessageUrgencyUid\" value=\"{0}\" LastSyncReceivedAnchor=\"7\" ReplicationQueueUid=\"{1}\" />\r\n\t\t</object>\r\n\t</DeleteItem>\r\n</root>",
                    deleted.MessageUrgencyUid, queueItem);

                bool tryAgain;
                Exception exception;
                string failedToCommitXML;
                List<Guid> deletedItems;
                List<string> committedTables;
                bool worked;
                using (var utilities = new ReplicationUtilities())
                {
                    // The out parameters report whether to retry, any exception, the rows that
                    // failed to commit as XML, the queue uids of the deletes applied, and the
                    // tables committed.
                    worked = utilities.SaveChanges(Database, "CACHE-1", Guid.NewGuid(), true, "ListMessageUrgency", Guid.Empty, true, -1, "MASTER", null,
                        new List<ICacheTableValues> { table }, deleteXml, string.Empty, false, null, string.Empty,
                        out tryAgain, out exception, out failedToCommitXML, out deletedItems, out committedTables);
                }

                // Any exception is shown as the assertion message.
                Assert.True(worked, exception?.ToString());
                Assert.False(tryAgain);
                Assert.Equal(new[] { "ListMessageUrgency" }, committedTables);
                // Only the delete item's queue uid is reported, not the uid of the row it removed.
                Assert.Equal(new[] { queueItem }, deletedItems);
                var after = new ObjectContext();
                var factory = new ListMessageUrgencyFactory(after);
                Assert.Equal("Urgent", factory.FindObject(changed.MessageUrgencyUid).Name);
                Assert.Equal("Stat", factory.FindObject(added).Name);
                // The row named in the delete XML no longer exists.
                Assert.Null(factory.FindObject(deleted.MessageUrgencyUid));
            }
        }

        // An upload whose changes hold a row deleted on the cache: the changed row is committed, the deleted one is not
        // written to the master as a current row.
        [Fact]
        public void UploadedDeletedRowIsNotCommittedAsCurrentData()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListMessageUrgency changed = new ListMessageUrgencyFactory(context).CreateObject();
                changed.Name = "Routine";
                context.SaveChanges();
                Guid deleted = Guid.NewGuid();

                var table = new ClientCacheManager.CacheTableValues("ListMessageUrgency", false, true, false);
                table.Values.Add(Row(ChangeValueOperations.Update, changed.MessageUrgencyUid, "Urgent"));
                // This Delete change is for a uid the master never held, and after the save no row
                // with that uid exists.
                table.Values.Add(Row(ChangeValueOperations.Delete, deleted, "Obsolete"));

                bool tryAgain;
                Exception exception;
                string failedToCommitXML;
                List<Guid> deletedItems;
                List<string> committedTables;
                bool worked;
                using (var utilities = new ReplicationUtilities())
                {
                    worked = utilities.SaveChanges(Database, "CACHE-1", Guid.NewGuid(), true, "ListMessageUrgency", Guid.Empty, true, -1, "MASTER", null,
                        new List<ICacheTableValues> { table }, string.Empty, string.Empty, false, null, string.Empty,
                        out tryAgain, out exception, out failedToCommitXML, out deletedItems, out committedTables);
                }

                Assert.True(worked, exception?.ToString());
                var factory = new ListMessageUrgencyFactory(new ObjectContext());
                // The Update change in the same upload is still committed.
                Assert.Equal("Urgent", factory.FindObject(changed.MessageUrgencyUid).Name);
                Assert.Null(factory.FindObject(deleted));
            }
        }

        // A table whose rule says EnsureExternalID gets, on the master, the next external id for each uploaded row that has
        // none (one above the highest it holds), and the master answers which ids it gave.
        [Fact]
        public void UploadedRowsWithoutExternalIdGetTheNextOne()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ReplicationSettings rules = new ReplicationSettingsFactory(context).CreateObject();
                // The rule setting is found under ReplicationRuleConfig.SettingName, and its XML
                // makes DisplayOrder the external-id column for this table.
                rules.Name = ReplicationRuleConfig.SettingName;
                rules.XMLValue = "<tables><table name=\"ListMessageUrgency\" EnsureExternalID=\"DisplayOrder\" /></tables>";
                // An existing row holds 41, the highest DisplayOrder, so the next id given is 42.
                new ListMessageUrgencyFactory(context).CreateObject().DisplayOrder = 41;
                context.SaveChanges();
                // The rules are reloaded only after the setting has been saved, so the new rule is
                // in force for PopulateExternalIDs.
                ReplicationRuleConfig.LoadReplicationConfig(Database, true);
                Guid added = Guid.NewGuid();
                var row = Row(ChangeValueOperations.Insert, added, "Stat");
                // The uploaded row's DisplayOrder is cleared, so the row has no external id and
                // must be given one.
                row.Values[ReplicationConfigUtil.GetPropertyOrdinal("ListMessageUrgency", "DisplayOrder")] = null;
                var table = new ClientCacheManager.CacheTableValues("ListMessageUrgency", false, true, false);
                table.Values.Add(row);
                var rows = new List<ICacheTableValues> { table };
                string externalIdXML;

                using (var utilities = new ReplicationUtilities())
                {
                    // rows is passed by ref, but the row object inside it is the one checked
                    // afterwards, so the id is written into that row.
                    Assert.True(utilities.PopulateExternalIDs(Database, "CACHE-1", ref rows, out externalIdXML));
                }

                Assert.Equal(42, row.Values[ReplicationConfigUtil.GetPropertyOrdinal("ListMessageUrgency", "DisplayOrder")]);
                // The returned XML pairs the row's primary key with the external id it was given.
                Assert.Contains("primaryKeyValue=\"" + added + "\"", externalIdXML);
                Assert.Contains("externalIdValue=\"42\"", externalIdXML);
                // The rule is deleted and the config reloaded so that later tests in the
                // collection do not run under it.
                rules.Delete();
                context.SaveChanges();
                ReplicationRuleConfig.LoadReplicationConfig(Database, true);
            }
        }

        // Switching on SQL Server change tracking (what the scheduler's start-up asks for on a cache database) reaches the
        // store, which refuses the statement by name.
        [Fact]
        public void ChangeTrackingNeedsSqlServer()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                // Enabling change tracking for the Message table fails with NotSupportedException,
                // and the exception message must name the CHANGE_TRACKING statement.
                var refused = Assert.Throws<NotSupportedException>(() => ReplicationMigration.EnableSqlChangeTracking(Database, true, false, new List<string> { "Message" }, null));
                Assert.Contains("CHANGE_TRACKING", refused.Message);
            }
        }
    }
}
