// Stand-in for the Windows folder window that Process.Start(path) opens (not System.Diagnostics'
// Process): it shows the folder by printing its path and the names of the files in it. It is in the
// global namespace, so it wins over `using System.Diagnostics;`.
using System;
using System.IO;
using System.Linq;

public class Process
{
    public static void Start(string path)
    {
        Console.WriteLine("[folder] " + path);
        foreach (string file in Directory.GetFileSystemEntries(path).OrderBy(f => f))
        {
            Console.WriteLine("[folder]   " + Path.GetFileName(file));
        }
    }
}
