/*
 * Drives the double raschel panel on a started scene and checks the result on the front and back
 * OctopusSets, the camera and the project. Each test changes a control with Scene.SetValue or
 * sends Host input, runs frames with Scene.Run, then reads the new state. Each test begins with
 * Design.Start, which resets the repeat, pile-height and one-loop statics that the tests below
 * change. Parts, Shown and Hidden pick out a face's objects by their pile flag, so a toggle can be
 * checked on its own group while the other groups stay active.
 */
using System.Collections.Generic;
using System.Linq;
using DoubleRaschel;
using UnityEngine;
using Xunit;

public class DoubleRaschelPanelTests
{
    /// <summary>
    /// The heads, legs and slack legs of a face, pile or not.
    /// </summary>
    static IEnumerable<GameObject> Parts(OctopusSet face, bool pile)
    {
        // Joins each octopus's heads, legs and slack legs that match the pile flag into one
        // sequence of GameObjects; a face with no octopuses gives an empty sequence.
        return face.octopusList.SelectMany(o => o.ListOfHead.Where(h => h.isPile == pile).Select(h => h.gameObject)
            .Concat(o.ListOfLeg.Where(l => l.isPile == pile).Select(l => l.gameObject))
            .Concat(o.ListOfSLeg.Where(l => l.isPile == pile).Select(l => l.gameObject)));
    }

    /// <summary>
    /// Both checks read activeSelf only, and All is true on an empty sequence, so Shown and Hidden
    /// both pass when a group has no parts.
    /// </summary>
    static bool Shown(IEnumerable<GameObject> parts) => parts.All(p => p.activeSelf);

    static bool Hidden(IEnumerable<GameObject> parts) => parts.All(p => !p.activeSelf);

    [Fact]
    public void TypedRepeatsWidenBothFacesAndTextThatIsNoNumberStopsTheRebuild()
    {
        Scene scene = Design.Start("DoubleRaschel");

        // Repeat counts are multiples of one repeat: 2 across and 3 up turn the 8 by 4 grid into 8
        // × 2 = 16 by 4 × 3 = 12 on both faces.
        scene.SetValue("DRRepeatX", "2");
        scene.SetValue("DRRepeatY", "3");
        scene.SetValue("DRFabric", "true");
        Assert.Equal((16, 12), (scene.front.nWidth, scene.front.nHeight));
        Assert.Equal((16, 12), (scene.back.nWidth, scene.back.nHeight));
        // Leaving the fabric for a view mode rebuilds one repeat.
        scene.SetValue("DR3D", "true");
        // A view switch first shows a loading message and finishes over later frames, so 11 frames
        // run before the grid is read.
        scene.Run(11);
        Assert.Equal((8, 4), (scene.front.nWidth, scene.front.nHeight));

        scene.SetValue("DRFabric", "false");
        // Text that is not a number makes the next rebuild fail with a FormatException, which
        // appears in the captured console output, and the grid stays at one repeat.
        scene.SetValue("DRRepeatX", "two");
        string log = Design.Output(() => scene.SetValue("DRFabric", "true"));
        Assert.Contains("FormatException", log);
        Assert.Equal((8, 4), (scene.front.nWidth, scene.front.nHeight));

        // From one loop the fabric is built whole.
        int Heads() => scene.front.octopusList.Sum(o => o.ListOfHead.Count);
        // The repeat across goes back to 2, and the repeat up is still 3 from above, so the full
        // fabric has 2 × 3 = 6 repeats.
        scene.SetValue("DRRepeatX", "2");
        scene.SetValue("DRFabric", "false");
        // With the fabric toggle off, whole is the head count of one full repeat, taken before one
        // loop reduces it.
        int whole = Heads();
        scene.SetValue("DROneLoop", "true");
        scene.Run(4);
        Assert.True(Heads() < whole);
        scene.SetValue("DRFabric", "true");
        // Turning the fabric on from one loop must build every strand of all 6 repeats, not six
        // copies of the reduced loop.
        Assert.Equal(2 * 3 * whole, Heads());
    }

    [Fact]
    public void The2DAnd3DViewsSetTheCamera()
    {
        Scene scene = Design.Start("DoubleRaschel");
        Camera camera = scene.camera;
        Vector2 centre = scene.simulation.octopusSetParent.position;
        Assert.True(camera.orthographic);
        // The first frame leaves an orthographic camera with size 102.
        Assert.Equal(102f, camera.orthographicSize, 3);

        scene.SetValue("DR3D", "true");
        // The message is read straight after the switch, before any frame has run.
        Assert.Equal("Loading... Please wait", scene.objects["DebugMessage"].GetComponent<UnityEngine.UI.Text>().text);
        scene.Run(11);
        Assert.False(camera.orthographic);
        // The perspective camera is centred on the model, 100 units in front of it, with a field
        // of view of 35.
        Assert.Equal((centre.x, centre.y, -100f, 35f), (camera.transform.position.x, camera.transform.position.y, camera.transform.position.z, camera.fieldOfView));
        // One notch back moves the 3D camera from z -100 to -105.
        Host.Scroll(-1);
        scene.Run(1);
        Assert.Equal(-105f, camera.transform.position.z, 3);

        scene.SetValue("DR2D", "true");
        scene.Run(11);
        Assert.True(camera.orthographic);
        // Back in 2D the camera returns to z -10.
        Assert.Equal(-10f, camera.transform.position.z);
        // Zoom 0 of 26 gives 28, a notch 26.7.
        Assert.Equal(28f, camera.orthographicSize, 3);
        // One notch forward takes the size from 28 to 26.7.
        Host.Scroll(1);
        scene.Run(1);
        Assert.Equal(26.7f, camera.orthographicSize, 3);
    }

    [Fact]
    public void TheYarnTogglesHideAndShowTheirGroupOnly()
    {
        Scene scene = Design.Start("DoubleRaschel");

        // Turning off the front yarns hides only the front face's non-pile parts; the front pile
        // and the back face stay active.
        scene.SetValue("DRFront", "false");
        Assert.True(Hidden(Parts(scene.front, false)));
        Assert.True(Shown(Parts(scene.front, true)) && Shown(Parts(scene.back, false)));
        scene.SetValue("DRFront", "true");
        Assert.True(Shown(Parts(scene.front, false)));

        // The back toggle is the mirror case: only the back face's non-pile parts go.
        scene.SetValue("DRBack", "false");
        Assert.True(Hidden(Parts(scene.back, false)));
        Assert.True(Shown(Parts(scene.back, true)) && Shown(Parts(scene.front, false)));
        scene.SetValue("DRBack", "true");

        // The pile toggle acts on both faces at once and leaves the non-pile parts of both shown.
        scene.SetValue("DRPile", "false");
        Assert.True(Hidden(Parts(scene.front, true)) && Hidden(Parts(scene.back, true)));
        Assert.True(Shown(Parts(scene.front, false)) && Shown(Parts(scene.back, false)));
        scene.SetValue("DRPile", "true");
        Assert.True(Shown(Parts(scene.front, true)) && Shown(Parts(scene.back, true)));

        // Calling Show_PileLeg directly hides the pile legs on both faces, while every front head,
        // pile heads included, stays active.
        scene.simulation.Show_PileLeg(false);
        var pileLegs = new[] { scene.front, scene.back }.SelectMany(f => f.octopusList).SelectMany(o => o.ListOfLeg.Where(l => l.isPile));
        Assert.True(Hidden(pileLegs.Select(l => l.gameObject)));
        Assert.True(Shown(scene.front.octopusList.SelectMany(o => o.ListOfHead).Select(h => h.gameObject)));
    }

    [Fact]
    public void TheCameraTurnsTheModelAndTakesItsPlacesIn3D()
    {
        Scene scene = Design.Start("DoubleRaschel");
        Transform camera = scene.camera.transform;
        Transform model = scene.simulation.octopusSetParent;
        Vector2 centre = model.position;

        // In 2D a middle drag pans.
        Host.MouseDown(2);
        scene.Run(1);
        Host.MoveMouse(0, 30);
        scene.Run(1);
        Host.MouseUp(2);
        Assert.Equal(centre.y - 1f, camera.position.y, 3);
        // Turning keys act only in 3D.
        Design.Press(scene, KeyCode.Q);
        Assert.Equal(0f, model.rotation.eulerAngles.y, 3);

        scene.SetValue("DR3D", "true");
        scene.Run(11);
        Design.Press(scene, KeyCode.Q);
        // One frame of Q turns the model by 80/30 degrees, about 2.67, to the left; eulerAngles
        // wrap into 0 to 360, so it reads 357.33.
        Assert.Equal(360f - 80f / 30, model.rotation.eulerAngles.y, 2);
        // The back view puts the camera at z 100 facing the model (yaw 180) and resets the model's
        // turn to 0.
        Design.Press(scene, KeyCode.Alpha2);
        Assert.Equal((100f, 180f, 0f), (camera.position.z, camera.rotation.eulerAngles.y, model.rotation.eulerAngles.y));
        // The side view sits 180 units to the left at z 0, with a yaw of 90.
        Design.Press(scene, KeyCode.Alpha3);
        Assert.Equal((-180f, 0f, 90f), (camera.position.x, camera.position.z, camera.rotation.eulerAngles.y));
        // The front view restores the start: the model's x, z -100 and yaw 0.
        Design.Press(scene, KeyCode.Alpha1);
        Assert.Equal((centre.x, -100f, 0f), (camera.position.x, camera.position.z, camera.rotation.eulerAngles.y));

        // A right drag turns the camera 0.1 degree a pixel.
        Host.MouseDown(1);
        scene.Run(1);
        // The drag moves 100 pixels across, and 100 × 0.1 gives the 10 degrees of yaw checked
        // below.
        Host.MoveMouse(100, 30);
        scene.Run(1);
        Assert.Equal(10f, camera.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void TheFieldsReachTheProjectAndAnEmptyOneKeepsTheLastValue()
    {
        Scene scene = Design.Start("DoubleRaschel");
        // Takes the largest mesh-bounds centre z of the back face's non-pile legs; transparent
        // legs are left out because they have no mesh.
        float Depth() => scene.back.octopusList.SelectMany(o => o.ListOfLeg).Where(l => !l.isPile && !l.isTransParent)
            .Max(l => l.GetComponent<MeshFilter>().mesh.bounds.center.z);
        float depth = Depth();

        // While a field is empty the zoom still follows the wheel.
        scene.SetValue("DRWidth", "");
        Host.Scroll(-1);
        // With the field empty, nothing is printed during the frame, the width stays at 60, and
        // one notch back takes the orthographic size from 102 to 112.
        Assert.Equal("", Design.Output(() => scene.Run(1)));
        Assert.Equal(60f, scene.simulation.project.environment.width);
        Assert.Equal(112f, scene.camera.orthographicSize, 3);

        // After one frame the typed values reach the project width and the static
        // Common.PILE_HEIGHT, which Design.Start had set to 10.
        scene.SetValue("DRWidth", "50.5");
        scene.SetValue("DRPileHeight", "20");
        scene.Run(1);
        Assert.Equal(50.5f, scene.simulation.project.environment.width);
        Assert.Equal(20, Common.PILE_HEIGHT);

        // The next build lifts the back face by the pile height: 20 more units of depth.
        scene.Call("UIManager", "Button_Simulation");
        scene.Run(5);
        Assert.Equal(depth + 20f, Depth(), 1);
    }
}
