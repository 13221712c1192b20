using System;

namespace cyviRix.Framework.Context
{
    /// <summary>
    /// The user a service call runs for: the user's key and login name.
    /// </summary>
    public class CurrentUserDto
    {
        public Guid UserUid { get; set; }
        public string Login { get; set; }
    }
}
