using System.ComponentModel;

namespace AppService.Core.Security
{
    /// <summary>
    /// Security objects checked by name; each description is the object's name in lower case, as the access-control rows are matched.
    /// </summary>
    public enum Permission
    {
        [Description("epa")] ePA,
        [Description("allowtoshowepaacceleratorinopenitems")] AllowToShowEPAAcceleratorInOpenItems,
        [Description("prmdrugorderdelete")] PrmDrugOrderDelete,
        [Description("prmdrugorderdiscontinue")] PrmDrugOrderDiscontinue,
        [Description("patient_search_view")] PATIENT_SEARCH_VIEW,
        [Description("patient_newpatient_create")] PATIENT_NEWPATIENT_CREATE,
        [Description("config_home")] CONFIG_HOME,
        [Description("delegate_prescription_create")] DelegatePrescriptionCreate,
        [Description("delegate_order_create")] DelegateOrderCreate,
        [Description("delegate_note_complete")] DelegateNoteComplete,
        [Description("delegate_order_send")] DelegateOrderSend
    }
}
