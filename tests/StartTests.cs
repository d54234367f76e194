/*
 * Starts whole scenes on each sample design, and on a folder with no design or an unreadable one,
 * then checks what the first frame leaves behind: the active panel, field text, the window title,
 * the saved simulation.png, and the counts and meshes of the built fabric. Further tests cover a
 * second ProgramManager, a pile bar whose yarn index is missing, and the jacquard texture panel.
 * Text reads an input field, and Finite rejects a vertex with a NaN or infinite part.
 */
using System;
using System.IO;
using System.Linq;
using DoubleRaschel;
using StbImageSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    const string Title = "TexTricot 3D Simulator";

    static string Text(Scene scene, string name) => scene.objects[name].GetComponent<InputField>().text;

    static bool Finite(Vector3 v) => float.IsFinite(v.x) && float.IsFinite(v.y) && float.IsFinite(v.z);

    [Theory]
    [InlineData("Tricot", "Panel_Tricot", "TricotWidth", "60")]
    [InlineData("DoubleRaschel", "Panel_DoubleRaschel", "DRCPC", "16")]
    [InlineData("RaschelJacquard", "Panel_Jacquard", "JacquardCPC", "18.5")]
    public void StartsOnADesignWithThePanelOfItsType(string sample, string panel, string field, string value)
    {
        // The window is renamed to "DR" first, so the checks below show that starting sets the
        // title again and the old title is gone.
        UIManager.SetWindowText(UIManager.FindWindow(null, Title), "DR");

        Scene scene = Design.Start(sample);

        // Exactly one of the three panels is active, the one for the sample's design type.
        foreach (string name in new[] { "Panel_Tricot", "Panel_DoubleRaschel", "Panel_Jacquard" })
        {
            Assert.Equal(name == panel, scene.objects[name].activeSelf);
        }
        Assert.Equal(value, Text(scene, field));
        Assert.NotEqual(IntPtr.Zero, UIManager.FindWindow(null, Title));
        Assert.Equal(IntPtr.Zero, UIManager.FindWindow(null, "DR"));
        // The first frame saves a 994 by 503 simulation.png under Resources.
        ImageResult png = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(Application.dataPath, "Resources", "simulation.png")));
        Assert.Equal((994, 503), (png.Width, png.Height));
        Assert.True(scene.objects["Canvas"].activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithNoReadableDesignThePopupShows(bool unreadable)
    {
        // Folder(null) copies no design; FileLoaded is set after Build but before the first frame
        // runs.
        Scene scene = Scene.Build(Design.Folder(null), "Design");
        UIManager.FileLoaded = true;
        if (unreadable)
        {
            // The design path is given XML that stops inside an open element.
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "0"), "<design><environment>");
        }
        // Before the first frame the popup either does not exist yet or is inactive.
        Assert.False(scene.objects.ContainsKey("Popup") && scene.objects["Popup"].activeSelf);

        scene.Run(1);

        // A design that is missing or unreadable leaves the popup showing, the fields empty, no
        // cells and no saved image.
        Assert.True(scene.objects["Popup"].activeSelf);
        Assert.Equal("", Text(scene, "TricotWidth"));
        Assert.Empty(scene.front.octopusList);
        Assert.False(File.Exists(Path.Combine(Application.dataPath, "Resources", "simulation.png")));
    }

    [Fact]
    public void BuildsTheTricotFabric()
    {
        Scene scene = Design.Start("Tricot");
        OctopusSet front = scene.front;

        // 8 needles, 4 courses doubled.
        Assert.Equal((8, 8), (front.nWidth, front.nHeight));
        // Tricot builds no back face.
        Assert.Equal(0, scene.back.octopusList.Count);
        // 60 of the 8 × 8 = 64 cells are used, and each of the 64 cells has one head.
        Assert.Equal(60, front.octopusList.Count(o => o.used));
        Assert.Equal(64, front.octopusList.Sum(o => o.ListOfHead.Count));
        Assert.Equal(48, front.octopusList.Sum(o => o.ListOfLeg.Count));
        // The inlay is threaded on needles 0 and 4: a slack leg each course.
        Yarn inlay = scene.simulation.project.yarns.yarnList[2];
        var slegs = front.octopusList.SelectMany(o => o.ListOfSLeg).ToList();
        // 2 needles × 8 courses give the 16 slack legs of the inlay yarn, and each has a mesh.
        Assert.Equal(16, slegs.Count(s => s.yarn == inlay));
        Assert.All(slegs.Where(s => s.yarn == inlay), s => Assert.NotNull(s.GetComponent<MeshFilter>().mesh));
        // The raised float's upper leg.
        Assert.Contains(front.octopusList.SelectMany(o => o.ListOfLeg), l => l.Layer == -4);
        // Every mesh filter that has a mesh, more than 100 of them, must have vertices with finite
        // coordinates only.
        MeshFilter[] meshes = Host.Components<MeshFilter>().Where(f => f.mesh != null).ToArray();
        Assert.True(meshes.Length > 100);
        Assert.All(meshes, f => Assert.True(f.mesh.vertices.Length > 0 && f.mesh.vertices.All(Finite)));
    }

    [Fact]
    public void BuildsTheDoubleRaschelFabricWithPileOnBothFaces()
    {
        Scene scene = Design.Start("DoubleRaschel");

        foreach (OctopusSet face in new[] { scene.front, scene.back })
        {
            Assert.Equal((8, 4), (face.nWidth, face.nHeight));
            var heads = face.octopusList.SelectMany(o => o.ListOfHead).ToList();
            Assert.Contains(heads, h => h.isPile && h.isLoop);
            // 25 heads a sheared cell.
            Assert.All(face.octopusList.Where(o => o.ListOfHead.Any(h => h.isShearing)), o => Assert.Equal(25, o.ListOfHead.Count(h => h.isShearing)));
            // 200 sheared heads are 8 sheared cells of 25 heads each.
            Assert.Equal(200, heads.Count(h => h.isShearing));
            // A pile leg for each of the pile yarn's 3 filaments.
            var pileLegs = face.octopusList.SelectMany(o => o.ListOfLeg).Where(l => l.isPile).ToList();
            // 48 pile legs are 16 × 3, and each cell's count of pile legs is a multiple of 3.
            Assert.Equal(48, pileLegs.Count);
            Assert.All(face.octopusList.Where(o => o.ListOfLeg.Any(l => l.isPile)), o => Assert.Equal(0, o.ListOfLeg.Count(l => l.isPile) % 3));
        }
        // On the back face the transparent legs have no mesh, and every other leg has one.
        var transparent = scene.back.octopusList.SelectMany(o => o.ListOfLeg).Where(l => l.isTransParent).ToList();
        Assert.NotEmpty(transparent);
        Assert.All(transparent, l => Assert.Null(l.GetComponent<MeshFilter>().mesh));
        Assert.All(scene.back.octopusList.SelectMany(o => o.ListOfLeg).Where(l => !l.isTransParent), l => Assert.NotNull(l.GetComponent<MeshFilter>().mesh));
    }

    [Fact]
    public void ASecondManagerDestroysItselfAndTheFirstStays()
    {
        Scene scene = Design.Start("Tricot");

        // The second manager is added after start and is gone after the next frame; Unity's ==
        // treats a destroyed object as null, and the implicit bool shows the first one is still
        // alive.
        ProgramManager second = new GameObject("Second").AddComponent<ProgramManager>();
        scene.Run(1);

        Assert.True(second == null);
        Assert.Same(scene.programManager, ProgramManager.mgr);
        Assert.True(ProgramManager.mgr);
        // fileName is the name given to Scene.Build, here the sample name.
        Assert.Equal("Tricot", ProgramManager.fileName);
    }

    [Fact]
    public void APileBarWhoseYarnIsMissingIsLaidAsEmptyNeedles()
    {
        // Every yarn="0" in the design text becomes yarn="9" before the build.
        Scene scene = Design.Start("DoubleRaschel", design => design.Replace("yarn=\"0\"", "yarn=\"9\""));

        // The build went through, and the panel opened.
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Resources", "simulation.png")));
        foreach (OctopusSet face in new[] { scene.front, scene.back })
        {
            // Neither face has a pile head, but both still have their non-pile heads.
            Assert.DoesNotContain(face.octopusList.SelectMany(o => o.ListOfHead), h => h.isPile);
            Assert.Contains(face.octopusList.SelectMany(o => o.ListOfHead), h => !h.isPile);
        }
    }

    [Fact]
    public void BuildsTheJacquardFabricWithItsPanel()
    {
        Scene scene = Design.Start("RaschelJacquard");
        SimulationContext context = scene.simulation.context;

        // 2 needles doubled, times 3; 2 courses doubled, times 3.
        Assert.Equal((12, 12), (scene.back.nWidth, scene.back.nHeight));
        // The jacquard fabric is laid on the back face only.
        Assert.Empty(scene.front.octopusList);
        Assert.True(scene.back.octopusList.Count(o => o.used) > 0);
        // Exactly one renderer hangs directly under the model's parent, and that is the texture
        // panel.
        MeshRenderer panel = Assert.Single(Host.Components<MeshRenderer>(), r => r.transform.parent == scene.simulation.octopusSetParent);
        Texture2D texture = Assert.IsType<Texture2D>(panel.material.mainTexture);
        Assert.Equal((16, 16), (texture.width, texture.height));
        // The panel's width scale is realDistX × 12 cells × 0.01.
        Assert.Equal(context.realDistX * 12 * 0.01f, panel.transform.localScale.x, 3);
        Assert.True(panel.transform.localScale.x > 0);
    }
}
