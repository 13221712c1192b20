using FluentValidation;
using cyviRix.FrameworkBO.Services.Attachments.Models;
using Guid = System.Guid;

namespace cyviRix.FrameworkBO.Services.Attachments;

/// <summary>
/// Checks one attachment entry before it is created: its type and the file name its name and
/// extension come from. The content is not checked here (creation reads its length).
/// </summary>
public class AttachmentCreationDataValidator : AbstractValidator<AttachmentCreationData>
{
    public AttachmentCreationDataValidator()
    {
        RuleFor(x => x.AttachmentTypeUid).NotEqual(Guid.Empty).WithMessage($"{nameof(AttachmentCreationData.AttachmentTypeUid)} is required");
        RuleFor(x => x.FullFileName).NotEmpty().WithMessage($"{nameof(AttachmentCreationData.FullFileName)} should not be empty");
    }
}
