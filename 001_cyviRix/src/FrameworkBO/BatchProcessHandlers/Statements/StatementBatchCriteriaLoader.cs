/*
 * Builds StatementBatchCriteria from saved form XML whose root holds Control elements identified
 * by a Name attribute, each carrying a Value or Guid attribute. Load checks the practice setting
 * for statements by financial center and then reads each control into the shared criteria object.
 * If that setting is on and no centers were picked, it fills the centers from the user's
 * access-control entries. Each Get helper writes one property and leaves the existing value when
 * its control is absent. The public IsStatementOnDemand, SkipPdfGeneration and StatementOnDemand
 * methods parse the XML on their own and return a default on any exception instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.BatchProcessHandlers.Statements {
	public class StatementBatchCriteriaLoader {

		/// <summary>
		/// UserUid and IsByFinancialCenter are set before the XML is read, because the
		/// financial-center fallback after LoadFromXml needs both. That fallback throws
		/// InvalidOperationException if the user can reach no financial center.
		/// </summary>
		public StatementBatchCriteria Load(ObjectContext objectContext, string xml, Guid userUid) {

			StatementBatchCriteria criteria = new StatementBatchCriteria() {
				UserUid = userUid,
				IsByFinancialCenter = IsStatementsByFinancialCenterEnabled(objectContext)
			};

			LoadFromXml(xml, criteria);
			if (criteria.IsByFinancialCenter && !criteria.FinancialCenters.Any()) {
				GetAllFinancialCentersAllowedAccess(objectContext, criteria);
			}
			return criteria;
		}

		private void LoadFromXml(string xml, StatementBatchCriteria criteria) {

			// Empty XML keeps the constructor defaults, so there are no filters, OnDemand stays
			// None, and NameFormatUid stays Guid.Empty because GetNameFormat never runs.
			if (String.IsNullOrEmpty(xml)) {
				return;
			}

			// Malformed XML makes XDocument.Parse throw, and nothing here catches it.
			XDocument xd = XDocument.Parse(xml);

			if (xd.Root == null) {
				throw new ArgumentException("Unable to extract parameters from XML, invalid or missing data.");
			}

			GetStatementOnNewActivity(xd, criteria);
			GetExcludeSuperbillStatuses(xd, criteria);
			GetMinAndMaxBalance(xd, criteria);
			GetDaysBack(xd, criteria);
			GetMinimalStatementAmount(xd, criteria);
			GetLastNameRange(xd, criteria);
			GetFinancialCenters(xd, criteria);
			GetStatementOnDemand(xd, criteria);
			GetAccountResponsibleParty(xd, criteria);
			GetNameFormat(xd, criteria);
			GetSkipPdfGeneration(xd, criteria);
		}

		/// <summary>
		/// Any non-empty value other than "None" counts as on demand, for example "MainAccountOnly"
		/// or "All"; unparsable XML yields false.
		/// </summary>
		public bool IsStatementOnDemand(string xml) {

			if (String.IsNullOrEmpty(xml)) {
				return false;
			}

			try
			{
				XDocument xd  = XDocument.Parse(xml);

				XElement onDemandElement = xd.Root.XPathSelectElement("./Control[@Name='prmTextBoxOnDemand']");
				string value = onDemandElement == null ? null : (string)onDemandElement.Attribute("Value");
				return !string.IsNullOrEmpty(value) && value != "None";
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool SkipPdfGeneration(string xml)
		{
			if (String.IsNullOrEmpty(xml))
			{
				return false;
			}

			try
			{
				XDocument xd = XDocument.Parse(xml);
				return GetCheckboxValue(xd, "prmCheckBoxSkipPdfGeneration", false);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// "MainAccountOnly" maps to MainAccount, a missing, empty or "None" value maps to None,
		/// and any other text, such as "Anything", maps to All.
		/// </summary>
		public StatementBatchDetailBase.OnDemands StatementOnDemand(string xml) {

			if (String.IsNullOrEmpty(xml)) {
				return StatementBatchDetailBase.OnDemands.None;
			}

			try
			{
				XDocument xd = XDocument.Parse(xml);

				if (xd.Root == null) {
					return StatementBatchDetailBase.OnDemands.None;
				}

				XElement onDemandElement = xd.Root.XPathSelectElement("./Control[@Name='prmTextBoxOnDemand']");
				string value = onDemandElement == null ? null : (string)onDemandElement.Attribute("Value");
				if (String.IsNullOrEmpty(value) || value == "None") {
					return StatementBatchDetailBase.OnDemands.None;
				}

				if (value == "MainAccountOnly") {
					return StatementBatchDetailBase.OnDemands.MainAccount;
				}

				return StatementBatchDetailBase.OnDemands.All;
			}
			catch (Exception)
			{
				return StatementBatchDetailBase.OnDemands.None;
			}
		}

		private void GetStatementOnNewActivity(XDocument xd, StatementBatchCriteria criteria) {

			criteria.StatementOnNewActivity = GetCheckboxValue(xd, "prmCheckBoxOnNewActivity", false);
		}

		/// <summary>
		/// Uses the same mapping as StatementOnDemand, but exceptions are not caught here.
		/// </summary>
		private void GetStatementOnDemand(XDocument xd, StatementBatchCriteria criteria) {
			
			XElement onDemandElement = xd.Root.XPathSelectElement("./Control[@Name='prmTextBoxOnDemand']");
			string value = onDemandElement == null ? null : (string)onDemandElement.Attribute("Value");
			if (String.IsNullOrEmpty(value) || value == "None") {
				criteria.OnDemand = StatementBatchDetailBase.OnDemands.None;
				return;
			}

			if (value == "MainAccountOnly") {
				criteria.OnDemand = StatementBatchDetailBase.OnDemands.MainAccount;
				return;
			}

			criteria.OnDemand = StatementBatchDetailBase.OnDemands.All;
		}

		/// <summary>
		/// A missing control or Guid attribute gives an empty list, while a malformed GUID makes
		/// GetUids throw FormatException.
		/// </summary>
		private void GetExcludeSuperbillStatuses(XDocument xd, StatementBatchCriteria criteria) {

			XElement controlElement = xd.Root.XPathSelectElement("./Control[@Name='findTextControlExcludeSuperbillStatuses']");
			string xmlValue = controlElement == null ? null : (string)controlElement.Attribute("Guid");
			criteria.ExcludeSuperbillStatuses = GetUids(xmlValue);
		}

		/// <summary>
		/// Text that does not parse as a decimal under the current culture, such as an empty box,
		/// leaves that bound null. The lookup then falls back to its own minimum and adds no
		/// maximum.
		/// </summary>
		private void GetMinAndMaxBalance(XDocument xd, StatementBatchCriteria criteria) {

			XElement moneyControl = xd.Root.XPathSelectElement("./Control[@Name='prmMoneyspanBalance']");
			if (moneyControl == null) {
				return;
			}

			decimal minBalance;
			XElement control = moneyControl.XPathSelectElement("descendant::Control[@Name='_textBoxMin']");
			if (Decimal.TryParse(control.Attribute("Value").Value, out minBalance)) {
				criteria.MinBalance = minBalance;
			}

			decimal maxBalance;
			control = moneyControl.XPathSelectElement("descendant::Control[@Name='_textBoxMax']");
			if (Decimal.TryParse(control.Attribute("Value").Value, out maxBalance)) {
				criteria.MaxBalance = maxBalance;
			}
		}

		/// <summary>
		/// A value that is not an integer leaves DaysBack null, which the lookup treats as no date
		/// filter.
		/// </summary>
		private void GetDaysBack(XDocument xd, StatementBatchCriteria criteria) {
			
			XElement control = xd.Root.XPathSelectElement("./Control[@Name='prmNumericUpDownDaysBack']");
			if (control == null) {
				return;
			}

			Int32 daysBack;
			if (Int32.TryParse(control.Attribute("Value").Value, out daysBack)) {
				criteria.DaysBack = daysBack;
			}
		}

		/// <summary>
		/// Currency number style under the fixed "es-US" culture lets a currency symbol, thousands
		/// separators and parentheses through, independent of the server's culture. Text that still
		/// fails leaves the amount null.
		/// </summary>
		private void GetMinimalStatementAmount(XDocument xd, StatementBatchCriteria criteria) {
			
			XElement control = xd.Root.XPathSelectElement("./Control[@Name='prmTextBoxMinimumStatementAmount']");
			if (control == null) {
				return;
			}

			decimal minimalStatementAmount;
			System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.Currency;
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("es-US");

			if (Decimal.TryParse(control.Attribute("Value").Value, styles, culture, out minimalStatementAmount)) {
				criteria.MinimalStatementAmount = minimalStatementAmount;
			}
		}

		/// <summary>
		/// An absent or empty value leaves LastNameRange null, so the lookup adds no name filter.
		/// </summary>
		private void GetLastNameRange(XDocument xd, StatementBatchCriteria criteria) {
			// prmTextBoxRangeOfLastName
			XElement rangeElement = xd.Root.XPathSelectElement("./Control[@Name='prmTextBoxRangeOfLastName']");
			string value = rangeElement == null ? null : (string)rangeElement.Attribute("Value");
			if (String.IsNullOrEmpty(value)) {
				return;
			}
			criteria.LastNameRange = value;
		}

		private void GetAccountResponsibleParty(XDocument xd, StatementBatchCriteria criteria) {

			XElement controlElement = xd.Root.XPathSelectElement("./Control[@Name='findTextAccountResponsibleParty']");
			string xmlValue = controlElement == null ? null : (string)controlElement.Attribute("Guid");
			criteria.AccountResponsibleParty = GetUids(xmlValue);
		}

		private void GetFinancialCenters(XDocument xd, StatementBatchCriteria criteria) {

			XElement controlElement = xd.Root.XPathSelectElement("./Control[@Name='findTextFinancialCenter']");
			string xmlValue = controlElement == null ? null : (string)controlElement.Attribute("Guid");
			criteria.FinancialCenters = GetUids(xmlValue);
		}

		/// <summary>
		/// The default statement format is set first, so an absent, empty or unparsable Guid keeps
		/// it; the FormatException is swallowed.
		/// </summary>
		private void GetNameFormat(XDocument xd, StatementBatchCriteria criteria) {
			criteria.NameFormatUid = SystemGuid.NameFormatDefaultStatementUid;
			XElement controlElement = xd.Root.XPathSelectElement("./Control[@Name='findTextControlNameFormat']");
			string xmlValue = controlElement == null ? null : (string)controlElement.Attribute("Guid");

			if (String.IsNullOrEmpty(xmlValue)) {
				return;
			}

			try {
				criteria.NameFormatUid = Guid.Parse(xmlValue);
			} catch (FormatException) { }
		}

		private void GetSkipPdfGeneration(XDocument xd, StatementBatchCriteria criteria)
		{
			criteria.SkipPdfGeneration = GetCheckboxValue(xd, "prmCheckBoxSkipPdfGeneration", false);
		}

		/// <summary>
		/// Accepts "true" or "false" in any letter case. An absent or empty value returns
		/// defaultValue, and text like "1" or "yes" throws ArgumentException. The name is
		/// concatenated into the XPath, so it must not contain an apostrophe.
		/// </summary>
		private bool GetCheckboxValue(XDocument xd, string controlName, bool defaultValue) {
			XElement onNewActivityElement = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
			string value = onNewActivityElement == null ? null : (string)onNewActivityElement.Attribute("Value");
			if (String.IsNullOrEmpty(value)) {
				return defaultValue;
			}

			bool result;
			if (!bool.TryParse(value, out result)) {
				throw new ArgumentException("Could not read the value for " + controlName + " it was " + value);
			}

			return result;
		}

		/// <summary>
		/// Example: "g1;;g2;" yields two GUIDs because empty segments are skipped. A segment that
		/// is not a GUID makes Guid.Parse throw FormatException.
		/// </summary>
		private List<Guid> GetUids(string s) {

			List<Guid> guids = new List<Guid>();

			if (String.IsNullOrEmpty(s)) {
				return guids;
			}

			string[] uidStrings = s.Split(new char[] { ';' });

			if (uidStrings.Length == 0) {
				return guids;
			}

			guids.AddRange(uidStrings.Where(suid => !String.IsNullOrEmpty(suid)).Select(suid => Guid.Parse(suid)));

			return guids;
		}

		/// <summary>
		/// With no user the list stays empty and nothing is thrown. Otherwise only entries for the
		/// financial-center data security with a non-empty parent are kept, and duplicates are
		/// removed before they are stored.
		/// </summary>
		private void GetAllFinancialCentersAllowedAccess(ObjectContext objectContext, StatementBatchCriteria criteria) {

			if (criteria.UserUid == Guid.Empty) {
				return;
			}

			IEntityObjectList<AccessControl> acl = new AccessControlFactory(objectContext).FetchEntityList("LoadAccessControl", "@UserPRMUid", criteria.UserUid);
			
			List<Guid> allowedFinancialCenters = acl.Cast<AccessControl>()
				.Where(ac => ac.SecurityUid == SystemGuid.FinancialCenterDataSecurityUid && ac.ParentObjectUid != Guid.Empty)
				.Select(ac => ac.ParentObjectUid).ToList();

			if (!allowedFinancialCenters.Any()) {
				throw new System.InvalidOperationException("Statements by Financial Center enabled, user does not have access to any Financial Center.");
			}

			criteria.FinancialCenters = allowedFinancialCenters.Distinct().ToList();
		}

		/// <summary>
		/// Missing practice settings mean false, and a null property value also converts to false.
		/// </summary>
		private bool IsStatementsByFinancialCenterEnabled(ObjectContext objectContext) {
			PracticeSettings practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, true);
			return practiceSettings != null && Convert.ToBoolean(practiceSettings.GetProperty("StatementsByFinancialCenter"));
		}

	}

}
