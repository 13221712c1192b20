using System;

namespace AppService.Core.Models.Messages.Commands
{
    /// <summary>
    /// An attachment of an approval message as the user left it: its id and the file name to keep.
    /// </summary>
    public class AttachmentInfoDto
    {
        public Guid AttachmentUid { get; set; }
        public string FileName { get; set; }
    }
}
