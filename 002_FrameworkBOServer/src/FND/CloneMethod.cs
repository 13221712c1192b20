/*
 * Deep-copies an object by serializing it to JSON and deserializing the text back into a new
 * instance of the same type.
 */
using Newtonsoft.Json;
using System;

namespace FrameworkBO.Server.FND
{
    public class CloneMethod<T> where T : class
    {

        public static T DeepClone(T a)
        {
            // Object references are written as ids and refs, so cycles and shared objects survive
            // the round trip; Replace keeps constructor-made collections from being appended to.
            var settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            };
            var json = JsonConvert.SerializeObject(a, settings);
            // Uses the same settings so the reference metadata is read back.
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
