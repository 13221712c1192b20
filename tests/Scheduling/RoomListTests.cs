/*
 * Checks how the room service's GetAll filters. Four rooms are saved, three active and one
 * inactive. The counts returned for type 1, type 2 and no request show that inactive rooms are
 * left out and that a null request takes every type.
 */
using System.IO;
using AppService.Core.Models.Appointments;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Scheduling
{
    /// <summary>
    /// The appointment queue's room list: active rooms only, of the type asked for, or of every type when none is asked.
    /// </summary>
    [Collection("Start")]
    public class RoomListTests
    {
        [Fact]
        public void RoomListHasTheActiveRoomsOfTheTypeAskedFor()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var factory = new ListRoomFactory(context);
                // Three active rooms of type 1 or 2 and one inactive room of type 1 are created;
                // the inactive one must never be counted.
                AddRoom(factory, "Exam 2", 1, false);
                AddRoom(factory, "Exam 1", 1, false);
                AddRoom(factory, "Lab", 2, false);
                AddRoom(factory, "Old exam", 1, true);
                context.SaveChanges();

                var service = server.Container.GetInstance<IRoomService>();

                // Type 1 has three rooms, but one is inactive, so two come back.
                Assert.Equal(2, service.GetAll(new ObjectContext(), new RoomRequestDto { RoomType = 1 }).Result.Count);
                Assert.Single(service.GetAll(new ObjectContext(), new RoomRequestDto { RoomType = 2 }).Result);
                // A null request means no type filter, which returns the three active rooms.
                Assert.Equal(3, service.GetAll(new ObjectContext(), null).Result.Count);
            }
        }

        /// <summary>
        /// Creates a room in the factory's context without saving; the caller saves all the rooms
        /// at once.
        /// </summary>
        static void AddRoom(ListRoomFactory factory, string name, int type, bool inactive)
        {
            ListRoom room = factory.CreateObject();
            room.Name = name;
            room.RoomType = type;
            room.Inactive = inactive;
        }
    }
}
