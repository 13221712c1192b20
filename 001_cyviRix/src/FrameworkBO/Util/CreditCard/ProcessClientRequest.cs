/*
 * Reads ActionName from the XML request, then uses reflection to find a non-abstract
 * CreditCardBase subclass in that class's assembly and namespace. The subclass must declare a
 * public instance method with that name that returns string. The handler is constructed with its
 * type name, the action, the raw message and the context, and then the method is invoked. An
 * unknown action returns a serialized error with code -1.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using cyviRix.Framework.Interfaces;

namespace FrameworkBO.Util.CreditCard
{
    /// <summary>
    /// Runs one card back-office client request: finds the handler (a CreditCardBase class with a
    /// public method named after the action), creates it over the request and returns the
    /// serialized server response the handler fills.
    /// </summary>
    public class ProcessClientRequest
    {
        public string ProcessRequest(IDBContext idbContext, string requestMessage)
        {
            var clientRequest = Deserialize<ClientRequestType>(requestMessage);
            // Coalescing to empty keeps null away from GetMethod, so a blank or null message ends
            // in the not-implemented error.
            string actionName = clientRequest?.ActionName ?? string.Empty;

            // When several handlers declare the same action, FirstOrDefault takes whichever comes
            // first in GetTypes order.
            MethodInfo method = typeof(CreditCardBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(CreditCardBase)) && !t.IsAbstract && t.Namespace == typeof(CreditCardBase).Namespace)
                .Select(t => t.GetMethod(actionName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .FirstOrDefault(m => m != null && m.ReturnType == typeof(string));
            if (method == null)
            {
                var error = new ServerResponseType
                {
                    Results = new ResultsType(),
                    Error = new ServerErrorType { ErrorMessage = "The action '" + actionName + "' has not been implemented.", ErrorCode = -1 }
                };
                return CreditCardBase.Serialize(error);
            }

            Type handlerType = method.DeclaringType;
            // The handler type needs a constructor accepting these four arguments in this order,
            // or creation throws.
            var handler = Activator.CreateInstance(handlerType, handlerType.Name, actionName, requestMessage, idbContext);
            // A string parameter gets the message and any other parameter gets the context, so
            // (string, IDBContext) receives (requestMessage, idbContext).
            object[] arguments = method.GetParameters()
                .Select(p => p.ParameterType == typeof(string) ? (object)requestMessage : idbContext)
                .ToArray();
            return (string)method.Invoke(handler, arguments);
        }

        internal static T Deserialize<T>(string xml) where T : class
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
