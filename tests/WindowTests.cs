/*
 * Covers UIManager's window-level actions on started scenes: rebuilding the simulation, the
 * background sliders and the screenshot they colour, Escape showing and hiding the controls, the
 * web address and exit, the hand cursor over a button, and the jacquard camera presets and pan.
 * Debug reads the first line of Scene.Status, which the tests compare with the debug message; the
 * second line holds counts that are used to compare two builds.
 */
using System.IO;
using System.Linq;
using DoubleRaschel;
using StbImageSharp;
using UnityEngine;
using Xunit;

public class WindowTests
{
    static string Debug(Scene scene) => scene.Status().Split('\n')[0];

    [Fact]
    public void RebuildingClearsTheCellsAndBuildsTheSameFabricAfterTheWait()
    {
        Scene scene = Design.Start("Tricot");
        // The counts and the first cell are saved before the rebuild, to be compared with what
        // follows it.
        string counts = scene.Status().Split('\n')[1];
        Octopus old = scene.front.octopusList[0];

        // The button clears the cells at once and destroys them, so the old cell compares equal to
        // null under Unity's ==.
        scene.Call("UIManager", "Button_Simulation");
        Assert.Equal("Loading... Please wait", Debug(scene));
        Assert.Empty(scene.front.octopusList);
        Assert.True(old == null);

        // After 5 frames the message reports the rebuild as complete, and the counts line matches
        // the first build's.
        scene.Run(5);
        Assert.Equal("Tricot loading complete!", Debug(scene));
        Assert.Equal(counts, scene.Status().Split('\n')[1]);
    }

    [Fact]
    public void TheSlidersColourTheBackgroundThatTheScreenshotSaves()
    {
        Scene scene = Design.Start("Tricot");
        scene.SetValue("R", "0.5");
        scene.SetValue("G", "1");
        scene.SetValue("B", "0.25");
        Color background = scene.camera.backgroundColor;
        Assert.Equal((0.5f, 1f, 0.25f), (background.r, background.g, background.b));

        // The screenshot hides the controls at once; the file is written during the next frame.
        scene.Call("UIManager", "Button_Screenshot");
        Assert.False(scene.objects["Canvas"].activeSelf);
        scene.Run(1);

        string folder = Application.dataPath + "/ScreenShot/Tricot";
        // Exactly one file matching the pattern must be in ScreenShot under the design's name.
        string shot = Assert.Single(Directory.GetFiles(folder, "SavedScreen_*.Png"));
        ImageResult png = ImageResult.FromMemory(File.ReadAllBytes(shot), ColorComponents.RedGreenBlueAlpha);
        Assert.Equal((1280, 720), (png.Width, png.Height));
        // The first pixel is 0.5 × 255 ≈ 128, 255 and 0.25 × 255 ≈ 64, with full alpha.
        Assert.Equal(new byte[] { 128, 255, 64, 255 }, png.Data.Take(4));
        Assert.Equal("Screen shot saved this path : " + folder, Debug(scene));
        // After the shot, the controls and the cursor are visible again.
        Assert.True(scene.objects["Canvas"].activeSelf && Cursor.visible);

        // Opening the folder prints a line with the folder path and the name of the saved shot.
        string shown = Design.Output(() => scene.Call("UIManager", "Button_OpenFolder"));
        Assert.Contains("[folder] " + folder, shown);
        Assert.Contains(Path.GetFileName(shot), shown);
    }

    [Fact]
    public void EscapeHidesAndShowsTheControlsButNotUnderThePopup()
    {
        Scene scene = Design.Start("Tricot");
        // Each Escape press toggles the controls: first hidden, then shown.
        Design.Press(scene, KeyCode.Escape);
        Assert.False(scene.objects["Canvas"].activeSelf);
        Design.Press(scene, KeyCode.Escape);
        Assert.True(scene.objects["Canvas"].activeSelf);

        // With no design the popup is showing, and Escape leaves the controls visible.
        scene = Design.Start(null);
        Design.Press(scene, KeyCode.Escape);
        Assert.True(scene.objects["Canvas"].activeSelf);
    }

    [Fact]
    public void TheAddressIsHandedOnAndExitDeletesTheDesign()
    {
        Scene scene = Design.Start("DoubleRaschel");

        // Open_URL prints the address as a "[url]" line.
        Assert.Contains("[url] http://www.vendor.example/", Design.Output(() => scene.Call("UIManager", "Open_URL")));

        // Exit stops the host and deletes the design file "0", but leaves the image 1.png in
        // place.
        scene.Call("UIManager", "ExitSimulation");
        Assert.False(Host.running);
        Assert.False(File.Exists(Path.Combine(Application.dataPath, "Resources", "0")));
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Resources", "1.png")));
    }

    [Fact]
    public void TheHandCursorShowsWhileThePointerIsOverTheButton()
    {
        Scene scene = Design.Start("Tricot");
        UI_MouseControl control = scene.objects["BtnSimulation"].GetComponent<UI_MouseControl>();

        // While the pointer is over the button, the cursor is the control's hand with a hotspot of
        // (10, 0); leaving clears it back to none at (0, 0).
        scene.Call("BtnSimulation", "OnMouseEnter");
        Assert.Same(control.cursorHand, Host.cursor);
        Assert.Equal((10f, 0f), (Host.cursorHotSpot.x, Host.cursorHotSpot.y));

        scene.Call("BtnSimulation", "OnMouseExit");
        Assert.Null(Host.cursor);
        Assert.Equal(0f, Host.cursorHotSpot.x);
    }

    [Fact]
    public void TheJacquardCameraTurnsToTheBackFaceAndPansWithTheMiddleButton()
    {
        Scene scene = Design.Start("RaschelJacquard");
        Transform camera = scene.camera.transform;
        Vector2 centre = scene.simulation.octopusSetParent.position;

        // The jacquard back view puts the camera at z 200 with yaw 180; the front view puts it at
        // z -10 with yaw 0.
        scene.Call("Panel_Jacquard", "Set_FaceBack");
        Assert.Equal((200f, 180f), (camera.position.z, camera.rotation.eulerAngles.y));
        scene.Call("Panel_Jacquard", "Set_FaceFront");
        Assert.Equal((-10f, 0f), (camera.position.z, camera.rotation.eulerAngles.y));

        Host.MouseDown(2);
        scene.Run(1);
        // A middle drag of 5 pixels left moves the camera a fixed 1 unit right.
        Host.MoveMouse(-5, 0);
        scene.Run(1);
        Assert.Equal(centre.x + 1f, camera.position.x, 3);

        // While a field is empty the zoom still follows the wheel.
        scene.SetValue("JacquardWidth", "");
        Host.Scroll(1);
        Assert.Equal("", Design.Output(() => scene.Run(1)));
        // One notch forward gives 23.6 while the width stays 60.
        Assert.Equal(23.6f, scene.camera.orthographicSize, 3);
        Assert.Equal(60f, scene.simulation.project.environment.width);
    }
}
