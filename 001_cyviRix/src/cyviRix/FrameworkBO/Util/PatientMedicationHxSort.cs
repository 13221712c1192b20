/*
 * Reads a saved medication-history list filter into sort and filter choices and supplies helpers
 * for grouping medications. A ListFilter's Criteria markup is wrapped in a root element and its
 * Control elements are scanned, storing three sort-group GUIDs plus an active and a maintenance
 * GUID. The ActiveFilter and MaintenanceFilter properties then translate those GUIDs into the
 * DTO's enum values. PatientMedicationHxSortGroup holds a list of RelPatientMedication and orders
 * groups by sortprop. PatientMedicationHxSortItem keeps a group label and strips a trailing medid
 * marker, built by AppendMedIDToGroup, when the label is read.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using AppService.Core.Models.FNC.Rx;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Util
{
    public class PatientMedicationHxSortCriteria
    {
        // Filter record ID if exists
        public Guid FilterUid = Guid.Empty;
        
        // Sorting grouping choices
        public Guid SortGroup0 = Guid.Empty;
        public Guid SortGroup1 = Guid.Empty;
        public Guid SortGroup2 = Guid.Empty;

        // Active/Inactive Filter choice
        public Guid FilterActive = Guid.Empty;
        
        // Maintenance Filter choice
        public Guid FilterMaintenance = Guid.Empty;

        /// <summary>
        /// Leaves every GUID at Guid.Empty, which the two properties map to All.
        /// </summary>
        public PatientMedicationHxSortCriteria() {}

        public PatientMedicationHxSortCriteria(Guid FilterUid, ObjectContext objectContext) {
            ListFilterFactory filterFactory = new ListFilterFactory(objectContext);
            // When no filter has this id, FindFirst's null result makes getHxFilter return early,
            // so the object keeps its defaults.
            ListFilter filter = filterFactory.FindFirst("FilterUid = {0}", FilterUid);
            this.getHxFilter(filter);
        }

        public PatientMedicationHxSortCriteria(ListFilter filter) {
            this.getHxFilter(filter);
        }

        public AppService.Core.Models.FNC.Rx.MedicationFilterDto.ActiveFilterType ActiveFilter
        {
            get
            {   
                // Only the two listed GUIDs select a narrowed filter; Guid.Empty and the GUID
                // stored by the ShowAll radio button both fall to the default and give All.
                switch (this.FilterActive.ToString().ToLower())
                {
                    case "51c75151-844a-4c05-a094-bbfa1f5154c8":
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.ActiveFilterType.ActiveOnly;
                    case "9ba7148e-674e-4d6a-bca6-e914b84f0dd6":
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.ActiveFilterType.InactiveOnly;
                    default:
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.ActiveFilterType.All;
                }
            }
        }

        public AppService.Core.Models.FNC.Rx.MedicationFilterDto.MaintenanceFilterType MaintenanceFilter
        {
            get
            {
                // Same scheme as ActiveFilter: the GUIDs stored for ShowMaintenance and
                // ShowNonMaintenance map to the narrowed values, and anything else gives All.
                switch (this.FilterMaintenance.ToString().ToLower())
                {
                    case "ef8761bb-3fa0-4f66-8238-e0a9b4b0f4d1":
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.MaintenanceFilterType.MaintenanceOnly;
                    case "855345e3-c0bf-4b1a-8f6e-e92960cdad2a":
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.MaintenanceFilterType.NonMaintenanceOnly;
                    default:
                        return AppService.Core.Models.FNC.Rx.MedicationFilterDto.MaintenanceFilterType.All;
                }
            }
        }

        /// <summary>
        /// A null filter leaves all fields untouched.
        /// </summary>
        private void getHxFilter(ListFilter filter) {
            if (filter == null)
                return;
            XmlDocument xmlDoc = new XmlDocument();
            // Criteria holds sibling Control elements without a single root, so it is wrapped
            // before parsing; malformed criteria make LoadXml throw.
            xmlDoc.LoadXml("<root>" + filter.Criteria + "</root>");

            if (xmlDoc != null) {
                // Controls are applied in document order, so a later control overwrites an earlier
                // one for the same field. For example, a true ShowActive radio followed by a
                // findTextFilterActive with a Guid leaves the Guid from the text control.
                XmlNodeList nodeList = xmlDoc.SelectNodes("//root//Control");
                foreach (XmlNode node in nodeList) { 
                    if (node.Attributes["Name"] != null) {
                        switch (node.Attributes["Name"].Value){
                            case "prmRadioButtonFilterActiveShowAll":
                                // The value must be exactly "true"; "True" or a missing Value
                                // attribute leaves the field as it was.
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterActive = new Guid("502d3607-1aee-4ff4-9345-ebc2aa7ab59a");
                                }
                                break;
                            case "prmRadioButtonFilterActiveShowActive":
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterActive = new Guid("51c75151-844a-4c05-a094-bbfa1f5154c8");
                                }
                                break;
                            case "prmRadioButtonFilterActiveShowInactive":
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterActive = new Guid("9ba7148e-674e-4d6a-bca6-e914b84f0dd6");
                                }
                                break;
                            case "prmRadioButtonMaintenanceShowAll":
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterMaintenance = new Guid("80a1c8b1-e4a0-4d28-ac6f-0bac5b7e1d53");
                                }
                                break;
                            case "prmRadioButtonMaintenanceShowMaintenance":
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterMaintenance = new Guid("ef8761bb-3fa0-4f66-8238-e0a9b4b0f4d1");
                                }
                                break;
                            case "prmRadioButtonMaintenanceShowNonMaintenance":
                                if (node.Attributes["Value"] != null && node.Attributes["Value"].Value == "true") {
                                    FilterMaintenance = new Guid("855345e3-c0bf-4b1a-8f6e-e92960cdad2a");
                                }
                                break;
                            case "findTextControlGroup0":
                                if (node.Attributes["Guid"] != null && node.Attributes["Guid"].Value != "") {
                                    // A non-empty Guid attribute that is not a valid GUID makes
                                    // the Guid constructor throw, ending the scan.
                                    SortGroup0 = new Guid(node.Attributes["Guid"].Value);
                                }
                                break;
                            case "findTextControlGroup1":
                                if (node.Attributes["Guid"] != null && node.Attributes["Guid"].Value != "") {
                                    SortGroup1 = new Guid(node.Attributes["Guid"].Value);
                                }
                                break;
                            case "findTextControlGroup2":
                                if (node.Attributes["Guid"] != null && node.Attributes["Guid"].Value != "") {
                                    SortGroup2 = new Guid(node.Attributes["Guid"].Value);
                                }
                                break;
                            case "findTextFilterActive":
                                if (node.Attributes["Guid"] != null && node.Attributes["Guid"].Value != "") {
                                    FilterActive = new Guid(node.Attributes["Guid"].Value);
                                }
                                break;
                            case "findTextMaintenance":
                                if (node.Attributes["Guid"] != null && node.Attributes["Guid"].Value != "") {
                                    FilterMaintenance = new Guid(node.Attributes["Guid"].Value);
                                }
                                break;

                        }                        
                    }
                }
            }
        }
    }

    /// <summary>
    /// Groups are compared by sortprop only, using string.CompareTo, which is culture-sensitive.
    /// Because Compare is an explicit interface implementation, it is reached only through an
    /// IComparer reference, such as an instance passed to List.Sort.
    /// </summary>
    public class PatientMedicationHxSortGroup : IComparer<PatientMedicationHxSortGroup> {
        public string path;
        public string sortprop;
        public bool isActiveList;
        public List<RelPatientMedication> patientMedicationList = new List<RelPatientMedication>();

        public PatientMedicationHxSortGroup() {}
        public PatientMedicationHxSortGroup(string path, string sortprop, bool isActiveList) {
            this.path = path;
            this.sortprop = sortprop;
            this.isActiveList = isActiveList;
        }

        #region IComparer<PatientMedicationHxSortGroup> Members

        /// <summary>
        /// A null sortprop on x throws; a null sortprop on y sorts x after it.
        /// </summary>
        int IComparer<PatientMedicationHxSortGroup>.Compare(PatientMedicationHxSortGroup x, PatientMedicationHxSortGroup y) {
            return x.sortprop.CompareTo(y.sortprop);
        }
        #endregion
    }
   
    public class PatientMedicationHxSortItem
    {
        public string path;
        private string _group = null;
        public int indentIndex;
        public PatientMedicationHxSortItem(string path, string group, int indentIndex) {
            this.path = path;
            this._group = group;
            this.indentIndex = indentIndex;
        }
        public string group
        {
            get
            {
                // Null or empty labels are returned unchanged.
                if (String.IsNullOrEmpty(_group))
                    return _group;

                // Strips a trailing [medid:N] with optional spaces after it. The greedy capture
                // keeps everything before the bracket, so "Aspirin [medid:42]  " gives "Aspirin "
                // with its space. Labels without that ending, such as one ending in "[medid:-5]",
                // come back unchanged.
                Match medidMatch = Regex.Match(_group, @"^(.*)[[]medid:[0-9]+[]][ ]*$");

                if (medidMatch.Success) {
                    return medidMatch.Groups[1].ToString();
                } 

                return _group;
            }
        }
        /// <summary>
        /// Builds the marker the group getter removes, e.g. 42 gives "[medid:42]". No space is
        /// added, so "Aspirin" plus the marker reads back as "Aspirin". A negative id produces a
        /// marker that the getter's digit-only pattern does not match.
        /// </summary>
        public static string AppendMedIDToGroup(int medid)
        {
            return "[medid:" + medid.ToString() + "]";
        }
    }
}
