/*
 * Keeps one list of upload and download entries, saves it as JSON per user, and works through it
 * with at most one background worker per direction. Start launches a worker for each direction
 * that has Waiting entries. Run takes the first Waiting entry in list order and marks it
 * Processing. It then hands the entry to Transfer, which calls Upload or Download and sets
 * Completed or Failed, and finally reports the change and saves. Load must run first, because it
 * sets the user that every automatic save writes for. The list has its own lock; the worker set
 * and callbacks share the lock on running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace pelriLin.Common
{
    /// <summary>
    /// 传输状态
    /// </summary>
    public enum HttpFileState
    {
        Waiting,
        Processing,
        Completed,
        Failed
    }

    /// <summary>
    /// 传输方向
    /// </summary>
    public enum HttpFileTransferType
    {
        Upload,
        Download
    }

    /// <summary>
    /// 云盘传输列表中的一个文件
    /// </summary>
    public abstract class HttpFileInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Always raises PropertyChanged, even when the value is unchanged. CallerMemberName
        /// supplies the property name, so each setter passes only the field and the value.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public HttpFileTransferType Type { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string Name { get; set; }

        public long Size { get; set; }

        /// <summary>
        /// 云盘目录，如 "/我的云盘"
        /// </summary>
        public string DirName { get; set; }

        /// <summary>
        /// 云盘上的地址（上传完成后）
        /// </summary>
        public string Href { get; set; }

        /// <summary>
        /// 本地路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public Uri UriPath { get; set; }

        private HttpFileState state;
        public HttpFileState State { get => state; set => Set(ref state, value); }

        #region 列表显示（不保存）
        /// <summary>
        /// These display fields are JsonIgnore, so Save leaves them out and they come back null or
        /// false after Load.
        /// </summary>
        private string id, icon, nameString, sizeString, stateColor, stateString;
        private bool isSelected;
        [JsonIgnore] public string Id { get => id; set => Set(ref id, value); }
        [JsonIgnore] public string Icon { get => icon; set => Set(ref icon, value); }
        [JsonIgnore] public string NameString { get => nameString; set => Set(ref nameString, value); }
        [JsonIgnore] public string SizeString { get => sizeString; set => Set(ref sizeString, value); }
        [JsonIgnore] public string StateColor { get => stateColor; set => Set(ref stateColor, value); }
        [JsonIgnore] public string StateString { get => stateString; set => Set(ref stateString, value); }
        [JsonIgnore] public bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }
        #endregion

        /// <summary>
        /// 云盘上的 WebDAV 地址：根地址/用户/目录/文件名
        /// </summary>
        internal string RemoteUri(string root)
        {
            // Each segment is escaped on its own, so only the slashes in DirName split the path.
            // Example: root "R/", user "u", DirName "/docs/sub" and Name "a b.txt" give
            // "R/u/docs/sub/a%20b.txt". A null or empty DirName gives "R/u/a%20b.txt".
            var parts = new[] { VContext.User.username }
                .Concat((DirName ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                .Concat(new[] { Name })
                .Select(Uri.EscapeDataString);
            return root.TrimEnd('/') + "/" + string.Join("/", parts);
        }
    }

    /// <summary>
    /// 本地文件（上传）
    /// </summary>
    public class LcalFileInfo : HttpFileInfo
    {
        /// <summary>
        /// Parameterless so that Load can create an empty upload entry and fill it with
        /// JsonConvert.PopulateObject.
        /// </summary>
        internal LcalFileInfo()
        {
        }

        public LcalFileInfo(FileInfo file, HttpFileTransferType type)
        {
            Type = type;
            Name = file.Name;
            Path = file.FullName;
            // A file that does not exist is recorded with size 0 instead of throwing.
            Size = file.Exists ? file.Length : 0;
            State = HttpFileState.Waiting;
        }

        public LcalFileInfo(string path, HttpFileTransferType type) : this(new FileInfo(path), type)
        {
        }
    }

    /// <summary>
    /// 云盘文件（下载）
    /// </summary>
    public class DownloadFileInfo : HttpFileInfo
    {
        public DownloadFileInfo()
        {
            Type = HttpFileTransferType.Download;
        }
    }

    /// <summary>
    /// 云盘上传/下载队列：按加入顺序逐个传输（上传、下载各一条线），记录按用户保存
    /// </summary>
    public class HttpFileTransfer
    {
        public static HttpFileTransfer Current { get; } = new HttpFileTransfer();

        private readonly List<HttpFileInfo> files = new List<HttpFileInfo>();
        private readonly Dictionary<HttpFileTransferType, Action<HttpFileInfo>> callbacks = new Dictionary<HttpFileTransferType, Action<HttpFileInfo>>();
        private readonly HashSet<HttpFileTransferType> running = new HashSet<HttpFileTransferType>();
        /// <summary>
        /// Set only by Load. SaveCurrent writes for this user, and a null or blank value turns
        /// those saves off.
        /// </summary>
        private string user;

        private static string FilePath(string user) =>
            System.IO.Path.Combine(VWindow.AppDataDir, "Users", user, "HttpFileTransfer.json");

        /// <summary>
        /// Empties the list without saving, unlike the other removal methods.
        /// </summary>
        public void Clear()
        {
            lock (files) files.Clear();
        }

        public void Clear(HttpFileInfo info)
        {
            lock (files) files.Remove(info);
            SaveCurrent();
        }

        public void ClearUpload() => ClearType(HttpFileTransferType.Upload);

        public void ClearDownload() => ClearType(HttpFileTransferType.Download);

        private void ClearType(HttpFileTransferType type)
        {
            lock (files) files.RemoveAll(x => x.Type == type);
            SaveCurrent();
        }

        public void Add(HttpFileInfo info)
        {
            lock (files) files.Add(info);
        }

        public void AddRange(IEnumerable<HttpFileInfo> infos)
        {
            lock (files) files.AddRange(infos);
        }

        public IEnumerable<HttpFileInfo> ToList(HttpFileTransferType type)
        {
            // Returns a copy taken under the lock, so callers can enumerate it while workers
            // change the list.
            lock (files) return files.Where(x => x.Type == type).ToList();
        }

        public bool IsUpload() => IsActive(HttpFileTransferType.Upload);

        public bool IsDownload() => IsActive(HttpFileTransferType.Download);

        private bool IsActive(HttpFileTransferType type)
        {
            // Waiting and Processing entries count as active; Completed and Failed ones do not.
            lock (files) return files.Any(x => x.Type == type && (x.State == HttpFileState.Waiting || x.State == HttpFileState.Processing));
        }

        /// <summary>
        /// 保存该用户的传输记录
        /// </summary>
        public void Save(string user)
        {
            if (string.IsNullOrWhiteSpace(user)) return;
            string file = FilePath(user);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            string json;
            // Only the serialising happens under the lock; the file is written after the lock is
            // released. Enums are written as numbers, and Load relies on that to pick the entry
            // class.
            lock (files) json = JsonConvert.SerializeObject(files);
            File.WriteAllText(file, json);
        }

        /// <summary>
        /// 读回该用户的传输记录；上次未完成的记为失败
        /// </summary>
        public void Load(string user)
        {
            // The user is stored before the checks, so a blank user also disables later saves.
            this.user = user;
            if (string.IsNullOrWhiteSpace(user)) return;
            string file = FilePath(user);
            if (!File.Exists(file)) return;
            var list = new List<HttpFileInfo>();
            try
            {
                foreach (var item in JArray.Parse(File.ReadAllText(file)).OfType<JObject>())
                {
                    // The numeric Type picks the concrete class. A missing Type, or Upload, yields
                    // an upload entry.
                    HttpFileInfo info = item.Value<int?>(nameof(HttpFileInfo.Type)) == (int)HttpFileTransferType.Download
                        ? new DownloadFileInfo()
                        : (HttpFileInfo)new LcalFileInfo();
                    JsonConvert.PopulateObject(item.ToString(), info);
                    // No worker survives a restart, so entries left Waiting or Processing could
                    // never finish; they are marked Failed instead.
                    if (info.State == HttpFileState.Waiting || info.State == HttpFileState.Processing)
                    {
                        info.State = HttpFileState.Failed;
                    }
                    list.Add(info);
                }
            }
            catch (JsonException ex)
            {
                // A malformed file adds nothing, because entries are collected in a separate list
                // first. Errors while reading the file are not caught here.
                VLoggin.Log(ex);
                return;
            }
            // Appends to whatever is already in the list; nothing is cleared first.
            lock (files) files.AddRange(list);
        }

        /// <summary>
        /// Save errors, such as IO failures, are logged and swallowed so that a worker loop keeps
        /// going.
        /// </summary>
        private void SaveCurrent()
        {
            try
            {
                Save(user);
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        /// <summary>
        /// 开始传输等待中的文件；每次状态变化调用 onChange（在后台线程）
        /// </summary>
        public void Start(Action<HttpFileInfo> onChange)
        {
            List<HttpFileTransferType> types;
            // Only directions with a Waiting entry get a worker. Add on its own starts nothing.
            lock (files) types = files.Where(x => x.State == HttpFileState.Waiting).Select(x => x.Type).Distinct().ToList();
            foreach (var type in types)
            {
                lock (running)
                {
                    // The callback is replaced even when that direction's worker is already
                    // running, so the latest Start decides who is notified.
                    callbacks[type] = onChange;
                    // A running worker re-reads the list on every round and will pick up the new
                    // entries, so no second worker starts.
                    if (!running.Add(type)) continue;
                }
                Task.Run(() => Run(type));
            }
        }

        private async Task Run(HttpFileTransferType type)
        {
            while (true)
            {
                HttpFileInfo next;
                // Both locks are held together, running and then files. This stops a Start call
                // from treating the worker as running just as it exits with new entries left
                // behind. Any other nested locking must keep the same order.
                lock (running)
                lock (files)
                {
                    next = files.FirstOrDefault(x => x.Type == type && x.State == HttpFileState.Waiting);
                    if (next != null) next.State = HttpFileState.Processing;
                    else running.Remove(type);
                }
                if (next == null)
                {
                    return;
                }
                // Reports once with Processing before the transfer and once with the final state
                // after it.
                Changed(next);
                await Transfer(next);
                Changed(next);
                SaveCurrent();
            }
        }

        private void Changed(HttpFileInfo info)
        {
            Action<HttpFileInfo> onChange;
            lock (running) callbacks.TryGetValue(info.Type, out onChange);
            try
            {
                onChange?.Invoke(info);
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
        }

        /// <summary>
        /// 立即上传一个文件（聊天文件存到云盘），返回是否成功
        /// </summary>
        public async Task<bool> LocalUploadIM(HttpFileInfo info)
        {
            // Marking the entry Processing under the list lock keeps queue workers from taking it
            // and rejects a concurrent second call. The entry need not be in the list, and no
            // onChange callback is raised.
            lock (files)
            {
                if (info.State == HttpFileState.Processing) return false;
                info.State = HttpFileState.Processing;
            }
            await Transfer(info);
            SaveCurrent();
            return info.State == HttpFileState.Completed;
        }

        private async Task Transfer(HttpFileInfo info)
        {
            bool ok;
            try
            {
                // Any exception, including a missing local file, is logged and counted as a
                // failure, so Transfer itself does not throw.
                ok = info.Type == HttpFileTransferType.Upload ? await Upload(info) : await Download(info);
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                ok = false;
            }
            info.State = ok ? HttpFileState.Completed : HttpFileState.Failed;
        }

        /// <summary>
        /// WebDAV PUT 到云盘目录
        /// </summary>
        private static async Task<bool> Upload(HttpFileInfo info)
        {
            string url = info.RemoteUri(ApiUri.UploadCloundFile);
            using (var client = Http.Instance(url))
            using (var stream = new FileStream(info.Path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var content = new StreamContent(stream))
            {
                // The timeout is removed so that large uploads are not cut off by the client.
                client.Timeout = Timeout.InfiniteTimeSpan;
                foreach (var h in VContext.CloundAuthorizationHeader)
                {
                    client.DefaultRequestHeaders.Add(h.Key, h.Value);
                }
                var response = await client.PutAsync(url, content);
                if (!response.IsSuccessStatusCode)
                {
                    VLoggin.Log("上传失败 " + (int)response.StatusCode + " " + url);
                    return false;
                }
                // Href is set only after a success status; a failed upload leaves it unchanged.
                info.Href = url;
                return true;
            }
        }

        /// <summary>
        /// 从云盘下载到本地路径
        /// </summary>
        private static Task<bool> Download(HttpFileInfo info)
        {
            // An explicit UriPath takes precedence over the address built from the user, DirName
            // and Name.
            string url = info.UriPath?.AbsoluteUri ?? info.RemoteUri(ApiUri.DownCloundFile);
            // Path must include a directory part, and that folder is created before the download
            // starts.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(info.Path));
            return Http.DownloadFile(url, info.Path, null, VContext.CloundAuthorizationHeader);
        }
    }
}
