using System;
using System.IO;

namespace calrivio
{
    /// <summary>
    /// Called by CPath.BrowseDirectory for each directory; returning false stops the browse.
    /// </summary>
    public delegate bool DIRPROC(string absoluteDir, string relativeDir, object userdata);

    /// <summary>
    /// Called by CPath.BrowseDirectory for each file with its absolute path and its name relative
    /// to the browsed root; returning false stops the browse.
    /// </summary>
    public delegate bool FILEPROC(string absoluteFile, string relativeFile, object userdata);

    public enum DFP_RESULT
    {
        DFR_CONTINUE,
        DFR_BREAK,
    }

    /// <summary>
    /// Called by CPath.BrowseDirectoryEx for each entry; DFR_BREAK stops the browse.
    /// </summary>
    public delegate DFP_RESULT DirFileProc(bool isFile, string absolutePath, string relativePath, string name, object userdata);

    /// <summary>
    /// A path held as text in str, with '/' as its separator once normalized, and the static
    /// helpers for files and directories that go with it.
    /// </summary>
    public class CPath
    {
        public enum BD_FLAG
        {
            BD_FLAGS_RECURSIVE = 1,         // browse sub directories too
            BD_FLAGS_INCLUDE_EMPTYDIR = 2,  // report empty directories to DIRPROC
        }

        public string str;
        private bool m_bFile;

        public CPath()
        {
            str = "";
        }

        public CPath(string path)
            : this(path, false)
        {
        }

        /// <summary>
        /// Takes nLength characters of path from nStart (0 = to the end); bSlash turns '\' into '/'.
        /// </summary>
        public CPath(string path, bool bSlash, int nStart = 0, int nLength = 0)
        {
            str = path == null ? "" : path;
            if (nStart > 0 || nLength > 0)
                str = nLength > 0 ? str.Substring(nStart, nLength) : str.Substring(nStart);
            if (bSlash)
                str = str.Replace('\\', '/');
        }

        public CPath(CPath other)
        {
            str = other.str;
            m_bFile = other.m_bFile;
        }

        /// <summary>
        /// Marks the path as naming a file (true) or a directory (false).
        /// </summary>
        public void isFile(bool bFile)
        {
            m_bFile = bFile;
        }

        /// <summary>
        /// The text before the last separator, without it: "a/b/c.txt" gives "a/b", "c.txt" gives "".
        /// </summary>
        public string getParentDir()
        {
            int pos = LastSlash(str);
            if (pos < 0)
                return "";
            return str.Substring(0, pos == 0 ? 1 : pos);
        }

        /// <summary>
        /// The name after the last separator without its extension: "a/b/c.txt" gives "c".
        /// </summary>
        public string getFileTitle()
        {
            string name = str.Substring(LastSlash(str) + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }

        /// <summary>
        /// The extension of the name without its dot: "a/b/c.txt" gives "txt", "a/b/c" gives "".
        /// </summary>
        public string getFileExt()
        {
            string name = str.Substring(LastSlash(str) + 1);
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : "";
        }

        public void addTailSlash()
        {
            if (str.Length > 0 && !str.EndsWith("/") && !str.EndsWith("\\"))
                str += "/";
        }

        public void removeTailSlash()
        {
            while (str.Length > 1 && (str.EndsWith("/") || str.EndsWith("\\")))
                str = str.Substring(0, str.Length - 1);
        }

        /// <summary>
        /// Uses '/' as separator, drops empty and "." parts and folds ".." into the part before it:
        /// "/a/./b/../c.txt" gives "/a/c.txt".
        /// </summary>
        public void normalize()
        {
            string path = str.Replace('\\', '/');
            bool rooted = path.StartsWith("/");
            bool tail = path.Length > 1 && path.EndsWith("/");
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0 || part == ".")
                    continue;
                if (part == ".." && parts.Count > 0 && parts[parts.Count - 1] != "..")
                    parts.RemoveAt(parts.Count - 1);
                else if (part != ".." || !rooted)
                    parts.Add(part);
            }
            str = (rooted ? "/" : "") + string.Join("/", parts.ToArray());
            if (tail && parts.Count > 0)
                str += "/";
        }

        /// <summary>
        /// Makes a relative path absolute against the work directory; an empty path becomes the
        /// work directory itself, without a trailing separator.
        /// </summary>
        public static void ToggleFullPath(ref CPath path)
        {
            if (path == null)
                path = new CPath();
            if (IsAbsolutePath(path.str))
                return;
            string workDir = Api.GetWorkDir().Replace('\\', '/');
            if (path.str.Length == 0)
                path.str = workDir.Length > 1 ? workDir.TrimEnd('/') : workDir;
            else
                path.str = workDir + path.str;
        }

        public static bool IsAbsolutePath(string path)
        {
            return !string.IsNullOrEmpty(path) && Path.IsPathRooted(path);
        }

        public static bool IsFile(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static bool IsDirectory(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// Creates the directory and any missing parents; true when it exists afterwards.
        /// </summary>
        public static bool CreateDirectoryRecursive(string dir)
        {
            if (string.IsNullOrEmpty(dir))
                return false;
            try
            {
                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {
                return false;
            }
            return Directory.Exists(dir);
        }

        /// <summary>
        /// Calls fileProc for each file under absoluteDir with its name relative to it, prefixed
        /// by relativeDir, and dirProc for each sub directory; sub directories are entered with
        /// BD_FLAGS_RECURSIVE, empty ones are reported only with BD_FLAGS_INCLUDE_EMPTYDIR. With
        /// bSort the entries come in name order. False when the directory is missing or a callback
        /// returned false.
        /// </summary>
        public static bool BrowseDirectory(string absoluteDir, string relativeDir, DIRPROC dirProc, FILEPROC fileProc, object userdata, uint flags, bool bSort)
        {
            if (!IsDirectory(absoluteDir))
                return false;

            string[] files, dirs;
            ListEntries(absoluteDir, bSort, out files, out dirs);

            foreach (string file in files)
            {
                string rel = JoinName(relativeDir, Path.GetFileName(file));
                if (fileProc != null && !fileProc(file.Replace('\\', '/'), rel, userdata))
                    return false;
            }

            if ((flags & (uint)BD_FLAG.BD_FLAGS_RECURSIVE) == 0)
                return true;

            foreach (string dir in dirs)
            {
                string rel = JoinName(relativeDir, Path.GetFileName(dir));
                bool empty = Directory.GetFileSystemEntries(dir).Length == 0;
                if (!empty || (flags & (uint)BD_FLAG.BD_FLAGS_INCLUDE_EMPTYDIR) != 0)
                {
                    if (dirProc != null && !dirProc(dir.Replace('\\', '/'), rel, userdata))
                        return false;
                }
                if (!BrowseDirectory(dir, rel, dirProc, fileProc, userdata, flags, bSort))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Calls proc for each file under absoluteDir (and, with bReportDir, for each directory),
        /// entering sub directories when flags holds BD_FLAGS_RECURSIVE. False once proc answers
        /// DFR_BREAK or when the directory is missing.
        /// </summary>
        public static bool BrowseDirectoryEx(string absoluteDir, string relativeDir, DirFileProc proc, object userdata, int flags, bool bSort, bool bReportDir)
        {
            if (!IsDirectory(absoluteDir) || proc == null)
                return false;

            string[] files, dirs;
            ListEntries(absoluteDir, bSort, out files, out dirs);

            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                if (proc(true, file.Replace('\\', '/'), JoinName(relativeDir, name), name, userdata) == DFP_RESULT.DFR_BREAK)
                    return false;
            }

            foreach (string dir in dirs)
            {
                string name = Path.GetFileName(dir);
                string rel = JoinName(relativeDir, name);
                if (bReportDir && proc(false, dir.Replace('\\', '/'), rel, name, userdata) == DFP_RESULT.DFR_BREAK)
                    return false;
                if ((flags & (int)BD_FLAG.BD_FLAGS_RECURSIVE) != 0 &&
                    !BrowseDirectoryEx(dir, rel, proc, userdata, flags, bSort, bReportDir))
                    return false;
            }
            return true;
        }

        private static void ListEntries(string absoluteDir, bool bSort, out string[] files, out string[] dirs)
        {
            files = Directory.GetFiles(absoluteDir);
            dirs = Directory.GetDirectories(absoluteDir);
            if (bSort)
            {
                Array.Sort(files, StringComparer.Ordinal);
                Array.Sort(dirs, StringComparer.Ordinal);
            }
        }

        private static string JoinName(string relativeDir, string name)
        {
            if (string.IsNullOrEmpty(relativeDir))
                return name;
            return relativeDir.TrimEnd('/', '\\') + "/" + name;
        }

        private static int LastSlash(string path)
        {
            return Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
        }
    }
}
