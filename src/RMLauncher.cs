/*
 * Checks a downloaded version file against the saved launcher version and, when asked to update,
 * downloads and unpacks a new build and starts it. Player calls AfterStart once its data is ready,
 * and ReadTextFile compares the fetched version to show either the games button or the new-version
 * message. DownloadNewVersion unpacks into temp, saves New_Launcher as true and quits. A run that
 * loads that flag refills the RMLauncher folder through DownloadVersion and clears the flag, and a
 * later run with the flag clear removes the temp leftovers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;

public class RMLauncher : MonoBehaviour
{
    [Header("Extra")]
    public GameObject Target;
    Player _player;
    public GameObject Button_Games;
    public Transform Loading;
    /// <summary>
    /// Set when an update download starts; Update spins the Loading icon only while it is true.
    /// </summary>
    bool Start_Loading = false;

    #region Launcher
    [Header("Launcher")]
    public string Launcher_Path;
    public string Download_Launch_Version;
    public Text Launcher_Version;
    /// <summary>
    /// Last line of the fetched LauncherVersion.txt. DownloadNewLauncherVersion saves it as the new
    /// version, so the check must have run before it.
    /// </summary>
    string inp_ln;
    public string Download_new_Launcher;
    public Slider Patcher;
    UnityWebRequest New_Download;
    public Text Kb;
    public GameObject New_Versione_Mex;
    #endregion


    #region Extra Link
    [Header("Extra Link")]
    public string Web_Site;
    public string News_1;
    public string News_2;
    public string Social_1;
    public string Social_2;
    public string Social_3;
    #endregion

    void Start()
    {
        Kb.text = "Current Version";
        Screen.SetResolution(1920, 1080, false);
        _player = Target.GetComponent<Player>();
    }

    public void AfterStart()
    {
        // Relies on _player, which this object's Start assigns.
        Launcher_Version.text = _player.Version_Launcher;
        if (_player.New_Launcher)
        {
            // New_Launcher is saved as true only after a build is unpacked into temp. Here the
            // RMLauncher folder is removed recursively so DownloadVersion can unpack into it
            // afresh.
            Directory.Delete(Launcher_Path + "/VelraRix/RMLauncher", true);
            StartCoroutine(DownloadVersion());
        }
        else
        {
            // With the flag clear, a leftover temp build is removed along with both downloaded
            // Launcher.zip files.
            if (Directory.Exists(Launcher_Path + "/VelraRix/temp/VelraRix-Test"))
            {
                File.Delete(Launcher_Path + "/VelraRix/temp/Launcher.zip");
                Directory.Delete(Launcher_Path + "/VelraRix/temp/VelraRix-Test", true);
                if (File.Exists(Launcher_Path + "/VelraRix/RMLauncher/Launcher.zip"))
                {
                    File.Delete(Launcher_Path + "/VelraRix/RMLauncher/Launcher.zip");
                }
            }
        }

        StartCoroutine(DownloadLauncherVersion());
    }

    void Update()
    {
        if (Start_Loading == true)
        {
            // Turns the icon by -0.1 degrees about Z each frame, so its speed follows the frame
            // rate: at 60 fps that is about 6 degrees per second.
            Loading.transform.rotation *= Quaternion.Euler(0f, 0f, -0.1f);
        }
    }

    IEnumerator DownloadLauncherVersion()
    {
        var Url = new UnityWebRequest(Download_Launch_Version, UnityWebRequest.kHttpVerbGET);
        Url.downloadHandler = new DownloadHandlerFile(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip");
        yield return Url.SendWebRequest();
        if (Url.result == UnityWebRequest.Result.Success)
        {
            // The archive is expected to hold a VelraRix-main folder with LauncherVersion.txt.
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip", Launcher_Path + "/VelraRix/RMLauncher");
            var _path_Launcher = Launcher_Path + "/VelraRix/RMLauncher/VelraRix-main/LauncherVersion.txt";
            ReadTextFile(_path_Launcher);
        }
        Url.Dispose();
    }

    #region ReadTextFile Launcher
    void ReadTextFile(string _path)
    {
        StreamReader Readl = new StreamReader(_path);
        // Only the last line survives the loop; an empty file leaves inp_ln as it was.
        while (!Readl.EndOfStream)
        {
            inp_ln = Readl.ReadLine();
        }
        Readl.Close();

        // Any difference, not only a newer version, shows the update message.
        if (_player.Version_Launcher != inp_ln)
        {
            New_Versione_Mex.SetActive(true);
        }
        else
        {
            _player.Version_Launcher = inp_ln;
            Launcher_Version.text = _player.Version_Launcher;
            Button_Games.SetActive(true);
        }
        StartCoroutine(DeleteCheckVersion());
    }
    #endregion

    IEnumerator DeleteCheckVersion()
    {
        yield return new WaitForSeconds(0.1f);
        // ExtractToDirectory throws when a destination file already exists, so removing these lets
        // the next check extract again.
        File.Delete(Launcher_Path + "/VelraRix/RMLauncher/VelraRix-main/LauncherVersion.txt");
        File.Delete(Launcher_Path + "/VelraRix/RMLauncher/LauncherVersion.zip"); 
    }

    public void DownloadNewVersion()
    {
        StartCoroutine(DownloadNewLauncherVersion());
    }

    IEnumerator DownloadNewLauncherVersion()
    {
        Loading.gameObject.SetActive(true);
        Start_Loading = true;

        if (!File.Exists(Launcher_Path + "/VelraRix/temp"))
        {
            Directory.CreateDirectory(Launcher_Path + "/VelraRix/temp");
        }

        var Url = new UnityWebRequest(Download_new_Launcher, UnityWebRequest.kHttpVerbGET);
        Url.downloadHandler = new DownloadHandlerFile(Launcher_Path + "/VelraRix/temp/Launcher.zip");
        New_Download = Url;
        yield return Url.SendWebRequest();
        if (New_Download.result == UnityWebRequest.Result.Success)
        {
            // The outer zip yields a VelraRix-Test folder holding two more archives, which are
            // unpacked in place. Extraction throws if files from an earlier update remain, which
            // AfterStart clears.
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/Launcher.zip", Launcher_Path + "/VelraRix/temp");
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/VelraRix-Test/UnityDll.zip", Launcher_Path + "/VelraRix/temp/VelraRix-Test");
            ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/temp/VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS.zip", Launcher_Path + "/VelraRix/temp/VelraRix-Test/RMLauncher_Data");
            
            // Saving the flag as true sends the next loaded run through the DownloadVersion branch
            // of AfterStart.
            _player.New_Launcher = true;
            _player.Version_Launcher = inp_ln;
            _player.SavePlayer();

            var P = new ProcessStartInfo();
            P.FileName = Launcher_Path + "/VelraRix/temp/VelraRix-Test/RMLauncher.exe";
            P.Arguments = "/c \"" + P.FileName + "\"";
            // The runas verb, which needs UseShellExecute, asks Windows to start the executable
            // elevated.
            P.Verb = "runas";
            P.UseShellExecute = true;
            Process.Start(P);

            yield return new WaitForSeconds(0.1f);
            Application.Quit();
        }
        Url.Dispose();
    }

    IEnumerator DownloadVersion()
    {
        // The slider's maximum is the number of files in temp, which are counted but not read.
        var Files = Directory.GetFiles(Launcher_Path + "/VelraRix/temp");
        Patcher.maxValue = Files.Length;
        for (int i = 0; i < Files.Length; i++)
        {
            // A slider lagging behind i is stepped up by one with a 0.1 s wait, and no download
            // happens on that pass. When the value equals i the download runs; with the slider at
            // 0, it starts on the first pass.
            if (Patcher.value != i)
            {
                Patcher.value = Patcher.value + 1;
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                if (!File.Exists(Launcher_Path + "/VelraRix/RMLauncher"))
                {
                    Directory.CreateDirectory(Launcher_Path + "/VelraRix/RMLauncher");
                }

                var Url = new UnityWebRequest(Download_new_Launcher, UnityWebRequest.kHttpVerbGET);
                Url.downloadHandler = new DownloadHandlerFile(Launcher_Path + "/VelraRix/RMLauncher/Launcher.zip");
                New_Download = Url;
                yield return Url.SendWebRequest();
                if (New_Download.result == UnityWebRequest.Result.Success)
                {
                    // These are the same three unpacking steps as the temp install, now into the
                    // RMLauncher folder that AfterStart emptied.
                    ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/RMLauncher/Launcher.zip", Launcher_Path + "/VelraRix/RMLauncher");
                    ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/RMLauncher/VelraRix-Test/UnityDll.zip", Launcher_Path + "/VelraRix/RMLauncher/VelraRix-Test");
                    ZipFile.ExtractToDirectory(Launcher_Path + "/VelraRix/RMLauncher/VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS.zip", Launcher_Path + "/VelraRix/RMLauncher/VelraRix-Test/RMLauncher_Data");

                    Kb.text = "Current Version";

                    // Clearing the flag sends the next run into the temp cleanup branch of
                    // AfterStart.
                    _player.New_Launcher = false;
                    _player.SavePlayer();

                    var P = new ProcessStartInfo();
                    P.FileName = Launcher_Path + "/VelraRix/RMLauncher/VelraRix-Test/RMLauncher.exe";
                    P.Arguments = "/c \"" + P.FileName + "\"";
                    P.Verb = "runas";
                    P.UseShellExecute = true;
                    Process.Start(P);

                    yield return new WaitForSeconds(0.1f);
                    Application.Quit();
                }
                Url.Dispose();
            }
        }
    }

    /// <summary>
    /// Each of these handlers opens one configured link through Application.OpenURL.
    /// </summary>
    public void WebSite()
    {
        Application.OpenURL(Web_Site);
    }
    public void News1() 
    {
        Application.OpenURL(News_1);
    }

    public void News2()
    {
        Application.OpenURL(News_2);
    }

    public void Facebook()
    {
        Application.OpenURL(Social_1);
    }
    public void Discord() 
    {
        Application.OpenURL(Social_2);
    }
    
    public void Youtube()
    {
        Application.OpenURL(Social_3);
    }
}
