using System.IO;

public static class FileUtils
{
    /// <summary>
    /// Creates or overwrites the text file, and its folder if missing.
    /// </summary>
    public static void writeFile(string path, string content)
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }
        File.WriteAllText(path, content);
    }
}
