using System;
using System.Collections.Generic;

namespace CaldaNix.Internal
{
    /// <summary>
    /// Keeps the game's callbacks under handles until their answer comes. Used on the main thread
    /// only.
    /// </summary>
    internal class CallbackHandler
    {
        private static long lastHandle = 0;
        private static Dictionary<long, Delegate> callbacks = new Dictionary<long, Delegate>();

        public static long AddCallback(Delegate callback)
        {
            callbacks[++lastHandle] = callback;
            return lastHandle;
        }

        /// <summary>
        /// Null for a handle that is unknown or already removed.
        /// </summary>
        public static Delegate GetCallback(long handle)
        {
            Delegate callback;
            callbacks.TryGetValue(handle, out callback);
            return callback;
        }

        public static void RemoveCallback(long handle)
        {
            callbacks.Remove(handle);
        }
    }
}
