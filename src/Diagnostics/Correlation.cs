using System;
using System.Threading;

namespace SOLLATRA.LibCore.Diagnostics
{
    /// <summary>
    /// Correlation id of the current logical flow. The first read in a flow creates it.
    /// </summary>
    public static class Correlation
    {
        private static readonly AsyncLocal<string> current = new AsyncLocal<string>();

        public static string Current => current.Value ??= Guid.NewGuid().ToString("N");
    }
}
