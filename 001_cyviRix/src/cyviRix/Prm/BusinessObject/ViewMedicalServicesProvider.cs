/*
 * Holds one medical-services provider's contact row: its name, postal address lines, two email
 * addresses and a fax number. All values are strings read and written through the EntityObject
 * store. The factory creates rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewMedicalServicesProvider : EntityObject
    {
        /// <summary>
        /// Address1, Address2, City, State and Zip are free strings. Zip is not a number, so
        /// leading zeros survive.
        /// </summary>
        public string Address1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Address2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string City { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Email1 and Email2 are separate columns. A caller that wants every address must read
        /// both.
        /// </summary>
        public string Email1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Email2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// PhoneNumberFax is a string, unlike the int phone columns in the patient views.
        /// </summary>
        public string PhoneNumberFax { get { return GetValue<string>(); } set { SetValue(value); } }
        public string State { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Zip { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewMedicalServicesProviderFactory : ObjectFactory<ViewMedicalServicesProvider>
    {
        public ViewMedicalServicesProviderFactory(ObjectContext context) : base(context) { }
    }
}
