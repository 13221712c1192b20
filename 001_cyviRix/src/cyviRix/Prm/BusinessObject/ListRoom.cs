/*
 * Models a room with a name, an integer type and an inactive flag, and publishes those property
 * names as constants for code that must refer to them as strings.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListRoom : EntityObject
    {
        public Guid ListRoomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public int RoomType { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Each constant equals its property's name exactly, so renaming a property without
        /// updating its constant makes the two disagree.
        /// </summary>
        public static class PropertyNames { public const string Inactive = "Inactive"; public const string Name = "Name"; public const string RoomType = "RoomType"; }
    }

    public class ListRoomFactory : ObjectFactory<ListRoom>
    {
        public ListRoomFactory(ObjectContext context) : base(context) { }
    }
}
