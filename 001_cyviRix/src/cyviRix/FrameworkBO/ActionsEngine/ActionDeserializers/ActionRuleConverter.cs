/*
 * Turns each JSON object read for an ActionRule into a concrete rule: objects with ControlName
 * become a ControlRule<T>, objects with Rules become a GroupRule, and anything else throws
 * JsonSerializationException. An object with ControlName takes the control branch even if it also
 * has Rules.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.ActionsEngine.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace cyviRix.FrameworkBO.ActionsEngine.ActionDeserializers
{
    //Used to Deserialize list objects in json format
    //ex. {"ControlName":"DrpFacility","Operator":"Equals","Conjunction":"AND","Values":["d46b9b02-c98a-4cbc-b8c5-266d744c97f8"]}
    public class ActionRuleConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Matching only ActionRule itself lets ReadJson call ToObject with the same serializer
            // for the subclasses without re-entering this converter.
            return typeof(ActionRule) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonToken = JObject.Load(reader);

            if (jsonToken["ControlName"] != null)
            {
                //Handle ControlRule deserializing
                //Create several overloads depending on type of value array property
                var valuesField = jsonToken["Values"];
                var firstValueField = valuesField?.First;

                if (firstValueField == null)
                {
                    return jsonToken.ToObject<Dtos.ControlRule<object>>(serializer);
                }

                // T comes from the first Values element only: ["x"] gives string, [true] gives
                // bool, [[...]] gives List<Guid>, and a missing or empty array or any other
                // element type gives object.
                switch (firstValueField.Type)
                {
                    case JTokenType.String:
                        return jsonToken.ToObject<Dtos.ControlRule<string>>(serializer);
                    case JTokenType.Boolean:
                        return jsonToken.ToObject<Dtos.ControlRule<bool>>(serializer);
                    case JTokenType.Array:
                        return jsonToken.ToObject<Dtos.ControlRule<List<Guid>>>(serializer);
                    default:
                        return jsonToken.ToObject<Dtos.ControlRule<object>>(serializer);
                }
            }

            if (jsonToken["Rules"] != null)
            {
                //Handle GroupRule deserializing
                return jsonToken.ToObject<Dtos.GroupRule>(serializer);
            }

            throw new JsonSerializationException("Unknown ActionRule type");
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the value's default JToken form, built without the passed serializer's
            // settings.
            JToken t = JToken.FromObject(value);
            t.WriteTo(writer);
        }
    }
}
