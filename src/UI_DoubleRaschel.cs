/*
 * Drives the double raschel view. It switches the shared camera between an orthographic 2D view
 * and a perspective 3D view, rebuilds the simulation when the display mode or fabric repeat
 * changes, and shows or hides front, back and pile yarn pieces. Initialize fills the input fields
 * from shared settings. After that, Updated runs every frame: it writes the fields back, then
 * applies zoom, mouse and key camera control and the keyboard view presets. curState records the
 * last loaded mode, which the Load coroutines read to decide whether to clear and restart the
 * simulation, and is2D picks which zoom and rotation controls apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_DoubleRaschel : UIParent
{
    /// <summary>
    /// Indexed by Click_Front, Click_Back and Click_Pile as front (0), back (1) and pile (2).
    /// Initialize turns all three on.
    /// </summary>
    [SerializeField] private Toggle[] toggle_Yarn;
    /// <summary>
    /// Indexed by Set_2D (0), Set_3D (1) and Set_OneLoop (2).
    /// </summary>
    [SerializeField] private Toggle[] toggle_ShowMode;
    [Header("[Fabric]")]
    [SerializeField] private Toggle toggle_Fabric;
    [SerializeField] private InputField repeat_X;
    [SerializeField] private InputField repeat_Y;
    [SerializeField] private InputField width;
    [SerializeField] private InputField cpc;
    [SerializeField] private InputField fuzz;
    [SerializeField] private Toggle toggle_Optimize;
    [SerializeField] private InputField input_PileHeight;

    /// <summary>
    /// Last mode loaded. It starts as DEMENTION_2, the enum's first value, so a fresh instance
    /// takes the orthographic branch in Initialize. Load_2D and Load_3D rebuild the simulation only
    /// when this is FABRIC or ONE_REPEAT.
    /// </summary>
    private MODE curState;
    /// <summary>
    /// Camera x and y given to Initialize. Every camera reset and the first two view presets place
    /// the camera over this point.
    /// </summary>
    private Vector2 camPos;

    [SerializeField]
    private GameObject obj;
    /// <summary>
    /// Zoom fraction changed by the scroll wheel in steps of 0.05. Updated stops raising it once it
    /// reaches 1 and stops lowering it once it drops below 0, so it stays roughly between -0.05 and
    /// 1. Only the 2D branch of Zoom reads it.
    /// </summary>
    private float zoomValue = 0;
    /// <summary>
    /// Scale of the 2D zoom, where the orthographic size is maxZoomValue * (1 - zoomValue) + 2.
    /// Initialize sets 200 and Load_2D sets 26.
    /// </summary>
    private float maxZoomValue;
    /// <summary>
    /// Mouse position saved when the middle or right button goes down. Panning and rotating share
    /// it, so whichever button was pressed last owns it.
    /// </summary>
    private Vector3 originTouchPos;
    /// <summary>
    /// Holds the camera's rotation, not obj's, taken when the right button went down. The rotation
    /// drag is measured against this, not against the previous frame.
    /// </summary>
    private Quaternion originObjRot;
    /// <summary>
    /// True from a right-button press in 3D until that button is released; while true, the camera
    /// rotates with the mouse.
    /// </summary>
    private bool bTouch;
    /// <summary>
    /// True while the middle button is held after a press; while true, the camera pans, in both 2D
    /// and 3D.
    /// </summary>
    private bool bDrag;
    /// <summary>
    /// When true, Zoom uses the orthographic size, and object rotation, right-drag rotation, the
    /// number-key presets and scroll movement are all off.
    /// </summary>
    private bool is2D;

    [SerializeField]
    private Toggle[] toggle_Sides;

    /// <summary>
    /// Loads only when the 2D toggle is on, so the event raised by that toggle switching off does
    /// nothing.
    /// </summary>
    public void Set_2D()
    {
        if (toggle_ShowMode[0].isOn)
            StartCoroutine(Load_2D());
    }

    /// <summary>
    /// Same rule as Set_2D, for the 3D toggle at index 1.
    /// </summary>
    public void Set_3D()
    {
        if (toggle_ShowMode[1].isOn)
            StartCoroutine(Load_3D());
    }


    /// <summary>
    /// Same rule for the one-loop toggle at index 2.
    /// </summary>
    public void Set_OneLoop()
    {
        if (toggle_ShowMode[2].isOn)
            StartCoroutine(Load_OneLoop());
    }

    /// <summary>
    /// Camera setup depends on curState from any earlier use. DEMENTION_2 or FABRIC gives an
    /// orthographic camera at z -10 with zoomValue 0.5 and is2D set. DEMENTION_3 gives a
    /// perspective camera at z -100 with a 35 degree field of view. ONE_REPEAT changes neither the
    /// camera nor is2D. With maxZoomValue 200 and zoomValue 0.5, Zoom gives an orthographic size of
    /// 200 - (100 - 2) = 102.
    /// </summary>
    public override void Initialize(Vector2 camPos)
    {
        this.camPos = camPos;
        maxZoomValue = 200f;

        if (curState == MODE.DEMENTION_2 || curState == MODE.FABRIC)
        {
            UIManager.uiMgr.mainCam.orthographic = true;
            UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -10);
            zoomValue = 0.5f;
            is2D = true;
        }
        else if (curState == MODE.DEMENTION_3)
        { 
            UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100);
            UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
            UIManager.uiMgr.mainCam.orthographic = false;
            UIManager.uiMgr.mainCam.fieldOfView = 35;
            zoomValue = 0;
        }

        // All three yarn groups start visible.
        toggle_Yarn[0].isOn = true;
        toggle_Yarn[1].isOn = true;
        toggle_Yarn[2].isOn = true;

        // Filled from the shared settings here. Updated parses width, cpc, fuzz and pile height
        // back every frame, while only Check_Fabric reads the repeat fields.
        repeat_X.text = DoubleRaschel.Common.COUNT_REPEAT_X.ToString();
        repeat_Y.text = DoubleRaschel.Common.COUNT_REPEAT_Y.ToString();
        width.text = ProgramManager.mgr.simulation.project.environment.width.ToString();
        cpc.text = ProgramManager.mgr.simulation.project.environment.cpc.ToString();
        fuzz.text = ProgramManager.mgr.simulation.project.simulationInfo.nFuzz.ToString();
        input_PileHeight.text = DoubleRaschel.Common.PILE_HEIGHT.ToString();

        UIManager.uiMgr.DebugMessage("DoubleRaschel loading complete!");
    }

    public override void Updated()
    {
        // The thresholds of plus or minus 1 ignore scroll deltas smaller than one notch. zoomValue
        // also changes in 3D, though only the 2D branch of Zoom uses it.
        if (Input.mouseScrollDelta.y >= 1 && zoomValue < 1f)
        {
            zoomValue += 0.05f;
        }
        else if (Input.mouseScrollDelta.y <= -1 && zoomValue >= 0f)
        {
            zoomValue -= 0.05f;
        }

        // Parsed every frame; an empty or non-numeric field leaves the last value in place.
        if (float.TryParse(width.text, out float texWidth))
            ProgramManager.mgr.simulation.project.environment.width = texWidth;
        if (float.TryParse(cpc.text, out float texCPC))
            ProgramManager.mgr.simulation.project.environment.cpc = texCPC;
        if (int.TryParse(fuzz.text, out int fuzzValue))
            ProgramManager.mgr.simulation.project.simulationInfo.nFuzz = fuzzValue;
        if (int.TryParse(input_PileHeight.text, out int pileHeight))
            DoubleRaschel.Common.PILE_HEIGHT = pileHeight;

        // Zoom runs after zoomValue has changed, so a scroll takes effect in the same frame.
        Zoom();
        MoveCamera();
        ShortKey();
    }

    /// <summary>
    /// Switches to the orthographic view. zoomValue 0 and maxZoomValue 26 make Zoom set an
    /// orthographic size of 26 - (0 - 2) = 28, the widest 2D view, and scrolling up to zoomValue 1
    /// narrows it to 2.
    /// </summary>
    public IEnumerator Load_2D()
    {
        UIManager.uiMgr.DebugMessage("Loading... Please wait");
        // The loading message is posted before this wait, and the camera and simulation change
        // only after 0.3 seconds of scaled game time.
        yield return new WaitForSeconds(0.3f);
        UIManager.uiMgr.mainCam.orthographic = true;
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -10);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        zoomValue = 0;
        maxZoomValue = 26;

        // From FABRIC or ONE_REPEAT, the simulation was built with other repeat counts or as a
        // single loop, so it is cleared and restarted as one full repeat. From DEMENTION_3, the
        // current simulation is kept.
        if (curState == MODE.FABRIC || curState == MODE.ONE_REPEAT)
        {
            // Clear comes first, then the loop flag and repeat count are set, then the simulation
            // starts, so it starts with these settings.
            ProgramManager.mgr.simulation.Clear();
            DoubleRaschel.Common.IS_ONE_LOOP = false;

            ProgramManager.mgr.simulation.context.Set_RepeatCount(1, 1);
            ProgramManager.mgr.simulation.StartSimulation();
        }

        curState = MODE.DEMENTION_2;
        is2D = true;
        UIManager.uiMgr.DebugMessage("2D Mode Loading complete!");
    }

    /// <summary>
    /// Switches to the perspective view without touching zoomValue or maxZoomValue, because in 3D
    /// Zoom moves the camera instead of reading them.
    /// </summary>
    public IEnumerator Load_3D()
    {
        UIManager.uiMgr.DebugMessage("Loading... Please wait");
        yield return new WaitForSeconds(0.3f);
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
        UIManager.uiMgr.mainCam.orthographic = false;
        UIManager.uiMgr.mainCam.fieldOfView = 35;
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);

        if (curState == MODE.FABRIC || curState == MODE.ONE_REPEAT)
        {
            ProgramManager.mgr.simulation.Clear();
            DoubleRaschel.Common.IS_ONE_LOOP = false;

            ProgramManager.mgr.simulation.context.Set_RepeatCount(1, 1);
            ProgramManager.mgr.simulation.StartSimulation();
        }

        curState = MODE.DEMENTION_3;
        is2D = false;
        UIManager.uiMgr.DebugMessage("3D Mode Loading complete!");
    }

    /// <summary>
    /// Unlike Load_2D and Load_3D, this always rebuilds, with IS_ONE_LOOP set before
    /// StartSimulation. It leaves curState at ONE_REPEAT, so the next 2D or 3D load rebuilds a full
    /// repeat.
    /// </summary>
    public IEnumerator Load_OneLoop()
    {
        UIManager.uiMgr.DebugMessage("Loading... Please wait");
        yield return new WaitForSeconds(0.1f);
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
        UIManager.uiMgr.mainCam.orthographic = false;
        UIManager.uiMgr.mainCam.fieldOfView = 35;
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);

        ProgramManager.mgr.simulation.Clear();
        DoubleRaschel.Common.IS_ONE_LOOP = true;

        ProgramManager.mgr.simulation.context.Set_RepeatCount(1, 1);
        ProgramManager.mgr.simulation.StartSimulation();

        curState = MODE.ONE_REPEAT;
        is2D = false;
        UIManager.uiMgr.DebugMessage("3D Mode Loading complete!");
    }

    /// <summary>
    /// In 2D, the orthographic size is maxZoomValue * (1 - zoomValue) + 2, so maxZoomValue 26 and
    /// zoomValue 0.5 give 15. In 3D, each frame with a full scroll notch moves the camera 5 units
    /// along its own forward axis, in for up and out for down.
    /// </summary>
    public void Zoom()
    {
        if (is2D)
        {
            UIManager.uiMgr.mainCam.orthographicSize = maxZoomValue - (zoomValue * maxZoomValue - 2);
        }
        else
        {
            if (Input.mouseScrollDelta.y >= 1)
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward * 5f, Space.World);
            }
            else if (Input.mouseScrollDelta.y <= -1)
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward * -5f, Space.World);
            }
        }
    }

    public void MoveCamera()
    {
        // Turns the object at 80 degrees per second about its own up or right axis. The else-if
        // chain applies at most one key per frame, checking Q first, then E, W and S.
        if (!is2D)
        {
            if (Input.GetKey(KeyCode.Q))
            {
                obj.transform.Rotate(Vector3.up, -80 * Time.deltaTime);
            }
            else if (Input.GetKey(KeyCode.E))
            {
                obj.transform.Rotate(Vector3.up, 80 * Time.deltaTime);
            }
            else if (Input.GetKey(KeyCode.W))
            {
                obj.transform.Rotate(Vector3.right, 80 * Time.deltaTime);
            }
            else if (Input.GetKey(KeyCode.S))
            {
                obj.transform.Rotate(Vector3.right, -80 * Time.deltaTime);
            }
        }


        // The middle press is checked first, so pressing middle and right in the same frame starts
        // only a pan. Right-drag rotation can start only in 3D.
        if (Input.GetMouseButtonDown(2))
        {
            originTouchPos = Input.mousePosition;
            bDrag = true;
        }
        else if (Input.GetMouseButtonDown(1) && !is2D)
        {
            originTouchPos = Input.mousePosition;
            originObjRot = UIManager.uiMgr.mainCam.transform.rotation;
            bTouch = true;
        }

        // Releases are checked regardless of is2D, so a drag always ends when its button comes up.
        if (Input.GetMouseButtonUp(1))
        {
            bTouch = false;
        }
        if (Input.GetMouseButtonUp(2))
        {
            bDrag = false;
        }

        if (bTouch)
        {
            // Rotation follows the total mouse offset since the press, at 0.1 degree per pixel:
            // dragging 100 pixels right adds 10 degrees of yaw, and dragging up lowers the pitch
            // angle. Input.mousePosition has z 0, so the z term leaves roll unchanged.
            Vector3 dir = Input.mousePosition - originTouchPos;
            UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(new Vector3(originObjRot.eulerAngles.x - dir.y * 0.1f, originObjRot.eulerAngles.y + dir.x * 0.1f, originObjRot.eulerAngles.z - dir.z * 0.1f));
        }

        if (bDrag)
        {
            // Normalizing makes the pan one world unit per frame against the mouse direction,
            // whatever the mouse speed. Resetting originTouchPos each frame turns the offset into
            // a frame-to-frame delta. With no movement, the normalized vector is zero and the
            // camera stays put.
            Vector3 dir = Input.mousePosition - originTouchPos;
            dir.Normalize();
            UIManager.uiMgr.mainCam.transform.position += UIManager.uiMgr.mainCam.transform.right * -dir.x;
            UIManager.uiMgr.mainCam.transform.position += UIManager.uiMgr.mainCam.transform.up * -dir.y;
            originTouchPos = Input.mousePosition;
        }


    }

    /// <summary>
    /// View presets for 3D, each also clearing the object rotation. Key 1 puts the camera at z -100
    /// looking along +z. Key 2 puts it at z 100, turned 180 degrees to face the other side. Key 3
    /// puts it at x -180, z 0, turned 90 degrees to look along +x, and ignores camPos.x. The checks
    /// are independent, so if several keys go down in one frame the last one wins.
    /// </summary>
    public void ShortKey()
    {
        if (!is2D)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                obj.transform.rotation = Quaternion.Euler(Vector3.zero);
                UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100);
                UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                obj.transform.rotation = Quaternion.Euler(Vector3.zero);
                UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, 100);
                UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.up * 180);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                obj.transform.rotation = Quaternion.Euler(Vector3.zero);
                UIManager.uiMgr.mainCam.transform.position = new Vector3(-180, camPos.y, 00);
                UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.up * 90);
            }
        }
    }

    /// <summary>
    /// Shows or hides every non-pile head, leg and SLeg in the front set to match toggle_Yarn[0].
    /// Pile pieces are left to Click_Pile, so their visibility depends only on the pile toggle. An
    /// empty octopus list does nothing.
    /// </summary>
    public void Click_Front()
    {
        var frontOS = ProgramManager.mgr.simulation.frontOctopusSet;

        if (toggle_Yarn[0].isOn)
        {
            for (int i = 0; i < frontOS.octopusList.Count; i++)
            {
                for (int j = 0; j < frontOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfHead[j].isPile)
                        frontOS.octopusList[i].ListOfHead[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfLeg[j].isPile)
                        frontOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfSLeg[j].isPile)
                        frontOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(true);
                }
            }
        }
        else if (!toggle_Yarn[0].isOn)
        {
            for (int i = 0; i < frontOS.octopusList.Count; i++)
            {
                for (int j = 0; j < frontOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfHead[j].isPile)
                        frontOS.octopusList[i].ListOfHead[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfLeg[j].isPile)
                        frontOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (!frontOS.octopusList[i].ListOfSLeg[j].isPile)
                        frontOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Same as Click_Front, for the back set and toggle_Yarn[1].
    /// </summary>
    public void Click_Back()
    {
        var backOS = ProgramManager.mgr.simulation.backOctopusSet;

        if (toggle_Yarn[1].isOn)
        {
            for (int i = 0; i < backOS.octopusList.Count; i++)
            {
                for (int j = 0; j < backOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfHead[j].isPile)
                        backOS.octopusList[i].ListOfHead[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfLeg[j].isPile)
                        backOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfSLeg[j].isPile)
                        backOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(true);
                }
            }
        }
        else if (!toggle_Yarn[1].isOn)
        {
            for (int i = 0; i < backOS.octopusList.Count; i++)
            {
                for (int j = 0; j < backOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfHead[j].isPile)
                        backOS.octopusList[i].ListOfHead[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfLeg[j].isPile)
                        backOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (!backOS.octopusList[i].ListOfSLeg[j].isPile)
                        backOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Walks both sets and shows or hides only the pieces flagged isPile, to match toggle_Yarn[2].
    /// The front and back toggles never touch these pieces.
    /// </summary>
    public void Click_Pile()
    {
        var frontOS = ProgramManager.mgr.simulation.frontOctopusSet;
        var backOS = ProgramManager.mgr.simulation.backOctopusSet;

        if (toggle_Yarn[2].isOn)
        {
            for (int i = 0; i < frontOS.octopusList.Count; i++)
            {
                for (int j = 0; j < frontOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfHead[j].isPile)
                        frontOS.octopusList[i].ListOfHead[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfLeg[j].isPile)
                        frontOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfSLeg[j].isPile)
                        frontOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < backOS.octopusList.Count; i++)
            {
                for (int j = 0; j < backOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfHead[j].isPile)
                        backOS.octopusList[i].ListOfHead[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfLeg[j].isPile)
                        backOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(true);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfSLeg[j].isPile)
                        backOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(true);
                }
            }
        }
        else if (!toggle_Yarn[2].isOn)
        {
            for (int i = 0; i < frontOS.octopusList.Count; i++)
            {
                for (int j = 0; j < frontOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfHead[j].isPile)
                        frontOS.octopusList[i].ListOfHead[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfLeg[j].isPile)
                        frontOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < frontOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (frontOS.octopusList[i].ListOfSLeg[j].isPile)
                        frontOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < backOS.octopusList.Count; i++)
            {
                for (int j = 0; j < backOS.octopusList[i].ListOfHead.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfHead[j].isPile)
                        backOS.octopusList[i].ListOfHead[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfLeg.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfLeg[j].isPile)
                        backOS.octopusList[i].ListOfLeg[j].gameObject.SetActive(false);
                }
                for (int j = 0; j < backOS.octopusList[i].ListOfSLeg.Count; j++)
                {
                    if (backOS.octopusList[i].ListOfSLeg[j].isPile)
                        backOS.octopusList[i].ListOfSLeg[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Copies the optimize toggle into the simulation flag and does not rebuild anything.
    /// </summary>
    public void Check_Optimize()
    {
        ProgramManager.mgr.simulation.optimization = toggle_Optimize.isOn;
    }

    /// <summary>
    /// Turning fabric on reads the repeat counts from the fields. int.Parse throws on empty or
    /// non-numeric text, which ends the method before the simulation is cleared. Turning fabric off
    /// sets both counts to 1 but leaves curState and IS_ONE_LOOP as they were. Either way the
    /// simulation is cleared and restarted, so fields holding 4 and 3 lead to Set_RepeatCount(4,
    /// 3).
    /// </summary>
    public void Check_Fabric()
    {
        if (toggle_Fabric.isOn)
        {
            DoubleRaschel.Common.COUNT_REPEAT_X = int.Parse(repeat_X.text);
            DoubleRaschel.Common.COUNT_REPEAT_Y = int.Parse(repeat_Y.text);
            // A fabric is always built whole, and a later mode switch rebuilds one repeat.
            DoubleRaschel.Common.IS_ONE_LOOP = false;
            curState = MODE.FABRIC;
        }
        else
        {
            DoubleRaschel.Common.COUNT_REPEAT_X = 1;
            DoubleRaschel.Common.COUNT_REPEAT_Y = 1;
        }

        ProgramManager.mgr.simulation.Clear();
        ProgramManager.mgr.simulation.context.Set_RepeatCount(DoubleRaschel.Common.COUNT_REPEAT_X, DoubleRaschel.Common.COUNT_REPEAT_Y);
        ProgramManager.mgr.simulation.StartSimulation();
    }

    /// <summary>
    /// Set by Load_2D, Load_3D, Check_Fabric and Load_OneLoop respectively. FABRIC and ONE_REPEAT
    /// mark a simulation that Load_2D and Load_3D must rebuild.
    /// </summary>
    public enum MODE
    {
        DEMENTION_2, DEMENTION_3, FABRIC, ONE_REPEAT,
    }
}
