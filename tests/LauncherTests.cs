/*
 * Runs the launcher end to end against a local folder posing as the download server, and judges it
 * by the console lines the stubs print and the files it leaves. Each test instance moves the
 * working directory into a new temporary folder and captures console output. Publish writes the
 * two zips the launcher fetches and returns the folder's URI. Start clears the captured text,
 * builds the scene and runs frames until the launcher goes idle or quits.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.CSharp;
using UnityEngine;
using Xunit;

public class LauncherTests
{
    const string Save = "C:/Users/Public/VelraRix/rzz/player.rzz";
    StringWriter output = new StringWriter();

    public LauncherTests()
    {
        Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        // The redirect is process-wide, so every stub print lands in output, which Start clears
        // before each run.
        Console.SetOut(output);
    }

    static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var entry in entries)
            {
                using (var file = archive.CreateEntry(entry.name).Open()) file.Write(entry.data, 0, entry.data.Length);
            }
        }
        // ToArray comes after the using block because ZipArchive writes the central directory when
        // it is disposed; before that the bytes are not a valid zip.
        return stream.ToArray();
    }

    static string Publish(string version, byte[] launcher = null)
    {
        Directory.CreateDirectory("server");
        File.WriteAllBytes("server/LauncherVersion.zip", Zip(("VelraRix-main/LauncherVersion.txt", Encoding.UTF8.GetBytes("0.9\n" + version))));
        File.WriteAllBytes("server/Launcher.zip", Zip(
            ("VelraRix-Test/RMLauncher.exe", launcher ?? new byte[0]),
            ("VelraRix-Test/UnityDll.zip", Zip(("UnityEngine.dll", new byte[0]))),
            ("VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS.zip", Zip(("sharedassets0.assets.resS", new byte[0])))));
        return new Uri(Path.GetFullPath("server") + "/").AbsoluteUri;
    }

    /// <summary>
    /// quits is true when the run should end through Application.Quit rather than by running out of
    /// work.
    /// </summary>
    RMLauncher Start(string server, bool quits = false)
    {
        output.GetStringBuilder().Clear();
        var launcher = Scene.Build(server);
        Assert.Equal(quits, Application.Run());
        return launcher;
    }

    [Fact]
    public void FirstStartWritesTheSaveAndLaterStartsLoadIt()
    {
        var server = Publish("1.0");
        Start(server);
        Assert.Equal("{\"Version_Launcher\":\"1.0\",\"New_Launcher\":false}", File.ReadAllText(Save));
        Assert.Contains("Launcher_Version: 1.0", output.ToString());
        // An older version written here must come back on screen, which shows that the save is
        // read, not rewritten.
        File.WriteAllText(Save, "{\"Version_Launcher\":\"0.9\",\"New_Launcher\":false}");
        Start(server);
        Assert.Contains("Launcher_Version: 0.9", output.ToString());
        var launcher = Scene.Build(server);
        launcher.Launcher_Path = Path.GetFullPath("Games");
        Application.Run();
        Assert.True(File.Exists("Games/VelraRix/rzz/player.rzz"));
    }

    [Theory]
    [InlineData("1.1", "New_Versione_Mex shown", "Button_Games shown")]
    [InlineData("1.0", "Button_Games shown", "New_Versione_Mex shown")]
    public void VersionCheckShowsTheNoticeOrTheGamesAndDeletesItsFiles(string latest, string shown, string notShown)
    {
        var launcher = Start(Publish(latest));
        Assert.Contains(shown, output.ToString());
        Assert.DoesNotContain(notShown, output.ToString());
        Assert.Empty(Directory.GetFiles(launcher.Launcher_Path + "/VelraRix/RMLauncher", "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void UnreachableServerLeavesTheSavedVersionShown()
    {
        Start("http://127.0.0.1:1/");
        // When the version download fails, only the opening lines appear: Kb text, resolution and
        // the saved version, with nothing shown or hidden.
        Assert.Equal("Kb: Current Version\nResolution 1920x1080\nLauncher_Version: 1.0\n", output.ToString());
    }

    [Fact]
    public void EachLinkButtonOpensItsOwnPage()
    {
        var launcher = Start(Publish("1.0"));
        launcher.WebSite();
        launcher.News1();
        launcher.News2();
        launcher.Facebook();
        launcher.Discord();
        launcher.Youtube();
        var pages = new[] { launcher.Web_Site, launcher.News_1, launcher.News_2, launcher.Social_1, launcher.Social_2, launcher.Social_3 };
        // The six links are distinct, so the ordered tail of output shows that each button opened
        // its own link.
        Assert.Equal(6, pages.Distinct().Count());
        Assert.EndsWith(string.Concat(pages.Select(page => "Open URL " + page + "\n")), output.ToString());
    }

    [Fact]
    public void UpdateFinishesTheInstallOnTheNextStartAndCleansUpAfterIt()
    {
        var options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.GetFullPath("Started.exe") };
        // The compiled program creates a file named started next to itself, so Started can tell
        // which copy of the launcher ran.
        new CSharpCodeProvider().CompileAssemblyFromSource(options, "class P { static void Main() { System.IO.File.Create(System.AppDomain.CurrentDomain.BaseDirectory + \"started\"); } }");
        var exe = File.ReadAllBytes("Started.exe");
        var folder = Path.GetFullPath("C:/Users/Public/VelraRix");
        void Started(string path)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, because the program runs in its
            // own process.
            for (var i = 0; i < 100 && !File.Exists(folder + path + "/started"); i++) Thread.Sleep(100);
            Assert.True(File.Exists(folder + path + "/started"));
        }
        foreach (var version in new[] { "1.1", "1.2" })
        {
            var server = Publish(version, exe);
            var launcher = Start(server);
            launcher.DownloadNewVersion();
            // Run returns true: after downloading, the launcher saves the new version with
            // New_Launcher true, starts the copy in temp and quits.
            Assert.True(Application.Run());
            Assert.Contains("Loading shown", output.ToString());
            Assert.True(launcher.Loading.rotation.z < 0f);
            Assert.Equal("{\"Version_Launcher\":\"" + version + "\",\"New_Launcher\":true}", File.ReadAllText(Save));
            Started("/temp/VelraRix-Test");

            // This start sees New_Launcher true, unpacks the nested zips into RMLauncher, clears
            // the flag, starts that copy and quits.
            Start(server, true);
            Assert.Equal("{\"Version_Launcher\":\"" + version + "\",\"New_Launcher\":false}", File.ReadAllText(Save));
            Assert.True(File.Exists(folder + "/RMLauncher/VelraRix-Test/UnityEngine.dll"));
            Assert.True(File.Exists(folder + "/RMLauncher/VelraRix-Test/RMLauncher_Data/sharedassets0.assets.resS"));
            Started("/RMLauncher/VelraRix-Test");

            // A third start shows the games button and has removed the downloaded zips and the
            // temp copy.
            Start(server);
            Assert.Contains("Button_Games shown", output.ToString());
            Assert.False(File.Exists(folder + "/temp/Launcher.zip"));
            Assert.False(Directory.Exists(folder + "/temp/VelraRix-Test"));
            Assert.False(File.Exists(folder + "/RMLauncher/Launcher.zip"));
        }
    }
}
