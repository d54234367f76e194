/*
 * Drives the tricot panel on the Tricot sample: repeat dropdowns that work only while the fabric
 * toggle is on, the camera's zoom, pan, turn and preset views, and settings fields that reach
 * SimulationInfo each frame but keep their last value that parsed.
 */
using DoubleRaschel;
using TMPro;
using UnityEngine;
using Xunit;

public class TricotPanelTests
{
    [Fact]
    public void TheRepeatDropdownsWidenTheGridAndTheToggleGoesBackToOne()
    {
        Scene scene = Design.Start("Tricot");
        TMP_Dropdown repeatX = scene.objects["RepeatX"].GetComponent<TMP_Dropdown>();
        // The repeat dropdowns are locked until the fabric toggle turns on.
        Assert.False(repeatX.interactable);

        scene.SetValue("TricotFabric", "true");
        Assert.True(repeatX.interactable);
        // The dropdown holds an index: value 1 means 2 repeats, so the 8 needles become 16.
        scene.SetValue("RepeatX", "1");
        Assert.Equal((16, 8), (scene.front.nWidth, scene.front.nHeight));
        scene.SetValue("RepeatY", "2");
        // 4 courses times 3, doubled as 12 or fewer.
        Assert.Equal((16, 24), (scene.front.nWidth, scene.front.nHeight));
        Assert.Equal(16 * 24, scene.front.octopusList.Count);

        // Turning the fabric off rebuilds one repeat, sets both static repeat counts back to 1,
        // and resets the dropdown to index 0 and locks it.
        scene.SetValue("TricotFabric", "false");
        Assert.Equal((8, 8), (scene.front.nWidth, scene.front.nHeight));
        Assert.Equal((1, 1), (Common.COUNT_REPEAT_X, Common.COUNT_REPEAT_Y));
        Assert.Equal(0, repeatX.value);
        Assert.False(repeatX.interactable);
    }

    [Fact]
    public void TheCameraZoomsPansAndTurnsTheModel()
    {
        Scene scene = Design.Start("Tricot");
        Transform camera = scene.camera.transform;
        Transform model = scene.simulation.octopusSetParent;
        Vector3 start = camera.position;

        // One notch forward moves the camera to z -95 and sets the zoom slider to 0.55.
        Host.Scroll(1);
        scene.Run(1);
        Assert.Equal(-95f, camera.position.z, 3);
        Assert.Equal(0.55f, scene.objects["TricotZoom"].GetComponent<UnityEngine.UI.Slider>().value, 3);

        // One frame of A pans 0.07 left, and one frame of E moves 0.1 forward.
        Design.Press(scene, KeyCode.A);
        Assert.Equal(start.x - 0.07f, camera.position.x, 3);
        Design.Press(scene, KeyCode.E);
        Assert.Equal(-94.9f, camera.position.z, 3);
        // With Shift held, A turns the model by 80/30 degrees, about 2.67, and leaves the camera x
        // where it was.
        Design.Press(scene, KeyCode.LeftShift, KeyCode.A);
        Assert.Equal(start.x - 0.07f, camera.position.x, 3);
        Assert.Equal(80f / 30, model.rotation.eulerAngles.y, 2);

        // A left drag pans one unit a frame against the drag.
        Host.MouseDown(0);
        scene.Run(1);
        Host.MoveMouse(40, 0);
        scene.Run(1);
        Host.MouseUp(0);
        scene.Run(1);
        // The drag moves 40 pixels, but the camera moves a fixed 1 unit, to start.x - 0.07 - 1.
        Assert.Equal(start.x - 1.07f, camera.position.x, 3);
        // Not when the press is on a button.
        scene.Call("UIManager", "MouseLButtonDown");
        Host.MouseDown(0);
        scene.Run(1);
        Host.MoveMouse(80, 0);
        scene.Run(1);
        Assert.Equal(start.x - 1.07f, camera.position.x, 3);
        // A right drag turns the model.
        Host.MouseDown(1);
        scene.Run(1);
        Host.MoveMouse(79, 0);
        scene.Run(1);
        // The turn adds 300 × Deg2Rad, about 5.24 degrees, to the earlier 2.67.
        Assert.Equal(80f / 30 + 300 * Mathf.Deg2Rad, model.rotation.eulerAngles.y, 2);

        Design.Press(scene, KeyCode.Alpha2);
        Assert.Equal((100f, 180f), (camera.position.z, camera.rotation.eulerAngles.y));
        // The back view also resets the model's turn to 0.
        Assert.Equal(0f, model.rotation.eulerAngles.y, 3);
        // Set_FaceFront brings back the start x, z -100 and yaw 0.
        scene.Call("Panel_Tricot", "Set_FaceFront");
        Assert.Equal((start.x, -100f, 0f), (camera.position.x, camera.position.z, camera.rotation.eulerAngles.y));
    }

    [Fact]
    public void TheSettingsFieldsReachTheProjectEachFrameAndKeepTheLastValidValue()
    {
        Scene scene = Design.Start("Tricot");
        SimulationInfo info = scene.simulation.project.simulationInfo;

        scene.SetValue("TricotWidth", "48.5");
        scene.SetValue("TricotCPC", "22");
        scene.SetValue("TricotFuzz", "3");
        // One frame is enough for the typed width, cpc and fuzz to reach the project's
        // SimulationInfo.
        scene.Run(1);
        Assert.Equal((48.5f, 22f, 3), (info.fTexWidth, info.fTexCPC, info.nFuzz));

        // "4x" does not parse and an empty field gives no value, so width and fuzz keep 48.5 and
        // 3.
        scene.SetValue("TricotWidth", "4x");
        scene.SetValue("TricotFuzz", "");
        scene.Run(1);
        Assert.Equal((48.5f, 3), (info.fTexWidth, info.nFuzz));
    }
}
