using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProgramManager : MonoBehaviour
{
    /// <summary>
    /// Holds the single instance; other scripts reach the simulation through it.
    /// </summary>
    public static ProgramManager mgr;// 인스턴스가 저장될 변수
    [Header("Simulation")]
    public Simulation simulation;

    [SerializeField] private string FileName;// 업로드 파일 이름
    public static string fileName;
    [Header("[UI Manager]")]
    [SerializeField] private UIManager uiMgr;

    void Awake()
    {
        Application.targetFrameRate = 30;
        Screen.SetResolution(1280, 720, false);
        // 인스턴스에 자신을 할당한다.
        if (mgr == null)
        {
            mgr = this;
        }
        else if (mgr != this)
        {
            // A duplicate destroys itself; the registered manager and its file name stay.
            Destroy(gameObject);
            return;
        }

        // Copies the inspector value to the static field so that UIManager can build the
        // screenshot folder path from it.
        fileName = FileName;
    }

    void Start()
    {
        simulation.InitializeData(fileName);

        // The UI is initialised only when loading succeeded.
        if (UIManager.FileLoaded)
        {
            uiMgr.Initialize(simulation.project.environment.type, simulation.octopusSetParent.transform.position );
        }

    }

    void Update()
    {
        uiMgr.Updated();
    }


    private void OnApplicationQuit()
    {
        //파일 삭제
        string _file = Application.dataPath + "/Resources/" + "0";
        // The file named "0" under Resources is removed on exit, and IO errors are ignored so that
        // quitting is never blocked.
        if (File.Exists(_file))
        {
            try
            {
                File.Delete(_file);
            }
            catch (IOException)
            {

            }
        }
    }
}
