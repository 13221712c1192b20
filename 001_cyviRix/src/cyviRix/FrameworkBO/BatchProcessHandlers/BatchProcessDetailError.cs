/*
 * Holds an error summary and optional details for a batch process detail and stores them as XML in
 * that record's Error property. The instance methods check the input and fill the two fields. The
 * static overloads create a fresh instance, fill it and write the result of ToXml to the record;
 * they do nothing for a null record or an empty Guid. FromXml reverses the process and falls back
 * to treating text it cannot parse as a plain summary. ToXml returns null when there is no
 * summary, so the record's Error is then set to null.
 */
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
    public class BatchProcessDetailError
    {
        public string Summary { get; set; }
        public string Details { get; set; }

        /// <summary>
        /// Details is reset so that a reused instance does not keep details from an earlier error.
        /// </summary>
        public void SetError(string summary)
        {
            if (string.IsNullOrEmpty(summary))
                throw new ArgumentNullException("summary", "SetError requires a valid summary string.");

            Summary = summary;
            Details = null;
        }

        public void SetError(string summary, string details)
        {
            if (string.IsNullOrEmpty(summary))
                throw new ArgumentNullException("summary", "SetError requires a valid summary string.");

            Summary = summary;
            Details = null;

            // Empty details stay null rather than becoming an empty string.
            if (string.IsNullOrEmpty(details))
                return;

            Details = details;
        }

        /// <summary>
        /// A null exception is accepted only together with a non-empty summary; then only Summary
        /// is set and Details is left as it was. With an exception, an explicit summary takes
        /// precedence over exception.Message, and Details gets ExceptionHandler's string form of
        /// the exception.
        /// </summary>
        public void SetErrorFromException(Exception exception, string summary = null)
        {
            if (exception == null && string.IsNullOrEmpty(summary))
                throw new ArgumentNullException("exception", "SetErrorFromException requires a valid exception.");

            if (exception == null)
            {
                Summary = summary;
                return;
            }

            Summary = !string.IsNullOrEmpty(summary) ? summary : exception.Message;
            Details = ExceptionHandler.ExceptionToString(exception);
        }

        public bool IsValid()
        {
            return !string.IsNullOrEmpty(Summary);
        }

        public static void SetError(BatchProcessDetail batchProcessDetail, string summary)
        {

            if (batchProcessDetail == null)
                return;


            BatchProcessDetailError batchProcessDetailError = new BatchProcessDetailError();
            batchProcessDetailError.SetError(summary);
            batchProcessDetail.Error = ToXml(batchProcessDetailError);
        }

        public static void SetError(BatchProcessDetail batchProcessDetail, string summary, string details)
        {

            if (batchProcessDetail == null)
                return;

            BatchProcessDetailError batchProcessDetailError = new BatchProcessDetailError();
            batchProcessDetailError.SetError(summary, details);
            batchProcessDetail.Error = ToXml(batchProcessDetailError);
        }

        public static void SetErrorFromException(BatchProcessDetail batchProcessDetail, Exception exception, string summary = null)
        {

            if (batchProcessDetail == null)
                return;

            BatchProcessDetailError batchProcessDetailError = new BatchProcessDetailError();
            batchProcessDetailError.SetErrorFromException(exception, summary);
            batchProcessDetail.Error = ToXml(batchProcessDetailError);
        }

        /// <summary>
        /// Looks up the record by its Guid in the given context first. An empty Guid, or a record
        /// that is not found, leaves everything unchanged.
        /// </summary>
        public static void SetErrorFromException(ObjectContext objectContext, Guid batchProcessDetailUid, Exception exception, string summary = null)
        {

            if (batchProcessDetailUid == Guid.Empty)
                return;

            BatchProcessDetail batchProcessDetail = FindBatchProcessDetail(objectContext, batchProcessDetailUid);

            if (batchProcessDetail == null)
                return;


            BatchProcessDetailError batchProcessDetailError = new BatchProcessDetailError();
            batchProcessDetailError.SetErrorFromException(exception, summary);
            batchProcessDetail.Error = ToXml(batchProcessDetailError);
        }

        /// <summary>
        /// If deserializing fails, null or empty input gives an instance with no summary, so
        /// IsValid is false. Any other text, such as a plain message stored earlier, becomes the
        /// Summary unchanged.
        /// </summary>
        public static BatchProcessDetailError FromXml(string xml)
        {

            try
            {
                return XElementObjectSerializer.FromXmlString<BatchProcessDetailError>(xml);
            }
            catch (Exception)
            {

                BatchProcessDetailError batchProcessDetailError = new BatchProcessDetailError();
                if (string.IsNullOrEmpty(xml))
                    return batchProcessDetailError;



                batchProcessDetailError.Summary = xml;

                return batchProcessDetailError;
            }
        }

        public static string ToXml(BatchProcessDetailError batchProcessDetailError)
        {


            // Nothing is serialized without a summary, so a detail's Error becomes null instead of
            // holding an empty error.
            if (batchProcessDetailError == null || !batchProcessDetailError.IsValid())
                return null;

            return XElementObjectSerializer.ToXElementWithoutNamespaces(batchProcessDetailError).ToString();
        }


        private static BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {

            BatchProcessDetailFactory batchProcessDetailFactory = new BatchProcessDetailFactory(objectContext);
            BatchProcessDetail batchProcessDetail = batchProcessDetailFactory.FindObject(batchProcessDetailUid);


            return batchProcessDetail;
        }
    }
}
