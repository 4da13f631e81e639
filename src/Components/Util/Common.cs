using System;
using System.Globalization;
using System.Threading;

namespace QuariNex.Components.Util
{
    /// <summary>
    /// General helpers: object ids and thread set-up.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Returns a new unique object id (a GUID string).
        /// </summary>
        public static string CreateID()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Helpers for worker threads.
        /// </summary>
        public static class Helper
        {
            /// <summary>
            /// Gives the calling (worker) thread the application's default cultures
            /// (CultureInfo.DefaultThreadCurrentCulture / DefaultThreadCurrentUICulture) where they
            /// are set, so texts and numbers are formatted as on the thread that started the work.
            /// </summary>
            public static void SetCurrentThreadCultureInfo()
            {
                Thread thread = Thread.CurrentThread;
                if (CultureInfo.DefaultThreadCurrentCulture != null)
                {
                    thread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture;
                }
                if (CultureInfo.DefaultThreadCurrentUICulture != null)
                {
                    thread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture;
                }
            }
        }
    }
}
