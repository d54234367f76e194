/*
 * Drives the 3D tricot viewer screen. Initialize puts the main camera in perspective facing the
 * front of the model, fills the input fields from the simulation info, finds the repeat dropdowns
 * and sets the info texts. Updated runs once per frame: it writes the parsed field values back to
 * the simulation info, then runs Zoom, MoveCamera and HotKey in that order. The fabric toggle and
 * the repeat dropdowns write the shared repeat counts in DoubleRaschel.Common, then clear and
 * restart the simulation with them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UI_Tricot : UIParent {
    [SerializeField]
    private GameObject obj;
    [SerializeField]
    private Slider zoom_slider;
    [SerializeField]
    private Toggle[] toggle_Face;

    [SerializeField]
    private InputField width;
    [SerializeField]
    private InputField cpc;
    [SerializeField]
    private InputField fuzz;

    [SerializeField]
    private Toggle toggle_Optimize;
    [SerializeField]
    private Toggle toggle_Fabric;
    [SerializeField]
    private InputField repeat_X;
    [SerializeField]
    private InputField repeat_Y;

    /// <summary>
    /// Base x/y for the camera. The front view puts the camera at z -100 and the back view at z
    /// +100.
    /// </summary>
    private Vector2 camPos;

    /// <summary>
    /// Needs at least four sprites. Front view uses index 1 for BtnFront and 2 for BtnBack; back
    /// view uses 0 and 3.
    /// </summary>
    public Sprite[] btnSprites;

    /// <summary>
    /// Found by name in Initialize and left null if the object is missing. The dropdown index plus
    /// 1 becomes the repeat count.
    /// </summary>
    private TMP_Dropdown uiDropdownX;
    private TMP_Dropdown uiDropdownY;

    public enum CAMERA_STATE { FRONT, BACK };
    /// <summary>
    /// Static, so all instances share it. Initialize resets it to FRONT before it is tested.
    /// </summary>
    static private CAMERA_STATE cameraState;

    /// <summary>
    /// Mouse position from the previous drag frame. It is updated every frame while dragging, so
    /// each move uses only that frame's delta.
    /// </summary>
    private Vector3 originTouchPos;
    private bool bDragMove;
    private bool bDragRotate;


    public override void Initialize(Vector2 camPos)
    {
        this.camPos = camPos;

        zoom_slider.value = 0.5f;
        cameraState = CAMERA_STATE.FRONT;

        // Perspective mode means the slider no longer sets the zoom. HotKey works only in this
        // mode.
        UIManager.uiMgr.mainCam.orthographic = false;
        UIManager.uiMgr.mainCam.fieldOfView = 25f;
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100f);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
        this.obj.transform.rotation = Quaternion.Euler(Vector3.zero);

        if (cameraState == CAMERA_STATE.FRONT)
        {
            toggle_Face[0].isOn = true;
            toggle_Face[1].isOn = false;

            Set_FaceFront();
        }
        else
        {
            toggle_Face[0].isOn = false;
            toggle_Face[1].isOn = true;

            Set_FaceBack();
        }
        // Shows the current simulation values. Updated reads them back every frame, so edits take
        // effect while typing.
        width.text = ProgramManager.mgr.simulation.project.simulationInfo.fTexWidth.ToString();
        cpc.text = ProgramManager.mgr.simulation.project.simulationInfo.fTexCPC.ToString();
        fuzz.text = ProgramManager.mgr.simulation.project.simulationInfo.nFuzz.ToString();

        repeat_X.text = DoubleRaschel.Common.COUNT_REPEAT_X.ToString();
        repeat_Y.text = DoubleRaschel.Common.COUNT_REPEAT_Y.ToString();

        // This local obj hides the serialized model field, which this lookup leaves untouched.
        GameObject obj = GameObject.Find("RepeatX");
        if (obj)
        {
            uiDropdownX = obj.GetComponent<TMP_Dropdown>();
        }
        obj = GameObject.Find("RepeatY");
        if (obj)
        {
            uiDropdownY = obj.GetComponent<TMP_Dropdown>();
        }
        // Runs after the dropdown lookups so their interactable state matches the fabric toggle
        // from the start.
        Enable_Repeat();

        GameObject info = GameObject.Find("Title");
        if (info)
        {
            info.GetComponent<Text>().text = "TexTricot 3D Simulation System\nVersion " + Application.version + "\nCopyright: ObnoRel NormeTo Inc.";
        }
        
        info = GameObject.Find("KeyMap Info");
        if (info)
        {
            info.GetComponent<Text>().text = " [Move]	  Mouse L Button\n              'A', 'S', 'D', 'W'\n"
            +" [Rotate]  Mouse R Button\n               [Shift + ] 'A', 'S', 'D', 'W'\n"
            +" [Zoom]   Mouse Wheel\n              'Q', 'E'\n *** Using Keyboard : Fine Tune\n -----------------------------------------------------\n"
            +" [View]    '1' : Front Side\n              '0' : Back Side\n"
            +" [Control Panel] Show / Hide : 'ESC'";
        }

        UIManager.uiMgr.DebugMessage("Tricot loading complete!");
    }

    public override void Updated()
    {
        // Each scroll notch moves the slider by 0.05. Zoom also reads the same scroll input to
        // move the camera in perspective mode.
        if (Input.mouseScrollDelta.y >= 1)
        {
            zoom_slider.value = zoom_slider.value + 0.05f;
        }
        else if (Input.mouseScrollDelta.y <= -1)
        {
            zoom_slider.value = zoom_slider.value - 0.05f;
        }
        
        float texWidth;
        // TryParse keeps the last good value when the text is empty or half typed, such as "1." or
        // "-".
        if (float.TryParse(width.text, out texWidth))
            ProgramManager.mgr.simulation.project.simulationInfo.fTexWidth = texWidth;
        float texCPC;
        if (float.TryParse(cpc.text, out texCPC))
            ProgramManager.mgr.simulation.project.simulationInfo.fTexCPC = texCPC;
        int fuzzValue;
        if (int.TryParse(fuzz.text, out fuzzValue))
            ProgramManager.mgr.simulation.project.simulationInfo.nFuzz = fuzzValue;

        Zoom();
        MoveCamera();
        HotKey();
    }

    /// <summary>
    /// Only works in perspective mode: key 1 shows the front view and key 2 shows the back view.
    /// </summary>
    public void HotKey()
    {
        if (!UIManager.uiMgr.mainCam.orthographic)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                Set_FaceFront();
            }
            if(Input.GetKeyDown(KeyCode.Alpha2))
            {
                Set_FaceBack();
            }
        }
    }

    /// <summary>
    /// Resets any model rotation, then puts the camera at z -100 with no rotation, facing +z toward
    /// the front of the model.
    /// </summary>
    public void Set_FaceFront()
    {
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, -100f);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.zero);
        cameraState = CAMERA_STATE.FRONT;

        GameObject btn = GameObject.Find("BtnFront");
        if(btn)
        {
            btn.GetComponent<Image>().sprite = btnSprites[1];
        }
        btn = GameObject.Find("BtnBack");
        if(btn)
        {
            btn.GetComponent<Image>().sprite = btnSprites[2];
        }
    }

    /// <summary>
    /// The camera goes to z +100 and turns 180 degrees about y, so it faces -z toward the back of
    /// the model.
    /// </summary>
    public void Set_FaceBack()
    {
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);

        UIManager.uiMgr.mainCam.transform.position = new Vector3(camPos.x, camPos.y, 100f);
        UIManager.uiMgr.mainCam.transform.rotation = Quaternion.Euler(Vector3.up * 180f);
        cameraState = CAMERA_STATE.BACK;

        GameObject btn = GameObject.Find("BtnFront");
        if (btn)
        {
            btn.GetComponent<Image>().sprite = btnSprites[0];
        }
        btn = GameObject.Find("BtnBack");
        if (btn)
        {
            btn.GetComponent<Image>().sprite = btnSprites[3];
        }
    }

    /// <summary>
    /// In orthographic mode the size is 200 - value*198: a slider value of 0 gives 200, 0.5 gives
    /// 101, and 1 gives 2. In perspective mode the camera moves along its forward axis: 0.1 per
    /// frame for E or Q, and 5 per scroll notch.
    /// </summary>
    public void Zoom()
    {
        if (UIManager.uiMgr.mainCam.orthographic)
        {
            UIManager.uiMgr.mainCam.orthographicSize = 200f - zoom_slider.value * 198f;
        }
        else
        {
            if (Input.GetKey(KeyCode.E))
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward * 0.1f, Space.World);
            }
            else if(Input.GetKey(KeyCode.Q))
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward * -0.1f, Space.World);
            }
            if (Input.mouseScrollDelta.y >= 1)
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward*5, Space.World);
            }
            else if (Input.mouseScrollDelta.y <= -1)
            {
                UIManager.uiMgr.mainCam.transform.Translate(UIManager.uiMgr.mainCam.transform.forward*-5, Space.World);
            }
        }
    }

    public void MoveCamera()
    {
        // The else-if chain moves in at most one direction per frame, with A taking priority over
        // D, W and S. Each step is 0.07 per frame and is not scaled by deltaTime.
        if (Input.GetKey(KeyCode.A) & !Input.GetKey(KeyCode.LeftShift))
        {
            UIManager.uiMgr.mainCam.transform.position = UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.right * -0.07f;
        }
        else if (Input.GetKey(KeyCode.D) & !Input.GetKey(KeyCode.LeftShift))
        {
            UIManager.uiMgr.mainCam.transform.position = UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.right * 0.07f;
        }
        else if (Input.GetKey(KeyCode.W) & !Input.GetKey(KeyCode.LeftShift))
        {
            UIManager.uiMgr.mainCam.transform.position = UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.up * 0.07f;
        }
        else if (Input.GetKey(KeyCode.S) & !Input.GetKey(KeyCode.LeftShift))
        {
            UIManager.uiMgr.mainCam.transform.position = UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.up * -0.07f;
        }

        // With Shift held, the keys rotate the model about its own axes at 80 degrees per second,
        // scaled by deltaTime. At 60 fps that is about 1.33 degrees per frame.
        if (Input.GetKey(KeyCode.A) & Input.GetKey(KeyCode.LeftShift))
        {
            obj.transform.Rotate(Vector3.up, 80f * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.D) & Input.GetKey(KeyCode.LeftShift))
        {
            obj.transform.Rotate(Vector3.up, -80f * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.W) & Input.GetKey(KeyCode.LeftShift))
        {
            obj.transform.Rotate(Vector3.right, -80f * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.S) & Input.GetKey(KeyCode.LeftShift))
        {
            obj.transform.Rotate(Vector3.right, 80f * Time.deltaTime);
        }

        // A left press is ignored while UI reports a button down, so pressing a button does not
        // start a drag. Because of the else, a right press in the same frame as a valid left press
        // does not start rotation.
        if (!UIManager.uiMgr.bOnBtnDown && Input.GetMouseButtonDown(0))
        {
            originTouchPos = Input.mousePosition;
            bDragMove = true;
        }
        else if (Input.GetMouseButtonDown(1))
        {
            bDragRotate = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            bDragMove = false;
        }
        if (Input.GetMouseButtonUp(1))
        {
            bDragRotate = false;
        }

        if (bDragRotate)
        {
            // Scaling by 300 * Deg2Rad works out to about 5.24 per unit of mouse axis, used as
            // degrees. An axis value of 0.1 rotates about 0.52 degrees.
            float sensitivityX = Input.GetAxis ("Mouse X") * 300f * Mathf.Deg2Rad;
            float sensitivityY = Input.GetAxis ("Mouse Y") * 300f * Mathf.Deg2Rad;

            obj.transform.Rotate (Vector3.up, -sensitivityX);
            obj.transform.Rotate (Vector3.right, -sensitivityY);
        }

        if(bDragMove)
        {
            // Normalizing makes the camera move one unit per frame in the drag direction, whatever
            // the mouse speed. A zero delta stays zero, so the camera does not move.
            Vector3 a = Input.mousePosition - originTouchPos;
            a.Normalize();

            UIManager.uiMgr.mainCam.transform.position =
                UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.right * (-a.x);
            UIManager.uiMgr.mainCam.transform.position =
                UIManager.uiMgr.mainCam.transform.position + UIManager.uiMgr.mainCam.transform.up * (-a.y);

            originTouchPos = Input.mousePosition;
        }
    }

    /// <summary>
    /// Only stores the flag; the simulation is not restarted here.
    /// </summary>
    public void Check_Optimize()
    {
        ProgramManager.mgr.simulation.optimization = toggle_Optimize.isOn;
    }

    /// <summary>
    /// When the toggle is on, the counts come from the dropdowns: index 2 means 3 repeats. When it
    /// is off, both counts go back to 1 and the dropdowns to index 0. The simulation is then
    /// cleared before the new counts are passed in and it starts again.
    /// </summary>
    public void Check_Fabric()
    {
        Enable_Repeat();
        if(toggle_Fabric.isOn)
        {
            DoubleRaschel.Common.COUNT_REPEAT_X = uiDropdownX.value+1;
            DoubleRaschel.Common.COUNT_REPEAT_Y = uiDropdownY.value+1;
        }
        else
        {
            DoubleRaschel.Common.COUNT_REPEAT_X = 1;
            DoubleRaschel.Common.COUNT_REPEAT_Y = 1;
            uiDropdownX.value = 0;
            uiDropdownY.value = 0;
        }
        ProgramManager.mgr.simulation.Clear();
        ProgramManager.mgr.simulation.context.Set_RepeatCount(DoubleRaschel.Common.COUNT_REPEAT_X, DoubleRaschel.Common.COUNT_REPEAT_Y);
        ProgramManager.mgr.simulation.StartSimulation();
    }

    public void Enable_Repeat()
    {
        if(uiDropdownX != null)
        {
            uiDropdownX.interactable = toggle_Fabric.isOn;
        }
        if(uiDropdownY != null)
        {
            uiDropdownY.interactable = toggle_Fabric.isOn;
        }
    }

    /// <summary>
    /// Same restart sequence as Check_Fabric, but the dropdown values are not reset when the toggle
    /// is off.
    /// </summary>
    public void Set_Repeat()
    {
        if(toggle_Fabric.isOn)
        {
            DoubleRaschel.Common.COUNT_REPEAT_X = uiDropdownX.value+1;
            DoubleRaschel.Common.COUNT_REPEAT_Y = uiDropdownY.value+1;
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
    /// Both handlers call Set_Repeat, which reads both dropdowns, so changing either one applies
    /// the current value of the other as well.
    /// </summary>
    public void Change_RepeatX()
    {
        Set_Repeat();
    }
    public void Change_RepeatY()
    {
        Set_Repeat();
    }
}
