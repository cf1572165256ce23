/*
 * Wraps the cloud disk calls: listing and searching files, creating, renaming, deleting and moving
 * them, downloading one for preview, and asking a cloud phone over the WebSocket to transfer
 * files. File calls send VContext.CloundAuthorizationHeader, while capacity, plan and order calls
 * go through ApiGet and ApiPost without one. Listing and search results pass through
 * SetCloundFileIcon, so they come back as a list with icon paths even on failure; other queries
 * return null or an empty list. The path helpers build the server location strings and the escaped
 * WebDAV address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using pelriLin.Common;
using pelriLin.Pages.CloudDisk;

namespace pelriLin.tools
{
    /// <summary>
    /// 云盘：文件（Nextcloud）、容量、扩容套餐与订单
    /// </summary>
    public static partial class CloudPhoneBLL
    {
        #region 云盘文件

        /// <summary>
        /// 获取目录下的文件列表
        /// </summary>
        /// <param name="path">云盘目录</param>
        /// <param name="filter">0-全部 1-照片 2-视频 3-文档 4-快盘应用</param>
        public static async Task<List<CloundFileObj>> GetCloundFileList(string path, int filter)
        {
            // A null path lists the root "/"; path and filter travel in the query string, so "/My
            // Docs" is sent as location=%2FMy%20Docs.
            var res = await ApiGet<ApiResult<List<CloundFileObj>>>(ApiUri.GetCloundList + "?location=" + Uri.EscapeDataString(path ?? "/") + "&mediatypes=" + filter, VContext.CloundAuthorizationHeader);
            // A failed call or empty payload becomes an empty list, not null.
            return SetCloundFileIcon(res != null && res.IsSuccess ? res.As() : null);
        }

        /// <summary>
        /// 按名称搜索云盘文件
        /// </summary>
        public static async Task<List<CloundFileObj>> SearchCloundFile(string fileName)
        {
            // A null name is sent as an empty search.
            var res = await ApiGet<ApiResult<List<CloundFileObj>>>(ApiUri.SearchCloundFile + "?name=" + Uri.EscapeDataString(fileName ?? ""), VContext.CloundAuthorizationHeader);
            return SetCloundFileIcon(res != null && res.IsSuccess ? res.As() : null);
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        public static async Task<bool> CreateCloundDirectory(string path, string name, HttpBaseResponse Msg)
        {
            // The new folder's location is built with CombineCloundPath, so ("/docs", "new")
            // becomes "/docs/new".
            return ApiOk(await ApiPost<ApiResult>(ApiUri.CloundDirectory, new { location = CombineCloundPath(path, name) }, VContext.CloundAuthorizationHeader), Msg);
        }

        /// <summary>
        /// 重命名文件或文件夹
        /// </summary>
        public static async Task<bool> ModifyCloundFile(string location, string newName, HttpBaseResponse Msg)
        {
            // Location is the existing full path, and only the new name is sent, not a new path.
            return ApiOk(await ApiPost<ApiResult>(ApiUri.ModifyCloundFile, new { location, name = newName }, VContext.CloundAuthorizationHeader), Msg);
        }

        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        public static async Task<bool> DeleteCloundFile(string location, HttpBaseResponse Msg)
        {
            return ApiOk(await ApiPost<ApiResult>(ApiUri.DeleteCloundFile, new { location }, VContext.CloundAuthorizationHeader), Msg);
        }

        /// <summary>
        /// 移动文件或文件夹到目标目录（同步）
        /// </summary>
        public static bool MoveCloundFile(string location, string destPath)
        {
            // Blocks the calling thread with a 10000 timeout value and passes no message holder to
            // ApiOk.
            var res = Http.Post(ApiUri.MoveCloundFile, new { location, dest = destPath }.ToJson(), "application/json", 10000, VContext.CloundAuthorizationHeader).Json<ApiResult>();
            return ApiOk(res, null);
        }

        /// <summary>
        /// 下载云盘文件到本地（同步，预览用）
        /// </summary>
        /// <param name="location">云盘路径（含文件名）</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fullPath">本地保存路径</param>
        public static bool DownLoadClondFile(string location, string fileName, string fullPath)
        {
            // An empty location returns false without sending a request.
            if (string.IsNullOrEmpty(location))
            {
                return false;
            }
            // The URL is DownCloundFile, the escaped username, then each path segment escaped;
            // user "u1" and "/a b/c.txt" give ".../u1/a%20b/c.txt".
            string url = ApiUri.DownCloundFile + "/" + Uri.EscapeDataString(VContext.User.username ?? "") + CloundUriPath(location);
            bool ok = Http.CustomHttpDownLoad(url, VContext.CloundAuthorizationHeader, fullPath);
            // On failure any file at fullPath is deleted, so no partial download is left behind.
            if (!ok && System.IO.File.Exists(fullPath))
            {
                System.IO.File.Delete(fullPath);
            }
            return ok;
        }

        /// <summary>
        /// 通过 WebSocket 通知云手机与云盘之间传输文件
        /// </summary>
        /// <param name="phone">云手机</param>
        /// <param name="type">upload-云手机上传到云盘 download-云盘下载到云手机</param>
        /// <param name="location">云盘目录</param>
        /// <param name="list">要传输的云盘文件</param>
        public static bool SendCloudDiskTransfer(CloudPhoneObj phone, string type, string location, List<ListResult2> list = null)
        {
            // Without a phone or an open socket nothing is sent; true only means the message went
            // out, not that the transfer happened.
            if (phone == null || !VWindow.WebSocket.IsOpen)
            {
                return false;
            }
            // The WebSocket message carries msgType and instructions.type with the same value,
            // with the phone's sn and id as the target.
            VWindow.WebSocket.Send(new ListResult2<UploadArgs>
            {
                type = "cloudDisk",
                msgType = type,
                sn = phone.sn,
                instructions = new UploadArgs
                {
                    type = type,
                    location = location,
                    userCardId = phone.id,
                    list = list ?? new List<ListResult2>()
                }
            }.ToJson());
            return true;
        }

        /// <summary>
        /// 拼接云盘目录与名称
        /// </summary>
        public static string CombineCloundPath(string path, string name)
        {
            // Examples: ("", "a") gives "/a", ("/", "a") gives "/a", and both "/docs" and "/docs/"
            // with "a" give "/docs/a".
            return (string.IsNullOrEmpty(path) ? "/" : path.TrimEnd('/') + "/") + name;
        }

        /// <summary>
        /// 文件（夹）名称是否可用
        /// </summary>
        public static bool IsValidCloundName(string name)
        {
            // Rejects blank names, "." and "..", and any name containing one of the listed
            // characters, so "a/b" is refused.
            return !string.IsNullOrWhiteSpace(name) && name != "." && name != ".." && name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) < 0;
        }

        /// <summary>
        /// 云盘路径逐段转义，用于 WebDAV 地址
        /// </summary>
        public static string CloundUriPath(string location)
        {
            // Empty segments are dropped, so "/a//b c/" becomes "/a/b%20c", and "" or "/" becomes
            // "/".
            return "/" + string.Join("/", location.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.EscapeDataString));
        }

        /// <summary>
        /// 按类型设置列表图标
        /// </summary>
        private static List<CloundFileObj> SetCloundFileIcon(List<CloundFileObj> files)
        {
            // Null becomes an empty list, and icons are set in place on the same objects that are
            // returned.
            files = files ?? new List<CloundFileObj>();
            foreach (var f in files)
            {
                // Builds a pack URI into the application's bundled images.
                f.bdbackground = "pack://application:,,,/Images/CloudDisk/传输列表/" + CloundFileIcon(f.type, f.mimetype);
            }
            return files;
        }

        /// <summary>
        /// 类型对应的图标文件名
        /// </summary>
        public static string CloundFileIcon(int type, int mimetype)
        {
            // Type 1 gets the folder icon whatever its mimetype; otherwise mimetype 1 to 4 picks
            // an icon and any other value the default.
            if (type == 1)
            {
                return "wenjianjia_icon.png";
            }
            switch (mimetype)
            {
                case 1: return "tupian_icon.png";
                case 2: return "yinping_icon.png";
                case 3: return "wendang_icon.png";
                case 4: return "yingyong_icon.png";
                default: return "weizhi_icon.png";
            }
        }

        #endregion

        #region 云盘容量

        /// <summary>
        /// 云盘空间详情（总量、已用、赠送空间与扩容记录）
        /// </summary>
        public static async Task<DiskVolumObj> GetCapacityDetails()
        {
            var res = await ApiGet<ApiResult<DiskVolumObj>>(ApiUri.CPhoneDiskDetails);
            // Returns null when the call fails or carries no payload.
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 云盘空间大小（含剩余字节数 surplusB）
        /// </summary>
        public static async Task<DiskVolumObj> GetCapacityVolum()
        {
            var res = await ApiGet<ApiResult<DiskVolumObj>>(ApiUri.CPhoneDiskVolum);
            return res != null && res.IsSuccess ? res.As() : null;
        }

        #endregion

        #region 云盘套餐与订单

        /// <summary>
        /// 云盘扩容套餐
        /// </summary>
        public static async Task<List<SetDiskMealObj>> GetDiskMealInfo()
        {
            var res = await ApiGet<ApiResult<List<SetDiskMealObj>>>(ApiUri.CDiskGetMealInfo);
            // Falls back to an empty list, not null, on failure or missing payload.
            return (res != null && res.IsSuccess ? res.As() : null) ?? new List<SetDiskMealObj>();
        }

        /// <summary>
        /// 某扩容空间的续费套餐
        /// </summary>
        public static async Task<List<SetDiskMealObj>> GetDiskRenewMealInfo(int capacityId)
        {
            // The capacity id goes in the query string to select the renewal plans for that space.
            var res = await ApiGet<ApiResult<List<SetDiskMealObj>>>(ApiUri.CDiskGetMealRenewByIdInfo + "?id=" + capacityId);
            return (res != null && res.IsSuccess ? res.As() : null) ?? new List<SetDiskMealObj>();
        }

        /// <summary>
        /// 创建云盘订单
        /// </summary>
        /// <param name="mealId">套餐id</param>
        /// <param name="buyType">4-扩容 5-续费</param>
        /// <param name="couponId">优惠券id，"0" 为不使用</param>
        public static async Task<OrderObj> DiskOrderCreate(int mealId, int buyType, string couponId)
        {
            // A null or empty couponId is sent as "0".
            var res = await ApiPost<ApiResult<OrderObj>>(ApiUri.CDiskOrderCreate, new { mealId, buyType, couponId = string.IsNullOrEmpty(couponId) ? "0" : couponId });
            return res != null && res.IsSuccess ? res.As() : null;
        }

        /// <summary>
        /// 云盘订单（我的空间列表）
        /// </summary>
        public static async Task<List<DiskSpaceObj>> GetDiskSpaceDetails()
        {
            // Only the first page of up to 100 records is requested, so entries beyond that are
            // not returned.
            var res = await ApiGet<ApiResult<DataEx<DiskSpaceObj>>>(ApiUri.CPhoneDiskSpaceDetails + "?pageNum=1&pageSize=100");
            // Null when the call fails or the payload is missing; otherwise the page's list.
            return res != null && res.IsSuccess ? res.As()?.list : null;
        }

        #endregion
    }
}
