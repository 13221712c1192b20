/*
 * Merges one database record into another of the same entity: rows that refer to the original key
 * are pointed at the new key, some tables get extra cleanup, and the original row is deleted.
 * MergeItem sets the replication flag, starts the audit XML and a debug tree, then calls
 * MergeTable, which walks the entity map's relations recursively and queues SQL as
 * DataStoreCommands on one ObjectContext. The audit call and a replication-queue entry use the
 * same context, and SaveChanges then sends the queued commands. The emaps and originalUids lists
 * and the audit document are instance state that keeps growing across recursive calls and across
 * repeated MergeItem calls on the same instance.
 */
#pragma warning disable 1591

namespace FrameworkBO.Util.ImportExport
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Security;
	using System.Xml;
	using System.Xml.Linq;
	using cyviRix.FrameworkBO.Util.ImportExport;
	using Neo.Core;
	using Neo.Core.Qualifiers;
	using Neo.Core.Util;
	using Neo.Database;
	using Neo.Framework;
	using Framework.Activation;
	using ApplicationServer.Interfaces;
	using cyviRix.Prm.BusinessObject;
	using System;
	using System.Diagnostics;
	using System.Text;

	/// <summary>Merges two database records into one</summary>
	public class Merge : IMerge
	{
		/// <summary>
		/// Timeout value passed to both GetObjects and SaveChanges.
		/// </summary>
		private const int timeOut = 1200;

		protected NeoTracing trace = new NeoTracing("Merge");
		/// <summary>
		/// Records, per entity map, the primary keys already merged, so a relation that loops back
		/// to a merged row is not processed twice; it is never cleared, so it spans every MergeItem
		/// call on this instance.
		/// </summary>
		protected List<EntityMapHandled> emaps;
		/// <summary>
		/// Audit XML whose root gains one element per MergeItem call; its OuterXml is passed to the
		/// audit stored procedure.
		/// </summary>
		protected XmlDocument audit;
		/// <summary>
		/// Debug tree of the relation walk; MergeItem replaces its content and adds it to the
		/// exception message on failure.
		/// </summary>
		protected XDocument debug;
		/// <summary>
		/// Keys already handled by Patient, so a person reached through several relations has its
		/// fields copied and its extra commands queued once.
		/// </summary>
		protected List<Guid> originalUids = new List<Guid>();
		/// <summary>
		/// Set by Init; when true, the change-tracking helpers wrap statements in a
		/// CHANGE_TRACKING_CONTEXT block and add the originator parameter.
		/// </summary>
		protected bool _onCacheMachine;
		/// <summary>
		/// Sent as ASCII bytes in the parameter named by the next constant.
		/// </summary>
		protected const string _changeTrackingContext = "Replication::DownloadJob111111";
		protected const string _changeTrackingContextParameter = "@originator_id";
		protected System.Guid _cacheMachineUidToExclude;

		/// <summary>Default constructor
		/// </summary>
		public Merge()
		{
			this.emaps = new List<EntityMapHandled>();

			this.audit = new XmlDocument();
			this.audit.LoadXml("<audit />");

			this.debug = new XDocument();

			_onCacheMachine = false;
			this._cacheMachineUidToExclude = Guid.Empty;
		}

		/// <summary>Merges the original database id to the new id
		/// </summary>
		public bool MergeItem(
			cyviRix.Framework.Interfaces.IDBContext dbContext,
			string businessObject,
			Guid originalUid,
			string originalName,
			Guid newUid,
			string newName,
			Guid userUid,
			string machineName,
			Guid cacheMachineUidToExclude)
		{
			try
			{
				// Must run first: the change-tracking helpers used while queueing commands read
				// the _onCacheMachine flag set here.
				this.Init(dbContext, cacheMachineUidToExclude);

				if (this.trace.IsTraceInformationEnabled)
				{
					this.trace.TraceInformation("Merge {0} {1} => {2}", businessObject, originalUid, newUid);
				}

				// Names are remapped before the entity map lookup, so a "Patient" merge uses the
				// Person map and reaches the Person case in MergeTable.
				if (businessObject == "Patient")
				{
					businessObject = "Person";
				}

				if (businessObject == "MedicalServicesProvider")
				{
					businessObject = "Corporation";
				}

				IEntityMap emap = ObjectContext.EntityMapFactory.GetMap(businessObject);

				// Builds audit/@date > businessObject > modified[@primaryKey=new] > key
				// column[@old,@new]; MergeTable later appends table and row elements under
				// modified.
				this.audit.DocumentElement.SetAttribute("date", DateTime.UtcNow.ToString());
				XmlElement auditRoot = this.audit.CreateElement(businessObject);
				this.audit.DocumentElement.AppendChild(auditRoot);
				XmlElement auditModified = this.audit.CreateElement("modified");
				auditRoot.AppendChild(auditModified);
				auditModified.SetAttribute("primaryKey", newUid.ToString());
				// Only the first primary key column is recorded, matching the single Guid key used
				// throughout.
				XmlElement auditColumn = this.audit.CreateElement(emap.PrimaryKeyColumns[0]);
				auditModified.AppendChild(auditColumn);
				auditColumn.SetAttribute("old", originalUid.ToString());
				auditColumn.SetAttribute("new", newUid.ToString());

				XElement debugElement = null;
				if (debugElement == null)
				{
					debugElement = new XElement("Merge");
					// ReplaceNodes discards any earlier debug content, so a failure message shows
					// only the current merge.
					this.debug.ReplaceNodes(debugElement);
					debugElement.SetAttributeValue("TableName", emap.TableName);
					debugElement.SetAttributeValue("OriginalUid", originalUid.ToString());
					debugElement.SetAttributeValue("Original", originalName);
					debugElement.SetAttributeValue("NewUid", newUid.ToString());
					debugElement.SetAttributeValue("New", newName);
				}

				// MergeTable only queues commands on this context; they are sent by SaveChanges
				// below, after the audit call and the replication entry are added.
				using (ObjectContext objectContext = dbContext.GetObjectContext("MergeItem"))
				{
					this.MergeTable(objectContext, auditModified, emap, originalUid, newUid, debugElement);
					string auditMessage = string.Format(
						"Merged '{0}' into '{1}' in table '{2}'",
						originalName,
						newName,
						businessObject);
					cyviRix.Framework.Audit.Auditing.StoredProcedureAudit(dbContext.Server,
						dbContext.Database,
						objectContext,
						"MergeData",
						businessObject,
						newUid,
						audit.OuterXml,
						userUid,
						machineName,
						auditMessage,
						originalName,
						newName);

					this.AddMergeItemToReplicationQueue(objectContext, businessObject, originalUid, originalName, newUid, newName, userUid, machineName);

					objectContext.SaveChanges(true, timeOut);

				}

				return true;
			}
			catch (Exception e)
			{
				// The debug XML is appended so the message shows how far the relation walk got and
				// which UPDATE and DELETE statements were built.
				throw new ApplicationException(
					"Failed to merge " + businessObject + " for item " + originalUid.ToString() + " => " + newUid.ToString()
					+ " because of " + e.Message
					+ Environment.NewLine + this.debug.ToString(),
					e);
			}
		}

		/// <summary>Merges the original database id to the new id
		/// </summary>
		protected bool MergeTable(ObjectContext objectContext, XmlElement root, IEntityMap emap, Guid originalUid, Guid newUid, XElement debugElement)
		{
			// Check to see if this entity map has been handled
			EntityMapHandled emh = this.GetEntityMapHandled(emap);
			// A key already recorded for this map returns false with nothing queued, which ends
			// cycles when a relation leads back to a row being merged.
			if (emh != null && emh.HasPrimaryKey(originalUid))
			{
				return false;
			}
			if (emh == null)
			{
				emh = new EntityMapHandled(emap);
				this.emaps.Add(emh);
			}
			// The key is recorded before any recursion so that nested calls already see it.
			emh.AddKey(originalUid);

			// Becomes true only when a one-to-many relation found rows to repoint.
			bool needSave = false;

			if (this.trace.IsTraceInformationEnabled)
			{
				this.trace.TraceInformation("  Updating Table {0}", emap.TableName);
			}

			// Table-specific commands are queued before the generic relation updates and the
			// delete below.
			switch (emap.TableName)
			{
				case "Patient":
				case "Person":
					this.Patient(objectContext, root, originalUid, newUid, debugElement);
					break;

				case "Provider":
					this.Provider(objectContext, originalUid, newUid);
					break;

				case "UserPRM":
					this.User(objectContext, originalUid, newUid);
					break;

				case "ListCreditType":
					this.ListCreditType(objectContext, originalUid, newUid);
					break;

				case "ListPhoneType":
					this.ListPhoneType(objectContext, originalUid, newUid, debugElement);
					break;
			}

			// For each relation the other side is found, whichever side emap is on, and a debug
			// element describes it.
			foreach (string relation in emap.Relations)
			{
				RelationInfo relinfo = emap.GetRelationInfo(relation);

				XElement relationship = new XElement(relation);
				relationship.SetAttributeValue("Parent", relinfo.ParentEntity.TableName + "." + relinfo.ParentKey);
				relationship.SetAttributeValue("Child", relinfo.ChildEntity.TableName + "." + relinfo.ChildKey);
				relationship.SetAttributeValue("DeleteRule", relinfo.DeleteRule.ToString());
				debugElement.Add(relationship);

				// Relations with any delete rule other than None are skipped, so their rows are
				// not repointed.
				if (relinfo.DeleteRule != System.Data.Rule.None)
				{
					if (this.trace.IsTraceInformationEnabled)
					{
						this.trace.TraceInformation("  Relationship {0} had Delete Rule of {1} and was skipped", relation, relinfo.DeleteRule);
					}

					continue;
				}

				// If emap is the child of a relation Parent.Id -> Child.ParentId, foreignMap is
				// Parent, foreignKey is Id and emapKey is ParentId; if emap is the parent, the
				// roles swap.
				IEntityMap foreignMap = emap == relinfo.ChildEntity ? relinfo.ParentEntity : relinfo.ChildEntity;
				string foreignKey = emap == relinfo.ChildEntity ? relinfo.ParentKey : relinfo.ChildKey;
				string emapKey = emap == relinfo.ChildEntity ? relinfo.ChildKey : relinfo.ParentKey;

				relationship.SetAttributeValue("Foreign", foreignMap.TableName + "." + foreignKey);

				// Views and UDF views are skipped, with no query or update made on them.
				if (foreignMap.IsView || foreignMap.IsUDFView)
				{
					relationship.SetAttributeValue("Skipped", "True");
					continue;
				}

				// Both keys are primary keys, so the foreign row shares its key value with this
				// row and is handled as the same record split across tables.
				if (emap.PrimaryKeyColumns[0] == emapKey
					&& foreignMap.PrimaryKeyColumns[0] == foreignKey)
				{
					relationship.SetAttributeValue("OneToOne", "True");

					if (this.trace.IsTraceInformationEnabled)
					{
						this.trace.TraceInformation("    Relationship {0} {1}({2}) is primary key of foreign table, so merging it", relation, foreignMap.TableName, foreignKey);
					}

					// Person rows are followed only from the Patient map; from any other table the
					// Person side is left untouched.
					if (!(foreignMap.TableName == "Person" && emap.TableName != "Patient"))
					{
						IEntityObject oldEO = objectContext.GetObjectFromTable(foreignMap.TableName, originalUid, null, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);
						IEntityObject newEO = objectContext.GetObjectFromTable(foreignMap.TableName, newUid, null, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);
						if (oldEO != null)
						{
							// With no foreign row at newUid, the old row's key is renamed to
							// newUid; with both present nothing is renamed. Either way the
							// recursive call follows that table's relations and queues its own
							// delete of originalUid.
							if (newEO == null)
							{
								string entityCommand = string.Format("SET CONTEXT_INFO 32 UPDATE [{0}] SET [{1}] = @newUid WHERE [{1}] = @oldUid", foreignMap.TableName, foreignKey);
								DataStoreCommand dscEntity = new DataStoreCommand(entityCommand);
								dscEntity.AddParameter("oldUid", originalUid);
								dscEntity.AddParameter("newUid", newUid);
								objectContext.DataStoreCommands.Add(dscEntity);
								relationship.SetAttributeValue("Update", entityCommand);
							}
							MergeTable(objectContext, root, foreignMap, originalUid, newUid, relationship);
						}
					}
				}
				else
				{
					// Otherwise all foreign rows whose foreignKey equals originalUid are loaded.
					FetchSpecification fs = new FetchSpecification(foreignMap);
					fs.Qualifier = Qualifier.Format(foreignKey + "={0}", originalUid);

					IList details = objectContext.GetObjects(fs, timeOut);

					relationship.SetAttributeValue("Rows", details.Count.ToString());

					if (details.Count == 0)
					{
						if (this.trace.IsTraceInformationEnabled)
						{
							this.trace.TraceInformation("  Relationship {0} has no rows to update", relation);
						}
					}
					else
					{
						// Adds a table element under modified, with one row element per affected
						// row holding its primary key value.
						XmlElement subRoot = this.audit.CreateElement("table");
						subRoot.SetAttribute("name", foreignMap.TableName);
						subRoot.SetAttribute("column", foreignKey);
						root.AppendChild(subRoot);

						foreach (IEntityObject eo in details)
						{
							XmlElement subRow = this.audit.CreateElement("row");
							subRow.SetAttribute(foreignMap.PrimaryKeyColumns[0], eo.PrimaryKeyValues[0].ToString());
							subRoot.AppendChild(subRow);

							// For each unique index that contains foreignKey, checks whether
							// moving the row to newUid would duplicate another row: the query uses
							// the row's own values for the other columns and newUid for
							// foreignKey.
							foreach (string index in foreignMap.UniqueIndexes)
							{
								string[] columns = foreignMap.GetUniqueIndexColumns(index);

								if (IsInColumn(foreignKey, columns))
								{
									// This eo is in a unique index, so check the proposed newUid does not collide
									FetchSpecification dupFs = new FetchSpecification(foreignMap);
									dupFs.FetchLimit = 1;

									DynamicQualifier dq = new DynamicQualifier();
									foreach (string c in columns)
									{
										if (c != foreignKey)
										{
											dq.AppendCondition(c, ((IGeneralObject)eo).GetProperty(c));
										}
										else
										{
											dq.AppendCondition(c, newUid);
										}
									}

									dupFs.Qualifier = dq.Qualifer;

									XElement dupEl = new XElement("exists");
									relationship.Add(dupEl);
									IEntityObject dupEO = objectContext.GetObject(dupFs, GetObjectsRules.Transactional | GetObjectsRules.NoCache);
									// Example: index (OwnerUid, TypeUid) with row (O, T) looks for
									// (N, T); if found, the row is first merged into that existing
									// row so the later UPDATE cannot break the index.
									if (dupEO != null)
									{
										dupEl.SetAttributeValue("Found", "True");
										dupEl.SetAttributeValue("Uid", dupEO.GetPrimaryKeyValue<string>());

										// Handle a possible duplicate child
										this.MergeTable(objectContext, root, foreignMap, eo.GetPrimaryKeyValue<Guid>(), dupEO.GetPrimaryKeyValue<Guid>(), dupEl);
									}
									else
									{
										dupEl.SetAttributeValue("Found", "False");
									}
								}
							}
						}

						DataStoreCommand oneToMany = null;
						// When foreignKey is not the foreign primary key, one UPDATE repoints
						// every matching row; otherwise the key is the foreign primary key and the
						// foreign rows are merged recursively.
						if (foreignMap.PrimaryKeyColumns[0] != foreignKey)
						{
							string childCommand = string.Format("SET CONTEXT_INFO 32 UPDATE [{0}] SET [{1}] = @newUid WHERE [{1}] = @oldUid", foreignMap.TableName, foreignKey);
							oneToMany = new DataStoreCommand(childCommand);
							oneToMany.AddParameter("oldUid", originalUid);
							oneToMany.AddParameter("newUid", newUid);
							relationship.SetAttributeValue("Update", childCommand);
						}
						else
						{
							this.MergeTable(objectContext, root, foreignMap, originalUid, newUid, relationship);
						}

						if (oneToMany != null)
						{
							objectContext.DataStoreCommands.Add(oneToMany);
						}

						// Set whenever rows were found, whether they were updated or merged.
						needSave = true;

						if (this.trace.IsTraceInformationEnabled)
						{
							this.trace.TraceInformation("    Relationship {0} {1}({2}) was updated from {3} to {4} using {5}", relation, foreignMap.TableName, foreignKey, originalUid, newUid, (string)relationship.Attribute("Update"));
						}
					}
				}
			}

			// We are at the point where all related items have been handled, now delete the item
			DataStoreCommand dsc = this.BuildDeleteCommand(emap, originalUid, debugElement);
			// The delete is queued after everything this call and its nested calls queued, so
			// referencing rows are repointed or removed before the original row is deleted.
			objectContext.DataStoreCommands.Add(dsc);

			return needSave;
		}

		protected void Patient(ObjectContext objectContext, XmlElement root, Guid originalUid, Guid newUid, XElement debugElement)
		{
			// Guard so the copying and commands below run once per original key on this instance.
			if (this.originalUids.Contains(originalUid))
			{
				return;
			}

			this.originalUids.Add(originalUid);

			Patient originalPatient = objectContext.GetObjectFromTable<Patient>(originalUid, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);
			Patient newPatient = objectContext.GetObjectFromTable<Patient>(newUid, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);
			// Patient-only columns are copied only when both Patient rows load; like all copies
			// here, they fill gaps on the new record and never overwrite a value it has.
			if (originalPatient != null && newPatient != null)
			{
				ReplacePropertyIfEmpty(originalPatient, newPatient, "MedicalRecordNumber");
				ReplacePropertyIfEmpty(originalPatient, newPatient, "ReleaseDate");
				ReplacePropertyIfEmpty(originalPatient, newPatient, "SchoolName");
				ReplacePropertyIfEmpty(originalPatient, newPatient, "ScannedChartDate");
				ReplacePropertyIfEmpty(originalPatient, newPatient, "PatientStory");
			}

			Person originalPerson = objectContext.GetObjectFromTable<Person>(originalUid, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);
			Person newPerson = objectContext.GetObjectFromTable<Person>(newUid, ObjectContext.LoadRules.Transactional | ObjectContext.LoadRules.NoCache);

			// Each named column on the surviving person is set from the original only where it is
			// null and the original has a value.
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Prefix");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "FirstName");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "MiddleName");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Suffix");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Address1");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Address2");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Phone1");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Phone2");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Phone3");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Phone4");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Email1");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Email2");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Notes");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Birthdate");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "BirthTime");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "Deathdate");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "AkaFirstName");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "AkaLastName");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "SocialSecurityNumber");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "DriverLicenseNumber");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "DriverLicenseState");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "PatientCenterUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "LanguageUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "GenderUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "RaceUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "EthnicityUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "PhotoAttachmentUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "LivesWithPersonUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "MaritalStatusUid");
			ReplacePropertyIfEmpty(originalPerson, newPerson, "DominantHandUid");

			// Handle the AccountResponsibleParty
			DataStoreCommand dscAR;
			AccountResponsiblePartyFactory arpFactory = new AccountResponsiblePartyFactory(objectContext);
			// If only the original person has a responsible party, it is moved to the new person;
			// if both have one, the parties are merged through their own map and
			// RemoveDuplicateExternalID then runs for Account.
			AccountResponsibleParty originalARP = arpFactory.FindFirst("PersonUid={0}", originalUid);
			if (originalARP != null)
			{
				AccountResponsibleParty newARP = arpFactory.FindFirst("PersonUid={0}", newUid);
				if (newARP == null)
				{
					dscAR = new DataStoreCommand(@"UPDATE AccountResponsibleParty SET PersonUid = @newUid WHERE PersonUid = @oldUid");
					dscAR.AddParameter("@newUid", newUid);
					dscAR.AddParameter("@oldUid", originalUid);
					objectContext.DataStoreCommands.Add(dscAR);
				}
				else
				{
					this.MergeTable(objectContext, root, ObjectContext.EntityMapFactory.GetMap(typeof(AccountResponsibleParty), true), originalARP.AccountResponsiblePartyUid, newARP.AccountResponsiblePartyUid, debugElement);

					dscAR = new DataStoreCommand("RemoveDuplicateExternalID");
					dscAR.CommandType = CommandType.StoredProcedure;
					dscAR.AddParameter("@TableName", "Account");
					objectContext.DataStoreCommands.Add(dscAR);
				}
			}

			if (originalPatient != null)
			{
				// Accounts of the original patient move to the new person, lose IsMain, and get a
				// suffix, cut to 50 characters: "Smith" with external id 123 becomes "Smith
				// (Merged Patient 123)".
				dscAR = new DataStoreCommand("UPDATE Account SET Name = Left(Name + ' (Merged' + isNull(' Patient ' + @externalId, '') + ')', 50), IsMain = 0, PersonUid = @newUid WHERE PersonUid = @oldUid");
				dscAR.AddParameter("@externalId", Convert.ToString(originalPatient.ExternalID));
				dscAR.AddParameter("@newUid", newUid);
				dscAR.AddParameter("@oldUid", originalUid);
				objectContext.DataStoreCommands.Add(dscAR);

				dscAR = new DataStoreCommand("SP_MERGE_ADT40");
				dscAR.CommandType = CommandType.StoredProcedure;
				dscAR.AddParameter("@newUid", newUid);
				dscAR.AddParameter("@oldUid", originalUid);
				objectContext.DataStoreCommands.Add(dscAR);
			}

			// Recalls are deleted first because they are found by joining to the original's rule
			// rows, which the next statement deletes; both target only rules the new patient also
			// has.
			DataStoreCommand dscTask = new DataStoreCommand(AppendCHANGE_TRACKING_CONTEXT_Begin() + "DELETE pr FROM PatientRecall pr INNER JOIN PatientHMRule oPHMR ON pr.PatientHMRuleUid = oPHMR.PatientHMRuleUid INNER JOIN PatientHMRule nPHMR ON oPHMR.HMRuleUid = nPHMR.HMRuleUid AND nPHMR.PatientUid = @newUid WHERE oPHMR.PatientUid= @originalUid" + AppendCHANGE_TRACKING_CONTEXT_End());
			dscTask.AddParameter("@newUid", newUid);
			dscTask.AddParameter("@originalUid", originalUid);
			AppendCHANGE_TRACKING_CONTEXT_Parameter(dscTask);
			objectContext.DataStoreCommands.Add(dscTask);

			dscTask = new DataStoreCommand(AppendCHANGE_TRACKING_CONTEXT_Begin() + "DELETE oPHMR FROM PatientHMRule oPHMR INNER JOIN PatientHMRule nPHMR ON oPHMR.HMRuleUid = nPHMR.HMRuleUid AND nPHMR.PatientUid = @newUid WHERE oPHMR.PatientUid= @originalUid" + AppendCHANGE_TRACKING_CONTEXT_End());
			dscTask.AddParameter("@newUid", newUid);
			dscTask.AddParameter("@originalUid", originalUid);
			AppendCHANGE_TRACKING_CONTEXT_Parameter(dscTask);
			objectContext.DataStoreCommands.Add(dscTask);

			// These two tables are repointed to the new patient with direct UPDATEs.
			dscTask = new DataStoreCommand("UPDATE ASLVAdditionalInformation SET PatientUid = @newUid WHERE PatientUid = @oldUid");
			dscTask.AddParameter("@newUid", newUid);
			dscTask.AddParameter("@oldUid", originalUid);
			objectContext.DataStoreCommands.Add(dscTask);

			dscTask = new DataStoreCommand("UPDATE PatientPersistentNoteHistory SET PatientUid = @newUid WHERE PatientUid = @oldUid");
			dscTask.AddParameter("@newUid", newUid);
			dscTask.AddParameter("@oldUid", originalUid);
			objectContext.DataStoreCommands.Add(dscTask);
		}

		protected void Provider(ObjectContext objectContext, Guid originalUid, Guid newUid)
		{
			// Removes claim format values of the original provider whose value type the new
			// provider already has, so the new provider keeps one value per type.
			DataStoreCommand dscTask = new DataStoreCommand(AppendCHANGE_TRACKING_CONTEXT_Begin() + "DELETE ocfv FROM ClaimFormatValue ocfv INNER JOIN ClaimFormatValue ncfv ON ocfv.ClaimFormatValueTypeUid = ncfv.ClaimFormatValueTypeUid AND ncfv.ProviderUid = @newUid WHERE ocfv.ProviderUid = @oldUid" + AppendCHANGE_TRACKING_CONTEXT_End());
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			AppendCHANGE_TRACKING_CONTEXT_Parameter(dscTask);
			objectContext.DataStoreCommands.Add(dscTask);
		}

		protected void User(ObjectContext objectContext, Guid originalUid, Guid newUid)
		{
			// Repoints messages and both appointment user columns to the new user; the original
			// user's group memberships are deleted rather than moved.
			DataStoreCommand dscTask = new DataStoreCommand(@"UPDATE MessageUser SET UserUid = @newUid WHERE UserUid = @oldUid");
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			objectContext.DataStoreCommands.Add(dscTask);

			dscTask = new DataStoreCommand(@"UPDATE Appointment SET CreatedByUid = @newUid WHERE CreatedByUid = @oldUid");
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			objectContext.DataStoreCommands.Add(dscTask);


			dscTask = new DataStoreCommand(@"UPDATE Appointment SET LastModifiedByUid = @newUid WHERE LastModifiedByUid = @oldUid");
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			objectContext.DataStoreCommands.Add(dscTask);

			dscTask = new DataStoreCommand(@"DELETE ugm FROM UserGroupMember ugm WHERE ugm.MemberUserUid = @oldUid");
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			objectContext.DataStoreCommands.Add(dscTask);
		}

		protected void ListPhoneType(ObjectContext objectContext, Guid originalUid, Guid newUid, XElement debugElement)
		{
			// primary key is code, possible that there is collision

			string command = "SET CONTEXT_INFO 32 EXEC MergePhoneTypes @oldUid, @newUid";

			// The phone type merge is done by the MergePhoneTypes procedure, with the old key
			// passed first and the new key second.
			DataStoreCommand dsc = new DataStoreCommand(command);
			dsc.AddParameter("oldUid", originalUid);
			dsc.AddParameter("newUid", newUid);
			objectContext.DataStoreCommands.Add(dsc);
		}

		protected void ListCreditType(ObjectContext objectContext, Guid originalUid, Guid newUid)
		{
			// primary key is code, possible that there is collision

			DataStoreCommand dscTask = new DataStoreCommand(@"UPDATE AR_LedgerDetail SET IncomeAccountUid = @newUid WHERE IncomeAccountUid = @oldUid");
			dscTask.AddParameter("@oldUid", originalUid);
			dscTask.AddParameter("@newUid", newUid);
			objectContext.DataStoreCommands.Add(dscTask);
		}

		/// <summary>Update originalEO property into newEO property if originalEO value is not blank and newEO property is blank
		/// </summary>
		protected void ReplacePropertyIfEmpty(IEntityObject originalEO, IEntityObject newEO, string propName)
		{
			// Example: new FirstName null and original "Ann" gives "Ann"; a non-null new value, or
			// a null original value, leaves the new record unchanged.
			if (!newEO.IsDBNullValue(propName))
			{
				return;
			}

			if (originalEO.IsDBNullValue(propName))
			{
				return;
			}

			newEO.SetProperty(propName, originalEO.GetProperty(propName));
		}

		/// <summary>Return true if the column is in the array
		/// </summary>
		protected bool IsInColumn(string column, string[] columns)
		{
			// Linear scan using case-sensitive ordinal string equality.
			foreach (string c in columns)
			{
				if (column == c)
				{
					return true;
				}
			}

			return false;
		}

		protected EntityMapHandled GetEntityMapHandled(IEntityMap emap)
		{
			// Matches by reference to the same IEntityMap instance.
			foreach (EntityMapHandled emh in this.emaps)
			{
				if (emh.EntityMap == emap)
				{
					return emh;
				}
			}
			return null;
		}

		protected void Init(cyviRix.Framework.Interfaces.IDBContext dbContext, Guid cacheMachineUidToExclude)
		{
			this._cacheMachineUidToExclude = cacheMachineUidToExclude;

			try
			{
				// Resolved by type name at run time; if creation fails, returns null, or
				// IsReplicatedDB throws, the exception is swallowed and _onCacheMachine keeps its
				// previous value.
				IReplicationUtilities rUtilities = TypeResolver.CreateInstance<IReplicationUtilities>("cyviRix.Framework.Replication.ReplicationUtilities, FrameworkBO");
				if (rUtilities != null)
				{
					_onCacheMachine = rUtilities.IsReplicatedDB(dbContext, Environment.MachineName);
				}
			}
			catch
			{
			}
		}

		protected DataStoreCommand BuildDeleteCommand(IEntityMap emap, Guid originalUid, XElement debugElement)
		{
			// With _onCacheMachine true this yields "SET CONTEXT_INFO 32", then BEGIN WITH
			// CHANGE_TRACKING_CONTEXT (@originator_id) DELETE FROM [T] WHERE [Key] = @oldUid END;
			// with it false, only the SET line and the DELETE.
			string command = "SET CONTEXT_INFO 32\r\n";
			command += AppendCHANGE_TRACKING_CONTEXT_Begin();
            command += string.Format("DELETE FROM [{0}] WHERE [{1}] = @oldUid", emap.TableName, emap.PrimaryKeyColumns[0]);
            command += AppendCHANGE_TRACKING_CONTEXT_End();
			// The statement text is stored on the debug element so a failure message shows it.
			debugElement.SetAttributeValue("Delete", command);

			DataStoreCommand dsc = new DataStoreCommand(command);
			dsc.AddParameter("@oldUid", originalUid);
			AppendCHANGE_TRACKING_CONTEXT_Parameter(dsc);
			return dsc;
		}

		protected string AppendCHANGE_TRACKING_CONTEXT_Begin()
		{
			string result = string.Empty;
			if (_onCacheMachine)
			{
				result = "BEGIN\r\n\tWITH CHANGE_TRACKING_CONTEXT (@originator_id)\r\n\t\t";
			}
			return result;
		}

		protected string AppendCHANGE_TRACKING_CONTEXT_End()
		{
			string result = string.Empty;
			if (_onCacheMachine)
			{
				result = "\r\nEND";
			}
			return result;
		}

		protected void AppendCHANGE_TRACKING_CONTEXT_Parameter(DataStoreCommand dscCommand)
		{
			if (dscCommand != null && _onCacheMachine)
			{
				// Checks by parameter name so the originator parameter is added at most once per
				// command.
				if (!dscCommand.Parameters.Exists(s => s.ParameterName.Equals(_changeTrackingContextParameter)))
				{
					dscCommand.AddParameter(_changeTrackingContextParameter, Encoding.ASCII.GetBytes(_changeTrackingContext.ToCharArray()));
				}
			}
		}

		protected void AddMergeItemToReplicationQueue(
			ObjectContext objectContext,
			string businessObject,
			Guid originalUid,
			string originalName,
			Guid newUid,
			string newName,
			Guid userUid,
			string machineName)
		{
			// Names are escaped with SecurityElement.Escape because they go into XML attribute
			// values; the Guids use their default string format.
			string itemsXml = string.Format(
				"<root>"
				+ @"<object tablename=""{0}"" oid=""{1}"" mergeorigname=""{2}"" mergenewoid=""{3}"" mergenewname=""{4}"" />"
				+ "</root>",
				businessObject,
				originalUid,
				SecurityElement.Escape(originalName),
				newUid,
				SecurityElement.Escape(newName));

			// Queued like the rest, so it runs at SaveChanges with the merge commands.
			DataStoreCommand dsc = new DataStoreCommand("Replication_AddToDeleteOrMergeQueue");
			dsc.CommandType = CommandType.StoredProcedure;
			dsc.AddParameter("@cacheIdToExclude", this._cacheMachineUidToExclude);
			dsc.AddParameter("@itemsXml", itemsXml);
			objectContext.DataStoreCommands.Add(dsc);
		}

		/// <summary>
		/// Holds one entity map and the original keys already merged for it; the debug view shows
		/// those keys as an array.
		/// </summary>
		[DebuggerDisplay("{emap,nq} {primaryKeys.Count, nq}")]
		[DebuggerTypeProxy(typeof(EntityMapHandled.EntityMapHandledDebugView))]
		protected class EntityMapHandled
		{
			/// <summary>Initializes a new instance of the <see cref="EntityMapHandled" /> class.
			/// </summary>
			/// <param name="emap">
			/// The emap.
			/// </param>
			public EntityMapHandled(IEntityMap emap)
			{
				this.emap = emap;
				this.primaryKeys = new List<Guid>();
			}

			/// <summary>Gets the EntityMap
			/// </summary>
			public IEntityMap EntityMap
			{
				get
				{
					return this.emap;
				}
			}

			/// <summary>Add a Primary Key to the list
			/// </summary>
			public void AddKey(Guid primaryKey)
			{
				// Duplicate keys are not rejected here; MergeTable calls HasPrimaryKey first and
				// returns before adding one again.
				this.primaryKeys.Add(primaryKey);
			}

			/// <summary>Return true if the primary key is in the list
			/// </summary>
			public bool HasPrimaryKey(Guid primaryKey)
			{
				return this.primaryKeys.Contains(primaryKey);
			}

			protected IEntityMap emap;
			protected List<Guid> primaryKeys;

			internal class EntityMapHandledDebugView
			{
				[DebuggerBrowsable(DebuggerBrowsableState.Never)]
				protected EntityMapHandled emh;

				public EntityMapHandledDebugView(EntityMapHandled emh)
				{
					this.emh = emh;
				}

				public IEntityMap EntityMap
				{
					get
					{
						return this.emh.EntityMap;
					}
				}

				public Guid[] PrimaryKeys
				{
					get
					{
						// Copies the list into a new array so the debugger shows the keys
						// directly.
						Guid[] keys = new Guid[this.emh.primaryKeys.Count];

						for (int i = 0; i < keys.Length; i++)
						{
							keys[i] = emh.primaryKeys[i];
						}

						return keys;
					}
				}
			}
		}
	}
}
