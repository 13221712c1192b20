/*
 * Maps a CDA section row with its file extension, name, rule measure Guid and two behaviour flags.
 * GetFileExtension supplies a default extension. This type has no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCDASection : EntityObject
    {
        public Guid CDASectionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The raw column, which may be null or empty. Callers that need a usable extension should
        /// go through GetFileExtension.
        /// </summary>
        public string FileExtension { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>The extension of the file the section generates (".xml" when the section names none).</summary>
        public string GetFileExtension() { return string.IsNullOrEmpty(FileExtension) ? ".xml" : FileExtension; }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid RuleMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool StoreIntermediateData { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool UseCat1DocumentGenerator { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
