/*
 * Sends superbill or visit claim data to a remote code-scrubbing server over HTTP, then turns the
 * XML reply into report rows, superbill status changes or procedure ABN flags. Each entry point
 * loads the first PracticeSettings row and stops early when superbill code validation is off.
 * Otherwise it sets the warning and status-change boundaries and reads the submitter ID, password
 * and URL from product parameters. Superbills are rendered one by one through a content source and
 * an XSLT, appended into one <claims> envelope and posted once; ProcessResponse maps the returned
 * errors back to superbills by claim control number. A visit is transformed on its own, and the
 * reply drives UpdateProcedureABNStatus. The steps share instance fields (objectContext,
 * superbillUid, resetSuperbill, saveNeeded), and the context is disposed in a finally block after
 * an optional SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

using Framework.Activation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Service;
using cyviRix.Framework.Util;
using FrameworkBO.Util.DataFormatters;
using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Framework;

using ApplicationServer.Interfaces;


using log4net;



using cyviRix.FrameworkBO.Interfaces;

namespace cyviRix.FrameworkBO.Util
{
	/*
     * CodeValidationViaAlphaIIRequester
	 * Superbill code validation request
     *
	 * This request translates superbill fields to an XML format and submits the file to a server
     * where it can be scrubbed
	 *
	 * Usage - to Start
	 *	submit a list of superbills, no rows submits no superbills...
	 *
	 */
	public class CodeValidationViaAlphaIIRequester : SecuredSyncTask, IAddInProcessor, IServiceTask
	{
		/// <summary>
		/// Shared logger; in this class it only logs the main type requested through the UAS-style
		/// Start.
		/// </summary>
		protected static readonly ILog logger = Logging.MyLogger;

		/// <summary>
		/// Assigned at the start of each entry point and disposed in that entry point's finally
		/// block, so it is usable only within one call; every factory and content source created
		/// during the call reads through it.
		/// </summary>
		public ObjectContext                              objectContext;
		/// <summary>
		/// Raw reply from the last ScrubCodes call; GetXMLFormattedDataServer returns it.
		/// </summary>
		private String                                    response;
		/// <summary>
		/// When true, intermediate XML is written to files tagged step1 (content source output),
		/// step2 (request) and step3 (server reply).
		/// </summary>
		bool						                                  saveFile = false;

		/// <summary>
		/// Field list handed to every content source call, naming which fields are loaded for the
		/// superbill or visit.
		/// </summary>
		private string													visitFields = "<Fields><Field Name=\"ServicesPerformed\" /><Field Name=\"ProviderNames\" /><Field Name=\"DX\" /><Field Name=\"VisitServiceSite\" /><Field Name=\"VisitAccountName\" /></Fields>";

		/// <summary>
		/// Set for each superbill in the batch loop, then replaced by each claim control number in
		/// ProcessResponse; CreateErrorReport stamps whatever it holds onto the rows it creates.
		/// </summary>
		public Guid superbillUid;									// guid of current superbill
		/// <summary>
		/// Superbills whose current payer routes through either of these clearinghouses are dropped
		/// from a batch; they are also checked in the superbill branch of GetXslt.
		/// </summary>
		public	Guid[] emedixClearinghouses = new Guid[] { Prm.BusinessObject.SystemGuid.ClaimClearingHouseEmedixUid, Prm.BusinessObject.SystemGuid.ClaimClearingHouseEmedixFQHCUid };
		/// <summary>
		/// 0, 4 or 8 from SetWarningBoundary; TranslateErrorLevel only tests for 0, which keeps
		/// information messages.
		/// </summary>
		private int                                      showWarningBoundary;
		/// <summary>
		/// 0, 4 or 8 from SetStatusChangeBoundary; ErrorLevelCausesReset compares error levels
		/// against it.
		/// </summary>
		private int                                      statusChangeBoundary;
		/// <summary>
		/// Re-armed for each claim and cleared after the first status reset, so each superbill's
		/// status changes at most once per reply.
		/// </summary>
		private bool                                     resetSuperbill = true;
		private string                                   submitterId;
		private string                                   submitterPassword;
		private string                                   codeValidationUrl;
		/// <summary>
		/// Set whenever an entity is changed or a report row is created; SaveChanges runs only when
		/// it is true, and the class never sets it back to false.
		/// </summary>
		private bool                                     saveNeeded = false;

		/// <summary>
		/// Created lazily on the first CreateErrorReport and then reused for every row.
		/// </summary>
		private eReportRowsFactory							 reportsFactory;
		private eReportDetailsFactory						detailsFactory;
		/// <summary>
		/// Cache for the information-reviewed parameter; null until GetInformationResponseSetting
		/// first reads it.
		/// </summary>
		private bool? _setInformationToReviewed = null;

		#region IAddInProcessor Members
// Used in old UAS code ...
		public override object Start( IDBContext dbContext, params object[] parameters )
		{
			// Stays null when the type is "Superbill" or "Visit" but no Guid follows it.
			object result = null;
     
			//order of Parameters is a string of the main entity name and then the guid of the main record
			string mainType = (string)parameters[0];  //string defines what type the rest of the params are
			// parameters[0] must be a string; any other type name returns an <UnknownRequest>
			// marker without touching the database.
			if( mainType == "Superbill" ||
				mainType == "Visit" )
			{
				if ( parameters.Length > 1 )
				{
					logger.Debug("CodeValidationViaAlphaIIRequester:  Calling for " + mainType );

                    // parameters[1] must be a Guid, or the cast throws.
                    Guid mainGuid = (Guid)parameters[1];    //we need to pass back the first guid so the window can show the right stuff

					result = this.GetXMLFormattedDataServer( dbContext, mainType, mainGuid );
				}
			}
			else
				result = "<UnknownRequest type=" + mainType + "/>";

			return result;
		}

		/// <summary>
		/// Here is the forward compatibility layer to the JES service framework.
		/// </summary>
		public object Process( ListAddIn addIn, IDBContext dbContext, string tableName, Guid uid )
		{
			// Ignore the ListAddIn since that used the Addin
			return this.GetXMLFormattedDataServer( dbContext, tableName, uid );
		}

		#endregion

		/*
		 * GetXMLFormattedData
		 * 
		 * takes the passed in  fields, does the lookup and returns the XML packet..
		 * 
		 */
		public string GetXMLFormattedDataServer( IDBContext dbCtx, string type /* visit or superbill */, Guid inGuid )
		{
			// The context opened here is disposed in the finally block, on early returns as well.
			objectContext = (ObjectContext)dbCtx.GetObjectContext( "CodeValidationViaAlphaIIRequester", true, null );

			try
			{
				// Returned when there is no settings row, validation is disabled, or sending
				// fails; visits get a plain-text error instead of this XML marker.
				String result = "<CodeValidationNotEnabled />";

				if ( type == "Visit" )
				{
					result = "Error:  Code Validation Is Not Enabled.";
				}

				PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory( objectContext );
				Neo.Core.IEntityObjectList<PracticeSettings> practiceSettingsList = practiceSettingsFactory.FindAllObjects();

				// Only the first PracticeSettings row is consulted.
				if ( practiceSettingsList.Count < 1 )
				{
					return result;
				}
				else
				{
					PracticeSettings ps = practiceSettingsList[0];

					if ( !ps.CodeValidationAtSuperbillEnabled )
					{
						return result;
					}
					else
					{
						SetWarningBoundary( ps.CodeValidationMinimumErrorReport );
						SetStatusChangeBoundary( ps.CodeValidationErrorStopLevel );
					}
				}

				// A parameter that is not found leaves its field unchanged, which is null on a new
				// instance.
				GetProductParameters();

				// create the xmlDocum ent and create the Xml at the end
				XmlDocument cms1500 = new XmlDocument();

				// Only visits are formatted here; for "Superbill" cms1500 stays empty, so InnerXml
				// is an empty string.
				if ( type == "Visit" )
				{
					FormatVisit( inGuid, cms1500 );
				}
				
				string strError = "";

				// Send and receive failures are signalled through strError; an invalid URL comes
				// back as the returned text with strError left empty.
				response = ScrubCodes( cms1500.InnerXml, codeValidationUrl, submitterId, submitterPassword, ref strError );
				if ( strError != String.Empty )
				{
					return result;
				}

				if ( saveFile )
				{
					SaveToFile( response, "step3" );
				}

				if ( type == "Superbill" )
				{
					// Superbill ids are read from the reply's claim control numbers, not from
					// inGuid.
					this.ProcessResponse( response );

					if ( this.saveNeeded )
					{
						this.objectContext.SaveChanges( true );
					}
				}
				
				if ( type == "Visit" )
				{
					// Adjusts ABN status only on the visit's own procedures.
					this.UpdateProcedureABNStatus( inGuid, response );

					if ( this.saveNeeded )
					{
						this.objectContext.SaveChanges( true );
					}
				}
			}
			finally
			{
				this.objectContext.Dispose();
			}

			// Reached only when strError stayed empty; the raw reply goes back to the caller.
			return response;
		}

		/// <summary>
		/// Keeps a superbill only if it has at least one procedure with DontClaim = 0, one query
		/// per superbill, in input order. Example: [A, B] where all of B's procedures are DontClaim
		/// gives [A].
		/// </summary>
		public Guid[] RemoveSuperbillsWithOnlyDontClaim( Guid[] superbillUids, ObjectContext oc )
		{
			List<Guid> resultList = new List<Guid>();
			SuperbillProcedureFactory procFactory = new SuperbillProcedureFactory( oc );

			for ( int i = 0; i < superbillUids.Length; i++ )
			{
				Neo.Core.IEntityObjectList<SuperbillProcedure> procList =
					procFactory.Find( "SuperbillUid = {0} AND DontClaim = 0",
							new object[] { superbillUids[i] } );
				if ( procList.Count > 0 )
					resultList.Add( superbillUids[i] );
			}
			return resultList.Cast<Guid>().ToArray();
		}

   
		/// <summary>
		/// True when any claim error has data containing both "Procedure" and this code, an action
		/// containing "Line Item Rejected" and a category containing "MN-". A null or empty code
		/// returns false.
		/// </summary>
		private bool ProcedureRequiresABN( XmlDocument xdoc, string procedure )
		{
			if ( !string.IsNullOrEmpty( procedure ) )
			{
				// GetElementsByTagName searches the whole reply, so a match is not tied to a
				// particular claim.
				XmlNodeList claimErrors = xdoc.GetElementsByTagName( "claimerror" );

				foreach	( XmlNode node in claimErrors )
				{
					XmlNode category = node.SelectSingleNode( "claimerrorcategory" );
					XmlNode action = node.SelectSingleNode( "claimerroraction" );
					XmlNode data = node.SelectSingleNode( "claimerrordata" );
					
					if (	data != null && 
							category != null && 
							action != null && 
							data.InnerText.Contains( "Procedure" ) &&
							data.InnerText.Contains( procedure ) &&
							action.InnerText.Contains( "Line Item Rejected" ) &&
							category.InnerText.Contains( "MN-" ) )
					{
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// For each procedure on the visit, a flagged procedure becomes ABN Required and a Required
		/// one that is no longer flagged becomes Not Required; other statuses are left alone when
		/// not flagged.
		/// </summary>
		private void UpdateProcedureABNStatus( Guid visitUid, string responseXml )
		{
			if ( responseXml != null )	
			{
				XmlDocument xdoc = new XmlDocument();
				xdoc.LoadXml( responseXml );
				VisitFactory vFact = new VisitFactory( this.objectContext );
				// An unknown visit id changes nothing.
				Visit visit = vFact.FindObject( visitUid );
				
				if ( visit != null )
				{
					foreach ( VisitProcedure vp in visit.VisitProcedureVisit )
					{
						if (vp.ABNStatusUid != Prm.BusinessObject.SystemGuid.ABNRequiredUid &&
							this.ProcedureRequiresABN( xdoc, ( vp.Procedure.Code ) ) )
						{
							vp.ABNStatusUid = Prm.BusinessObject.SystemGuid.ABNRequiredUid;
							this.saveNeeded = true;
						}
						// Sees the status the first check may have just set; the same document and
						// code give the same answer, so a procedure just marked Required stays
						// Required.
						if (vp.ABNStatusUid == Prm.BusinessObject.SystemGuid.ABNRequiredUid &&
							!this.ProcedureRequiresABN( xdoc, ( vp.Procedure.Code ) ) )
						{
							vp.ABNStatusUid = Prm.BusinessObject.SystemGuid.ABNNotRequiredUid;
							this.saveNeeded = true;
						}
					}
				}
			}
		}



		private void SaveToFile( string xmltext, string nameModifier )
		{
			// The name ends with the current millisecond (0–999), for example
			// CodeValidationRequeststep3457.xml.
			FileStream az = CommonStorageLib.CreateFile( "CodeValidationRequest" + nameModifier + DateTime.Now.Millisecond + ".xml");
			StreamWriter sw = new StreamWriter( az );
			if ( sw != null )
			{
				sw.Write( xmltext );
				sw.Close();
			}
		}

		/// <summary>
		/// Reads the three connection values by parameter name; each is looked up independently.
		/// </summary>
		private void GetProductParameters()
		{
			ListProductParameterFactory lpFact = new ListProductParameterFactory( objectContext );
			ListProductParameter lp = lpFact.FindFirst( "ParameterName = {0}", "CodeValidation.SubmitterID" );
			if ( lp != null )
			{
				submitterId = lp.StringValue;
			}

			lp = lpFact.FindFirst( "ParameterName = {0}", "CodeValidation.SubmitterPassword" );
			if ( lp != null )
			{
				submitterPassword = lp.StringValue;
			}

			lp = lpFact.FindFirst( "ParameterName = {0}", "CodeValidation.Url" );
			if ( lp != null )
			{
				codeValidationUrl = lp.StringValue;
			}
		}

		/// <summary>
		/// Only the first character is tested, case-sensitively: null or "I..." gives 0, "W..."
		/// gives 4, anything else gives 8. Example: "Warning" gives 4.
		/// </summary>
		private void SetWarningBoundary( string setting )
		{
			if ( setting == null || setting.StartsWith( "I" ) )
				this.showWarningBoundary = 0;
			else if ( setting.StartsWith( "W" ) )
				this.showWarningBoundary = 4;
			else
				this.showWarningBoundary = 8;
		}

		/// <summary>
		/// Same mapping as SetWarningBoundary except that null gives 8 instead of 0.
		/// </summary>
		private void SetStatusChangeBoundary( string setting )
		{
			if ( setting == null )
				this.statusChangeBoundary = 8;
			else if ( setting.StartsWith( "I" ) )
				this.statusChangeBoundary = 0;
			else if ( setting.StartsWith( "W" ) )
				this.statusChangeBoundary = 4;
			else
				this.statusChangeBoundary = 8;
		}

		/// <summary>
		/// "E" always resets. Boundary 0 resets on any level, boundary 4 on "W" or "E", and
		/// boundary 8 only on "E". Example: boundary 4 with "I" gives false. errorLevel must not be
		/// null.
		/// </summary>
		private bool ErrorLevelCausesReset( string errorLevel )
		{
			bool shouldReset = false;
			if ( errorLevel.Equals( "E" ) )
				shouldReset = true;
			else if ( this.statusChangeBoundary < 4 )
				shouldReset = true;
			else if ( this.statusChangeBoundary == 4 && errorLevel.Equals( "W" ) )
				shouldReset = true;
			return shouldReset;
		}


		private void ProcessResponse( string xmlText )
		{
			XmlDocument xSource = new XmlDocument();
			// A reply that is not XML becomes one "E" report against whatever superbillUid
			// currently holds.
			if ( xmlText.StartsWith( "<" ) )
			{
				xSource.LoadXml( xmlText );

				// Both paths start at the reporterrors root; claims anywhere else are ignored.
				XmlNodeList claims = xSource.SelectNodes( "//reporterrors/file/batch/claim" );
				XmlNode jobNumber = xSource.SelectSingleNode( "//reporterrors/job/number" );

				foreach ( XmlNode claim in claims )
				{
					XmlNode scrubCode = claim.SelectSingleNode( "claimcontrolnumber" );
					if ( scrubCode != null )
					{
						this.resetSuperbill = true;
						// claimcontrolnumber must parse as a Guid, or the constructor throws.
						this.superbillUid = new Guid( scrubCode.InnerText );
						XmlNodeList errors = claim.SelectNodes( "claimerrors/claimerror" );
						string jobNum = "";
						// The job number prefixes messages for every claim in the reply.
						if ( jobNumber != null )
							jobNum = jobNumber.InnerText + " ";
						foreach ( XmlNode error in errors )
						{
							string lvl = this.TranslateErrorLevel( error );

							// An empty level means the error was filtered out or had no action, so
							// no row is written.
							if (!string.IsNullOrEmpty(lvl))
							{
								// Builds text such as "Code Check: 12 Code: 34 message data ",
								// skipping any part whose node is missing.
								StringBuilder message = new StringBuilder( "Code Check: " + jobNum );
								XmlNode errorMessage = error.SelectSingleNode( "claimerrormsg" );
								XmlNode errorData = error.SelectSingleNode( "claimerrordata" );
								XmlNode errorCode = error.SelectSingleNode( "claimerrorcode" );

								if ( errorCode != null )
									message.Append( "Code: " + errorCode.InnerText + " " );
								if ( errorMessage != null )
									message.Append( errorMessage.InnerText + " " );
								if ( errorData != null )
									message.Append( errorData.InnerText + " " );
								this.CreateErrorReport( message.ToString(), lvl );
							}
						}
					}
				}
			}
			else
			{
				this.CreateErrorReport( "Unable to perform Code Check: " + xmlText, "E" );
			}
		}

		/// <summary>
		/// Lowercases the action and tests it in order. Example: "Line Item Rejected" contains
		/// "rejected" and gives "E"; "Delayed Payment" gives "W"; "Information Only" gives "I" only
		/// when showWarningBoundary is 0, otherwise "". Unknown text gives "E", and a missing
		/// action gives "".
		/// </summary>
		private string TranslateErrorLevel( XmlNode error )
		{
			string result = "";
			XmlNode action = error.SelectSingleNode( "claimerroraction" );
			if ( action != null )
			{
				string txt = action.InnerText.ToLower();
				if ( txt.StartsWith( "information" ) )
				{
					if ( this.showWarningBoundary == 0 )
						result = "I";
				}
				else if ( txt.Contains("for review") || txt.Contains( "rejected" ) )
					result = "E";
				else if ( txt.StartsWith( "delayed" ) || txt.Equals( "warning message" ) || txt.StartsWith("reduced") )
					result = "W";
				else
					result = "E";
			}
			return result;
		}



		/// <summary>
		/// Reads the parameter once per instance; later calls return the cached value and ignore
		/// oc.
		/// </summary>
		public bool GetInformationResponseSetting( ObjectContext oc )
		{
			if ( !this._setInformationToReviewed.HasValue )
				this._setInformationToReviewed = ListProductParameter.GetParameterValue<bool>( oc, SystemGuid.ProductParameterInfoResponseReviewed );

			return this._setInformationToReviewed.GetValueOrDefault( false );
		}


		/// <summary>
		/// Returns an empty string when the status id is not found.
		/// </summary>
		protected string GetSuperbillStatusName( ObjectContext oc, Guid superbillStatusUid )
		{
			ListSuperbillStatusFactory factory = new ListSuperbillStatusFactory( oc );
			ListSuperbillStatus result = factory.FindObject( superbillStatusUid );
			if ( result != null )
				return result.Name;
			return "";
		}

		/// <summary>
		/// Each call creates its own eReportDetails header and an error row linked to it. On the
		/// first resetting error of a claim, it also sets the superbill to Failed Validation and
		/// adds a second row describing the change.
		/// </summary>
		private void CreateErrorReport( string message, string errorLevel )
		{
			if ( this.reportsFactory == null )
				this.reportsFactory = new eReportRowsFactory( this.objectContext );
			if ( this.detailsFactory == null )
				this.detailsFactory = new eReportDetailsFactory( this.objectContext );
			eReportDetails report = this.detailsFactory.CreateObject();
			report.importDate = System.DateTime.Today;
			report.reportNumber = "Code Check";

			eReportRows row = this.reportsFactory.CreateObject();
			row.eReportDetailUid = report.eReportDetailUid;
			row.superbillUid = superbillUid;
			row.ClaimReportStatusUid = Prm.BusinessObject.SystemGuid.ClaimReportStatusNewUid;
			row.errorFlag = errorLevel;
			row.errorDescription = message;

			if ( this.resetSuperbill && this.ErrorLevelCausesReset( errorLevel ) )
			{
				// superbillUid must name an existing superbill here, because its status is read on
				// the next line.
				Superbill superbill = ( new SuperbillFactory( this.objectContext ) ).FindObject( this.superbillUid );

				Guid oldStatus = superbill.SuperbillStatusUid;

				superbill.SuperbillStatusUid = Prm.BusinessObject.SystemGuid.ListSuperbillStatus_Failed_Validation;
				this.resetSuperbill = false;

				eReportRows resetRow = this.reportsFactory.CreateObject();
				resetRow.eReportDetailUid = report.eReportDetailUid;
			    resetRow.superbillUid = superbillUid;
				resetRow.patientUid = superbill.PatientUid;

				// Only the status-change row can start as Reviewed; the error row above is always
				// New.
				if ( this.GetInformationResponseSetting( resetRow.Context ) )
				{
					resetRow.ClaimReportStatusUid = Prm.BusinessObject.SystemGuid.ClaimReportStatusReviewedUid;
				}
				else
				{
					resetRow.ClaimReportStatusUid = Prm.BusinessObject.SystemGuid.ClaimReportStatusNewUid;
				}

				// Status names are looked up by id; a missing status shows as an empty string.
				resetRow.errorDescription = string.Format( "Clinical claim scrubbing changed status from {0} to {1}.", 
					this.GetSuperbillStatusName( resetRow.Context, oldStatus ),
					this.GetSuperbillStatusName( resetRow.Context, superbill.SuperbillStatusUid ) );
				resetRow.LastModifiedByUid = row.LastModifiedByUid; // Copy the user
			}

			this.saveNeeded = true;
		}


		/// <summary>
		/// Renders one superbill to XML, transforms it with the stylesheet chosen by GetXslt, and
		/// appends the output from the first "&lt;claim " onward. This drops the declaration and
		/// outer element so the fragment fits inside the &lt;claims&gt; envelope that Start builds;
		/// the output must contain "&lt;claim ".
		/// </summary>
		public void FormatSuperbill( Guid superbillGuid, StringBuilder requestBuffer )
		{
			XmlDocument xSource = new XmlDocument();

			String buffer = CallContentSource( "FrameworkBO.Util.DataFormatters.SuperbillContentSource", this.visitFields, superbillGuid, null, "" );

			if ( saveFile )
			{
				SaveToFile( buffer, "step1" );
			}

			xSource.LoadXml( buffer );
			XslCompiledTransform myXslTrans = new XslCompiledTransform();

			// Guid.Empty as the visit sends GetXslt into its superbill branch.
			String xslFilename = this.GetXslt( this.objectContext, superbillGuid, Guid.Empty );
             
			// The stylesheet path is relative to the current directory and is loaded again for
			// each superbill.
			myXslTrans.Load( Path.Combine( EnvironmentLib.GetCurrentDirectory(), xslFilename ) );

			using ( StringWriter sw = new StringWriter() )
			{
				myXslTrans.Transform( xSource, null, sw );

				string fullText = sw.ToString();
				int codeIndex = fullText.IndexOf( "<claim " );

				requestBuffer.Append( fullText.Substring( codeIndex ) );
			}
		}

        /// <summary>
        /// Same render-and-transform pipeline as FormatSuperbill, but the whole result is loaded
        /// into cms1500, whose InnerXml becomes the request body.
        /// </summary>
        private void FormatVisit( Guid visitGuid, XmlDocument cms1500 )
        {
            XmlDocument xSource = new XmlDocument();

			String buffer = CallContentSource( "FrameworkBO.Util.DataFormatters.VisitContentSource", this.visitFields, visitGuid, null, "" );

            if ( saveFile )
            {
                SaveToFile( buffer, "step1" );
            }

            xSource.LoadXml( buffer );
            XslCompiledTransform myXslTrans = new XslCompiledTransform();

            // With a non-empty visitGuid, GetXslt decides by the clearinghouse record alone, so
            // the superbillUid passed here does not affect the choice.
            String xslFilename = this.GetXslt( this.objectContext, superbillUid, visitGuid );
             
            myXslTrans.Load( Path.Combine( EnvironmentLib.GetCurrentDirectory(), xslFilename ) );

            using ( StringWriter sw = new StringWriter() )
            {
                myXslTrans.Transform( xSource, null, sw );

                if ( saveFile )
                {
                    SaveToFile( sw.ToString(), "step2" );
                }
                cms1500.LoadXml( sw.ToString() );
            }
        }

        /// <summary>
        /// Calls a ContentSource object to get the next buffer of data.
        /// </summary>
        private string CallContentSource( string contentSourceAQN, string fieldsDesired, Guid uid,
            string data, string passthruParms )
        {
					// The content source type is resolved by name at run time and loads through
					// this request's objectContext.
					IContentSource cs = TypeResolver.CreateInstance<IContentSource>( contentSourceAQN );
			
					cs.UseContextObjects = false;

					cs.Load( objectContext, fieldsDesired, uid, data, passthruParms );
			
					return cs.Save();
        }

        /// <summary>
        /// POSTs the request as ASCII bytes with both a NetworkCredential and an explicit Basic
        /// header. An invalid URL returns the message with strError untouched; a write failure sets
        /// strError and returns empty; a read failure sets strError and also returns it.
        /// </summary>
        public string ScrubCodes( string requestBuffer, string strUrl, string strUser, string strPassword, ref string strError )
        {
			string response = String.Empty;
			int timeout1 = 180000;
			// ServicePointManager is process-wide, so this limit applies to every outgoing
			// connection in the process.
			ServicePointManager.DefaultConnectionLimit = 1000; // application doesnt seem to recognize app.config value 

            ICredentials cred = new NetworkCredential( strUser, strPassword );
            // Checked before WebRequest.Create, which would otherwise throw on a malformed URL.
            string error = ValidateServerUrl( strUrl );
            if ( !string.IsNullOrEmpty( error ) )
            {
                return error;
            }
            WebRequest cyviRixRequest = WebRequest.Create( strUrl );

			// ASCII encoding turns any non-ASCII character into '?'.
			byte[] bytes = ASCIIEncoding.ASCII.GetBytes( requestBuffer );

			cyviRixRequest.Method = "POST";
			// ContentLength has to be set before GetRequestStream and must match the bytes
			// written.
			cyviRixRequest.ContentLength = bytes.Length;
			cyviRixRequest.ContentType = "application/x-www-form-urlencoded";
			cyviRixRequest.Credentials = cred;

			string codedUser = strUser + ":" + strPassword;
			// Example: user "u" and password "p" give "u:p", which encodes to "dTpw".
			codedUser = Convert.ToBase64String( System.Text.Encoding.Default.GetBytes( (string)codedUser ) );
            cyviRixRequest.Headers["Authorization"] = "Basic " + codedUser;

			Stream oStreamOut = cyviRixRequest.GetRequestStream();
			try
			{
				oStreamOut.Write( bytes, 0, bytes.Length );
			    oStreamOut.Close();
			}
			catch ( Exception ex )
			{
			    strError = "Error sending data for code scrubbing to server.  Error:  " + ex.Message.ToString();

			    return String.Empty;
            }

			WebResponse cyviRixResponse = null;

            try
            {
                // 180000 ms, three minutes, applied to the GetResponse call that follows.
                cyviRixRequest.Timeout = timeout1;

                cyviRixResponse = cyviRixRequest.GetResponse();

                using ( StreamReader sr = new StreamReader( cyviRixResponse.GetResponseStream() ) )
                {
                    response = sr.ReadToEnd();

				    cyviRixResponse.Close();
                }
            }
            catch ( Exception ex )
            {
                strError = "Error receiving data from the server.  Error:  " + ex.Message.ToString();

				if (cyviRixResponse != null ) 				
				{
					cyviRixResponse.Close();
				}

				return strError;
            }

            return response;
        }

        /// <summary>
        /// Returns "" for a well-formed absolute URI, otherwise a message. Example: "relative/path"
        /// gives "Server relative/path is not valid".
        /// </summary>
        public string ValidateServerUrl( string strUrl )
        {
            //Client Url
            bool ValidServer = Uri.IsWellFormedUriString( strUrl, UriKind.Absolute );

            if ( !ValidServer )
            {
                return "Server " + strUrl + " is not valid";
            }
            else
            {
                return "";
            }
        }

		#region IServiceTask Members

		/// <summary>
		/// parameters[0] must be a Guid[] of superbills and contexts[0] a DBContext. Returns the
		/// disabled marker when validation is off or sending fails, "" when no superbill remains
		/// after filtering, and null on success.
		/// </summary>
		public object Start( object[] parameters, cyviRix.Framework.Interfaces.IContext[] contexts )
		{
			try
			{
				this.objectContext = (ObjectContext)( (DBContext)contexts[0] ).GetObjectContext( "CodeValidationViaAlphaIIRequester", true );

				if ( this.objectContext == null )
					throw new Exception( "CodeValidationViaAlphaIIRequester: Started without ObjectContext" );

				//Context to get client's UserUid, ClientApplicationUid and Client's Appointment view to refresh.
				ClientRuntimeContext clientRuntimeContext = null;
				foreach ( IContext con in contexts )
					if ( con != null && con is ClientRuntimeContext )
						clientRuntimeContext = (ClientRuntimeContext)con;

				// Drops superbills with nothing to claim, then those whose payer routes through
				// emedixClearinghouses.
				Guid[] preScrubedSuperbillUids = RemoveSuperbillsWithOnlyDontClaim( (Guid[])parameters[0], this.objectContext );
				Guid[] superbillUids =
					RemoveSuperbillsWithEmedixPayer( preScrubedSuperbillUids, this.objectContext );


				// Progress is step*100/4, so steps 1 to 4 report 25, 50, 75 and 100 percent.
				SetProgress( 1, "Preparing requests" );

				String result = "<CodeValidationNotEnabled />";

				PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory( objectContext );
				Neo.Core.IEntityObjectList<PracticeSettings> practiceSettingsList = practiceSettingsFactory.FindAllObjects();

				if ( practiceSettingsList.Count < 1 )
				{
					return result;
				}
				else
				{
					PracticeSettings ps = practiceSettingsList[0];

					if ( !ps.CodeValidationAtSuperbillEnabled )
					{
						return result;
					}
					else
					{
						SetWarningBoundary( ps.CodeValidationMinimumErrorReport );
						SetStatusChangeBoundary( ps.CodeValidationErrorStopLevel );
					}
				}
				
				// Returns before any request when filtering left nothing to send.
				if ( superbillUids.Length == 0 )
				{
					return "";
				}

				// Load product paramerters
				GetProductParameters();

				// Each FormatSuperbill call appends one <claim> fragment inside this root element.
				StringBuilder requestBuffer = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-16\"?><claims type=\"Professional Claim\">");

				for ( int i = 0; i < superbillUids.Length; i++ )
				{
					XmlDocument cms1500 = new XmlDocument();

					// After the loop this holds the last superbill, which the non-XML fallback in
					// ProcessResponse reports against.
					this.superbillUid = superbillUids[i];

					// create the XmlDocument and create the Xml at the end
					FormatSuperbill( this.superbillUid, requestBuffer );

					// only run the scrubCodes at the end since all the superbills are by guid and all the responses pull their own 
					// guids back from the one response
				}

				requestBuffer.Append("</claims>");

				if ( saveFile )
				{
					SaveToFile( requestBuffer.ToString(), "step2" );
				}


				SetProgress( 2, "Requesting Code Validation" );

				string strError = "";
	
				response = ScrubCodes( requestBuffer.ToString(), codeValidationUrl, submitterId, submitterPassword, ref strError );
				// Only failures reported through strError stop here; no report rows are written
				// for them.
				if ( strError != String.Empty )
				{
					return result;
				}

				if ( saveFile )
				{
					SaveToFile( response, "step3" );
				}

				SetProgress( 3, "Processing Responses" );

				// Errors are mapped back to superbills by the claim control numbers in the reply.
				this.ProcessResponse( response );
				
				if ( this.saveNeeded )
				{
					this.objectContext.SaveChanges( true );
				}

				SetProgress( 4, "Responses Processed" );
			}
			finally
			{
				this.objectContext.Dispose();
			}

			// Reached only after a successful pass, leaving progress at 100%.
			SetProgress( 4, "Completed" );

			return null;
		}

		private void SetProgress( int stepNumber, string message )
		{
			// Writes the field directly rather than through StatusPercentComplete's range check;
			// step 4 gives 100.
			this.percentCompleted = ( stepNumber * 100 ) / 4;
			this.statusMsg = "Code Validation: " + message;
		}

		private string statusMsg = "";

		public string StatusMessage
		{
			get { return statusMsg; }
			set { statusMsg = value; }
		}

		private int percentCompleted = 0;

		public int StatusPercentComplete
		{
			get { return percentCompleted; }
			set
			{
				// Values outside 0–100 are ignored and the previous value is kept.
				if ( value >= 0 && value <= 100 )
				{
					percentCompleted = value;
				}
			}
		}

		private bool cancelFlag = false;

		public bool Cancel
		{
			get { return cancelFlag; }
			set { cancelFlag = value; }
		}

		#endregion

		/// <summary>
		/// Keeps, in input order, the superbills whose current payer does not route through
		/// emedixClearinghouses.
		/// </summary>
		public Guid[] RemoveSuperbillsWithEmedixPayer( Guid[] superbillUids, ObjectContext oc )
		{
			List<Guid> resultList = new List<Guid>();
			for ( int i = 0; i < superbillUids.Length; i++ )
			{
				if ( !this.IsEmedixCurrentPayerClearinghouseForSuperbill( oc, superbillUids[i] ) )
					resultList.Add( superbillUids[i] );
			}
			return resultList.Cast<Guid>().ToArray();
		}

		/// <summary>
		/// sbUid must name an existing superbill. Returns false when no liability owner is
		/// determined or any link from account insurance to electronic payer is missing; true only
		/// when the payer's clearinghouse is in emedixClearinghouses.
		/// </summary>
		public bool IsEmedixCurrentPayerClearinghouseForSuperbill( ObjectContext oc, Guid sbUid )
		{
			Superbill.LiabilityOwnerDeterminationEnum liabilityReason;
			Superbill sb = new SuperbillFactory( oc ).FindObject( sbUid );
			int? payer = sb.GetCurrentLiabilityOwner( out liabilityReason );
			if ( liabilityReason == Superbill.LiabilityOwnerDeterminationEnum.None )
				return false;

			// When a liability reason exists, payer is expected to have a value.
			AccountInsurance ai = sb.GetAccountInsurance( payer.Value );
			PersonInsurancePlan pip = ai != null ? ai.PersonInsurancePlan : null;
			InsurancePlan ip = pip != null ? pip.InsurancePlan : null;
			InsuranceCarrier ic = ip != null ? ip.InsuranceCarrier : null;
			ListElectronicPayer ep = ic != null ? ic.ElectronicPayer : null;

			return ep != null && this.emedixClearinghouses.Contains( ep.ClaimClearingHouseUid );
		}

		/// <summary>
		/// A non-empty visitUid picks the visit stylesheet, choosing _V2 when the clearinghouse
		/// record exists and is active. Otherwise the superbill _V2 stylesheet is chosen only when
		/// the superbill's payer is in emedixClearinghouses.
		/// </summary>
		public string GetXslt( ObjectContext oc, Guid sbUid, Guid visitUid )
		{
			if ( !visitUid.Equals( Guid.Empty ) )
			{
				ListClaimClearingHouse clearingHouse = new ListClaimClearingHouseFactory( oc ).FindObject( SystemGuid.ClaimClearingHouseEmedixUid );
				if ( clearingHouse != null && !clearingHouse.Inactive )
					return "ProduceAlphaIIVisitDocument_V2.xslt";

				// Fall back to the original version if the Emedix clearinghouse is missing or inactive.
				return "ProduceAlphaIIVisitDocument.xslt";
			}

			//No Visit case 
			if ( !sbUid.Equals( Guid.Empty ) && this.IsEmedixCurrentPayerClearinghouseForSuperbill( oc, sbUid ) )
				return "ProduceAlphaIISuperbillDocument_V2.xslt";
			return "ProduceAlphaIISuperbillDocument.xslt";
		}
	}
}
