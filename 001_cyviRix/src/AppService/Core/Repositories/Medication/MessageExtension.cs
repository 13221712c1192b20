using Neo.Core;

namespace AppService.Core.Repositories.Medication
{
    public static class MessageExtension
    {
        /// <summary>
        /// The message as its specific message type: itself when it already is one, else that type's object with the same key in the message's context.
        /// </summary>
        public static T Cast<T>(this EntityObject message) where T : class, IEntityObject
        {
            if (message == null || message is T)
            {
                return message as T;
            }
            var primaryKey = message.Row[message.Row.Table.TableName + "Uid"];
            return message.Context.GetObject<T>(primaryKey);
        }
    }
}
