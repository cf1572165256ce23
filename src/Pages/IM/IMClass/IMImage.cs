/*
 * Resolves chat media for the signed-in user by checking a per-user cache folder first and
 * downloading from the server only on a miss, writing the bytes to disk and then loading the image
 * or returning the cached path. Every public method follows the same order: reject a blank id,
 * strip "?" from it, build the target path through GetPathInFolder, ensure the folder exists, scan
 * it for a file with the exact name, and otherwise download with the authorization header.
 * Failures are logged and turned into null or the bundled default icon, so callers never see an
 * exception. Head photos are cached under an MD5 hash of their query instead of a supplied name.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using pelriLin.Pages.IM.IMCommon;

namespace pelriLin.Pages.IM.IMClass
{
    public class IMImage
    {
        /// <summary>
        /// Fixed once, when the type is first used, so all three folders belong to whichever user
        /// is in VContext at that moment; a later sign-in as someone else keeps these paths.
        /// </summary>
        public static readonly string IMAGE_PATH = Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/images");

        public static readonly string VIDEO_PATH = Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/videos");

        public static readonly string GIF_PATH = Path.Combine(VWindow.AppDataDir, "Users/" + VContext.User.username + "/gifs");
        /// <summary>
        /// Loads the current user's own avatar from IMAGE_PATH/&lt;username&gt;.jpg and downloads
        /// it by username2 when no such file exists; any failure yields the bundled default icon.
        /// </summary>
        public static async ValueTask<ImageSource> GetTouxiang()
        {
            ImageSource imgsrc;
            try
            {
                var filename = Path.Combine(IMAGE_PATH, VContext.User.username + ".jpg");
                if (File.Exists(filename))
                {
                    imgsrc = CommonEx.Image(filename);
                }
                else
                {
                    // This request is sent without the authorization header that the other
                    // downloads here pass.
                    using (var tempstream = await Http.DownloadStream(ApiUri.UserHeadImg + "?phone=" + VContext.User.username2))
                    {
                        // An empty reply returns the default icon and caches nothing, so the next
                        // call asks the server again.
                        if (tempstream.Length == 0)
                            return new BitmapImage(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
                        // The write relies on the stream being a MemoryStream; otherwise the cast
                        // gives null and the call throws into the catch.
                        Directory.CreateDirectory(IMAGE_PATH);
                        using (var file = new FileStream(filename, FileMode.OpenOrCreate))
                        {
                            (tempstream as MemoryStream).WriteTo(file);
                        }
                    }
                    // The image is loaded from the file just written rather than from the stream,
                    // so cached and fresh avatars go through the same loader.
                    imgsrc = CommonEx.Image(filename);
                }
            }
            catch
            {
                imgsrc = new BitmapImage(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
            }
            return imgsrc;
        }

        /// <summary>
        /// Removes the cached avatar so the next GetTouxiang call downloads it again; a missing
        /// file is not an error.
        /// </summary>
        public static void DeleteTouxiang()
        {
            var filename = Path.Combine(IMAGE_PATH, VContext.User.username + ".jpg");
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        /// <summary>
        /// Fetches a head photo from a query string; blank input returns the default icon without
        /// touching disk or network.
        /// </summary>
        public static async ValueTask<ImageSource> GetHeadPhoto(string uri)
        {
            ImageSource imgsrc = null;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return BitmapFrame.Create(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
                // With "?" removed, "?id=5" becomes "id=5"; that text is both hashed into the
                // cache name and appended after a fresh "?" in the request, so the same query
                // always maps to the same file.
                uri = uri.Replace("?", "");
                var md5str = Md5Encrypt(uri);
                var imgpath = IMAGE_PATH + "/" + md5str + ".jpg"; 
                // Created here because the directory listing below throws when the folder is
                // missing.
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                var dir = new DirectoryInfo(IMAGE_PATH);
                FileInfo[] files = dir.GetFiles();//注意file的类型是FileInfo,是定义的
                // A file with the hashed name returns the cached copy and skips the network
                // entirely.
                foreach (var file in files)
                {
                    if (file.Name.ToString() == md5str + ".jpg")
                    {
                        return CommonEx.Image(imgpath);
                    }
                }
                using (var tempstream = await Http.DownloadStream(ApiUri.Headphoto + "?" + uri, null, VContext.AuthorizationHeader))
                {
                    // Empty reply: default icon, and nothing is written.
                    if (tempstream.Length == 0)
                        return BitmapFrame.Create(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));

                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);
                    }
                }
                imgsrc = CommonEx.Image(imgpath);
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                imgsrc = BitmapFrame.Create(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
            }
            return imgsrc;
        }

        /// <summary>
        /// Preview image by file id, cached under the caller's name in IMAGE_PATH; returns null for
        /// a blank id, an empty reply or any error, so callers must handle a missing image.
        /// </summary>
        public static async ValueTask<ImageSource> GetPreviewImage(string uri, string name)
        {
            ImageSource imgsrc = null;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                // GetPathInFolder throws for a name that resolves outside IMAGE_PATH, and the
                // catch turns that into null before any download.
                var imgpath = GetPathInFolder(IMAGE_PATH, name);
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                var dir = new DirectoryInfo(IMAGE_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    // A hit needs an exact, case-sensitive name match; a null name becomes "" and
                    // matches no file.
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return CommonEx.Image(imgpath);
                    }
                }
                // Plain FileServer endpoint; GetImage uses FileServerDownload and the overload
                // below FileServerPreview, but all three share one cache file per name, so
                // whichever is stored first is what later calls get.
                using (var tempstream = await Http.DownloadStream(ApiUri.FileServer + "?id=" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return null;
                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);

                    }
                }
                imgsrc = CommonEx.Image(imgpath);
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                imgsrc = null;
            }
            return imgsrc;
        }

        /// <summary>
        /// Same flow as the two-argument overload, but it reports a cache miss through
        /// IsDownloadAction, called once just before the request and never on a hit, and it
        /// downloads from the preview endpoint.
        /// </summary>
        public static async ValueTask<ImageSource> GetPreviewImage(string uri, string name,Action IsDownloadAction, int imgType)
        {
            ImageSource imgsrc = null;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(IMAGE_PATH, name);
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                var dir = new DirectoryInfo(IMAGE_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return CommonEx.Image(imgpath);
                    }
                }
                IsDownloadAction?.Invoke();
                var downloadUrl = string.Empty;
                // Both values of imgType produce the same preview URL.
                if (imgType == 0)
                {
                    //聊天室图片
                    downloadUrl = ApiUri.FileServerPreview + "?id=" + uri;
                }
                else
                {
                    //聊天好友图片
                    downloadUrl = ApiUri.FileServerPreview + "?id=" + uri;
                }
                using (var tempstream = await Http.DownloadStream(downloadUrl, null, VContext.AuthorizationHeader))
                {
                    // This overload also treats a null stream as a failed download and returns
                    // null.
                    if (tempstream == null || tempstream.Length == 0)
                        return null;
                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);

                    }
                }
                imgsrc = CommonEx.Image(imgpath);
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                imgsrc = null;
            }
            return imgsrc;
        }

        /// <summary>
        /// Returns the local path of a full-size image instead of a loaded source; null on a blank
        /// id, an empty reply or any error.
        /// </summary>
        public static async ValueTask<string> GetImagePath(string uri, string name)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(IMAGE_PATH, name);
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                var dir = new DirectoryInfo(IMAGE_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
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
        /// Same flow as GetImagePath but cached in VIDEO_PATH; the video is only written to disk,
        /// never loaded.
        /// </summary>
        public static async ValueTask<string> GetVideoPath(string uri, string name)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(VIDEO_PATH, name);
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(VIDEO_PATH))
                {
                    Directory.CreateDirectory(VIDEO_PATH);
                }
                var dir = new DirectoryInfo(VIDEO_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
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
        /// Full-size image from the download endpoint, loaded through CommonEx.Image after caching;
        /// null on any failure.
        /// </summary>
        public static async ValueTask<ImageSource> GetImage(string uri, string name)
        {
            ImageSource imgsrc;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(IMAGE_PATH, name);
                var ext = Path.GetExtension(name);
                if (!Directory.Exists(IMAGE_PATH))
                {
                    Directory.CreateDirectory(IMAGE_PATH);
                }
                var dir = new DirectoryInfo(IMAGE_PATH);
                FileInfo[] files = dir.GetFiles("*" + ext);// 注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return CommonEx.Image(imgpath);
                    }
                }
                using (var tempstream = await Http.DownloadStream(ApiUri.FileServerDownload + "?id=" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return null;

                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);
                    }
                }
                imgsrc = CommonEx.Image(imgpath);
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                imgsrc = null;
            }
            return imgsrc;
        }

        /// <summary>
        /// Path of a GIF cached in GIF_PATH, downloaded from the file server on a miss.
        /// </summary>
        public static async ValueTask<string> GetGifPath(string uri, string name)
        {
            string path;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(GIF_PATH, name);
                // "*" plus the extension, e.g. "a.gif" gives "*.gif", so the listing is narrowed
                // to files of that type before the exact-name check; a name with no extension, or
                // a null name, gives "*" and lists everything.
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(GIF_PATH))
                {
                    Directory.CreateDirectory(GIF_PATH);
                }
                var dir = new DirectoryInfo(GIF_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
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
        /// Loads a GIF from the head-photo endpoint rather than the file server and caches it under
        /// the supplied name; errors give the default icon instead of null.
        /// </summary>
        public static async ValueTask<ImageSource> GetGif(string uri, string name)
        {
            ImageSource imgsrc;
            try
            {
                if (string.IsNullOrWhiteSpace(uri))
                    return null;
                uri = uri.Replace("?", "");
                var imgpath = GetPathInFolder(GIF_PATH, name);
                var ext = "*" + Path.GetExtension(name);
                if (!Directory.Exists(GIF_PATH))
                {
                    Directory.CreateDirectory(GIF_PATH);
                }
                var dir = new DirectoryInfo(GIF_PATH);
                FileInfo[] files = dir.GetFiles(ext ?? "*");//注意file的类型是FileInfo,是定义的
                foreach (var file in files)
                {
                    if (file.Name.ToString() == (name ?? ""))
                    {
                        return CommonEx.Image(imgpath);
                    }
                }
                // An empty reply gives the default icon, and nothing is written.
                using (var tempstream = await Http.DownloadStream(ApiUri.Headphoto + "?" + uri, null, VContext.AuthorizationHeader))
                {
                    if (tempstream.Length == 0)
                        return BitmapFrame.Create(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
                    using (var file = new FileStream(imgpath, FileMode.Create))
                    {
                        (tempstream as MemoryStream).WriteTo(file);
                    }
                }
                imgsrc = CommonEx.Image(imgpath);
            }
            catch (Exception e)
            {
                VLoggin.Log(e);
                imgsrc = BitmapFrame.Create(new Uri("pack://application:,,,/Resource/Images/touxiang_icon.png"));
            }
            return imgsrc;
        }

        /// <summary>
        /// Joins baseDir and name, and rejects any name that resolves outside baseDir, such as
        /// "..\x.jpg"; callers rely on the thrown IOException reaching their own catch.
        /// </summary>
        private static string GetPathInFolder(string baseDir, string name)
        {
            var path = baseDir + "/" + name;
            // The trailing separator stops a sibling folder from passing the prefix test: with
            // root "...\images\", a name resolving to "...\images2\a.jpg" fails, whereas a bare
            // "...\images" prefix would accept it.
            var root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Case is ignored because Windows paths are case-insensitive.
            if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException("The file name points outside the cache folder.");
            return path;
        }

        /// <summary>
        /// Hashes text with MD5 and returns 32 uppercase hex digits; BitConverter gives pairs like
        /// "0A-1B" and the dashes are removed. Encoding.Default is the system code page, so
        /// non-ASCII input can hash differently on machines with different settings.
        /// </summary>
        private static string Md5Encrypt(string strSource)
        {

            //将字符串转换成字节数组
            var buffer = System.Text.Encoding.Default.GetBytes(strSource);

            //这是一个加密服务类
            var serviceProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();

            //调用加密方法
            var arrayResult = serviceProvider.ComputeHash(buffer);

            //将加密结果转换为字符串
            var result = BitConverter.ToString(arrayResult).Replace("-", "");

            return result;
        }
    }
}
