using System;
using OpenApi;
using OpenApi.Maths;

namespace OpenApi.Example
{
    /// <summary>
    /// Calls a few jobs of the library through its public API and prints the results.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("Assembly: {0} {1}", LYAssembly.Name, LYAssembly.Version);

            DateTime day = new DateTime(2026, 2, 11);
            Console.WriteLine("Month of {0:yyyy-MM-dd}: {1:yyyy-MM-dd} to {2:yyyy-MM-dd}", day, day.GetFirstDate(), day.GetLastDate());

            LYMatrix matrix = LYMatrix.Create(new double[,] { { 4, 7 }, { 2, 6 } });
            Console.WriteLine("Inverse of\n{0}\nis\n{1}", matrix.ToDisplayString(), matrix.Inverse().ToDisplayString());
        }
    }
}
