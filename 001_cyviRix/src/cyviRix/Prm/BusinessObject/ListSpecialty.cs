/*
 * Holds a specialty with a Guid key, an ANSI code and a name, read and written through the entity
 * base; no factory is declared for it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListSpecialty : EntityObject
    {
        public Guid ListSpecialtyUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
