/*
 * Saves and loads PlayerData as JSON in player.rzz, under the launcher path found on the Player's
 * Target object.
 */
using UnityEngine;
using System.IO;

public class SaveSystem 
{
    public static void SavePlayer(Player player)
    {
        string path = player.Target.GetComponent<RMLauncher>().Launcher_Path + "/VelraRix/rzz/player.rzz";

        PlayerData data = new PlayerData(player);

        // Replaces any earlier save. The rzz folder must already exist, which Player.Start
        // ensures.
        File.WriteAllText(path, JsonUtility.ToJson(data));
    }

    public static PlayerData LoadPlayer(Player player)
    {
        string path = player.Target.GetComponent<RMLauncher>().Launcher_Path + "/VelraRix/rzz/player.rzz";
        if (File.Exists(path))
        {
            PlayerData data = JsonUtility.FromJson<PlayerData>(File.ReadAllText(path));

            return data;
        }
        else
        {
            return null;
        }
    }
}
