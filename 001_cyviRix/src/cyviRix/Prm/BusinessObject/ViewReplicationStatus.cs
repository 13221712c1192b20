/*
 * Reports the replication state of one cache machine. The upload and download sides each carry a
 * pending flag, start time, status text, table in progress, last copied object, running total and
 * failure text, plus the date and failures of the last completed run. Message and patient counts
 * come in pairs: the int property and its Null twin read the same column, and the twin is typed
 * int? so a missing count shows as null.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewReplicationStatus : EntityObject
    {
        public Guid CacheMachineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DownloadFailures { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool DownloadPending { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The date columns are plain DateTime, not nullable, so a run that has not happened cannot
        /// be shown as null through these properties.
        /// </summary>
        public DateTime DownloadStartAt { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string DownloadStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DownloadTableInProgress { get { return GetValue<string>(); } set { SetValue(value); } }
        public int DownloadTotal { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime InitialReplicationCompletedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Read this together with DownloadTableInProgress: that property names the table, and this
        /// one names the last object copied from it.
        /// </summary>
        public string LastCopiedObjectInDownloadTableInProgress { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastCopiedObjectInUploadTableInProgress { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime LastDownloadCompletedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string LastDownloadCompletedFailures { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime LastUploadCompletedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string LastUploadCompletedFailures { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime LogonAt { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int MessagesToDownload { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads the MessagesToDownload column as int?, so a missing count comes back as null,
        /// while MessagesToDownload types the same column as int. The same pairing holds for
        /// MessagesToUpload, PatientsToDownload and PatientsToUpload.
        /// </summary>
        public int? MessagesToDownloadNull { get { return GetValue<int?>("MessagesToDownload"); } set { SetValue(value, "MessagesToDownload"); } }
        public int MessagesToUpload { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? MessagesToUploadNull { get { return GetValue<int?>("MessagesToUpload"); } set { SetValue(value, "MessagesToUpload"); } }
        public int PatientsToDownload { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? PatientsToDownloadNull { get { return GetValue<int?>("PatientsToDownload"); } set { SetValue(value, "PatientsToDownload"); } }
        public int PatientsToUpload { get { return GetValue<int>(); } set { SetValue(value); } }
        public int? PatientsToUploadNull { get { return GetValue<int?>("PatientsToUpload"); } set { SetValue(value, "PatientsToUpload"); } }
        public string UploadFailures { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool UploadPending { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime UploadStartAt { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string UploadStatus { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UploadTableInProgress { get { return GetValue<string>(); } set { SetValue(value); } }
        public int UploadTotal { get { return GetValue<int>(); } set { SetValue(value); } }
    }
}
