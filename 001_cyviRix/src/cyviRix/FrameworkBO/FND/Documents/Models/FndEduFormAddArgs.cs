namespace cyviRix.FrameworkBO.FND.Documents.Models
{
    using System;
    using System.Collections.Generic;
    using Neo.Core;

    using AppService.Core.Models.Users.Settings;

    /// <summary>
    /// Model containing arguments to add visit edu form.
    /// </summary>
    public class FndEduFormAddArgs
    {
        /// <summary>
        /// Unique identifier of the logged in user. Used for edu form selection validation.
        /// </summary>
        public Guid CurrentUserId { get; set; }

        /// <summary>
        /// Unique identifier of the edu form.
        /// </summary>
        public Guid EduFormId { get; set; }

        /// <summary>
        /// Login of the logged in user. Used for edu form selection validation.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Database context.
        /// </summary>
        public ObjectContext ObjectContext { get; set; }

        /// <summary>
        /// List of uids of restricted visits that logged in user can add edu form to.
        /// </summary>
        public IEnumerable<Guid> RestrictedVisitUids { get; set; }

        /// <summary>
        /// Unique identifier of the visit, that edu form will be added to.
        /// </summary>
        public Guid VisitId { get; set; }

        /// <summary>
        /// The Current User Settings
        /// </summary>
        public CurrentUserSettingsDto CurrentUserSettingsDto { get; set; }
    }
}
