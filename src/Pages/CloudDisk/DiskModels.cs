/*
 * Data shapes for cloud-disk features. They cover file entries whose selection flag notifies bound
 * views, renewal plans, and capacity summaries with their purchased space packs. They also cover
 * the server's nested user-quota response, file references sent to cloud phones, and a generic
 * instruction envelope whose payload type the caller chooses.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace pelriLin.tools
{
    /// <summary>
    /// 云盘文件（Nextcloud 列表项）
    /// </summary>
    public class CloundFileObj : INotifyPropertyChanged
    {
        /// <summary>
        /// Only IsSelected raises PropertyChanged. Changes to any other property after binding do
        /// not update the view.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 0-文件 1-目录
        /// </summary>
        public int type { get; set; }
        public string name { get; set; }
        public string name2 { get; set; }
        public string icon { get; set; }
        public string location { get; set; }
        public string father_href { get; set; }
        public string href { get; set; }
        public string bdbackground { get; set; }
        public string getlastmodified { get; set; }
        /// <summary>
        /// 0-未知 1-照片 2-视频 3-文档 4-应用 5-其它
        /// </summary>
        public int mimetype { get; set; }
        public string getetag { get; set; }
        public string quota_available_bytes { get; set; }
        public string quota_used_bytes { get; set; }
        public string nodeid { get; set; }
        public string parentid { get; set; }
        public string getcontentlength { get; set; }

        private bool isSelected;
        /// <summary>
        /// The notification is raised on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }

    /// <summary>
    /// 云盘扩容（续费）套餐
    /// </summary>
    public class SetDiskMealObj
    {
        public int id { get; set; }
        public string cloudSize { get; set; }
        public string cloudCompany { get; set; }
        public string totalPrice { get; set; }
        public string totalStar { get; set; }
        public string cloudTimeType { get; set; }
    }

    /// <summary>
    /// 云盘空间详情
    /// </summary>
    public class DiskVolumObj
    {
        public string inTotal { get; set; }
        public string surplus { get; set; }
        public long surplusB { get; set; }
        public string relative { get; set; }
        public string cloudPhoneGive { get; set; }
        public int giveDays { get; set; }
        public int giveHours { get; set; }
        public int giveMins { get; set; }
        /// <summary>
        /// Initialized to an empty list so code can enumerate it without a null check when nothing
        /// assigns it.
        /// </summary>
        public List<CapacityObj> capacity { get; set; } = new List<CapacityObj>();
    }

    /// <summary>
    /// 扩容记录（空间包）
    /// </summary>
    public class CapacityObj
    {
        public int id { get; set; }
        public string cloudSize { get; set; }
        public string cloudCompany { get; set; }
        public string buyTime { get; set; }
        public string endTime { get; set; }
    }

    /// <summary>
    /// Nextcloud 用户空间（ocs/v1.php/cloud/user）
    /// </summary>
    public class HttpDiskVolume
    {
        /// <summary>
        /// The nested types follow the response path ocs → data → quota, so the JSON maps onto them
        /// directly.
        /// </summary>
        public OcsObj ocs { get; set; }

        public class OcsObj
        {
            public DataObj data { get; set; }
        }

        public class DataObj
        {
            public QuotaObj quota { get; set; }
        }

        public class QuotaObj
        {
            public long free { get; set; }
            public long used { get; set; }
            public long total { get; set; }
            public long quota { get; set; }
        }
    }

    /// <summary>
    /// 云手机上传到云盘的文件项
    /// </summary>
    public class ListResult2
    {
        /// <summary>
        /// Shares its name with the generic envelope below. C# tells them apart by type-parameter
        /// count, so ListResult2 and ListResult2&lt;T&gt; are distinct types.
        /// </summary>
        public string name { get; set; }
        public string path { get; set; }
    }

    /// <summary>
    /// WebSocket 指令包
    /// </summary>
    public class ListResult2<T>
    {
        public string type { get; set; }
        public string msgType { get; set; }
        public string sn { get; set; }
        /// <summary>
        /// The payload. Its shape is fixed by the type argument chosen when the envelope is built.
        /// </summary>
        public T instructions { get; set; }
    }
}
