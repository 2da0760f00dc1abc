using Steamworks;
using UnityEngine;

/// <summary>
/// Steam cloud storage calls through Steam Remote Storage; Load returns null when the file is not there.
/// </summary>
public static class SteamCloudManager
{
    public static void Save(string fileName, string content)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
        SteamRemoteStorage.FileWrite(fileName, data, data.Length);
    }

    public static string Load(string fileName)
    {
        if (!SteamRemoteStorage.FileExists(fileName))
            return null;
        byte[] data = new byte[SteamRemoteStorage.GetFileSize(fileName)];
        SteamRemoteStorage.FileRead(fileName, data, data.Length);
        return System.Text.Encoding.UTF8.GetString(data);
    }

    public static void Delete(string fileName)
    {
        SteamRemoteStorage.FileDelete(fileName);
    }
}
