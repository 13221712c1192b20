/*
 * Holds one downloaded file as a row: its bytes in fileImage, plus name, type, creator, creation
 * time, an int Crc, an archived flag and the fileTransferSessionUid it belongs to.
 * downloadedFilesFactory binds the ObjectFactory base to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class downloadedFiles : EntityObject
    {
        public bool Archived { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Crc is only stored here; nothing in this class computes it or checks it against
        /// fileImage.
        /// </summary>
        public int Crc { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime CreateDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string creator { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid downloadedFileUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// fileImage holds the whole file as one byte array, so a read brings the full file into
        /// memory.
        /// </summary>
        public byte[] fileImage { get { return GetValue<byte[]>(); } set { SetValue(value); } }
        public Guid fileTransferSessionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string type { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class downloadedFilesFactory : ObjectFactory<downloadedFiles>
    {
        public downloadedFilesFactory(ObjectContext context) : base(context) { }
    }
}
