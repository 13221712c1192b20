using System;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    ///     Represents the data necessary to route a message
    ///     to a user and/or group.
    /// </summary>
    public class RouteByUsersAndGroupsDto
    {
        /// <summary>
        /// Id is a user id when IsUser is true, otherwise a user-group id.
        /// </summary>
        public Guid Id { get; set; }

        public bool IsUser { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return $"Name: {this.Name} IsUser: {this.IsUser} Id:{this.Id}";
        }
    }
}
