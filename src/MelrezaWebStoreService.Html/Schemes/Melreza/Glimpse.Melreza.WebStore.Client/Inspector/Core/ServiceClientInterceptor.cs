/*
 * Times each call on a proxied service client and publishes it to the Glimpse message broker as a
 * ServiceClientMessage that is also a timeline entry. Before the call, every argument is recorded
 * by parameter name. Enumerable arguments are first turned into lists where the parameter type
 * accepts a List, and that list is both passed on and recorded. After the call, the return value,
 * target type name and method name are stored. MakeQuery results are JSON text, so they are
 * deserialized and relabelled. When no broker or timer is configured, the call proceeds without
 * recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;
using Glimpse.Core.Extensibility;
using Glimpse.Core.Framework;
using Glimpse.Core.Message;
using Glimpse.Melreza.WebStore.Client.Extensions;
using Glimpse.Melreza.WebStore.Client.Message;
using Melreza;
using Melreza.WebStore.Client;
using Melreza.WebStore.Services.Contract.Data.Expressions.Models;
using Melreza.WebStore.Services.Contract.Parameters.Catalog;
namespace Glimpse.Melreza.WebStore.Client.Inspector.Core
{
    /// <summary>
    /// Intercepts <see cref="IStoreCatalogServiceClient"/>, <see cref="IStoreServiceClient"/>, <see cref="IServiceClientClosureFactory"/> and <see cref="ICatalogServiceClientBase"/> method call.
    /// </summary>
    public class ServiceClientInterceptor : IInterceptor
    {
        /// <summary>
        /// This is the open definition of Enumerable.ToList, closed per element type at run time.
        /// The Func signature only selects the overload.
        /// </summary>
        private static readonly MethodInfo _genericToListMethodInfo = new Func<IEnumerable<Object>, Object>(Enumerable.ToList<Object>).Method.GetGenericMethodDefinition();

        /// <summary>
        /// Read from configuration on every access, so Intercept reads it once into a local for
        /// each call.
        /// </summary>
        private static IMessageBroker MessageBroker
        {
            get { return GlimpseConfiguration.GetConfiguredMessageBroker(); }
        }

        private static IExecutionTimer TimerStrategy
        {
            get { return GlimpseConfiguration.GetConfiguredTimerStrategy().Invoke(); }
        }

        private static readonly MethodInfo _makeQueryMethodInfo;

        static ServiceClientInterceptor()
        {
            // The default arguments only select the MakeQuery overload. The result is compared by
            // reference with invocation.Method after the call.
            _makeQueryMethodInfo = typeof(IStoreServiceClient)
                .GetMethod((IStoreServiceClient c) => c.MakeQuery(
                    default(CatalogContext), default(string), default(string), default(ExpressionMetaModel)));
        }

        /// <summary>
        /// Intercepts any invocation to load the intercept methods.
        /// </summary>
        /// <param name="invocation">Invocation instance to collect informations about intercepted methods.</param>
        public void Intercept(IInvocation invocation)
        {
            var messageBroker = MessageBroker;
            var timerStrategy = TimerStrategy;
            // A message needs both the broker and the timer, so without either one the call passes
            // through unrecorded.
            if ((messageBroker == null) || (timerStrategy == null))
            {
                invocation.Proceed();
                return;
            }
            var inputParameters = new Dictionary<string, Object>();
            for (int i = 0; i < invocation.Method.GetParameters().Length; i++)
            {
                var parameter = invocation.Method.GetParameters()[i];
                // For example, a parameter typed IEnumerable<string> yields IEnumerable<string>,
                // whose element type is string. Non-enumerable parameters yield null.
                var enumerableType = parameter.ParameterType.GetOpenGenericTypeImplementation(typeof(IEnumerable<>));
                if ((enumerableType != null) && (invocation.Arguments[i] != null))
                {
                    var parameterType = enumerableType.GetGenericArguments()[0];
                    // The replacement is made only when List<T> fits the parameter, as with
                    // IEnumerable<string> or IList<string>. A string[] parameter also implements
                    // IEnumerable<string> but is skipped, because a List cannot be passed there.
                    if (parameter.ParameterType.IsAssignableFrom(typeof(List<>).MakeGenericType(parameterType)))
                    {
                        // Parameter implements IEnumerable, convert it to List in order to have values.
                        var listMethod = _genericToListMethodInfo.MakeGenericMethod(parameterType);
                        // Materializing once means the target and the recorded value see the same
                        // concrete items, instead of a lazy sequence that could be enumerated
                        // twice.
                        var rebuildList = listMethod.Invoke(null, new Object[] { invocation.Arguments[i] });
                        invocation.SetArgumentValue(i, rebuildList);
                    }
                }
                // Most of the object in parameters don't override ToString
                if (typeof(ExpressionMetaModel).IsAssignableFrom(parameter.ParameterType)
                    && (invocation.Arguments[i] != null))
                {
                    // ExpressionMetaModel values are stored as their ToString text. Every other
                    // argument, including null, is stored as the object itself.
                    inputParameters.Add(parameter.Name, invocation.Arguments[i].ToString());
                }
                else
                {
                    // Arguments[i] is read after any SetArgumentValue, so a rebuilt list is what
                    // gets recorded.
                    inputParameters.Add(parameter.Name, invocation.Arguments[i]);
                }
            }
            // The timing covers only Proceed, not the argument capture above.
            var timing = timerStrategy.Start();
            // All methods are proxified and therefore wrapped into the same message.
            invocation.Proceed();
            // If Proceed throws, Stop is never reached, nothing is published and the exception
            // propagates to the caller.
            var result = timerStrategy.Stop(timing);
            var message = new ServiceClientMessage().AsTimedMessage(result);
            message.ParameterValues = inputParameters;
            message.Result = invocation.ReturnValue;
            // InvocationTarget is the real object behind the proxy, so this gives its concrete
            // class name.
            message.ServiceClientTypeName = invocation.InvocationTarget.GetType().Name;
            message.ServiceMethodName = invocation.Method.Name;
            // Format query are encoded on the client, have to decode in HUD.
            if ((message.Result != null) && (invocation.Method == _makeQueryMethodInfo))
            {
                // The cast assumes MakeQuery returns a string. The null check above skips the case
                // where it returns nothing.
                var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Both limits are raised to the maximum so that large or deeply nested query
                // payloads do not exceed the serializer's default limits.
                serializer.MaxJsonLength = Int32.MaxValue;
                serializer.RecursionLimit = Int32.MaxValue;
                message.Result = serializer.DeserializeObject((string)message.Result);
                message.ServiceClientTypeName = "CatalogServiceClient";
                message.ServiceMethodName = "ExcecuteQuery";
            }
            // The type name becomes the event name and the method name plus id becomes the sub
            // text. For example, a relabelled query with MessageId 7 shows "ExcecuteQuery #7"
            // under the shared Melreza category.
            message = message.AsTimelineMessage(message.ServiceClientTypeName, ServiceClientMessage.TimelineCategory, message.ServiceMethodName + " #" + message.MessageId);
            messageBroker.Publish(message);
        }
    }
}
