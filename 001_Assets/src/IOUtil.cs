/*
 * Reads, writes, deletes, renames and lists files under Unity's persistentDataPath, with an
 * optional subfolder. Each method first makes the subfolder end in a slash. Where a single file
 * name is built, a default extension is added when the name has none. The path is then joined as
 * persistentDataPath, slash, subfolder and name. Text is read and written as UTF-8, and binary
 * files default to .bytes. Failures inside the try blocks are logged with Debug.LogException and
 * returned as null, false or an empty array rather than thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Utility class for reading and writing files in the persistent data path.
/// </summary>

public class IOUtil
{
    /// <summary>
    /// When true IOUtil will store files with txt extensions as standard txt-files. 
    /// When false IOUtil will store files with data files extensions.
    /// </summary>
    private static bool savedAsText = true;

    /// <summary>
    /// Loads the text.
    /// </summary>
    /// <returns>The text.</returns>
    public static string LoadText (string fileName, string subPath = "")
    {
        // A trailing slash is added so the subfolder can be placed directly before the file name,
        // e.g. "profiles" becomes "profiles/". An empty subPath stays empty, and the file then
        // sits directly in persistentDataPath.
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        // Path.HasExtension treats any dot suffix as an extension, so "save" becomes "save.txt"
        // but "save.v2" is left unchanged; SaveText applies the same rule, so a name saved there
        // loads back from the same path.
        if (!Path.HasExtension (fileName))
        {
            if (IOUtil.savedAsText)
                fileName += ".txt";
            else
                fileName += ".data";
        }

        StringBuilder path = new StringBuilder ();
        // Example: LoadText("save", "profiles") reads <persistentDataPath>/profiles/save.txt.
        path.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, fileName);

        // A missing file and a failed read both return null, so callers cannot tell them apart.
        if (!File.Exists (path.ToString ()))
            return null;

        string result;
        try
        {
            // Both branches decode UTF-8; the byte branch pairs with the .data files SaveText
            // writes when savedAsText is false.
            if (IOUtil.savedAsText)
                result = File.ReadAllText (path.ToString (), Encoding.UTF8);
            else 
            {
                byte [] receivedData = File.ReadAllBytes (path.ToString ());
                result = Encoding.UTF8.GetString (receivedData);
            }
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            result = null;
        }

        return result;
    }

    /// <summary>
    /// Loads the binary.
    /// </summary>
    /// <returns>The binary.</returns>
    /// <param name="subPath">Sub path.</param>
    /// <param name="fileName">File name.</param>
    public static byte [] LoadBinary (string fileName, string subPath = "")
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        // Binary files default to .bytes whatever savedAsText holds, matching SaveBinary.
        if (!Path.HasExtension (fileName))
            fileName += ".bytes";

        StringBuilder path = new StringBuilder ();        
        path.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, fileName);
        if (!File.Exists (path.ToString ()))
            return null;
        
        try
        {
            byte [] file = File.ReadAllBytes (path.ToString ());
            return file;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            return null;
        }                
    }

    /// <summary>
    /// Saves the text.
    /// </summary>
    /// <returns><c>true</c>, if text was saved, <c>false</c> otherwise.</returns>
    public static bool SaveText (string data, string fileName, string subPath = "", bool subPathIsCustomPath = false)
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        if (!Path.HasExtension (fileName))
        {
            if (IOUtil.savedAsText)
                fileName += ".txt";
            else
                fileName += ".data";
        }

        StringBuilder path = new StringBuilder ();
        // With subPathIsCustomPath the subPath itself is the whole directory and is not placed
        // under persistentDataPath; it gets only the trailing slash added above, e.g. "/data/out"
        // with name "log" writes /data/out/log.txt.
        if (subPathIsCustomPath)
        {
            path.AppendFormat ("{0}", subPath);
        }
        else
        {
            path.AppendFormat ("{0}/{1}", UnityEngine.Application.persistentDataPath, subPath);
        }
        
        try
        {
            // The directory, including any missing parents, is created on demand so saving into a
            // new subfolder works; creation and write share one try, so a failure in either
            // returns false.
            if (!Directory.Exists (path.ToString ()))
                Directory.CreateDirectory (path.ToString ());

            if (IOUtil.savedAsText)
                File.WriteAllText (path.ToString () + fileName, data, Encoding.UTF8);
            else
            {
                byte [] bytes = Encoding.UTF8.GetBytes (data);                
                File.WriteAllBytes (path.ToString () + fileName, bytes);
            }

            return true;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            return false;
        }
    }

    /// <summary>
    /// Saves the binary.
    /// </summary>
    /// <returns><c>true</c>, if binary was saved, <c>false</c> otherwise.</returns>
    public static bool SaveBinary (byte [] bytes, string fileName, string subPath = "")
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        if (!Path.HasExtension (fileName))
            fileName += ".bytes";

        StringBuilder path = new StringBuilder ();
        // Only the folder is built here and the file name is appended at write time, so
        // CreateDirectory receives the folder alone.
        path.AppendFormat ("{0}/{1}", UnityEngine.Application.persistentDataPath, subPath);
        
        try
        {
            if (!Directory.Exists (path.ToString ()))
                Directory.CreateDirectory (path.ToString ());
            
            File.WriteAllBytes (path.ToString () + fileName, bytes);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            return false;
        }
    }

    /// <summary>
    /// Unlike the other methods, no slash is added after subPath and no extension is appended, so
    /// callers pass "profiles/" and "save.txt" in full; "profiles" with "save" would check
    /// &lt;persistentDataPath&gt;/profilessave.
    /// </summary>
    public static bool FileExists (string fileName, string subPath = "")
    {
        StringBuilder path = new StringBuilder ();
        path.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, fileName);

        return File.Exists (path.ToString ());
    }

    /// <summary>
    /// Deletes the file at.
    /// </summary>
    public static void DeleteFileAt (string fileName, string subPath)
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        // The default is always .txt whatever savedAsText holds, so a .data or .bytes file must be
        // named with its extension here.
        if (!Path.HasExtension (fileName))
            fileName += ".txt";

        StringBuilder path = new StringBuilder ();
        path.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, fileName);

        // Deleting a file that does not exist does nothing.
        if (!File.Exists (path.ToString ()))
            return;
        
        try
        {
            File.Delete (path.ToString ());
        }
        catch (Exception e)
        {
            Debug.LogException (e);
        }
    }

    /// <summary>
    /// Renames the file.
    /// </summary>
    /// <returns><c>true</c>, if file was renamed, <c>false</c> otherwise.</returns>
    /// <param name="source">Source name with extension.</param>
    /// <param name="destination">Destination name with extension</param>
    /// <param name="subPath">Sub path.</param>
    public static bool RenameFile (string source, string destination, string subPath, bool overWriteDestination)
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        // Each name gets .txt on its own if it lacks an extension, so renaming "a" to "b.json"
        // moves a.txt to b.json.
        if (!Path.HasExtension (source))
            source += ".txt";

        if (!Path.HasExtension (destination))
            destination += ".txt";

        StringBuilder sourcePath = new StringBuilder ();
        sourcePath.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, source);
        
        StringBuilder destinationPath = new StringBuilder ();
        destinationPath.AppendFormat ("{0}/{1}{2}", UnityEngine.Application.persistentDataPath, subPath, destination);

        if (!File.Exists (sourcePath.ToString ()))
            return false;

        // An existing destination is deleted first only when overwriting was requested; otherwise
        // the rename is refused with false. This delete sits outside the try, so an exception from
        // it reaches the caller.
        if (File.Exists (destinationPath.ToString ()))
        {
            if (overWriteDestination)
                File.Delete (destinationPath.ToString ());
            else
                return false;
        }

        try
        {
            File.Move (sourcePath.ToString (), destinationPath.ToString ());
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            return false;
        }
    }

    /// <summary>
    /// Gets the files in.
    /// </summary>
    /// <returns>The files in.</returns>
    /// <param name="subPath">Sub path.</param>
    public static string [] GetFilesIn (string subPath, string fileExtension = null, bool searchInSubDirectories = true, string[] excludedFiles = null)
    {
        if (!string.IsNullOrEmpty (subPath) && !subPath.EndsWith ("/"))
            subPath += "/";

        StringBuilder path = new StringBuilder ();
        path.AppendFormat ("{0}/{1}", UnityEngine.Application.persistentDataPath, subPath);

        if (!Directory.Exists (path.ToString ()))
        {
            // A missing folder is logged as a warning and yields an empty array rather than null.
            Debug.LogWarning (string.Format ("GetFilesIn: Directory does not exist \"{0}\"", subPath));
            return new string [0];
        }

        try
        {
            // The extension becomes a search pattern: null matches every file and ".txt" becomes
            // "*.txt", so pass the extension with its dot.
            if (fileExtension == null)
                fileExtension = "*.*";
            else
                fileExtension = "*" + fileExtension;
            
            SearchOption searchOption = searchInSubDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            
            string [] files = Directory.GetFiles (path.ToString (), fileExtension, searchOption);
            
            // fileExtension always holds a pattern by this point, so every entry is reduced to its
            // bare name without folder or extension; when subfolders are searched, equal names
            // from different folders appear more than once.
            if (!string.IsNullOrEmpty (fileExtension))
            {
                for (int i = 0; i < files.Length; i++)
                {
                    string filePath = files [i];
                    files [i] = Path.GetFileNameWithoutExtension (filePath);
                }
            }

            
            // Exclusion compares these bare names exactly and case-sensitively, so excludedFiles
            // must omit extensions, e.g. "save" rather than "save.txt".
            if (excludedFiles != null)
            {
                List<string> fileNames = new List<string> ();
                for (int i = 0; i < files.Length; i++)
                {
                    bool shouldBeExcluded = false;
                    for (int j = 0; j < excludedFiles.Length; j++)
                    {
                        if (files [i] == excludedFiles [j])
                        {
                            shouldBeExcluded = true; 
                            break;
                        }
                    }
                    
                    if (!shouldBeExcluded)
                    {
                        fileNames.Add (files [i]);
                    }
                }
                
                return fileNames.ToArray ();
            }
            return files;
        }
        catch (Exception e)
        {
            Debug.LogException (e);
            return new string [0];
        }
    }
}
