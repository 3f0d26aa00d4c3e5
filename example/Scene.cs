// The launcher's scene: its objects and inspector values, then the frame loop and the buttons that input lines click.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public static RMLauncher Build(string server)
    {
        var launcher = new GameObject("RMLauncher").AddComponent<RMLauncher>();
        var player = new GameObject("Player").AddComponent<Player>();
        launcher.Target = player.gameObject;
        player.Target = launcher.gameObject;
        launcher.Launcher_Version = new GameObject("Launcher_Version").AddComponent<Text>();
        launcher.Kb = new GameObject("Kb").AddComponent<Text>();
        launcher.Patcher = new GameObject("Patcher").AddComponent<Slider>();
        launcher.Loading = new GameObject("Loading").transform;
        launcher.Button_Games = new GameObject("Button_Games");
        launcher.New_Versione_Mex = new GameObject("New_Versione_Mex");
        launcher.Launcher_Path = Path.GetFullPath("C:/Users/Public");
        launcher.Download_Launch_Version = server + "LauncherVersion.zip";
        launcher.Download_new_Launcher = server + "Launcher.zip";
        launcher.Web_Site = "https://example.com/site";
        launcher.News_1 = "https://example.com/news-1";
        launcher.News_2 = "https://example.com/news-2";
        launcher.Social_1 = "https://example.com/social-1";
        launcher.Social_2 = "https://example.com/social-2";
        launcher.Social_3 = "https://example.com/social-3";
        player.Version_Launcher = "1.0";
        return launcher;
    }

    static void Main()
    {
        var launcher = Build("http://127.0.0.1:8000/");
        // Run returns true only after Quit, which ends the loop; otherwise it returns once nothing
        // waits to start or resume, and the next line is read, with end of input also ending the
        // loop.
        for (string line; !Application.Run() && (line = Console.ReadLine()) != null;)
        {
            // Calls the public method the line names, without arguments; an unknown name finds
            // nothing and is skipped.
            typeof(RMLauncher).GetMethod(line)?.Invoke(launcher, null);
        }
    }
}
