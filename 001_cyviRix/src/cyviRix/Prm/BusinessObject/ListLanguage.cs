/*
 * Maps a language row through the EntityObject base, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListLanguage : EntityObject
    {
        /// <summary>
        /// Code and ExternalID are separate strings; neither is checked for format or uniqueness
        /// here.
        /// </summary>
        public string Code { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LanguageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListLanguageFactory : ObjectFactory<ListLanguage>
    {
        public ListLanguageFactory(ObjectContext context) : base(context) { }
    }
}
