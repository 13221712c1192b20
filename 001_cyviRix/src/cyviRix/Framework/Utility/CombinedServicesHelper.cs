/*
 * Merges matching procedure lines from several superbills onto a single target superbill under the
 * combined-services add-in. Callers pass a map of superbill uid to selected procedure uids, built
 * from grid rows or from a stored-procedure fetch in the automated path, into CombineServices.
 * CombineServices works in a sibling context and calls combineServices, which loads existing
 * targets, filters every loaded procedure, and finds or creates a target through
 * CombinedServicesCompareWrapper equality. It then copies units, modifiers, diagnoses, notes and a
 * link record, clears the source's charges and sets final statuses. Settings are reread from the
 * add-in's XML configuration each time they are looked up.
 */
using Neo.Core;
using cyviRix.Framework.Reporting;
using Neo.Framework;
using cyviRix.Framework.NeoWrapper;
using System.Collections.ObjectModel;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;

namespace cyviRix.Framework.Utility
{

	/// <summary>
	/// Every member reached from outside is static; the one static field is the settings object
	/// kept from the most recent lookup.
	/// </summary>
	public class CombinedServicesHelper
	{

		/// <summary>
		/// Replaced on every getCombinedServicesSettings call and shared by all callers, so it only
		/// ever holds the newest snapshot.
		/// </summary>
		static CombinedServicesSettings _combinedServicesSettings; 

		/// <summary>
		/// Pairs a target superbill with the source procedures merged into it; a list of these goes
		/// to the confirm delegate before anything is saved.
		/// </summary>
		public class CombinedSuperbill
		{
			public CombinedSuperbill(Superbill superbill)
			{
				_superbill = superbill;
			}

			Superbill _superbill;
			public Superbill Superbill
			{
				get
				{
					return _superbill;
				}
			}

			/// <summary>
			/// Kept free of duplicates by AddSourceSuperbillProcedure, so adding the same procedure
			/// twice records it once.
			/// </summary>
			List<SuperbillProcedure> _sourceSuperbillProcedureList = new List<SuperbillProcedure>();
			public void AddSourceSuperbillProcedure( SuperbillProcedure superbillProcedure )
			{
				if (!_sourceSuperbillProcedureList.Contains(superbillProcedure))
				{
					_sourceSuperbillProcedureList.Add(superbillProcedure);
				}
			}

			public ReadOnlyCollection<SuperbillProcedure> SourceSuperbillProcedureList
			{
				get
				{
					return _sourceSuperbillProcedureList.AsReadOnly();
				}
			}

			/// <summary>
			/// Joins the ExternalIDs of the distinct parent superbills of the sources; sources from
			/// superbills A, A and B give "A, B", and no sources give an empty string.
			/// </summary>
			public string SourceSuperbillCommaDelimitedList
			{
				get
				{
					StringBuilder sb = new StringBuilder();
					foreach (Superbill superbill in this.getSourceSuperbillList())
					{
						if (sb.Length > 0)
						{
							sb.Append(", ");
						}
						sb.Append( superbill.ExternalID );
					}
					return sb.ToString();
				}
			}

			/// <summary>
			/// Collects each source's parent superbill once, in the order the sources were added.
			/// </summary>
			List<Superbill> getSourceSuperbillList()
			{
				List<Superbill> superbillList = new List<Superbill>();

				foreach (SuperbillProcedure superbillProcedure in _sourceSuperbillProcedureList)
				{
					if (!superbillList.Contains( superbillProcedure.Superbill))
					{
						superbillList.Add( superbillProcedure.Superbill );
					}
				}
				return superbillList;
			}
		}

		#region CombinedServicesCompareWrapper

		/// <summary>
		/// Puts a target Superbill and a candidate SuperbillProcedure on the same comparison keys.
		/// A Superbill supplies its Default* fields and its first procedure; a procedure supplies
		/// its parent superbill's fields and its own ProcedureUid.
		/// </summary>
		class CombinedServicesCompareWrapper
		{
			/// <summary>
			/// Any other type throws, and so does null, because a null reference fails both type
			/// tests.
			/// </summary>
			public CombinedServicesCompareWrapper(Object superbillOrSuperbillProcedure)
			{
				if ((superbillOrSuperbillProcedure is Superbill) || 
					(superbillOrSuperbillProcedure is SuperbillProcedure))
				{
					_superbillOrSuperbillProcedure = superbillOrSuperbillProcedure;
				}
				else
				{
					throw new ApplicationException( "Developer Error" );
				}
			}

			/// <summary>
			/// Returns null when a procedure is wrapped; ModifierListsMatch uses that null to
			/// choose which side to read.
			/// </summary>
			Superbill Superbill
			{
				get
				{
					if(!(_superbillOrSuperbillProcedure is Superbill))
					{
						return null;
					}
					return ( Superbill ) _superbillOrSuperbillProcedure;
				}
			}

			SuperbillProcedure SuperbillProcedure
			{
				get
				{
					if (!(_superbillOrSuperbillProcedure is SuperbillProcedure))
					{
						return null;
					}
					return (SuperbillProcedure)_superbillOrSuperbillProcedure;
				}
			}

			public Guid AccountUid
			{
				get
				{
					if (_superbillOrSuperbillProcedure is Superbill)
					{
						return ( (Superbill)_superbillOrSuperbillProcedure  ).AccountUid;
					}
					return ((SuperbillProcedure)_superbillOrSuperbillProcedure).Superbill.AccountUid;
				}
			}

			/// <summary>
			/// For a superbill this is the first procedure's ProcedureUid, or Guid.Empty when the
			/// superbill has no procedures.
			/// </summary>
			public Guid ProcedureUid
			{
				get
				{
					if (_superbillOrSuperbillProcedure is Superbill)
					{
						return getFirstProcedureCodeUid((Superbill)_superbillOrSuperbillProcedure);
					}
					return ((SuperbillProcedure)_superbillOrSuperbillProcedure).ProcedureUid;
				}
			}

			/// <summary>
			/// Compares only the modifiers listed in the settings. A wrapped superbill is
			/// represented by its first procedure, so it is assumed to have at least one procedure.
			/// </summary>
			public static bool ModifierListsMatch(CombinedServicesCompareWrapper x, CombinedServicesCompareWrapper y, WorkflowLog workflowLog)
			{
				WorkflowLog log = WorkflowLog.Create("Modifier Lists Match", workflowLog);

				SuperbillProcedure xFork = (x.SuperbillProcedure != null) ? x.SuperbillProcedure : x.Superbill.SuperbillProcedureSuperbill[0];
				SuperbillProcedure yFork = (y.SuperbillProcedure != null) ? y.SuperbillProcedure : y.Superbill.SuperbillProcedureSuperbill[0];

				// When neither procedure has any modifier, the modifier key matches without
				// looking at the configured list.
				if ( xFork.SuperbillProcedureModifierSuperbillProcedure.Count + yFork.SuperbillProcedureModifierSuperbillProcedure.Count == 0)
				{
					log.Add("Match - Neither SBP has any modifiers", true );
					return true; // no modifiers at all -> match 
				}

				// Each list keeps only configured modifiers, once each, so the checks below
				// compare two sets.
				List<Guid> xModifierUidList = getMatchingModifierUids(xFork, log);
				List<Guid> yModifierUidList = getMatchingModifierUids(yFork, log);

				// When modifiers exist but none are configured ones, the lines do not match. For
				// example, x holds one unconfigured modifier and y holds none: the raw total is 1,
				// both filtered lists are empty, and the result is false.
				if (xModifierUidList.Count + yModifierUidList.Count == 0)
				{
					log.Add("No Modifier Matches On Either Object - No Match", true);
					return false;
				}

				// if the counts differ -> not match
				if (xModifierUidList.Count != yModifierUidList.Count)
				{
					log.Add("Modifier List Counts Mismatch - No Match", true);
					return false ;
				}

				// Equal counts plus containment amount to set equality because both lists are
				// deduplicated; {A,B} against {B,A} matches.
				foreach (Guid modifierUid in xModifierUidList)
				{
					if (!yModifierUidList.Contains( modifierUid ))
					{
						log.Add("Modifier Not Contained In List - No Match", true);
						return false;
					}
				}

				log.Add("Match - No exclusions found", true);
					
				// all settings match -> match
				return true;
			}


			/// <summary>
			/// A superbill is read through its Default* field and a procedure through its parent's
			/// plain field. createOrGetSuperbill copies the plain values into the Default* fields
			/// of new targets, so a target and its sources agree.
			/// </summary>
			public Guid FinancialCenterUid
			{
				get
				{
					if (_superbillOrSuperbillProcedure is Superbill)
					{
						return ((Superbill)_superbillOrSuperbillProcedure).DefaultFinancialCenterUid;
					}
					return ((SuperbillProcedure)_superbillOrSuperbillProcedure).Superbill.FinancialCenterUid;
				}
			}

			public Guid ServiceSiteUid
			{
				get
				{
					if (_superbillOrSuperbillProcedure is Superbill)
					{
						return ((Superbill)_superbillOrSuperbillProcedure).DefaultServiceSiteUid;
					}
					return ((SuperbillProcedure)_superbillOrSuperbillProcedure).Superbill.ServiceSiteUid;
				}
			}

			public DateTime ServiceDateStart
			{
				get
				{
					if (_superbillOrSuperbillProcedure is Superbill)
					{
						return (DateTime) ((Superbill)_superbillOrSuperbillProcedure).ServiceDateStart;
					}
					return (DateTime) ((SuperbillProcedure)_superbillOrSuperbillProcedure).Superbill.ServiceDateStart;
				}
			}

			Object _superbillOrSuperbillProcedure;

			/// <summary>
			/// This is an overload that takes a log, not an override of object.Equals. The six
			/// flags feed only the logged detail line; the condition below decides the result again
			/// and short-circuits at the first key that differs.
			/// </summary>
			public bool Equals(CombinedServicesCompareWrapper value, WorkflowLog workflowLog)
			{
				bool result = false;
				WorkflowLog log = WorkflowLog.Create("Evaluate Equals", workflowLog);

				bool accountsMatch = this.AccountUid == value.AccountUid;
				bool proceduresMatch = this.ProcedureUid == value.ProcedureUid;
				bool modifiersMatch = CombinedServicesCompareWrapper.ModifierListsMatch( this, value, log );
				bool financialCentersMatch = this.FinancialCenterUid == value.FinancialCenterUid;
				bool servicesitesMatch = this.ServiceSiteUid == value.ServiceSiteUid;
				bool serviceDatesStartMatch = this.ServiceDateStart == value.ServiceDateStart;

				String matchAttributes = String.Format( "accountsMatch: {0} proceduresMatch: {1} modifiersMatch: {2} financialCentersMatch: {3} servicesitesMatch: {4} serviceDatesStartMatch: {5}",
																accountsMatch, proceduresMatch, modifiersMatch, financialCentersMatch, servicesitesMatch, serviceDatesStartMatch);

				log.Add( String.Format( "Match Detail: {0}", matchAttributes ), true );

				// A line joins a target only when account, procedure code, configured modifiers,
				// financial center, service site and start date all agree.
				if (this.AccountUid == value.AccountUid &&
					this.ProcedureUid == value.ProcedureUid &&
					CombinedServicesCompareWrapper.ModifierListsMatch(this, value, log) &&
					this.FinancialCenterUid == value.FinancialCenterUid &&
					this.ServiceSiteUid == value.ServiceSiteUid &&
					this.ServiceDateStart == value.ServiceDateStart )
				{
					result = true;
				}
				else
				{
					result = false;
				}

				log.Add(String.Format("Equals Returns: {0}", result ), true);
				return result;
			}
		}

		#endregion CombinedServicesCompareWrapper


		#region BUILD CombinedServicesSettings
		/// <summary>
		/// Snapshot of the add-in configuration, taken when the object is constructed. The internal
		/// constructor leaves getCombinedServicesSettings as the way to build one from outside this
		/// assembly.
		/// </summary>
		public class CombinedServicesSettings
		{
			internal CombinedServicesSettings(ObjectContext objectContext)
			{
				setup(objectContext);
			}

			/// <summary>
			/// Order matters. The enabled flag gates the five core lists, and IsAddInSetup reads
			/// those lists, so procedures, day counts and the automated flag load only when the
			/// add-in is fully configured.
			/// </summary>
			void setup(ObjectContext objectContext)
			{
				_isAddInEnabled = ListAddIn.IsAddInEnabled( SystemGuid.AddIn_CombinedServices, objectContext );

				if (IsAddInEnabled)
				{
					_providers = getAttributeUids(objectContext, CombinedServicesAttribute.Provider);
					_modifiers = getAttributeUids(objectContext, CombinedServicesAttribute.Modifiers);
					_payers = getAttributeUids(objectContext, CombinedServicesAttribute.Payers);

					_successStatuses = getAttributeUids(objectContext, CombinedServicesAttribute.SuccessStatus);
					_exceptionStatuses = getAttributeUids(objectContext, CombinedServicesAttribute.ExceptionStatus );
				}

				if (IsAddInSetup)
				{
					_procedures = getAttributeUids(objectContext, CombinedServicesAttribute.Procedures);
					// A missing day value gives an empty list and [0] throws; the catch then keeps
					// the defaults of 30 and 3. If only the second read fails, the first value is
					// kept.
					try
					{
						_daysToReview = getAttributeInts(objectContext, CombinedServicesAttribute.DaysToReview)[ 0 ];
						_daysToDelayReview = getAttributeInts(objectContext, CombinedServicesAttribute.DaysToDelayReview)[0];
					}
					catch
					{
					}
				}

				// The flag depends only on whether a product parameter with this uid exists; none
				// of its values are read.
				if (IsAddInSetup)
				{
					Guid showCombinedServicesAutomatedListProductParameterUid = new Guid("266E0801-BA56-414C-8D50-46A58E2ECDA7");
					ListProductParameter param = new ListProductParameterFactory(objectContext).FindObject(showCombinedServicesAutomatedListProductParameterUid);
					if(param != null )
					{
						_isShowCombinedServicesAutomatedEnabled = true;
					}
				}

			}

			bool _isShowCombinedServicesAutomatedEnabled = false;
			internal bool ShowCombinedServicesAutomatedEnabled
			{
				get
				{
					return _isShowCombinedServicesAutomatedEnabled;
				}
			}

			bool _isAddInEnabled = false;
			internal bool IsAddInEnabled
			{
				get
				{
					return _isAddInEnabled;
				}
			}

			/// <summary>
			/// Requires the add-in to be enabled and providers, modifiers, payers and both statuses
			/// to be non-empty; the procedure list is not required here.
			/// </summary>
			internal bool IsAddInSetup
			{
				get
				{
					return IsAddInEnabled &&
							_providers.Count > 0 &&
							_modifiers.Count > 0 &&
							_payers.Count > 0 &&
							_successStatuses.Count > 0 &&
							_exceptionStatuses.Count > 0;
				}
			}

			/// <summary>
			/// Adds the procedure list to the requirements of IsAddInSetup.
			/// </summary>
			internal bool IsAddInSetupForAutomated
			{
				get
				{
					return IsAddInSetup &&
								_procedures.Count > 0 &&
								_exceptionStatuses.Count > 0;
				}
			}

			/// <summary>
			/// Guid parsing happens outside getAttributeStrings' try. A malformed entry therefore
			/// throws FormatException out through setup and the constructor, which do not catch it.
			/// </summary>
			static List<Guid> getAttributeUids(ObjectContext objectContext, CombinedServicesAttribute attribute)
			{
				List<Guid> tmp = new List<Guid>();

				List<String> strResults = getAttributeStrings( objectContext, attribute );
				foreach(String item in strResults )
				{
					tmp.Add( new Guid( item) );
				}
				return tmp;
			}

			/// <summary>
			/// int.Parse failures propagate to the caller; in setup that is inside the try, so a
			/// bad day value falls back to its default.
			/// </summary>
			static List<int> getAttributeInts(ObjectContext objectContext, CombinedServicesAttribute attribute)
			{
				List<int> tmp = new List<int>();

				List<String> strResults = getAttributeStrings(objectContext, attribute);
				foreach (String item in strResults)
				{
					tmp.Add( int.Parse( item) );
				}
				return tmp;
			}

			/// <summary>
			/// Reads one setting from the add-in's ConfigurationData. It wraps the data in a root
			/// element so it loads as one XML document, then takes the Control element whose Name
			/// matches and splits its Guid or Value attribute on ';'. An attribute of "g1;g2"
			/// yields ["g1", "g2"]. A missing or inactive add-in, bad XML, or a missing node or
			/// attribute all end in an empty list.
			/// </summary>
			static List<String> getAttributeStrings(ObjectContext objectContext, CombinedServicesAttribute attribute)
			{
				List<String> tmp = new List<string>();

				try
				{
					ListAddIn listAddIn = new ListAddInFactory(objectContext).FindObject(cyviRix.Prm.BusinessObject.SystemGuid.AddIn_CombinedServices);
					// An inactive add-in returns no values, even though IsAddInEnabled is decided
					// separately by ListAddIn.IsAddInEnabled.
					if (listAddIn == null || listAddIn.Inactive)
					{
						return tmp;
					}

					String xml = "<CombinedServices>" + listAddIn.ConfigurationData + "</CombinedServices>";
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(xml);

					String mappingAttribute = string.Empty;
					// Every setting is read from the Guid attribute except the two day spinners,
					// which switch to Value below.
					String resultsAttribute = "Guid";

					switch (attribute)
					{
						case CombinedServicesAttribute.Modifiers:
							mappingAttribute = "_findModifier";
							break;
						case CombinedServicesAttribute.Provider:
							mappingAttribute = "_findProvider";
							break;
						case CombinedServicesAttribute.Payers:
							mappingAttribute = "_findPayer";
							break;
						case CombinedServicesAttribute.Procedures:
							mappingAttribute = "_findProcedure";
							break;
						case CombinedServicesAttribute.SuccessStatus:
							mappingAttribute = "_findSuccessStatus";
							break;
						case CombinedServicesAttribute.ExceptionStatus:
							mappingAttribute = "_findExceptionStatus";
							break;
						case CombinedServicesAttribute.DaysToReview:
							mappingAttribute = "_spinnerDaysToReview";
							resultsAttribute = "Value";
							break;
						case CombinedServicesAttribute.DaysToDelayReview:
							mappingAttribute = "_spinnerDaysToDelayReview";
							resultsAttribute = "Value";
							break;
					}

					XmlNode node = doc.SelectSingleNode("//Control[@Name='" + mappingAttribute + "']");

					String valueStr = node.Attributes[ resultsAttribute ].Value;

					// An empty attribute gives an empty list rather than a single empty entry.
					if (valueStr.Length > 0)
					{
						String[] providerUidList = node.Attributes[resultsAttribute].Value.Split(new char[] { ';' });
						foreach (String providerUid in providerUidList)
						{
							tmp.Add(providerUid);
						}
					}
				}
				catch
				{
				}

				return tmp;
			}

			enum CombinedServicesAttribute
			{
				Payers = 0,
				Modifiers = 1,
				Provider = 2,
				Procedures = 3,
				SuccessStatus = 4,
				ExceptionStatus = 5,
				DaysToReview = 6,
				DaysToDelayReview = 7
			}

			#region public settings

			/// <summary>
			/// Only the first configured provider is used, as claiming and rendering provider on
			/// new targets; with none configured the value is Guid.Empty.
			/// </summary>
			List<Guid> _providers = new List<Guid>();
			internal Guid ProviderUid
			{
				get
				{
					if (_providers.Count <= 0)
					{
						return Guid.Empty;
					}
					return _providers[0];
				}
			}

			List<Guid> _modifiers = new List<Guid>();
			internal List<Guid> ModifierUidList
			{
				get
				{
					return _modifiers;
				}
			}

			List<Guid> _payers = new List<Guid>();
			internal List<Guid> PayerUidList
			{
				get
				{
					return _payers;
				}
			}

			List<Guid> _procedures = new List<Guid>();
			internal List<Guid> ProcedureUidList
			{
				get
				{
					return _procedures;
				}
			}

			List<Guid> _successStatuses = new List<Guid>();
			/// <summary>
			/// Only the first configured status is used; Guid.Empty when none is configured, though
			/// IsAddInSetup already rejects that case.
			/// </summary>
			internal Guid SuccessStatusUid
			{
				get
				{
					if (_successStatuses.Count <= 0)
					{
						return Guid.Empty;
					}
					return _successStatuses[0];
				}
			}

			List<Guid> _exceptionStatuses = new List<Guid>();
			internal Guid ExceptionStatusUid
			{
				get
				{
					if (_exceptionStatuses.Count <= 0)
					{
						return Guid.Empty;
					}
					return _exceptionStatuses[0];
				}
			}

			/// <summary>
			/// Defaults used when the configuration has no value, the value cannot be parsed, or
			/// the add-in is not fully set up.
			/// </summary>
			int _daysToReview = 30;
			public  int DaysToReview
			{
				get
				{
					return _daysToReview;
				}
			}

			int _daysToDelayReview = 3;
			public  int DaysToDelayReview
			{
				get
				{
					return _daysToDelayReview;
				}
			}


			#endregion 
		}
		#endregion BUILD CombinedServicesSettings



		/// <summary>
		/// Groups selected grid rows by SuperbillUid. The first element picks the row type, and
		/// every element is then cast to that type by the foreach, so a mixed list throws
		/// InvalidCastException. Rows (S1,P1), (S1,P2) and (S2,P3) give {S1:[P1,P2], S2:[P3]}. An
		/// empty list, or a first element of another type, gives an empty dictionary.
		/// </summary>
		public static Dictionary<Guid, List<Guid>> BuildSuperbillDictionary(IList selectedItems)
		{
			Dictionary<Guid, List<Guid>> superbillToProcedureDictionary = new Dictionary<Guid, List<Guid>>();
			if( selectedItems.Count > 0  && selectedItems[0] is ViewSuperbillProcedureScrub )
			{
				foreach (ViewSuperbillProcedureScrub selectedItem in selectedItems)
				{
					if (!superbillToProcedureDictionary.ContainsKey(selectedItem.SuperbillUid))
					{
						superbillToProcedureDictionary.Add(selectedItem.SuperbillUid, new List<Guid>());
					}
					superbillToProcedureDictionary[selectedItem.SuperbillUid].Add(selectedItem.SuperbillProcedureUid);
				}
			}
			else if( selectedItems.Count > 0 && selectedItems[0] is ViewSuperbillProcedureScrubFullInsurance )
			{
				foreach (ViewSuperbillProcedureScrubFullInsurance selectedItem in selectedItems)
				{
					if (!superbillToProcedureDictionary.ContainsKey(selectedItem.SuperbillUid))
					{
						superbillToProcedureDictionary.Add(selectedItem.SuperbillUid, new List<Guid>());
					}
					superbillToProcedureDictionary[selectedItem.SuperbillUid].Add(selectedItem.SuperbillProcedureUid);
				}
			}
			return superbillToProcedureDictionary;
		}

		/// <summary>
		/// Rows come from the automated fetch: Value holds the superbill uid and Name holds the
		/// procedure uid. A value that is not a Guid throws FormatException.
		/// </summary>
		static Dictionary<Guid, List<Guid>> BuildSuperbillDictionary(IEntityObjectList<NameValuePair> nvpList)
		{
			Dictionary<Guid, List<Guid>> superbillToProcedureDictionary = new Dictionary<Guid, List<Guid>>();
			foreach (NameValuePair nvp in nvpList)
			{
				Guid superbillUid = new Guid(nvp.Value);
				Guid superbillProcedureUid = new Guid(nvp.Name);

				if (!superbillToProcedureDictionary.ContainsKey(superbillUid))
				{
					superbillToProcedureDictionary.Add(superbillUid, new List<Guid>());
				}
				superbillToProcedureDictionary[superbillUid].Add(superbillProcedureUid);
			}
			return superbillToProcedureDictionary;
		}


		/// <summary>
		/// Creates a working AR batch, runs one pass per one-day window, then removes the batch.
		/// With daysToReview 30 and daysToDelayReview 3 the passes are (30,29), (29,28) and so on
		/// down to (4,3), which is 27 passes. If daysToReview minus 1 is below daysToDelayReview,
		/// no pass runs.
		/// </summary>
		public static void CombineServicesAutomated(ObjectContext objectContext, int daysToReview, int daysToDelayReview, Guid currentUserUid, WorkflowLog workflowLog)
		{
			ARBatchInfo arBatch = createDefaultBatch( objectContext, workflowLog );
			if (arBatch == null)
			{
				workflowLog.Add("Batch Not Created, Exiting CombineServicesAutomated", true );
				return;
			}
			try
			{
				workflowLog.Add( string.Format("Days To Review: {0}  Days To Delay Review: {1}", daysToReview, daysToDelayReview ), true );
				for (int ii = daysToReview; ii-1 >= daysToDelayReview; ii--)
				{
					// Each pass gets its own sibling context, disposed afterwards, so entities
					// loaded in one window do not carry into the next.
					using (ObjectContext objContext = objectContext.CreateSiblingContext())
					{
						combineServicesAutomated(objContext, ii, ii - 1, currentUserUid, workflowLog, arBatch.ARBatchUid);
					}
				}
			}
			catch (Exception ex)
			{
				workflowLog.Add(String.Format("Exception: {0}", ex.Message), true);
			}
			ARBatch.RemoveBatchImmediately(objectContext, arBatch.ARBatchUid, workflowLog);

		}

		/// <summary>
		/// One automated window. It sends the configured payer uids as a comma-joined string to the
		/// target-list stored procedure, reads back the NameValuePair rows the context then holds,
		/// and hands them to CombineServices with no confirm delegate, so matches are saved without
		/// prompting. The returned message is discarded.
		/// </summary>
		static void combineServicesAutomated(ObjectContext objectContext, int daysToReview, int daysToDelayReview, Guid currentUserUid, WorkflowLog workflowLog, Guid arBatchUid)
		{
			WorkflowLog log = WorkflowLog.Create( string.Format( "Combine Services Automated {0}", daysToReview ), workflowLog);
			
			List<Guid> payerUidList = getCombinedServicesSettings(objectContext).PayerUidList;

			StringBuilder payerUidListStr = new StringBuilder();
			foreach (Guid payerUid in payerUidList)
			{
				if (payerUidListStr.Length > 0)
				{
					payerUidListStr.Append(",");
				}
				payerUidListStr.Append(payerUid);
			}

			objectContext.FetchEntityList("LoadSuperbillsForCombinedServices_TargetList",
						 new object[] {
						"@daysToReview", daysToReview,
						"@daysToDelayReview", daysToDelayReview,
						"@payerUidList", payerUidListStr.ToString()
					 });

			// A fetch specification with only a type returns every NameValuePair in this context,
			// which in a fresh sibling context means the rows just fetched.
			FetchSpecification findSuperbills = new FetchSpecification( typeof(NameValuePair) );
			IEntityObjectList<NameValuePair> list = objectContext.GetObjects<NameValuePair>(findSuperbills);
			log.Add( string.Format( "Superbill Procedures Loaded For Combination: {0}", list.Count ), true );

			if (list.Count > 0)
			{
				Dictionary<Guid, List<Guid>> dict = BuildSuperbillDictionary(list);
				string message;
				CombineServices(objectContext, currentUserUid, dict, arBatchUid, null, out message, log);
			}
		}

		/// <summary>
		/// Returns true only when at least one target was built and SaveChanges ran. Work happens
		/// in a sibling of oc, and changes are saved only after the confirm delegate agrees or when
		/// no delegate is given. A declined confirmation returns false with an empty message.
		/// </summary>
		public static bool CombineServices(ObjectContext oc, Guid currentUserUid, Dictionary<Guid, List<Guid>> superbillDictionary, Guid arBatchUid, ConfirmCombineServicesDelegate confirmCombineServices, out String message, WorkflowLog workflowLog)
		{
			bool result = false;

			message = String.Empty;
			
			WorkflowLog log = WorkflowLog.Create(  "CombineServices", workflowLog );;
			
			if ( superbillDictionary.Count == 0)
			{
				message = "No superbills selected";
				log.Add( message, true );
				return false;
			}

			using (ObjectContext context = oc.CreateSiblingContext())
			{
				// Settings are read through the new context, so the add-in check reflects that
				// context's data.
				if( !getCombinedServicesSettings(context).IsAddInSetup )
				{
					message = "AddIn not completely configured";
					log.Add( message, true );
					return false;
				}

				List<CombinedSuperbill> newSuperbillList = null;
				// combineServices fills newSuperbillList with both preloaded existing targets and
				// targets created in this call.
				if (!combineServices(context, currentUserUid, superbillDictionary, arBatchUid, out newSuperbillList, out message, log))
				{
					return false;
				}

				if (newSuperbillList != null && newSuperbillList.Count > 0)
				{
					if (confirmCombineServices == null || confirmCombineServices.Invoke( newSuperbillList ) == true )
					{
						context.SaveChanges();
						result = true;
					}
				}
				else
				{
					message = "No services combined.";
					log.Add( message, true );
				}
			}
			return result;
		}

		/// <summary>
		/// Receives the targets before saving; returning false leaves the sibling context unsaved.
		/// </summary>
		public delegate bool ConfirmCombineServicesDelegate(List<CombinedSuperbill> superbillList);


		/// <summary>
		/// Needs PracticeSettings.DefaultSystemARBatchOwnerUid as the batch owner; returns null
		/// when it is empty. The batch is dated today.
		/// </summary>
		static ARBatchInfo createDefaultBatch(ObjectContext objectContext, WorkflowLog workflowLog)
		{
			WorkflowLog log = WorkflowLog.Create("createDefaultBatch", workflowLog);	
			Guid superbillOwnerUid = Guid.Empty;
			PracticeSettings practiceSettings = PracticeSettings.GetPracticeSettings(objectContext);
		
			superbillOwnerUid = practiceSettings.DefaultSystemARBatchOwnerUid;
			if (superbillOwnerUid == Guid.Empty)
			{
				log.Add( "PracticeSettings.DefaultSystemARBatchOwnerUid must be defined.", true );
				return null;
			}

			ARBatchInfo arBatchInfo = ARBatch.CreateBatchImmediately( objectContext, "Combined Services", true, NeoDate.Today, "Combined Services Job", superbillOwnerUid, false, log );
			
			return arBatchInfo;
		}

		public static bool ShowCombinedServicesAutomated(ObjectContext objectContext)
		{
			return getCombinedServicesSettings(objectContext).ShowCombinedServicesAutomatedEnabled;
		}

		public static bool IsCombinedServicesAddInEnabled(ObjectContext objectContext)
		{
			return getCombinedServicesSettings(objectContext).IsAddInEnabled;
		}

		public static CombinedServicesSettings GetCombinedServicesSettings(ObjectContext objectContext)
		{
			return getCombinedServicesSettings(objectContext);
		}

		/// <summary>
		/// Builds a new settings object on every call, rereading the add-in configuration through
		/// the given context, and stores it in the static field. Each caller therefore sees current
		/// configuration, at the cost of a reload per call, including per procedure inside loops.
		/// </summary>
		static CombinedServicesSettings getCombinedServicesSettings(ObjectContext objectContext)
		{
			if (_combinedServicesSettings != null)
			{
				_combinedServicesSettings = null;
			}
			_combinedServicesSettings = new CombinedServicesSettings(objectContext);
			return _combinedServicesSettings;
		}

		/// <summary>
		/// Core of the merge. It loads candidate superbills and existing targets, then checks the
		/// batch is open. It filters every loaded procedure, finds or creates a target for each
		/// survivor, copies the line into the target, clears the source's charges, and finally
		/// settles superbill statuses. Nothing is saved here; saving is left to CombineServices.
		/// </summary>
		static bool combineServices(ObjectContext objectContext, Guid currentUserUid, Dictionary<Guid, List<Guid>> superbillDictionary, Guid arBatchUid, out List<CombinedSuperbill> superbillOutputList, out string message, WorkflowLog workflowLog)
		{
			WorkflowLog log = WorkflowLog.Create( "combineServices", workflowLog);
			message = String.Empty;

			// LOAD CURRENT BOUND TARGET SUPERBILLS
			superbillOutputList = new List<CombinedSuperbill>();
			// Superbills that already carry target link records become the starting list, so new
			// sources can be matched to them as well as to targets created in this call.
			loadSuperbillsForCombinedServices(objectContext, superbillDictionary, arBatchUid, out superbillOutputList);
			log.Add(String.Format("LoadSuperbillsForCombinedServices on {0} Superbills", superbillDictionary.Count ), true);
			log.Add(String.Format("LoadSuperbillsForCombinedServices added {0} already targeted Superbills", superbillOutputList.Count), true);

			// The batch is checked only after loading, so an invalid batch still costs the fetch
			// but returns false before any change is made.
			ARBatch batch = new ARBatchFactory(objectContext).FindObject(arBatchUid);
			if (batch == null || batch.ARBatchState != ARBatchStateEnum.Open)
			{
				if (batch != null)
				{
					message = "Batch (" + batch.Name + ") is not open.  Please provide an open batch for combining services";
				}
				else
				{
					message = "Batch not provided.  Please provide an open batch for combining services";
				}
				log.Add( message, true );
				return false;
			}

			// WE WILL TARGET ALL SUPERBILL PROCEDURES
			FetchSpecification findSuperbillProcedures = new FetchSpecification(typeof(SuperbillProcedure));

			IEntityObjectList<SuperbillProcedure> superbillProcedureList = objectContext.GetObjects<SuperbillProcedure>(findSuperbillProcedures);
			
			int count = superbillProcedureList.Count;
			log.Add( String.Format( "Starting Loop with {0} Superbill Procedures", count ), true );

			CombinedSuperbill targetSuperbill = null;

			// Both status uids are read once here and reused for every rejection and in
			// post-processing.
			Guid superbillStatusSuccessUid = getCombinedServicesSettings(objectContext).SuccessStatusUid;
			Guid superbillStatusExceptionUid = getCombinedServicesSettings(objectContext).ExceptionStatusUid;

			foreach (SuperbillProcedure superbillProcedure in superbillProcedureList)
			{
				string superbillProcedureForkMarker = String.Format("Processing Superbill Procedure, {0}:{1}.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code );
				WorkflowLog sbp1ForkBatch = WorkflowLog.Create( superbillProcedureForkMarker, log);
				
				// Filters run in this order: line selected, payer configured, parent not already a
				// target, line not already a source.
				if (excludeFromProcessing(superbillDictionary, superbillProcedure.SuperbillProcedureUid))
				{
					// IN CASE YOU ARE FOLLOWING THE DEBUG TRAIL
					sbp1ForkBatch.Add( String.Format("Skipping Superbill Procedure, {0}:{1}. Not included in select list.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true );
					continue; // not selected; don't consider
				}

				if ( !isSuperbillProcedureAssociatedWithPayerList(superbillProcedure, sbp1ForkBatch) )
				{
					sbp1ForkBatch.Add(String.Format("Skipping Superbill Procedure, {0}:{1}. Not included in payer list.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					continue; // not selected; don't consider
				}

				if ( superbillProcedure.Superbill.RelSuperbillCombinedServicesTargetSuperbill.Count > 0)
				{
					sbp1ForkBatch.Add(String.Format("Skipping Superbill Procedure, {0}:{1}. Already a combination target.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					continue; // does not need to be evaluated, it already takes on combined services
				}

				if (superbillProcedure.RelSuperbillCombinedServicesSourceSuperbillProcedure.Count > 0)
				{
					sbp1ForkBatch.Add( String.Format("Skipping Superbill Procedure, {0}:{1}. Already a combination source.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					continue; // does not need to be evaluated, it already has combined services
				}

				// ****************************************
				// FIND AN EXISTING OR CREATE A NEW SUPERBILL TO BECOME THE RECEIVER OF OUR COMBINED SERVICES
				// ****************************************
				
				targetSuperbill = createOrGetSuperbill(currentUserUid, superbillOutputList, superbillProcedure, arBatchUid, superbillProcedureList, sbp1ForkBatch);
				// Null means no other compatible line exists, so a line is never turned into a
				// combined superbill on its own.
				if (targetSuperbill == null)
				{
					sbp1ForkBatch.Add(String.Format("Skipping Superbill Procedure, {0}:{1}. No match found.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					continue;
				}

				// A target whose row is still unchanged and already has link records is a
				// preloaded combined superbill. Merging into it is refused: the source superbill
				// is marked with the exception status and given a note. New targets are in the
				// Added state and pass this test.
				if (targetSuperbill.Superbill.RowState == System.Data.DataRowState.Unchanged &&
					targetSuperbill.Superbill.RelSuperbillCombinedServicesTargetSuperbill.Count > 0)
				{
					sbp1ForkBatch.Add(String.Format("Marking Superbill Procedure, {0}:{1}. Rejected, potential target is already combined.", superbillProcedure.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					superbillProcedure.Superbill.SuperbillStatusUid = superbillStatusExceptionUid;
					superbillProcedure.Superbill.AddSuperbillNote( string.Format( "Rejected from Combined Services. A combined Superbill, {0}, already exists.", targetSuperbill.Superbill.ExternalID ), null, true);
					continue;
				}

				// CREATE A COPY OF THE SUPERBILL PROCEDURE, ATTACHED TO OUR TARGET SUPERBILL
				SuperbillProcedure newSuperbillProcedure = getFirstSuperbillProcedure(targetSuperbill.Superbill);
				if (newSuperbillProcedure == null)
				{
					sbp1ForkBatch.Add(String.Format("Creating new Superbill Procedure, {0}:{1}, into target.", targetSuperbill.Superbill.ExternalID, superbillProcedure.Procedure.Code), true);
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("SuperbillUid", targetSuperbill.Superbill.SuperbillUid);
					newSuperbillProcedure = (SuperbillProcedure)superbillProcedure.Clone(superbillProcedure.Context, dictionary );
				}
				else
				{
					sbp1ForkBatch.Add(String.Format("Adding to existing Superbill Procedure, {0}:{1}, into target.", newSuperbillProcedure.Superbill.ExternalID, newSuperbillProcedure.Procedure.Code), true);
					newSuperbillProcedure.Units += superbillProcedure.Units;
				}

				// add the superbill procedure, modifiers and diagnosis to our new superbill, and save off information descriptions
				targetSuperbill.AddSourceSuperbillProcedure(superbillProcedure);
				addModifiersToNewSuperbillProcedure(superbillProcedure, newSuperbillProcedure);
				addDiagnosesToNewSuperbillProcedure(superbillProcedure, newSuperbillProcedure);
				addSuperbillNotes(superbillProcedure, targetSuperbill.Superbill);

				// ADD THE NEW REL SUPERBILL COMBINED SERVICES RECORD WITHIN OUR NEW SUPERBILL-PROCEDURE				
				addRelSuperbillCombinedServicesRecord(objectContext, targetSuperbill.Superbill.SuperbillUid, superbillProcedure.SuperbillProcedureUid);

				// CLEAR OUT ALL PROCEDURE CHARGES ON OUR ORIGINAL SUPERBILL PROCEDURE; AND SET THE SUPERBILL STATUS TO PROCESSED SUCCESS
				clearSuperbillProcedureChargesAndSetSuccessStatusOnSuperbill(superbillProcedure, arBatchUid);
			}

			///////////////////
			// POST PROCESS
			log.Add("Post Process", true);
			// Sees every loaded line, not only processed ones, so statuses of other loaded
			// superbills can change too.
			postProcessCombineServicesToFinalizeSuperbillStatus(superbillProcedureList, superbillStatusSuccessUid, superbillStatusExceptionUid, log);

			///////////////////

			return true;

		}

		/// <summary>
		/// Returns true when the uid appears in no selected list. A null list in any entry makes
		/// this return false for every uid, treating everything as selected; the dictionaries built
		/// in this class never hold null lists.
		/// </summary>
		static bool excludeFromProcessing(Dictionary<Guid, List<Guid>> superbillDictionary, Guid superbillProcedureUidToCheck)
		{
			foreach( KeyValuePair<Guid, List<Guid>> kvp in superbillDictionary)
			{
				if( kvp.Value == null )
				{
					return false;
				}
				foreach (Guid superbillProcedureUid in kvp.Value)
				{
					if( superbillProcedureUidToCheck == superbillProcedureUid )
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A line qualifies when any of its AR ledger details has an insurance plan whose carrier
		/// is in the configured payer list. A line with no ledger details, or only details without
		/// a plan, does not qualify.
		/// </summary>
		static bool isSuperbillProcedureAssociatedWithPayerList(SuperbillProcedure superbillProcedure, WorkflowLog workflowLog)
		{ 
			Guid payerUid = Guid.Empty;
			ViewPayerPlan viewPayerPlan = null ;

			List<Guid> findPayerList = getCombinedServicesSettings(superbillProcedure.Context).PayerUidList;

			IEntityObjectList<AR_LedgerDetail> ledgerDetailList = new AR_LedgerDetailFactory( superbillProcedure.Context ).Find( "SuperbillProcedureUid = {0}", new object[] { superbillProcedure.SuperbillProcedureUid } );
			foreach (AR_LedgerDetail ledgerDetail in ledgerDetailList)
			{
				if (ledgerDetail.InsurancePlanUid != Guid.Empty)
				{
					viewPayerPlan = ( ViewPayerPlan)(new ViewPayerPlanFactory(superbillProcedure.Context)).FindFirst("InsurancePlanUid = {0}", new object[]{ ledgerDetail.InsurancePlanUid });
					if (viewPayerPlan != null && findPayerList.Contains(viewPayerPlan.InsuranceCarrierUid))
					{
						return true ;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Looks up the link first so the same source is never linked twice to one target; a new
		/// record gets only the two uids here and is saved with the context.
		/// </summary>
		static void addRelSuperbillCombinedServicesRecord(ObjectContext objectContext, Guid targetSuperbillUid, Guid sourceSuperbillProcedureUid)
		{
			RelSuperbillCombinedServicesFactory factory = new RelSuperbillCombinedServicesFactory(objectContext);
			RelSuperbillCombinedServices relSuperbillCombinedServices = factory.FindFirst("TargetSuperbillUid={0} AND SourceSuperbillProcedureUid={1}", new object[] { targetSuperbillUid, sourceSuperbillProcedureUid });
			if (relSuperbillCombinedServices == null)
			{
				relSuperbillCombinedServices = new RelSuperbillCombinedServicesFactory(objectContext).CreateObject();
				relSuperbillCombinedServices.TargetSuperbillUid = targetSuperbillUid;
				relSuperbillCombinedServices.SourceSuperbillProcedureUid = sourceSuperbillProcedureUid;
			}
		}



		/// <summary>
		/// Writes matching notes on both superbills naming the other, then validates the target.
		/// </summary>
		static void addSuperbillNotes(SuperbillProcedure sourceProcedure, Superbill targetSuperbill)
		{
			// Add a Superbill Note
			sourceProcedure.Superbill.AddSuperbillNote("Combined Services: Procedure (" + sourceProcedure.Procedure.Code + ") added to Superbill (" + targetSuperbill.ExternalID + ")", null, true);

			// Add a different Superbill Note
			targetSuperbill.AddSuperbillNote("Combined Services: Procedure (" + sourceProcedure.Procedure.Code + ") added from Superbill (" + sourceProcedure.Superbill.ExternalID + ")", null, true);
			targetSuperbill.Validate();
		}

		/// <summary>
		/// True only when the superbill and each of its procedure lines are unchanged in the
		/// context.
		/// </summary>
		static bool isSuperbillUnchanged(Superbill superbill)
		{
			if (superbill.RowState != System.Data.DataRowState.Unchanged)
			{
				return false;
			}

			foreach (SuperbillProcedure superbillProcedure in superbill.SuperbillProcedureSuperbill)
			{
				if (superbillProcedure.RowState != System.Data.DataRowState.Unchanged)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Settles statuses after a run. Unchanged combined superbills and superbills already in
		/// the success or exception status are left alone. Any other superbill with no claimable
		/// charge becomes Complete; a superbill whose only line has DontClaim set, for example, is
		/// marked Complete.
		/// </summary>
		static void postProcessCombineServicesToFinalizeSuperbillStatus(IEntityObjectList<SuperbillProcedure> superbillProcedureList, Guid successStatusUid, Guid exceptionStatusUid, WorkflowLog workflowLog = null )
		{
			WorkflowLog log = WorkflowLog.Create("postProcessCombineServicesToFinalizeSuperbillStatus", workflowLog);

			// Builds a distinct list of parent superbills, since several lines share one
			// superbill.
			IEntityObjectList<Superbill> superbillListAll = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<Superbill>();
			foreach (SuperbillProcedure superbillProcedure in superbillProcedureList)
			{
				if (!superbillListAll.Contains(superbillProcedure.Superbill))
				{
					superbillListAll.Add(superbillProcedure.Superbill);
				}
			}

			// CYCLE THROUGH THE SUPERBILLS AND, IF SUCCESS, THEN MARK THE SUPERBILL AS COMPLETE
			foreach (Superbill superbill in superbillListAll)
			{
				if (isSuperbillUnchanged(superbill) && superbill.IsCombined)
				{
					continue;
				}

				if( (superbill.SuperbillStatusUid == exceptionStatusUid) ||
						(superbill.SuperbillStatusUid == successStatusUid ) )
				{
					continue;
				}

				bool hasAChargeAmount = false;

				foreach (SuperbillProcedure superbillProcedure in superbill.SuperbillProcedureSuperbill)
				{
					// A charge counts only when TotalChargeNull has a value and the line is still
					// claimable; lines cleared by the charge-clearing step have DontClaim set.
					if (superbillProcedure.TotalChargeNull.HasValue && !superbillProcedure.DontClaim)
					{
						hasAChargeAmount = true;
						break;

					}
				}

				if (!hasAChargeAmount)
				{
					superbill.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Complete;
					log.Add(string.Format("Superbill ({0}) Status Changed To Complete", superbill.ExternalID), true );
				}
			}
		}

		/// <summary>
		/// Copies each source modifier the target line lacks, compared by ProcedureModifierUid,
		/// passing the target's uid to Clone under SuperbillProcedureUid.
		/// </summary>
		static void addModifiersToNewSuperbillProcedure(SuperbillProcedure sourceSuperbillProcedure, SuperbillProcedure targetSuperbillProcedure)
		{
			Dictionary<string, object> criteria = new Dictionary<string, object>();
			criteria.Add("SuperbillProcedureUid", targetSuperbillProcedure.SuperbillProcedureUid);

			foreach (SuperbillProcedureModifier superbillProcedureModifier in sourceSuperbillProcedure.SuperbillProcedureModifierSuperbillProcedure)
			{
				if (!superbillProcedureContainsModifer(targetSuperbillProcedure, superbillProcedureModifier))
				{
					superbillProcedureModifier.Clone(targetSuperbillProcedure.Context, criteria);
				}
			}
		}

		/// <summary>
		/// Carries diagnoses across through the 24 DiagnosisPointer slots; each nonzero pointer is
		/// a DisplayOrder on the source superbill, and Convert.ToInt32 turns a null pointer into 0.
		/// A diagnosis missing from the target superbill is cloned with DisplayOrder set to count +
		/// 1. Its pointer then goes into the target line's first empty slot unless an earlier slot
		/// already holds it. Example: the source points at D, the target has one other diagnosis,
		/// so D is cloned as 2 and target pointers [1,0,…] become [1,2,…]. With all 24 slots full,
		/// no pointer is added.
		/// </summary>
		static void addDiagnosesToNewSuperbillProcedure(SuperbillProcedure sourceSuperbillProcedure, SuperbillProcedure targetSuperbillProcedure)
		{
			Dictionary<string, object> criteria = new Dictionary<string, object>();
			criteria.Add("SuperbillUid", targetSuperbillProcedure.SuperbillUid);

			int displayOrder;
			object dxPointer;
			int intPointer;
			SuperbillDiagnosis superbillDiagnosis;
			// Holds the target-side pointer: the out value of ContainsDiagnosis when the diagnosis
			// exists, otherwise the new DisplayOrder.
			int indexOfExistingTargetDiagnosisPointer = 0;

			for (displayOrder = 1; displayOrder <= 24; displayOrder++)
			{
				dxPointer = sourceSuperbillProcedure.GetProperty("DiagnosisPointer" + displayOrder.ToString());
				if (Convert.ToInt32(dxPointer) != 0)
				{
					intPointer = Convert.ToInt32(dxPointer);
					superbillDiagnosis = sourceSuperbillProcedure.Superbill.SuperbillDiagnosisSuperbill.FindFirst("DisplayOrder = {0}", new object[] { intPointer });

					if (superbillDiagnosis != null)
					{
						if (!targetSuperbillProcedure.Superbill.ContainsDiagnosis(superbillDiagnosis, out indexOfExistingTargetDiagnosisPointer ))
						{
							int indexOfNewTargetDiagnosisPointer = targetSuperbillProcedure.Superbill.SuperbillDiagnosisSuperbill.Count + 1;
							// The same dictionary is reused, so DisplayOrder is overwritten for
							// each clone while SuperbillUid stays that of the target.
							criteria["DisplayOrder"] = indexOfNewTargetDiagnosisPointer;
							superbillDiagnosis.Clone(superbillDiagnosis.Context, criteria);
							indexOfExistingTargetDiagnosisPointer = indexOfNewTargetDiagnosisPointer;
						}

						for (int pointerIndex = 1; pointerIndex <= 24; pointerIndex++)
						{
							dxPointer = targetSuperbillProcedure.GetProperty("DiagnosisPointer" + pointerIndex.ToString());
							if (Convert.ToInt32(dxPointer) == indexOfExistingTargetDiagnosisPointer)
							{
								break;
							}
							if (Convert.ToInt32(dxPointer) == 0)
							{
								targetSuperbillProcedure.SetProperty("DiagnosisPointer" + pointerIndex.ToString(), indexOfExistingTargetDiagnosisPointer);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reloads the source line in a child context, moves its superbill to the batch, empties
		/// the allowed and copay amounts, zeroes its charges, sets DontClaim and gives the
		/// superbill the success status, then saves the child context.
		/// </summary>
		static void clearSuperbillProcedureChargesAndSetSuccessStatusOnSuperbill(SuperbillProcedure superbillProcedure, Guid arBatchUid)
		{
			Guid successStatusUid = getCombinedServicesSettings(superbillProcedure.Context).SuccessStatusUid;

			if (superbillProcedure == null)
			{
				return;
			}
			try
			{
				// Changes are saved at once through a child context. Any failure is passed on to
				// the caller, so the merge is not saved while that source line stays uncleared.
				using (ObjectContext childContext = ObjectContextFactory.CreateChildContext(superbillProcedure.Context, "ChildContext: clearSuperbillProcedureCharges"))
				{
					SuperbillProcedure superbillProcedureChild = new SuperbillProcedureFactory( childContext ).FindObject(  superbillProcedure.SuperbillProcedureUid);

					superbillProcedureChild.Superbill.DefaultBatchUid = arBatchUid;
					superbillProcedureChild.TotalAllowedNull = null;
					superbillProcedureChild.FixedCopayAmountNull = null;
					superbillProcedureChild.ProcedureAllowedNull = null;
					superbillProcedureChild.ProcedureCharge = 0;
					superbillProcedureChild.TotalCharge = 0;
					superbillProcedureChild.DontClaim = true;
					if (superbillProcedureChild.Superbill.SuperbillStatusUid != successStatusUid)
					{
						superbillProcedureChild.Superbill.SuperbillStatusUid = successStatusUid;
					}
					childContext.SaveChanges();
				}
			}
			catch 
			{
				throw;
			}
		}

		/// <summary>
		/// Compares by modifier uid, read through ProcedureModifier on the target side and directly
		/// on the candidate.
		/// </summary>
		static bool superbillProcedureContainsModifer(SuperbillProcedure superbillProcedure, SuperbillProcedureModifier modifier)
		{
			if (superbillProcedure.SuperbillProcedureModifierSuperbillProcedure.Count == 0)
			{
				return false;
			}

			foreach (SuperbillProcedureModifier superbillProcedureModifier in superbillProcedure.SuperbillProcedureModifierSuperbillProcedure)
			{
				if (superbillProcedureModifier.ProcedureModifier.ProcedureModifierUid ==  modifier.ProcedureModifierUid)
				{
					return true;
				}
			}
			return false;
		}

		static Guid getFirstProcedureCodeUid(Superbill superbill)
		{
			SuperbillProcedure superbillProcedure = getFirstSuperbillProcedure(superbill);
			if (superbillProcedure != null)
			{
				return superbillProcedure.ProcedureUid;
			}
			return Guid.Empty;
		}


		/// <summary>
		/// First line in collection order, or null when the superbill is null or has no lines; a
		/// target's combined line is always this first one.
		/// </summary>
		static SuperbillProcedure getFirstSuperbillProcedure(Superbill superbill)
		{ 
			if( superbill != null && superbill.SuperbillProcedureSuperbill.Count > 0 )
			{
				return superbill.SuperbillProcedureSuperbill[0];
			}
			return null;
		}


		/// <summary>
		/// Uses the superbill's first line; a null superbill or one with no lines gives an empty
		/// list.
		/// </summary>
		static List<Guid> getMatchingModifierUids(Superbill superbill, WorkflowLog workflowLog)
		{ 
			if( superbill != null && superbill.SuperbillProcedureSuperbill.Count > 0 )
			{
				return getMatchingModifierUids(superbill.SuperbillProcedureSuperbill[0], workflowLog);
			}
			return new List<Guid>();
		}

		/// <summary>
		/// Keeps configured modifiers only, once each, and logs their ANSI codes, with "&lt;NA&gt;"
		/// for an empty uid.
		/// </summary>
		static List<Guid> getMatchingModifierUids(SuperbillProcedure superbillProcedure, WorkflowLog workflowLog)
		{
			WorkflowLog log = WorkflowLog.Create("Get Matching Modifiers", workflowLog );
			List<Guid> modifierUidList = new List<Guid>();
			StringBuilder sb = new StringBuilder();

			if (superbillProcedure != null && superbillProcedure.SuperbillProcedureModifierSuperbillProcedure.Count > 0)
			{
				log.Add( string.Format("SuperbillProcedure: {0}", superbillProcedure.SuperbillProcedureUid ), true );
				List<Guid> findModifierList = getCombinedServicesSettings(superbillProcedure.Context).ModifierUidList;

				foreach (SuperbillProcedureModifier superbillProcedureModifier in superbillProcedure.SuperbillProcedureModifierSuperbillProcedure)
				{
					if (findModifierList.Contains(superbillProcedureModifier.ProcedureModifierUid))
					{
						if (!modifierUidList.Contains(superbillProcedureModifier.ProcedureModifierUid))
						{
							modifierUidList.Add( superbillProcedureModifier.ProcedureModifierUid );

							if (sb.Length > 0)
							{
								sb.Append(",");
							}
							sb.Append(superbillProcedureModifier.ProcedureModifierUid != Guid.Empty ? superbillProcedureModifier.ProcedureModifier.ANSICode : "<NA>");
						}
					}
				}
			}
			log.Add( "Matching Modifiers: " + sb.ToString(), true );
			return modifierUidList;
		}

		/// <summary>
		/// Existing targets are tried first, by comparing each target superbill with the line.
		/// Failing that, a new target is made only when another loaded line on a configured payer
		/// matches on every key, so at least two lines will combine. That partner is not checked
		/// against the selection or the already-combined filters. The new target is appended to
		/// newSuperbillList so later matching lines find it.
		/// </summary>
		static CombinedSuperbill createOrGetSuperbill(Guid currentUserUid, List<CombinedSuperbill> newSuperbillList, SuperbillProcedure forSuperbillProcedure, Guid arBatchUid, IEntityObjectList<SuperbillProcedure> fullSuperbillProcedureList, WorkflowLog workflowLog)
		{
			string fork = String.Format("Create or Get Superbill for Superbill Procedure, {0}:{1}", forSuperbillProcedure.Superbill.ExternalID, forSuperbillProcedure.Procedure.Code);
			WorkflowLog log = WorkflowLog.Create( fork , workflowLog);

			foreach (CombinedSuperbill superbill in newSuperbillList)
			{
				if (new CombinedServicesCompareWrapper(superbill.Superbill).Equals(new CombinedServicesCompareWrapper(forSuperbillProcedure), log))
				{
					log.Add( String.Format( "Found an existing target Superbill, {0}", superbill.Superbill.ExternalID ), true);
					return superbill;
				}
			}

			bool potentialMatchFound = false;

			// iterate through the List for COMPATIBLES
			foreach (SuperbillProcedure superbillProcedure in fullSuperbillProcedureList)
			{
				if (forSuperbillProcedure.SuperbillProcedureUid != superbillProcedure.SuperbillProcedureUid &&
					isSuperbillProcedureAssociatedWithPayerList(superbillProcedure, log ) &&  
					new CombinedServicesCompareWrapper(forSuperbillProcedure).Equals(new CombinedServicesCompareWrapper(superbillProcedure), log))
				{
					potentialMatchFound = true;
					log.Add( string.Format( "Found match for Superbill Procedure, {0}:{1}, in Superbill Procedure, {2}:{3} ",
											forSuperbillProcedure.Superbill.ExternalID,
											forSuperbillProcedure.Procedure.Code,
											superbillProcedure.Superbill.ExternalID,
											superbillProcedure.Procedure.Code			), true);
					
					break;
				}
			}


			if (!potentialMatchFound)
			{
				log.Add(String.Format("No match Found for Superbill Procedure, {0}:{1}", forSuperbillProcedure.Superbill.ExternalID, forSuperbillProcedure.Procedure.Code), true);
				return null;
			}


			log.Add("No target superbill exists, creating new ...", true );
			
			// The new superbill takes its patient and account from the source superbill; service
			// details are copied below into the Default* fields that the compare wrapper reads.
			Superbill resultSuperbill = Superbill.NewPatientSuperbill(forSuperbillProcedure.Superbill.Patient.PersonUid, forSuperbillProcedure.Context, currentUserUid, forSuperbillProcedure.Superbill.AccountUid);
			resultSuperbill.DefaultBatchUid = arBatchUid;

			resultSuperbill.DefaultFinancialCenterUid = forSuperbillProcedure.Superbill.FinancialCenterUid;
			resultSuperbill.DefaultServiceSiteUid = forSuperbillProcedure.Superbill.ServiceSiteUid;
			resultSuperbill.DefaultFinancialCenterUid = forSuperbillProcedure.Superbill.FinancialCenterUid;
			resultSuperbill.ServiceDateStart = forSuperbillProcedure.Superbill.ServiceDateStart;

			// Claiming and rendering provider both come from the first configured provider.
			Guid matchingProviderUid = getCombinedServicesSettings(forSuperbillProcedure.Context).ProviderUid;
			resultSuperbill.ClaimingProviderUid = matchingProviderUid;
			resultSuperbill.RenderingProviderUid = matchingProviderUid;

			resultSuperbill.Validate();
			CombinedSuperbill newSuperbill = new CombinedSuperbill(resultSuperbill);
			newSuperbillList.Add(newSuperbill);
			return newSuperbill;
		}

		/// <summary>
		/// Sends the selected superbill uids, comma-joined, and the batch uid to the stored
		/// procedure. It then scans every Superbill the context holds and wraps those that already
		/// have target link records as the starting target list.
		/// </summary>
		static void loadSuperbillsForCombinedServices(ObjectContext objectContext, Dictionary<Guid,List<Guid>> superbillDictionary, Guid arBatchUid, out List<CombinedSuperbill> superbillOutputList)
		{
			superbillOutputList = new List<CombinedSuperbill>();

			StringBuilder superbillUidList = new StringBuilder();

			foreach (KeyValuePair<Guid, List<Guid>> kvp in superbillDictionary)
			{
				if (superbillUidList.Length > 0)
				{
					superbillUidList.Append(",");
				}
				superbillUidList.Append(kvp.Key);
			}

			objectContext.FetchEntityList("LoadSuperbillsForCombinedServices",
						 new object[] {
						"@superbillUidList", superbillUidList.ToString(),
						"@arBatchUid", arBatchUid
					 });

			// GATHER BACK EXISTING CANDIDATES FOR COMBINED SERVICES
			FetchSpecification findSuperbills = new FetchSpecification(typeof(Superbill));
			IEntityObjectList<Superbill> superbillsList = objectContext.GetObjects<Superbill>(findSuperbills);
			foreach (Superbill superbill in superbillsList)
			{
				if (superbill.RelSuperbillCombinedServicesTargetSuperbill.Count > 0)
				{
					superbillOutputList.Add(new CombinedSuperbill(superbill));
				}
			}
		}
	}
}
