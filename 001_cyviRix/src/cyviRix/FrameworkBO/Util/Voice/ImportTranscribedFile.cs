using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text;

//import cyviRix library files
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;


namespace cyviRix.FrameworkBO.Util.Voice
{
	public class ImportTranscribedFile
	{
		private bool deleteFileAfterProcessing;
		private string rawFileText;
		private string resultMsg;

		private InNoteTextSection inNoteSection;	// parser for InNote
		private Guid lastInNoteVoiceAttachmentUid = Guid.Empty;
		
		public ImportTranscribedFile()
		{
			inNoteSection = new InNoteTextSection();
		}

		private void CreateApprovalMessage(ObjectContext context, VoiceAttachment voiceAttachment)
		{
			//If RecordedByUid is null, exit function
			if( voiceAttachment.RecordedByUid.Equals( Guid.Empty ) )
				return;

			//Get the user attached to the attachment
			UserPRMFactory fUser = new UserPRMFactory( context );
			UserPRM userPRM = fUser.FindObject( voiceAttachment.RecordedByUid );

			//If userPRM is null, exit function
			if( userPRM == null )
				return;
			MessageFactory fMessage = new MessageFactory( context );
			Message message = fMessage.CreateObject();
			message.MessageTypeUid = SystemGuid.AAMessageType;

			MessageAAFactory fMessageAA = new MessageAAFactory( context );
			MessageAA messageAA = fMessageAA.CreateObject( message.MessageUid );

			messageAA.Notes = "Transcribed file has been imported and needs approval.";

			MessageUserFactory fMessageUser = new MessageUserFactory( context );
			MessageUser messageUser = fMessageUser.CreateObject();

			messageUser.MessageUid = message.MessageUid;
			messageUser.UserUid = voiceAttachment.RecordedByUid;
			message.MessageUserMessage.Add( messageUser );

			ViewVoiceAttachmentReportFactory fVoiceAttachmentReport = new ViewVoiceAttachmentReportFactory( context );
			ViewVoiceAttachmentReport voiceAttachmentReport = fVoiceAttachmentReport.FindObject( voiceAttachment.AttachmentUid );

			// The report view must have a row for this attachment or this throws.
			message.PersonUid = voiceAttachmentReport.PatientUid;

			MessageAA messageAAMessage = message.MessageAAMessage;

			// A grouped attachment links the message to its group; otherwise the message points at
			// the voice attachment itself.
			if( voiceAttachment.Attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup.Count > 0 )
			{
				messageAAMessage.RelAttachmentGroupUid = voiceAttachment.Attachment.AttachmentGroup.RelAttachmentGroupAttachmentGroup[0].RelAttachmentGroupUid;
				return;
			}
			messageAAMessage.VoiceAttachmentUid = voiceAttachment.AttachmentUid;
		}	// end CreateApprovalMessage()

		[Browsable(false)]
		public bool DeleteFileAfterProcessing
		{
			get{ return deleteFileAfterProcessing; }
			set { deleteFileAfterProcessing = value ; }
		}

		[Browsable(false)]
		public InNoteTextSection InNoteSection
		{
			get{ return inNoteSection ; }
		}

		[Browsable(false)]
		public string RawFileText
		{
			get{ return rawFileText ; }
			set
			{
				rawFileText = value ;
				inNoteSection.RawFileText = value ;
			}
		}	

		[Browsable(false)]
		public bool IsRawTextRTF
		{
			get
			{
				return inNoteSection.IsTextRTF;
			}
		}


		[Browsable(false)]
		public string ResultMsg
		{
			get { return resultMsg ; }
		}


		public Guid LastInNoteVoiceAttachmentUid
		{
			get{ return lastInNoteVoiceAttachmentUid ; }
		}

        /// <summary>
        /// imports a transcribed file into the software and inserts it into any associated notes
        /// </summary>
        /// <param name="pathFilename">file path to import</param>
        /// <param name="context">context to run transaction against</param>
        /// <returns>true if file imported, false on fail</returns>
		public bool ImportFile( string pathFilename, ObjectContext context)
		{
			Int32 tmpIntVal = 0; 
			byte[] binBuf = null;
			bool bMerged = false;
			string fileName;

			resultMsg = string.Empty ;
			lastInNoteVoiceAttachmentUid = Guid.Empty;

			try
			{	
				// The file is opened with FileShare.None so a writer still holding it, or a second
				// importer, makes the open fail and the import returns false with the IO message
				// instead of reading a partial file.
				using( FileStream fs = new FileStream( pathFilename, FileMode.Open, FileAccess.Read, FileShare.None ) )
				{
					binBuf = new byte[ fs.Length ];
					fs.Read( binBuf, 0, (int)fs.Length );
				}
				FileInfo fInfo = new FileInfo( pathFilename ) ;
				fileName = fInfo.Name ;
			}	// end of try
			catch( Exception pError)
			{
				resultMsg = pError.Message ;
				return false ;
			}
				
			//convert to text
			Encoding enc = Encoding.ASCII;
			// Bytes are decoded as ASCII, so any byte above 127 becomes a replacement character;
			// the same encoding is used later to turn the RTF back into bytes for the stored
			// attachment.
			char[] chReadBuf = new char[ enc.GetCharCount( binBuf, 0, binBuf.Length ) ];
			enc.GetChars( binBuf, 0, binBuf.Length, chReadBuf, 0 );

			// Setting RawFileText also feeds the InNote parser, so TranscribedID and the named
			// sections below are read from this text.
			RawFileText = new string( chReadBuf ) ;	
			
			if( IsStringEmpty( RawFileText ) )
			{
				resultMsg = "file is empty";
				return false;
			}
			else if( IsStringEmpty( InNoteSection.TranscribedID ) )
			{
				resultMsg = "missing text tag for \"id\"";
				return false;
			}

			VoiceAttachmentFactory vFactory = new VoiceAttachmentFactory(context);
			AttachmentFactory aFactory      = new AttachmentFactory(context);

			//making the InNoteSection return the non-RTF version for using on TranscribedID
			InNoteSection.ReturnRTF = false;
			// TranscribedID is looked up in plain form because DictationToTranscribedId is stored
			// without RTF markup; RTF output is switched back on right after so later section
			// reads keep their formatting.
			VoiceAttachment vAttachment = vFactory.FindFirst( "DictationToTranscribedId = {0}" , InNoteSection.TranscribedID);
			InNoteSection.ReturnRTF = true;

			ListProductParameterFactory pFactory = new ListProductParameterFactory( context ) ;
			ListProductParameter alwaysImportTranscription = pFactory.FindFirst( "ParameterName = {0}" , "TranscriptionUnsolicited");

			//If we allow transcriptions that don't have associated dictations, create a new one
			if( vAttachment == null && alwaysImportTranscription != null && alwaysImportTranscription.BoolValue )	//unsolicitedtranscript || source systems such as QPID that will never have a dictation connected to it
			{
				Attachment attachment = aFactory.CreateObject() ;
				attachment.AttachmentContentType = string.IsNullOrWhiteSpace( InNoteSection[ "stand alone" ] ) ? "InNoteDictation" : "Stand Alone" ;
				vAttachment = vFactory.CreateObject() ;
				vAttachment.AttachmentUid = attachment.AttachmentUid ;
				vAttachment.DictationToTranscribedId = InNoteSection.TranscribedID ;
				vAttachment.ReadyToTranscribe = true ;
				vAttachment.InNoteDictation = string.IsNullOrWhiteSpace( InNoteSection[ "stand alone" ] ) ;
				vAttachment.DateRecorded = DateTime.Now;

				//split up the TranscribedID into its respective parts, we can discard the crypto value in the 3rd key
				String[] tIDSegments = inNoteSection.TranscribedID.Split( '-' );
				string externalID = tIDSegments[0];
				string clinicID = tIDSegments[1];
				DateTime visitDate = DateTime.ParseExact( tIDSegments[2], "yyyyMMddHHmm", CultureInfo.InvariantCulture );

				PatientFactory pf = new PatientFactory( context );
				Patient patient =  pf.FindUnique( "ExternalID = {0}", externalID ); //get the Patient object of the provided Patient's external ID

				//verify that the provider exists, use the BillingProvider check because hospital source systems (like HS-Cerner) can have billing providers that still have an NPI attached to them
				//a join on the CFV table is made to verify that the NPI specified in the txt is in the CFV table for the determined provider
				var cfvQual = new DynamicQualifier();
				cfvQual.AppendPredicate( "Provider.PersonUid = ClaimFormatValue.ProviderUid" );
				cfvQual.AppendCondition( "Value", clinicID );
				cfvQual.AppendCondition( "ClaimFormatValueTypeUid", SystemGuid.NPIClaimFormatValueTypeUid );
				var providerQuery = new DynamicQualifier();
				providerQuery.AppendCondition( "IsBillingProvider", 1 );
				FetchSpecification<Provider> providerSpec = new FetchSpecification<Provider>
				{
					Qualifier = providerQuery.Qualifer,
					Joins = new FetchSpecification.FetchSpecificationJoin[]{
						new FetchSpecification.FetchSpecificationJoin("ClaimFormatValue", cfvQual.Qualifer, false)
					}
				};
				Provider providerExternalID = new ProviderFactory( context ).FindFirst( providerSpec );

				// Patient and provider are checked only after both queries run; returning here
				// leaves the new attachment objects in the context unsaved.
				if( patient == null ) //external ID doesn't match a patient in the database
				{
					resultMsg = string.Format( "No patient matched with ExternalID : \"{0}\"", externalID );
					return false;
				}
				else if( providerExternalID == null ) //External ID doesn't match a clinic NPI in the database
				{
					resultMsg = string.Format( "No provider matched with NPI : \"{0}\"", clinicID );
					return false;
				}
				else if( string.IsNullOrWhiteSpace( InNoteSection[ "stand alone" ] ) )
				{
					//Get the linked visit by date and provider in QPID
					Visit visit = null;
					FetchSpecification spec = new FetchSpecification();
					spec.SortOrderings = new PropertyComparer[]
					{
						new PropertyComparer("VisitDate", SortDirection.Descending)
					};
					// The same visit type filter is used in both searches: the listed types are
					// excluded but visits with no type are still allowed.
					spec.Qualifier  = Qualifier.Format( "PatientUid = {0} AND VisitDate = {1} AND ProviderUid = {2} AND ((VisitTypeUid != {3} AND VisitTypeUid != {4} AND VisitTypeUid != {5} AND VisitTypeUid != {6}) OR VisitTypeUid = {7})",
						patient.PersonUid,
						visitDate,
						providerExternalID.PersonUid,
						null, SystemGuid.VisitType_StrikeOut, SystemGuid.VisitType_Refill, SystemGuid.VisitType_RxChange, null);
					visit = new VisitFactory( context ).FindFirst( spec );

					//If visit is null, Look for a visit from 4 days before to 2 days after
					if(  visit == null )
					{
						// Fallback window runs from four days before to two days after the
						// dictated time, newest visit first.
						spec.Qualifier  = Qualifier.Format( "PatientUid = {0} AND VisitDate >= {1} AND VisitDate <= {2} AND ProviderUid = {3} AND ((VisitTypeUid != {4} AND VisitTypeUid != {5} AND VisitTypeUid != {6} AND VisitTypeUid != {7}) OR VisitTypeUid = {8})",
							patient.PersonUid,
							visitDate.Subtract( TimeSpan.FromDays( 4 ) ),
							visitDate.Add( TimeSpan.FromDays( 2 ) ),
							providerExternalID.PersonUid,
							null, SystemGuid.VisitType_StrikeOut, SystemGuid.VisitType_Refill, SystemGuid.VisitType_RxChange, null);
						visit = new VisitFactory( context ).FindFirst( spec );
					}

					//If visit is null, it means we didn't find any visit
					//Create a new visit
					if( visit == null )
					{
						// With no matching visit, one is created on the dictated time so the
						// transcript has a note to merge into.
						visit = new VisitFactory( context ).CreateObject() ;
						visit.PatientUid = patient.PersonUid ;
						visit.ProviderUid = providerExternalID.PersonUid ;
						visit.VisitDate = visitDate ;

						//check if the ClinicalNoteTypeUid value in the ListProductParameter table exists, if it does not, set to FNC
						visit.ClinicalNoteTypeUid = string.IsNullOrWhiteSpace( alwaysImportTranscription.GuidValue.ToString() ) ? SystemGuid.ClinicalNoteType_FNC : alwaysImportTranscription.GuidValue.Value;
					}

					// This link is how the merge step later finds the visit for the attachment.
					visit.VoiceAttachmentUid = vAttachment.AttachmentUid ;
				}
				else //Standalone file
				{
					//Create a new guid for Attachment group
					Guid attachmentGroupUid = Guid.NewGuid() ;
					AttachmentGroupFactory agFactory = new AttachmentGroupFactory( context ) ;
					
					vAttachment.Attachment.AttachmentGroup = agFactory.CreateObject( attachmentGroupUid ) ;
					vAttachment.Attachment.AttachmentGroupUid = attachmentGroupUid ;

					RelAttachmentGroupFactory rFactory = new RelAttachmentGroupFactory( context ) ;
					RelAttachmentGroup rAttachmentGroup = rFactory.CreateObject() ;

					rAttachmentGroup.AttachmentGroupUid = attachmentGroupUid ;
					rAttachmentGroup.PersonUid = patient.PersonUid ;

					ListAttachmentTypeFactory atFactory = new ListAttachmentTypeFactory( context ) ;						

					// The parameter's StringValue names the attachment type for stand alone files;
					// a missing type of that name is created without review.
					string attachTypeName = string.IsNullOrWhiteSpace( alwaysImportTranscription.StringValue ) ? "Transcription" : alwaysImportTranscription.StringValue;

					ListAttachmentType attachmentType = atFactory.FindFirst("Name = {0}", attachTypeName);
					if( attachmentType == null )
					{
						attachmentType = atFactory.CreateObject();
						attachmentType.Name = attachTypeName;
						attachmentType.NeedReview = false;
					}

					vAttachment.Attachment.AttachmentTypeUid = attachmentType.AttachmentTypeUid;
					vAttachment.Attachment.AttachmentGroup.AttachmentTypeUid = attachmentType.AttachmentTypeUid;
				}	// end if on if the transcribed parameter always imports a file without a corresponding dictation
				// Saved before the checks below so the new attachment and visit exist when merge
				// or approval runs.
				context.SaveChanges(true);
			}
			
			if( vAttachment == null )
			{
				resultMsg = "Cannot find dictation to transcribed id \"" + InNoteSection.TranscribedID + "\".";
				return false;
			}
			else
			{
				// DateMerged and DateReceived guard against importing the same transcript twice.
				if( ! vAttachment.IsDBNullValue("DateMerged") )
				{
					resultMsg = "Cannot process the file has already been merged.";
					return false;
				}
				else if( ! vAttachment.IsDBNullValue("DateReceived") )
				{
					resultMsg = "Cannot process the file has already been imported, but not merged.";
					return false;
				}
				else
				{
					Guid attachmentGroupUid = Guid.NewGuid() ;

					if( vAttachment.Attachment.AttachmentGroup == null )
					{
						AttachmentGroupFactory agFactory = new AttachmentGroupFactory( context ) ;
						vAttachment.Attachment.AttachmentGroup = agFactory.CreateObject( attachmentGroupUid ) ;
						vAttachment.Attachment.AttachmentGroupUid = attachmentGroupUid ;
					}
					else
					{
						attachmentGroupUid = vAttachment.Attachment.AttachmentGroupUid ;
						// The original attachment moves to the end of its group and the new RTF
						// attachment takes its old display position.
						tmpIntVal = vAttachment.Attachment.DisplayOrder ;	// swap the display order
						vAttachment.Attachment.DisplayOrder = vAttachment.Attachment.AttachmentGroup.AttachmentAttachmentGroup.Count + 1;
					}
				
					AttachmentFactory aaaa_factory = new AttachmentFactory(context) ;
					Attachment boAttach_extra = aaaa_factory.CreateObject() ;

					boAttach_extra.AttachmentGroupUid = attachmentGroupUid ;
					boAttach_extra.AttachmentContentType = "rtf" ;
					boAttach_extra.DisplayOrder = tmpIntVal;
					boAttach_extra.FileName = fileName;
					boAttach_extra.FileExtension = "rtf" ;

					// In-note dictations keep the full RTF for merging into the note; stand alone
					// transcripts store only the stand alone section and count as merged at once.
					if( vAttachment.InNoteDictation || vAttachment.Attachment.AttachmentContentType.ToLower() == AttachmentContentType.ToLower() )
					{
						boAttach_extra.RawAttachment.AttachmentContent = enc.GetBytes( InNoteSection.RawFileAsRTF ) ;
						boAttach_extra.AttachmentContentSize = boAttach_extra.RawAttachment.AttachmentContent.Length ;
						lastInNoteVoiceAttachmentUid = vAttachment.AttachmentUid;
					}
					else
					{
						string noteText = InNoteSection.StandAlone ;

						boAttach_extra.RawAttachment.AttachmentContent = enc.GetBytes( noteText ) ;
						boAttach_extra.AttachmentContentSize = boAttach_extra.RawAttachment.AttachmentContent.Length ;

						vAttachment.DateMerged = DateTime.Now ;
						bMerged = true ;
					}

					vAttachment.DateReceived = DateTime.Now ;
					//Once file is imported, it should be ready for transcription.
					//If file is InNoteDictation, then it should be ready for insert into InNote.
					//If file is Stand alone, then no need to process and ready for attaching to a person.

					ListProductParameterFactory byPassApprovalProductF = new ListProductParameterFactory( context );
					ListProductParameter byPassApprovalProductParam = byPassApprovalProductF.FindFirst( "ParameterName = {0}" , "TranscriptionByPassApproval");
					if( byPassApprovalProductParam != null && byPassApprovalProductParam.BoolValue )
					{
						// Bypassing approval merges straight into the visit linked above; if no
						// visit points at this attachment, boVisit is null and this throws.
						if( string.IsNullOrWhiteSpace( InNoteSection["stand alone"]) )
						{
							VisitFactory boVisitF = new VisitFactory( context );
							Visit boVisit = boVisitF.FindFirst("VoiceAttachmentUid = {0}", vAttachment.AttachmentUid);
							inNoteSection.MergeInNote(vAttachment.AttachmentUid, boVisit.VisitUid, context,true);
						}
						else
						{
							// Text before the first '.' is used as the display name, so "a.b.rtf"
							// becomes "a".
							string [] expNoExt = fileName.Split('.');

							boAttach_extra.FileName = expNoExt[0];
							boAttach_extra.Name = expNoExt[0];
							boAttach_extra.AttachmentGroup.Name = expNoExt[0];
							vAttachment.Attachment.FileName = expNoExt[0];
							vAttachment.Attachment.Name = expNoExt[0];
							vAttachment.Attachment.AttachmentGroupUid = Guid.Empty;
						}
					}
					else
					{
						// Without bypass, the dictating user gets an approval message instead of a
						// merge.
						CreateApprovalMessage(context, vAttachment);
					}

					// The file is deleted only after the save, so a failed save leaves it to be
					// imported again.
					context.SaveChanges(true) ;//end your save changes

					if( deleteFileAfterProcessing )
					{
						File.Delete( pathFilename ) ;
					}
				}	// end of if( vAttachment.IsDBNullValue("DateMerged") )
			}	// end of if( vAttachment == null )
			
			// resultMsg is empty here only when no earlier branch returned, so this always reports
			// success.
			if( IsStringEmpty( resultMsg ) )
			{
				if( bMerged )
				{
					resultMsg = "imported and merged";
				}
				else
				{
					resultMsg = "imported";
				}
				return true;
			}
			else
			{
				return false ;
			}
		}	// end of ImportFile()

		/// <summary>
		/// Null, empty and whitespace-only strings all count as empty.
		/// </summary>
		public static bool IsStringEmpty( string s )
		{
			if( s == null )
			{
				return true ;
			}
			if( s == "" )
			{
				return true ;
			}
			if( s.Trim() == "" )
			{
				return true ;
			}
			
			return false ; 
		}

		public static string AttachmentContentType
		{
			get {	return ( "InNoteDictation" ) ; }
		}
	}	// end of public class ImportTranscribedFile
}
