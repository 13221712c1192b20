/*
 * Carries one attachment's metadata, keyed by person, attachment and visit Guids, as a plain
 * record that only holds values and checks none of them.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class AttachmentMetaData_OutOfDate_DTO
    {
        public Guid PersonUid { get; set; } // PersonUid
        public Guid AttachmentUid { get; set; } // AttachmentUid
        public Guid VisitUid { get; set; } // VisitUid
        public string FileName { get; set; } // FileName
        public string FileExtension { get; set; } // FileExtension
        public string FileDescription { get; set; } // FileDescription
        public string Notes { get; set; } // Notes
        /// <summary>
        /// Size is a 32-bit int, so content larger than int.MaxValue bytes (about 2 GB) cannot be
        /// represented here.
        /// </summary>
        public int AttachmentContentSize { get; set; } // AttachmentContentSize
        public bool IsDeleted { get; set; } // IsDeleted
        public bool BypassDocumentRules { get; set; } // BypassDocumentRules
        public DateTime LastModifiedDate { get; set; } // LastModifiedDate
        /// <summary>
        /// Held as text while LastModifiedDate is a DateTime, so no date format is checked for this
        /// value.
        /// </summary>
        public string SignOffDate { get; set; }
        public int DocumentType { get; set; }

        public SystemCodeDto DocumentCode { get; set; }

        public bool HasInk { get; set; }
    }
}
