/*
 * Drives the on-screen interface. It activates the UI panel that matches the project type,
 * forwards each frame's update to that panel, toggles the UI with Escape, sets the camera
 * background from three sliders, and saves PNG captures through a coroutine. The static FileLoaded
 * flag, which the loader clears when loading fails, decides whether Updated shows the error popup
 * or runs the panel. Initialize must run before Updated, because it sets curIndex and camPos.
 * Initialize also renames the window through Windows user32 calls and captures an initial image
 * into Resources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.IO;
using System.Diagnostics;
using DoubleRaschel;
using System;

public class UIManager : MonoBehaviour
{
    [SerializeField]
    private GameObject uiObjectParent;
    [SerializeField]
    private UIParent[] uiObjects;
    [SerializeField]
    private Text debugMessage;
    [SerializeField]
    private Slider r;
    [SerializeField]
    private Slider g;
    [SerializeField]
    private Slider b;
    [SerializeField]
    private GameObject popupObject;

    public Camera mainCam;
    
    public static UIManager uiMgr = null;

    public static bool FileLoaded = true;

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern bool SetWindowText(System.IntPtr hwnd, System.String lpString);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern System.IntPtr FindWindow(System.String className, System.String windowName);

    private int curIndex;
    private Texture2D screenCap;

    private Vector2 camPos;

    public void Initialize(ProjectType type, Vector2 camPos)
    {
        //인스턴스에 자신을 할당한다.
        if (uiMgr == null)
        {
            uiMgr = this;
        }
        else if (uiMgr != this)
        {
            // A second UIManager destroys itself before it changes any UI.
            Destroy(gameObject);
            return;
        }

        SetWindowText(FindWindow(null, "DR"), "TexTricot 3D Simulator");

        this.camPos = camPos;

        // Only the panel whose index equals the type is activated and initialised, and every other
        // panel is hidden. If no index matches, curIndex keeps its previous value.
        for (int i = 0; i < uiObjects.Length; i++)
        {
            if (i == (int)type)
            {
                curIndex = i;
                uiObjects[i].gameObject.SetActive(true);
                uiObjects[i].Initialize(camPos);
            }
            else
            {
                uiObjects[i].gameObject.SetActive(false);
            }
        }

        mainCam.backgroundColor = Color.black;
        // The sliders are zeroed to match the black background set above.
        r.value = 0;
        g.value = 0;
        b.value = 0;
        // The initial capture writes simulation.png into Resources, replacing any earlier file of
        // that name.
        StartCoroutine(Capture(new Rect(72.5f, 54.25f, 994, 503), 994, 503, 75, 108,
                Application.dataPath + "/Resources/", "simulation.png"));
    }

    public void Updated()
    {
        if (!FileLoaded)
        {
            popupObject.SetActive(true);
        }
        else
        {
            uiObjects[curIndex].Updated();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape flips the whole UI parent between shown and hidden.
                uiObjectParent.SetActive(!uiObjectParent.activeInHierarchy);
            }
        }
    }

    public void Open_URL()
    {
        Application.OpenURL("http://www.vendor.example/");
    }

    public void DebugMessage(string msg)
    {
        debugMessage.text = msg;
    }

    public void SetColor()
    {
        // Slider values are used directly as colour channels, which Unity reads on a 0 to 1 scale.
        mainCam.backgroundColor = new Color(r.value, g.value, b.value);
    }

    public bool bOnBtnDown;
    public void MouseLButtonDown()
    {
        this.bOnBtnDown = true;
    }
    public void MouseLButtonUp()
    {
        this.bOnBtnDown = false;
    }


    public IEnumerator Capture(Rect rect, int pixelWidth, int pixelHeight, int destX, int destY, string path, string fileName)
    {
        Cursor.visible = false;

        uiObjectParent.SetActive(false);
        // Waiting for the end of the frame lets rendering finish without the hidden UI before
        // ReadPixels reads the screen.
        yield return new WaitForEndOfFrame();

        screenCap = new Texture2D(pixelWidth, pixelHeight);
        screenCap.ReadPixels(rect, 0, 0);//캡쳐 부분 설정

        screenCap.Apply();

        byte[] byte_ = screenCap.EncodeToPNG();//byte로 변환
        // Each capture allocates a new texture and destroys it once the PNG bytes exist.
        Destroy(screenCap);

        //디렉토리 체크, 해당 디렉토리에 폴더가 없으면 만들어 줌
        DirectoryInfo di = new DirectoryInfo(path);
        if (di.Exists != true)
            di.Create();

        // Path and name are joined without a separator, so callers pass either a path ending in
        // "/" or a name starting with "/".
        File.WriteAllBytes(path + fileName, byte_);//png파일 생성

        uiObjectParent.SetActive(true);

        DebugMessage("Screen shot saved this path : " + path);
        Cursor.visible = true;
    }


    public void Button_Simulation()
    {
        StartCoroutine(New_Simulation());
    }

    public void Button_Screenshot()
    {
        // The name is stamped to the second, so two captures within the same second write the same
        // file.
        StartCoroutine(Capture(new Rect(0, 0, 1280, 720), 1280, 720, 0, 0,
                Application.dataPath + "/ScreenShot/" + ProgramManager.fileName,
                "/SavedScreen_" + DateTime.Now.ToString("yyMMddHHmmss") + ".Png"));
    }

    public void Button_OpenFolder()
    {
        string path = Application.dataPath + "/ScreenShot/" + ProgramManager.fileName;

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);// 폴더 없으면 생성
        }

        // Starting a process on a folder path opens that folder in the system file browser.
        Process.Start(path);// 윈도우 탐색기
    }
    public void ExitSimulation()
    {
        Application.Quit();
    }

    public IEnumerator New_Simulation()
    {
        ProgramManager.mgr.simulation.Clear();

        if (FileLoaded)
            DebugMessage("Loading... Please wait");

        // The short wait lets the loading message render before the panel reinitialises and the
        // simulation restarts.
        yield return new WaitForSeconds(0.1f);
        //파라미터 설정
        uiObjects[curIndex].Initialize(camPos);
        ProgramManager.mgr.simulation.StartSimulation();
    }
}
