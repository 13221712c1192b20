/*
 * Nested serializable carriers return a printed chart document together with its attachment files;
 * the outer class has a private constructor and only groups these types. Files.AddFiles turns an
 * attachment into a list entry whose name is unique in the list, compared case-insensitively, by
 * appending " (n)". Attachments that are already listed or have empty content are refused. GetFile
 * finds an entry by attachment id. ReturnData pairs the document bytes and their type with that
 * file list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TXTextControl;
using cyviRix.Prm.BusinessObject;
using System.IO;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util
{
    public class ServerCustomChartPrintDtos
    {
        /// <summary>
        /// No parameterless construction
        /// </summary>
        private ServerCustomChartPrintDtos()
        { }                       

        [Serializable]
        public class Files
        {
            Guid attachmentUid;
            string name;
            string extension;
            DateTime? fileDateTime;

            public Files(Guid attachmentUid, string name, string extension, DateTime? fileDateTime)
            {
                this.attachmentUid = attachmentUid;
                this.name = name;
                this.extension = extension;
                // Stripping an extension already on the name keeps FileName from doubling it:
                // "scan.pdf" with ".pdf" stores "scan", and FileName gives "scan.pdf".
                if (extension != null && name.EndsWith(extension))
                {
                    this.name = Path.GetFileNameWithoutExtension(name);
                }
                this.fileDateTime = fileDateTime;
            }

            public string Name
            {
                get { return name; }
            }

            public Guid AttachmentUid
            {
                get { return attachmentUid; }
            }

            public DateTime? FileDateTime
            {
                get { return fileDateTime; }
            }

            public string FileName
            {
                get { return name + extension; }
            }

            public static bool AddFiles(IList<Files> files, Attachment attachment)
            {
                // Attachments without raw content, or with zero-length content, are refused, and
                // the list is left unchanged.
                if (attachment.RawAttachment == null || attachment.RawAttachment.AttachmentContent == null
                    || attachment.RawAttachment.AttachmentContent.Length < 1)
                {
                    return false;
                }
                
                // Get file extension.
                string extension = attachment.FileExtension;
                // Path.GetExtension returns the extension with its leading dot, or an empty string
                // when the file name has none.
                if (string.IsNullOrEmpty(extension))
                {
                    extension = Path.GetExtension(attachment.FileName);
                }
                
                // Get file name.
                string name = null;
                if (!string.IsNullOrEmpty(attachment.FileName))
                {
                    // The check uses FileDateNull, but the text is formatted from FileDate, as a
                    // space followed by yyyy-MM-dd after the bare file name.
                    name = attachment.FileDateNull != null ?
                        string.Format("{0} {1:yyyy-MM-dd}", Path.GetFileNameWithoutExtension(attachment.FileName), attachment.FileDate) :
                        Path.GetFileNameWithoutExtension(attachment.FileName);
                }

                // Fall back to the attachment group name.
                if (string.IsNullOrEmpty(name))
                {
                    // Splitting on invalid file name characters and joining with "_" replaces each
                    // such character: a group name "a/b" becomes "a_b".
                    name = string.Join("_", attachment.AttachmentGroup.Name.Split(Path.GetInvalidFileNameChars()));
                }                

                // One pass sets the suffix. With entries "Report" and "Report (1)", the first
                // raises count to 1, and the second matches "Report (1)" in the loop and raises it
                // to 2. The new entry is then "Report (2)".
                int count = 0;
                foreach (Files file in files)
                {
                    // duplicated attachment.
                    if (file.AttachmentUid == attachment.AttachmentUid)
                    {
                       // The same attachment already present returns false before anything is
                       // added.
                       return false;
                    }

                    if (string.Compare(file.Name, name, true) == 0)
                    {
                        // found name duplicates
                        ++count;
                    }

                    // verify that name+(count) was unused
                    while (string.Compare(string.Format("{0} ({1})", name, count), file.Name, true) == 0)
                    {
                        ++count;
                    }                     
                }

                // add file with unique name
                files.Add(new Files(attachment.AttachmentUid,
                    count == 0 ? name : string.Format("{0} ({1})", name, count), extension, attachment.FileDateNull));
                
                return true;
            }
            
            public static Files GetFile(IList<Files> files, Guid attachmentUid)
            {
                // Linear scan returning the first entry with a matching id, or null when none
                // matches.
                foreach (Files file in files)
                {
                    if (file.AttachmentUid == attachmentUid)
                    {
                        return file;
                    }
                }

                return null;
            }
        }

        [Serializable]
        public class BinaryType
        {
            private BinaryStreamType type;
            /// <summary>
            /// Carries only the stream type, without the document bytes that DocumentData also
            /// holds.
            /// </summary>
            public BinaryStreamType DocumentType
            {
                get { return type; }
                set { type = value; }
            }
        }

        [Serializable]
        public class DocumentData
        {
            private BinaryStreamType type;
            private byte[] document;

            public BinaryStreamType DocumentType
            {
                get { return type; }
                set { type = value; }
            }

            public byte[] Document
            {
                get { return document; }
                set { document = value; }
            }
        }

	    [Serializable]
	    public class ReturnData
        {
            DocumentData document;
            /// <summary>
            /// Holds the attachment entries built with Files.AddFiles, whose names are already made
            /// unique.
            /// </summary>
            IList<Files> files;

            public DocumentData DocumentData
            {
                get { return document; }
                set { document = value; }
            }
            /// <summary>
            /// Required for [WebReference Compatibility]
            /// </summary>           
            public IList<Files> Files
            {
                get { return files; }
                set { files = value; }
            }
        }
    }
}
