/*
 * Fetches chat attachments by file id into a per-user files folder, reusing a cached file of the
 * same name, and can also save a download to a path the user picks. The GetFile methods hold the
 * reply as a stream and write it out, while GetFile2 hands the target path to Http.DownloadFile
 * and judges success by whether the file exists afterwards. All of them log errors and return null
 * or false instead of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace pelriLin.Pages.IM.IMClass
{
    public class IMFile
    {
        /// <summary>
        /// Set once, when IMFile is first used, from the user in VContext at that moment.
        /// </summary>
        public static readonly string FILE_PATH = Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/files");

        /// <summary>
        /// Returns the local path of an attachment and downloads it only when no file with exactly
        /// this name is in FILE_PATH; null for a blank id, a name outside the folder, an empty
        /// reply or any error.
        /// </summary>
        public static async ValueTask<string> GetFile(string uri, string name)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(FILE_PATH, name);
                var ext = Path.GetExtension(name);
                if (!Directory.Exists(FILE_PATH))
                {
                    Directory.CreateDirectory(FILE_PATH);
                }
                var dir = new DirectoryInfo(FILE_PATH);
                FileInfo[] files = dir.GetFiles("*" + ext);//注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return imgpath;
                    }
                }
                using (var tempstream = await Http.DownloadStream(ApiUri.FileServerDownload + "?id=" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return null;

                    // The write relies on the downloaded stream being a MemoryStream; otherwise
                    // the cast gives null and the catch returns null.
                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);

                    }
                }
                path = imgpath;
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                path = null;
            }
            return path;
        }

        /// <summary>
        /// Like GetFile, but calls IsDownloadAction once, only on a cache miss and before the
        /// request starts.
        /// </summary>
        public static async ValueTask<string> GetFile(string uri, string name, Action IsDownloadAction)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(FILE_PATH, name);
                var ext = Path.GetExtension(name);
                if (!Directory.Exists(FILE_PATH))
                {
                    Directory.CreateDirectory(FILE_PATH);
                }
                var dir = new DirectoryInfo(FILE_PATH);
                FileInfo[] files = dir.GetFiles("*" + ext);//注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return imgpath;
                    }
                }
                IsDownloadAction?.Invoke();
                using (var tempstream = await Http.DownloadStream(ApiUri.FileServerDownload + "?id=" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return null;
                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);
                    }
                }
                path = imgpath;
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                path = null;
            }
            return path;
        }

        /// <summary>
        /// Same cache check and callback as GetFile, but Http.DownloadFile writes the reply to the
        /// target path itself.
        /// </summary>
        public static async ValueTask<string> GetFile2(string uri, string name, Action IsDownloadAction)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(FILE_PATH, name);
                var ext = Path.GetExtension(name);
                if (!Directory.Exists(FILE_PATH))
                {
                    Directory.CreateDirectory(FILE_PATH);
                }

                var dir = new DirectoryInfo(FILE_PATH);
                FileInfo[] files = dir.GetFiles("*" + ext); // 注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return imgpath;
                    }
                }

                IsDownloadAction?.Invoke();
                await Http.DownloadFile(ApiUri.FileServerDownload + "?id=" + uri, imgpath, VContext.AuthorizationHeader);
                // Success is judged only by whether imgpath exists once the download call returns.
                path = File.Exists(imgpath) ? imgpath : null;
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                path = null;
            }
            return path;
        }

        /// <summary>
        /// Downloads to a caller-chosen path with no cache lookup and no folder check;
        /// FileMode.Create overwrites an existing file. Returns true only when a non-empty reply
        /// was written.
        /// </summary>
        public static async ValueTask<bool> SaveFile(string uri, string filepath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return false;
                uri = uri.Replace("?", "");
                using (var tempstream = await Http.DownloadStream(ApiUri.FileServerDownload + "?id=" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return false;
                    using (var file = new FileStream(filepath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);
                        file.Close();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
            }
            return false;
        }

        /// <summary>
        /// Same containment rule as the IMImage helper: a name resolving outside baseDir, e.g.
        /// "..\a.txt", throws and the caller's catch returns null.
        /// </summary>
        private static string GetPathInFolder(string baseDir, string name)
        {
            var path = baseDir + "/" + name;
            var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException("The file name points outside the files folder.");
            return path;
        }
    }
}
