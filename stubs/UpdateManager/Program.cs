// Plain stand-in for the maker's updater, which can't be had here: it updates nothing and only
// appends the arguments it got to "Update Manager.log" beside itself.
using System;
using System.IO;

namespace UpdateManager
{
    static class Program
    {
        static void Main(string[] args)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update Manager.log"), string.Join(" ", args) + Environment.NewLine);
        }
    }
}
