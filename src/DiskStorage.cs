/*
 * Reads and writes whole binary or text files under Application.persistentDataPath, each method
 * taking a path relative to it. Writes delete any existing file first; a missing file reads as
 * null for bytes and string.Empty for text.
 */
using System.IO;
using UnityEngine;

public static class DiskStorage
{
    /// <summary>
    /// Evaluated once, when the class is first used.
    /// </summary>
    private static readonly string AbsolutePath = Application.persistentDataPath + "/";

    public static bool Exists(string relativePath)
    {
        // Path.Combine returns relativePath unchanged when it is rooted, so an absolute path skips
        // the base directory.
        var path = Path.Combine(AbsolutePath, relativePath);

        return File.Exists(path);
    }

    public static void Remove(string relativePath)
    {
        var path = Path.Combine(AbsolutePath, relativePath);

        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public static void Write(string relativePath, byte[] data)
    {
        var path = Path.Combine(AbsolutePath, relativePath);
		
		Debug.Log(path);

        if (File.Exists(path))
        {
            File.Delete(path);
        }
		
        File.WriteAllBytes(path, data);
    }

    public static byte[] Read(string relativePath)
    {
        var path = Path.Combine(AbsolutePath, relativePath);

        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        else
        {
            return null;
        }
    }
	
	public static void WriteText(string relativePath, string data)
    {
        var path = Path.Combine(AbsolutePath, relativePath);

        if (File.Exists(path))
        {
            File.Delete(path);
        }

        File.WriteAllText(path, data);
    }

    public static string ReadText(string relativePath)
    {
        var path = Path.Combine(AbsolutePath, relativePath);

        if (File.Exists(path))
        {
            return File.ReadAllText(path);
        }
        else
        {
            // Text reads give string.Empty for a missing file, where Read gives null.
            return string.Empty;
        }
    }
}
