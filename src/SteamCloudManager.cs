using Steamworks;
using UnityEngine;

/// <summary>
/// Steam cloud storage calls that currently do nothing; Load always returns null.
/// </summary>
public static class SteamCloudManager
{
    public static void Save(string fileName, string content)
    {
        
    }

    public static string Load(string fileName)
    {
        return null;
    }

    public static void Delete(string fileName)
    {
	
    }
}
