using System;
using System.Globalization;
using System.Threading;

namespace OpenApi.Tests
{
    /// <summary>
    /// Runs a part of a test under another culture, as on a machine set to it, and restores the culture.
    /// </summary>
    internal static class Culture
    {
        public static void Run(string name, Action action)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
