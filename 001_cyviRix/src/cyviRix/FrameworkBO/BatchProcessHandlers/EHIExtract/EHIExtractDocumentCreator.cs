/*
 * Builds the per-patient files of an EHI export batch run and stores each one as an attachment
 * under an "EHI Export" attachment group, then requests a chart print with disclosure data.
 * CreateDocuments parses the batch parameters XML into a field that later helpers read. It then
 * builds the result record, generates a USCDI CCDA document, writes one pipe-delimited CSV per
 * deconversion stored procedure and writes a README. Failures are recorded on the
 * BatchProcessDetail instead of being thrown. The CSV step and the chart print run only while the
 * detail has no error text, but the README is always attempted. Temporary files go to the system
 * temp folder and are read back as bytes, attached and deleted.
 */
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract;
using FrameworkBO.Util.Cat1Config;
using cyviRix.FrameworkBO.Util.DisclosureReason;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Security;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.ClientEndpoints;
using cyviRix.Prm.BusinessObject;
using Framework.Activation;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using SystemGuid = cyviRix.Prm.BusinessObject.SystemGuid;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
	internal class EHIExtractDocumentCreator
	{
		private DateTime CreationTime;
		private ObjectContext ObjectContext = null;
		/// <summary>
		/// Set by CreateDocuments and read by CreateDetailXML and GetRecordDisclosure, so those
		/// helpers depend on CreateDocuments having run first on this instance.
		/// </summary>
		private XDocument BatchProcessParams;

		/// <summary>
		/// Reassigned on every CreateAttachment call from a newly built composition root.
		/// </summary>
		IAttachmentCreationService _attachmentCreationService;

		public EHIExtractDocumentCreator(ObjectContext objectContext, DateTime creationTime)
		{
			ObjectContext = objectContext;
			CreationTime = creationTime;
		}
		public EHIExtractBatchGeneratedDocument CreateDocuments(BatchProcessDetail batchProcessDetail)
		{
			// Later lookups go through Root, so they need Parameters to hold a document containing
			// the expected Control elements.
			BatchProcessParams = string.IsNullOrEmpty(batchProcessDetail.BatchProcess.Parameters) ?
															 new XDocument()
															 : XDocument.Parse(batchProcessDetail.BatchProcess.Parameters);

			Guid patientGuid = batchProcessDetail.Uid;

			// The Value attribute of the textFileLocation control becomes the chart print output
			// folder.
			string fileLocation = BatchProcessParams.Root.XPathSelectElement("./Control[@Name='textFileLocation']").Attribute("Value").Value;

			 var result = CreateDetailXML(batchProcessDetail);

			 // GenerateUscdi reports failure by setting error text on the detail, which is what
			 // the following check reads.
			 GenerateUscdi(batchProcessDetail, ObjectContext);
			 if (string.IsNullOrEmpty(batchProcessDetail.Error))
			 {
				 GetDeconversionDataCSV(ObjectContext, batchProcessDetail, patientGuid);
			 }
			 
			 // Runs whether or not an earlier step set an error.
			 CreateReadMe(ObjectContext, patientGuid, batchProcessDetail);

			 // Chart to ZIP must be done last because all files must already reside in the target folder
			 if (string.IsNullOrEmpty(batchProcessDetail.Error))
			 {
				 using (var appServiceFactory = new AppServerCompositionRoot())
				 {
					 // The service container is pointed at the same database server and database
					 // as the object context.
					 appServiceFactory.Initialize(new DBContext(ObjectContext.DbDataStore.DatabaseServer, ObjectContext.DbDataStore.Database));
					 var _customChartPrintClientEndpoint = appServiceFactory.GetService<ICustomChartPrintClientEndpoint>();

					 result.AttachmentUid = RunChartToZip(patientGuid, fileLocation, batchProcessDetail, _customChartPrintClientEndpoint);
					 // Set after the print call has returned its document uid.
					 result.DocumentStatus = DocumentStatuss.Incomplete.ToString();
				 }
			 }
			 return result;
		}

		private Guid RunChartToZip(Guid patientGuid, string fileLocation, BatchProcessDetail bpd, ICustomChartPrintClientEndpoint _customChartPrintClientEndpoint)
		{
			// The audit data carries the LastModifiedByUid user, that user's login loaded through
			// UserPRMFactory.FindObject, and the local machine name.
			var documentUid = _customChartPrintClientEndpoint.PrintChartWithRecordDisclosureAsync(
				patientGuid,
				Guid.Empty,
				CreateCustomNoteParameters(fileLocation, bpd.BatchProcessDetailUid),
				GetRecordDisclosure(bpd),
				new AuditData(bpd.LastModifiedByUid, ((UserPRM)new UserPRMFactory(ObjectContext).FindObject(bpd.LastModifiedByUid)).Login, Environment.MachineName),
				string.Empty,
				PrepareDisclosureHeaderFooterParameters(bpd));
			return documentUid;
		}

		/// <summary>
		/// The header entry is left empty. PrintedBy is the login of the user whose PersonUid
		/// equals LastModifiedByUid.
		/// </summary>
		private NameValueCollection PrepareDisclosureHeaderFooterParameters(BatchProcessDetail bpd) {
			var headerFooterData = new NameValueCollection();

			headerFooterData.Add("Header", string.Empty);
			headerFooterData.Add("PrintedBy", new UserPRMFactory(ObjectContext).FindFirst("PersonUid = {0}", bpd.LastModifiedByUid).Login);
			return headerFooterData;
		}


		private ListCustomNotePrint.CustomNoteParameters CreateCustomNoteParameters(string fileLocation, Guid batchProcessDetailUid)
		{
			// Starts from the saved parameters of the custom note print record keyed by
			// ListCustomNotePrintEHIExport, then overrides the output folder, the EHI flag and the
			// detail uid for this run.
			ListCustomNotePrint.CustomNoteParameters parmeters = new ListCustomNotePrintFactory(ObjectContext).FindFirst("CustomNotePrintUid = {0}", SystemGuid.ListCustomNotePrintEHIExport.ToString()).LoadParametersFromXml();
			parmeters.outputFolder = fileLocation;
			parmeters.isEHIExtract = true;
			parmeters.batchProcessDetailUid = batchProcessDetailUid;
			return parmeters;
		}

		private RecordDisclosureAuditCreationData GetRecordDisclosure(BatchProcessDetail bpd)
		{
			var disclosureReasonData = new DisclosureReasonData();
			disclosureReasonData.Reason = BatchProcessParams.Root.XPathSelectElement("./Control[@Name='reasonFindControl']").Attribute("Value").Value;
			// The explicit Guid cast on XAttribute parses the control's Guid attribute text.
			disclosureReasonData.ReasonUid = (Guid)BatchProcessParams.Root.XPathSelectElement("./Control[@Name='reasonFindControl']").Attribute("Guid");
			disclosureReasonData.RecipientDescription = BatchProcessParams.Root.XPathSelectElement("./Control[@Name='recipientTextBox']").Attribute("Value").Value;

			// The releasing provider uid is always the detail's LastModifiedByUid. The name comes
			// from the releasingProviderFindControl parameter.
			Guid releasingProviderUid = bpd.LastModifiedByUid;
			var releasingProviderName = BatchProcessParams.Root.XPathSelectElement("./Control[@Name='releasingProviderFindControl']").Attribute("Value").Value
				?? new UserPRMFactory(ObjectContext).FindFirst("PersonUid = {0}", bpd.LastModifiedByUid).Login;

			RecordDisclosureAuditCreationData recordDisclosure = new RecordDisclosureAuditCreationData(disclosureReasonData, releasingProviderUid, releasingProviderName);
			recordDisclosure.PatientUid = bpd.Uid;

			return recordDisclosure;
		}

		private EHIExtractBatchGeneratedDocument CreateDetailXML(BatchProcessDetail batchProcessDetail)
		{
			var patient = ObjectContext.GetObjectFromTable<Patient>(batchProcessDetail.Uid);
			// When no patient row is found, the result carries a null name and Guid.Empty as the
			// patient uid.
			string patientName = patient != null ? patient.Person.FullName : null;
			Guid patientUid = patient != null ? batchProcessDetail.Uid : Guid.Empty;

			EHIExtractBatchGeneratedDocument result = new EHIExtractBatchGeneratedDocument
			{
				CreationTime = this.CreationTime,
				PatientUid = patientUid,
				PatientName = patientName,
				FilePath = BatchProcessParams.Root.XPathSelectElement("./Control[@Name='textFileLocation']").Attribute("Value").Value
			};
			return result;
		}

		private void GenerateUscdi(BatchProcessDetail batchProcessDetail, ObjectContext oc)
		{
			// Throws ArgumentException if the USCDI CDA section record is absent.
			ViewFindFormattingModelCDA cdaFormattingModel = GetFormattingModel(SystemGuid.CdaSectionUscdi);
			var documentCreationArgs =
			  new Cat1DocumentCreationArguments(SystemGuid.ListRuleMeasureUscdiCcdDocumentTypeUid, "Export for " + batchProcessDetail.BatchProcess.Name, true)
			  {
				  CdaSectionUid = cdaFormattingModel.PKUid,
				  PatientUid = batchProcessDetail.Uid,
				  VisitUid = Guid.Empty
			  };

			// The creator type is resolved by name at runtime from the PQRSUtil assembly.
			ICat1DocumentCreator _Cat1DocumentCreator = (ICat1DocumentCreator)TypeResolver.CreateInstance("PQRSUtil.Cat1.Cat1DocumentCreator, PQRSUtil");
			var document = _Cat1DocumentCreator.GenerateCat1Document(oc, documentCreationArgs);
			// On generation errors the detail is marked and deselected, and no XML attachment is
			// created.
			if (!string.IsNullOrEmpty(document.Errors))
			{
				this.SetBatchProcessDetailError(batchProcessDetail, "CCDA document generation failed.", document.Errors);
				return;
			}

			// The generated document is stored on IntermediateXml. The repository then reads it
			// back by BatchProcessDetailUid, and those bytes become the EHI_USCDI.xml attachment.
			batchProcessDetail.IntermediateXml = document.Document;

			var repo = new EHIExtractBatchRepository();
			var bytes = repo.GetDocumentAsBase64(oc, batchProcessDetail.BatchProcessDetailUid);
			CreateAttachment(oc, bytes, batchProcessDetail, "EHI_USCDI.xml", "xml");
		}

		private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string summary, string details)
		{
			BatchProcessDetailError.SetError(batchProcessDetail, summary, details);
			// Besides recording the error, the detail is also deselected.
			batchProcessDetail.Selected = false;
		}

		private ViewFindFormattingModelCDA GetFormattingModel(Guid formattingModelUid)
		{
			var formattingModel = ObjectContext.GetObjectFromTable<ViewFindFormattingModelCDA>(formattingModelUid);
			// The default of a reference type is null, so this is a null check.
			if (formattingModel == default(ViewFindFormattingModelCDA))
				throw new ArgumentException("The formatting model could not be found " + formattingModelUid);
			return formattingModel;
		}

		private void GetDeconversionDataCSV(ObjectContext oc, BatchProcessDetail batchProcessDetail, Guid patientUid)
		{
			// Each stored procedure name yields one CSV attachment named after that procedure.
			foreach(var sp in DataDeconversionService.StoredProcedures)
			{
				string CSVName = sp;
				try
				{
					// The timeout argument is 300000 (5 * 60 * 1000), and the patient uid is
					// passed as the patientUid parameter.
					using (var dataSet = oc.DbDataStore.FetchDataSet(sp, 5 * 60 * 1000, "patientUid", patientUid))
					{
						var dataSetTable = dataSet.Tables[0];
						int numRows = dataSetTable.Rows.Count;
						int numCols = dataSetTable.Columns.Count;

						// Row 0 holds the column names, so the array has one more row than the
						// table. For example, 3 rows and 4 columns give a 4 by 4 array.
						object[,] data = new object[numRows + 1, numCols];
						for (int i = 0; i < numCols; i++)
						{
							data[0, i] = dataSetTable.Columns[i].ColumnName;
						}
						for (int rowIndex = 0; rowIndex < numRows; rowIndex++)
						{
							for (int dataIndex = 0; dataIndex < numCols; dataIndex++)
							{
								if (dataSetTable.Rows[rowIndex][dataIndex] is Guid)
								{
									data[rowIndex + 1, dataIndex] = dataSetTable.Rows[rowIndex][dataIndex].ToString();
								}
								//ConvertDate and remove the time component
								else if (dataSetTable.Rows[rowIndex][dataIndex] is DateTime dt)
								{
									// Only dates before 1900-01-01 are turned into strings. For
									// example, 1850-03-02 00:00 becomes a short date and
									// 1850-03-02 08:15 keeps its time. Later dates stay DateTime
									// and are written with ToString.
									if (dt < new DateTime(1900, 1, 1))
									{
										if (dt.Date == dt)
										{
											data[rowIndex + 1, dataIndex] = dt.ToShortDateString();
										}
										else
										{
											data[rowIndex + 1, dataIndex] = dt.ToString();
										}
									}
									else
									{
										data[rowIndex + 1, dataIndex] = dataSetTable.Rows[rowIndex][dataIndex];
									}
								}
								else
								{
									data[rowIndex + 1, dataIndex] = dataSetTable.Rows[rowIndex][dataIndex];
								}
							}
						}

						// The temp name joins the procedure name and patient uid so that files for
						// different procedures and patients do not collide.
						string filePath = Path.GetTempPath() + sp + patientUid.ToString() + ".csv";

						using (StreamWriter streamWriter = new StreamWriter(filePath))
						{
							// Columns are separated by a pipe with none after the last column, and
							// each row ends with a newline. Values are written unquoted, so a
							// value containing a pipe or a line break adds fields or lines.
							for (int i = 0; i < data.GetLength(0); i++)
							{
								for (int j = 0; j < data.GetLength(1); j++)
								{
									if (j != (data.GetLength(1) - 1))
									{
										streamWriter.Write(data[i, j].ToString() + "|");
									}
									else
									{
										(streamWriter).Write(data[i, j].ToString());
									}
								}
								streamWriter.WriteLine();
							}
						}

						byte[] byteRecord = File.ReadAllBytes(filePath); 
						
						// The attachment name uses only the procedure name, not the patient uid
						// used for the temp file.
						CreateAttachment(oc, byteRecord, batchProcessDetail, sp + ".csv", "csv"); 

						File.Delete(filePath);

					}
				}
				catch (Exception e)
				{
					// Any failure marks the detail, removes the patient's EHI Export attachments
					// and stops the loop, so the remaining procedures are not run.
					var errorDetails = e.ToString();
					this.SetBatchProcessDetailError(batchProcessDetail, CSVName + " document generation failed.", errorDetails);
					this.DeleteGeneratedDocuments(oc, patientUid);
					return;
				}
			}



		}

		/// <summary>
		/// Each call builds its own service container and saves the context, so every attachment is
		/// committed as soon as it is created.
		/// </summary>
		private void CreateAttachment(ObjectContext oc, byte[] content, BatchProcessDetail batchProcessDetail, string fileName, string fileExtension)
		{
			using (var appServiceFactory = new AppServerCompositionRoot())
			{
				appServiceFactory.Initialize(new DBContext(oc.DbDataStore.DatabaseServer, oc.DbDataStore.Database));
				_attachmentCreationService = appServiceFactory.GetService<IAttachmentCreationService>();

				var attachmentCreationArgs = CreateAttachmentCreationParameters(content, fileName, batchProcessDetail.Uid, fileExtension);
				_attachmentCreationService.CreateAttachment(oc, attachmentCreationArgs);

				oc.SaveChanges(true);
			}
		}

		private AttachmentGroupCreationData CreateAttachmentCreationParameters(byte[] content, string fileName, Guid patientUid,
			 string attachmentExtension)
		{
			// The group is named "EHI Export", which is the name DeleteGeneratedDocuments searches
			// for.
			var attachmentGroupCreationData = AttachmentGroupCreationData.CreateAttachmentGroupCreationData(
				 SystemGuid.AttachmentTypeGeneratedDocument, "EHI Export", patientUid);

			var attachmentCreationData = AttachmentCreationData.CreateAttachmentCreationData(
				 SystemGuid.AttachmentTypeTelehealth, attachmentExtension, fileName, content, false);

			attachmentGroupCreationData.AttachmentsToCreateList.Add(attachmentCreationData);
			return attachmentGroupCreationData;
		}

		private void DeleteGeneratedDocuments(ObjectContext oc, Guid patientUid)
		{
			var patientAttachmentGroupsFactory = new ViewAttachmentGroupFactory(oc);
			// Matches every group with that name for the patient, not only groups created in the
			// current run.
			var attachmentGroups = patientAttachmentGroupsFactory.Find("AttachmentGroup={0} AND PatientUid={1}",
				"EHI Export", patientUid);
			AttachmentFactory patientAttachmentFactory = new AttachmentFactory(oc);
			try
			{
				foreach (var attachmentGroup in attachmentGroups)
				{
					var attachments = patientAttachmentFactory.Find("AttachmentGroupUid={0}", attachmentGroup.AttachmentGroupUid);
					foreach (var attachment in attachments)
					{
						// Within each group, raw attachments and attachments are deleted first,
						// then the group relations, then the group itself. All of it is saved once
						// at the end.
						attachment.RawAttachment.Delete();
						attachment.Delete();
					}
					var relAttachmentGroups = ((AttachmentGroup)oc.GetObjectFromTable<AttachmentGroup>(attachmentGroup.AttachmentGroupUid)).RelAttachmentGroupAttachmentGroup.ToList();
					foreach (var relAttachmentGroup in relAttachmentGroups)
					{
						relAttachmentGroup.Delete();
					}

					attachmentGroup.Delete();
				}
				oc.SaveChanges();
			}
			catch (Exception ex)
			{
				// Deletion errors are only written to the console and swallowed. The error already
				// set on the detail stays.
				Console.WriteLine(string.Format("***** Deletion Failed. Exception: {0}", ex));
			}
		}

		private void CreateReadMe(ObjectContext oc, Guid patientUid, BatchProcessDetail batchProcessDetail)
		{
			var productParameterFactory = new ListProductParameterFactory(oc);
			// The StringValue of this product parameter is written as the README's second line.
			var dataDictionaryUrl = productParameterFactory.FindFirst("ParameterName={0}", "EHI Data Dictionary URL");

			// The temp file is named from the patient uid, while the attachment is always called
			// README.txt.
			string filePath = Path.GetTempPath() + patientUid.ToString() + "README.txt";

			using (StreamWriter streamWriter = new StreamWriter(filePath))
			{
				(streamWriter).WriteLine("More detailed information about the files included in the EHI Export zip folder is available at:");
				(streamWriter).WriteLine(dataDictionaryUrl.StringValue);
			}

			byte[] byteRecord = File.ReadAllBytes(filePath);

			CreateAttachment(oc, byteRecord, batchProcessDetail, "README.txt", "txt");

			File.Delete(filePath);
		}
	}
}
