// Stand-in for Glimpse.Core (the Glimpse host runtime, not served by NuGet): keeping and reading a tab's messages.
using System;
using System.Collections.Generic;
using System.Linq;
using Glimpse.Core.Extensibility;

namespace Glimpse.Core.Extensions
{
    /// <summary>
    /// Keeps the messages of a request in a tab's store, and reads them back.
    /// </summary>
    public static class TabContextExtensions
    {
        /// <summary>
        /// Keeps every message of type <typeparamref name="T"/> published from now on in the tab's store.
        /// </summary>
        public static void PersistMessages<T>(this ITabSetupContext context)
        {
            context.MessageBroker.Subscribe<T>(message => Messages(context.TabStore, typeof(T)).Add(message));
        }

        /// <summary>
        /// Gets the messages kept as <typeparamref name="T"/> in the tab's store.
        /// </summary>
        public static IEnumerable<T> GetMessages<T>(this ITabContext context)
        {
            return Messages(context.TabStore, typeof(T)).Cast<T>();
        }

        private static List<object> Messages(IDictionary<Type, List<object>> store, Type type)
        {
            List<object> messages;
            if (!store.TryGetValue(type, out messages))
            {
                messages = store[type] = new List<object>();
            }
            return messages;
        }
    }
}
