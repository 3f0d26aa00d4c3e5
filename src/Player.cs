/*
 * Holds the launcher's stored version and update flag. It loads them from player.rzz or, on first
 * run, creates the folder and saves the current values, then calls AfterStart.
 */
using UnityEngine;
using System.IO;

public class Player : MonoBehaviour
{
    RMLauncher _launcher;
    public GameObject Target;
    public string Version_Launcher;
    public bool New_Launcher;
    void Start()
    {
        _launcher = Target.GetComponent<RMLauncher>();
        if (!File.Exists(_launcher.Launcher_Path + "/VelraRix/rzz/player.rzz"))
        {
            Directory.CreateDirectory(_launcher.Launcher_Path + "/VelraRix/rzz");
            SavePlayer();
        }
        else
        {
            LoadPlayer();
        }
        // AfterStart reads these values, so it must run only after they are loaded or saved.
        _launcher.AfterStart();
    }

    public void SavePlayer()
    {
        SaveSystem.SavePlayer(this);
    }

    public void LoadPlayer()
    {
        PlayerData _data = SaveSystem.LoadPlayer(this);
        Version_Launcher = _data.Version_Launcher;
        New_Launcher = _data.New_Launcher;
    }
}
