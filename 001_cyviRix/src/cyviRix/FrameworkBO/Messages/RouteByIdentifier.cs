/*
 * Names one routing target, a user or a group per IsUser, with a display name; ToString prints all
 * three.
 */
using System;

namespace cyviRix.FrameworkBO.Messages
{
    public class RouteByIdentifier
    {
        public bool IsUser { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return $"Id: {this.Id} IsUser: {this.IsUser} Name: {this.Name}";
        }
    }
}
