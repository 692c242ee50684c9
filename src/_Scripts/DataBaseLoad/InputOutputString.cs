/*
 * Builds a platform-specific base path for the app's bundled streaming assets and reads, writes
 * and lists files. init picks one base path from the running platform, and readFile and
 * getConcatPath call it on first use. readFile fetches the file through Unity's WWW class, loops
 * until the request is done and returns its text. saveFile writes under
 * Application.streamingAssetsPath directly, not under the chosen base path.
 */
using UnityEngine;
using System.IO;

public class InputOutputString : MonoBehaviour
{
    private static string EDITOR_PATH = null;
    private static string ANDROID_PATH;
    private static string IOS_PATH;

    private static bool initialized = false;
    private static string _currentPath;

    public static void init()
    {
        EDITOR_PATH = "file://" + Application.streamingAssetsPath;
        ANDROID_PATH = "jar:file://" + Application.dataPath + "!/assets";
        IOS_PATH = "file://" + Application.dataPath + "/Raw";

        // Editors and desktop players use a file URL to the streaming assets folder and Android
        // uses a jar URL into the package's assets. Every other platform gets the Raw folder path.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.OSXPlayer)
        {
            _currentPath = EDITOR_PATH;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            _currentPath = ANDROID_PATH;
        }
        else
        {
            _currentPath = IOS_PATH;
        }
        initialized = true;
    }

    public static string readFile(string fileName)
    {
        if (!initialized) init();

        string concatedPath = _currentPath + "/" + fileName;

        WWW request = new WWW(concatedPath);

        while (!request.isDone)
        {
        }

        return request.text;
    }

    public static string getConcatPath(string fileName)
    {
        if (!initialized) init();

        string concatedPath = _currentPath + "/" + fileName;

        return concatedPath;
    }

    public static bool deleteFile(string fileName)
    {
        return false;
    }


    public static void saveFile(string fileName, string data)
    {
        if (!initialized) init();

        string concatedPath = Application.streamingAssetsPath + "/" + fileName;

        StreamWriter sw = new StreamWriter(concatedPath);

        sw.WriteLine(data);

        sw.Flush();

        sw.Dispose();

        sw.Close();
    }

    public static void saveFileFromServer(string data)
    {

    }

    public static void loadFileFromServer()
    {
    }

    /// <summary>
    /// dirFile is a plain file-system directory path, not one of the URL base paths, and the "*.*"
    /// pattern returns every file in it.
    /// </summary>
    public static FileInfo[] getDirFiles(string dirFile)
    {
        DirectoryInfo dir = new DirectoryInfo(dirFile);
        FileInfo[] info = dir.GetFiles("*.*");

        return info;
    }
}
