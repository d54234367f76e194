/*
 * Shows the jacquard fabric through an orthographic camera. Initialize places the camera and fills
 * the fields. Updated then runs each frame: it turns scroll into slider steps, writes width, cpc
 * and fuzz back to the project settings, pans with the middle mouse button and applies the zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Jacquard : UIParent
{
    [SerializeField] private Slider zoom_slider;
    [SerializeField] private Toggle[] toggle_Face;
    [SerializeField] private InputField width;
    [SerializeField] private InputField cpc;
    [SerializeField] private InputField fuzz;

    private Vector2 camPos;
    private Vector3 originTouchPos;
    private bool bDrag;
    /// <summary>
    /// Starts with the slider at 0.5, which Zoom turns into an orthographic size of 26, and with
    /// the front face toggle on.
    /// </summary>
    public override void Initialize(Vector2 camPos)
    {
        this.camPos = camPos;
        this.zoom_slider.value = 0.5f;
        UIManager.uiMgr.mainCam.orthographic = true;
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -10);
        toggle_Face[0].isOn = true;
        toggle_Face[1].isOn = false;

        width.text = ProgramManager.mgr.simulation.project.environment.width.ToString();
        cpc.text = ProgramManager.mgr.simulation.project.environment.cpc.ToString();
        fuzz.text = ProgramManager.mgr.simulation.project.simulationInfo.nFuzz.ToString();

        UIManager.uiMgr.DebugMessage("Jacquard loading complete!");
    }

    public override void Updated()
    {
        // Each full scroll notch moves the slider by 0.05, which changes the orthographic size by
        // 2.4. The slider keeps the value inside its own range.
        if (Input.mouseScrollDelta.y >= 1)
        {
            zoom_slider.value += 0.05f;
        }
        else if (Input.mouseScrollDelta.y <= -1)
        {
            zoom_slider.value -= 0.05f;
        }

        // Parsed every frame; width and cpc are float fields, so a decimal entry such as 18.5 is
        // taken as it is. Text that does not parse, such as an empty field, leaves the last value.
        if (float.TryParse(width.text, out float texWidth))
            ProgramManager.mgr.simulation.project.environment.width = texWidth;
        if (float.TryParse(cpc.text, out float texCPC))
            ProgramManager.mgr.simulation.project.environment.cpc = texCPC;
        if (int.TryParse(fuzz.text, out int fuzzValue))
            ProgramManager.mgr.simulation.project.simulationInfo.nFuzz = fuzzValue;

        MoveCamera();
        Zoom();
    }

    public void Set_FaceFront()
    {
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -10);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
    }

    public void Set_FaceBack()
    {
        // Puts the camera behind the fabric at z 200, turned 180 degrees to look back along -z.
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, 200);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.up * 180);
    }

    public void Zoom()
    {
        // Slider 0 gives size 50 and slider 1 gives size 2, so a larger value zooms in.
        UIManager.uiMgr.mainCam.orthographicSize = 50 - (zoom_slider.value * 48f);
    }

    public void MoveCamera()
    {
        if (Input.GetMouseButtonDown(2))
        {
            originTouchPos = Input.mousePosition;
            bDrag = true;
        }
        if (Input.GetMouseButtonUp(2))
        {
            bDrag = false;
        }

        // Pans one unit per frame against the mouse direction, as UI_DoubleRaschel.MoveCamera
        // does.
        if (bDrag)
        {
            Vector3 dir = Input.mousePosition - originTouchPos;
            dir.Normalize();
            UIManager.uiMgr.mainCam.transform.position += UIManager.uiMgr.mainCam.transform.right * -dir.x;
            UIManager.uiMgr.mainCam.transform.position += UIManager.uiMgr.mainCam.transform.up * -dir.y;
            originTouchPos = Input.mousePosition;
        }
    }

}
