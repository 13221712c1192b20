/*
 * Stores text data together with the patient, user and editor context it belongs to, as five named
 * values on the entity base; its factory only binds ObjectFactory<PersistentMacroText> to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PersistentMacroText : EntityObject
    {
        public Guid PersistentMacroTextUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string EditorContext { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TextData { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PersistentMacroTextFactory : ObjectFactory<PersistentMacroText>
    {
        public PersistentMacroTextFactory(ObjectContext context) : base(context) { }
    }
}
