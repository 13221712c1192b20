namespace cyviRix.FrameworkBO.AppointmentQueue
{
    /// <summary>
    /// Converts the room type a request asks for into the value stored in ListRoom.RoomType.
    /// </summary>
    public static class RoomMapper
    {
        public static int MapFromRoomType(int roomType)
        {
            return roomType;
        }
    }
}
