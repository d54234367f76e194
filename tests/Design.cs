using System;
using System.IO;
using System.Linq;
using DoubleRaschel;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A data folder holding a sample as the design program leaves it, and a new start on it.
/// </summary>
static class Design
{
    public static string Folder(string sample)
    {
        string folder = Path.Combine(Path.GetTempPath(), "fabric-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Resources"));
        string samples = Path.Combine(AppContext.BaseDirectory, "samples");
        if (sample != null)
        {
            File.Copy(Path.Combine(samples, sample + ".xml"), Path.Combine(folder, "Resources", "0"));
        }
        File.Copy(Path.Combine(samples, "1.png"), Path.Combine(folder, "Resources", "1.png"));
        return folder;
    }

    /// <summary>
    /// The scene on a new data folder, after its first frame; the statics as a new process has them.
    /// </summary>
    public static Scene Start(string sample, Func<string, string> edit = null)
    {
        UIManager.FileLoaded = true;
        Common.COUNT_REPEAT_X = 1;
        Common.COUNT_REPEAT_Y = 1;
        Common.PILE_HEIGHT = 10;
        Common.IS_ONE_LOOP = false;
        Common.CORRECTION_FACTOR = 0.001f;
        string folder = Folder(sample);
        string design = Path.Combine(folder, "Resources", "0");
        if (edit != null)
        {
            File.WriteAllText(design, edit(File.ReadAllText(design)));
        }
        Scene scene = Scene.Build(folder, sample ?? "Design");
        scene.Run(1);
        return scene;
    }

    /// <summary>
    /// What an action prints: the engine's log, the addresses and folders the stand-ins show.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// A key held for one frame.
    /// </summary>
    public static void Press(Scene scene, params KeyCode[] keys)
    {
        keys.ToList().ForEach(Host.KeyDown);
        scene.Run(1);
        keys.ToList().ForEach(Host.KeyUp);
    }
}
