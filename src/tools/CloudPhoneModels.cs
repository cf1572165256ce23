/*
 * Plain data shapes for the cloud phone client. They cover phones and their connection addresses,
 * backups, uploads, authorization records, packages, search results and clipboard entries, plus
 * the command kind and arguments that JsonCmd.ExecuteCommand turns into bytes for the phone. The
 * classes are property bags with no behaviour, apart from ClipInfo's change notice and
 * AuthRecord's derived label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Input;

namespace pelriLin.tools
{
    /// <summary>
    /// 云手机信息
    /// </summary>
    public class CloudPhoneObj
    {
        public long id { get; set; }
        public string sn { get; set; }
        public string exIp { get; set; }
        public string exPort { get; set; }
        /// <summary>
        /// 云手机名称
        /// </summary>
        public string diskName { get; set; }
        public string diskName2 { get; set; }
        public string username { get; set; }
        /// <summary>
        /// 剩余有效时间(分钟)
        /// </summary>
        public int validTime { get; set; }
        public bool overdue { get; set; }
        public string exceptTime { get; set; }
        public string readme { get; set; }
        public string phoneAuthStatus { get; set; }
        public string authPhone { get; set; }
        public int areaStatus { get; set; }
        public int areaId { get; set; }
        public string areaName { get; set; }
        public int screenShareStatus { get; set; }
        /// <summary>
        /// Nullable, so an absent or null status stays null instead of reading as 0.
        /// </summary>
        public int? backupStatus { get; set; }
        /// <summary>
        /// Nullable for the same reason as backupStatus.
        /// </summary>
        public int? snapRecoveryStatus { get; set; }
        public string roomExtranetIp { get; set; }
        public string buyVipType { get; set; }
    }

    /// <summary>
    /// 云手机连接地址
    /// </summary>
    public class RbdObj
    {
        public string sn { get; set; }
        public string exIp { get; set; }
        public string exPort { get; set; }
        public int vpnStatus { get; set; }
        public string roomExtranetIp { get; set; }
    }

    public class PromoteObj
    {
        public string url { get; set; }
    }

    public class SetAuthPhoneMsg
    {
        public long id { get; set; }
        public bool showMsg { get; set; }
    }

    /// <summary>
    /// 备份记录
    /// </summary>
    public class GetBackUpObj
    {
        public string createTime { get; set; }
    }

    /// <summary>
    /// A wrapper whose only content is the diskInfo list; the generic item type lets one wrapper
    /// serve different record kinds.
    /// </summary>
    public class DiskInfoList<T>
    {
        public List<T> diskInfo { get; set; }
    }

    /// <summary>
    /// 云手机上传记录
    /// </summary>
    public class PhoneUpRecordInfo
    {
        /// <summary>
        /// Holds the same fields as UpRecordItem plus uploadProgress, but with a long id where
        /// UpRecordItem has an int.
        /// </summary>
        public long id { get; set; }
        public string createTime { get; set; }
        public string filename { get; set; }
        public string fileSize { get; set; }
        public string fileStatus { get; set; }
        public string analysisStatus { get; set; }
        public string localPath { get; set; }
        /// <summary>
        /// Kept as text like the other size and status fields, so callers must parse it themselves
        /// to do any arithmetic.
        /// </summary>
        public string uploadProgress { get; set; }
    }

    /// <summary>
    /// 上传记录项(GetUpRecord)
    /// </summary>
    public class UpRecordItem
    {
        public int id { get; set; }
        public string createTime { get; set; }
        public string filename { get; set; }
        public string fileSize { get; set; }
        public string fileStatus { get; set; }
        public string analysisStatus { get; set; }
        public string localPath { get; set; }
    }

    /// <summary>
    /// 断点续传的已传块
    /// </summary>
    public class UploadSizeObj
    {
        public int schunk { get; set; }
    }

    /// <summary>
    /// 上传状态
    /// </summary>
    public class UploadState
    {
        public string uploadProgress { get; set; }
    }

    /// <summary>
    /// 剪贴板记录
    /// </summary>
    public class ClipInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// A backing field is needed because the setter must raise PropertyChanged; an
        /// auto-property could not.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Data and Index raise no change notice, so changing them after a view has bound to them
        /// does not refresh that view.
        /// </summary>
        public string Data { get; set; }
        public int Index { get; set; }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // Raised on every set, even when the value is unchanged; the name is a literal, so
                // renaming IsSelected means changing this string too.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 发给云手机的指令
    /// </summary>
    public enum CmdType
    {
        /// <summary>
        /// ExecuteCommand sends each member's name as the command's "type" text, so renaming or
        /// respelling a member changes what the phone receives.
        /// </summary>
        MouseDown,
        MouseMove,
        MouseUp,
        ChangeBitRate,
        KeyDownCmd,
        Loggin,
        /// <summary>
        /// ExecuteCommand adds no field for this kind, so the command carries only sn and type.
        /// </summary>
        CloseServer
    }

    /// <summary>
    /// 指令参数
    /// </summary>
    public class CmdParam
    {
        /// <summary>
        /// Each member is read only for its command kinds: Point for the three mouse kinds, bitRate
        /// for ChangeBitRate, keyCode for KeyDownCmd and deviceId for Loggin; the others are
        /// ignored.
        /// </summary>
        public System.Drawing.PointF Point { get; set; }
        public int bitRate { get; set; }
        public int keyCode { get; set; }
        public string deviceId { get; set; }
    }
}

namespace pelriLin
{
    /// <summary>
    /// 授权记录
    /// </summary>
    public class AuthRecord
    {
        public long id { get; set; }
        public string phoneName { get; set; }
        public string phoneType { get; set; }
        public string ctime { get; set; }
        /// <summary>
        /// 授权类型：有授权码为"授权码"，否则为"账号授权"
        /// </summary>
        public string AuthTypeStr => string.IsNullOrEmpty(authCode) ? "账号授权" : "授权码";
        public string authCode { get; set; }
        public string subUser { get; set; }
        public int authority { get; set; }
        public int authStatus { get; set; }
        public string exceptTime { get; set; }
        public int validTime { get; set; }
    }

    /// <summary>
    /// 备份文件
    /// </summary>
    public class ListResult
    {
        public int id { get; set; }
        public string name { get; set; }
        public string name2 { get; set; }
        public string icon { get; set; }
    }

    public class SearchArgs
    {
        public string fileType { get; set; }
        /// <summary>
        /// A long, matching the long id of CloudPhoneObj.
        /// </summary>
        public long userCardId { get; set; }
    }

    public class SearchResult
    {
        public string sn { get; set; }
        /// <summary>
        /// Several backup files listed under one phone sn.
        /// </summary>
        public List<ListResult> list { get; set; }
    }

    /// <summary>
    /// 云手机套餐
    /// </summary>
    public class SetMealObj
    {
        public int id { get; set; }
        public string menu { get; set; }
        /// <summary>
        /// VIP 星动 SVIP 星曜
        /// </summary>
        public string buyVipType { get; set; }
        /// <summary>
        /// Prices are strings, so they are shown as given and need parsing before any arithmetic.
        /// </summary>
        public string price { get; set; }
        public string originalPrice { get; set; }
        public string preferentialInfo { get; set; }
        public string customStatement { get; set; }
    }
}
