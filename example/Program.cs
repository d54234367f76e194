using System;
using UnityEngine;

/// <summary>
/// The start: dotnet run -- &lt;data folder holding Resources/0&gt; &lt;design name&gt;, then the window's
/// input as commands on standard input, one a line. End of input quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: Example <data folder> [design name]");
            return 2;
        }
        Scene scene = Scene.Build(args[0], args.Length > 1 ? args[1] : "Design");
        Console.WriteLine(scene.Command("run 1"));
        string line;
        while (Host.running && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(scene.Command(line) ?? "unknown command: " + line);
        }
        Application.Quit();
        return 0;
    }
}
