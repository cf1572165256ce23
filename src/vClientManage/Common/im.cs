/*
 * Models for listed files, coupon replies, activation-code replies, cloud-phone uploads and space,
 * feedback types and configuration pairs. filelist is the only class that raises change
 * notifications, and only for IsSelected, so a bound multi-select checkbox follows the flag while
 * the other properties stay static after loading. The generic wrappers take their element type
 * from the caller, so the same reply shape can be read into different item classes.
 */
using System;
using System.ComponentModel;

namespace vClientManage.Common
{
    /// <summary>
    /// Among its properties, only IsSelected notifies bindings; a change to name, size or any other
    /// property after binding will not refresh the view.
    /// </summary>
    public class filelist : INotifyPropertyChanged
    {

        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }



        public int id { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public int mimetype { get; set; }
        public string mtime { get; set; }
        public string size { get; set; }
        public string location { get; set; }
        public string thumbnail { get; set; }

        #region 多选 默认是不选中
        /// <summary>
        /// Keeps the selection state out of runtime serialization, so a serialized copy starts
        /// unselected again.
        /// </summary>
        [NonSerialized]
        private bool IsSelected_;
        public bool IsSelected
        {
            get
            {
                return IsSelected_;
            }
            set
            {
                IsSelected_ = value;
                // Raised on every assignment, even when the value does not change.
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion
        private void OnPropertyChanged(string info)
        {
            // The handler is checked for null first, so setting IsSelected before anything has
            // subscribed does nothing beyond storing the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Empty, so calling it releases nothing; it only gives subclasses a point to override.
        /// </summary>
        public virtual void Dispose()
        {

        }
        /// <summary>
        /// The field: target puts the attribute on the event's backing delegate, so subscribers are
        /// left out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// T is the element type of userCoupon, for example UserCoupon.
    /// </summary>
    public class getEffectiveCoupon<T>
    {
        public T[] userCoupon { get; set; }
    }
    public class UserCoupon
    {
        public string couponName { get; set; }
        public string couponValue { get; set; }
        public string products { get; set; }
        public string expirationTime { get; set; }
        public string useThreshold { get; set; }
        public string whetherUseName { get; set; }
        public string surplusDay { get; set; }
        public string explain { get; set; }
        /// <summary>
        /// Nullable, so a reply with no productId leaves null instead of 0, and callers must check
        /// HasValue before using it.
        /// </summary>
        public int? productId { get; set; }
    }
    /// <summary>
    /// 优惠券
    /// </summary>
    public class getInvalidCoupon<T>
    {
        public int status { get; set; }
        public string msg { get; set; }
        public object data { get; set; }
        /// <summary>
        /// Both use and invalid share the single type argument T, so one element type, such as Use
        /// (which adds couponNum) or Invalid, serves both arrays.
        /// </summary>
        public T[] use { get; set; }
        public T[] invalid { get; set; }
    }
    public class Use
    {
        public string couponName { get; set; }
        public string couponValue { get; set; }
        public string products { get; set; }
        public string expirationTime { get; set; }
        public string useThreshold { get; set; }
        public string whetherUseName { get; set; }
        public string surplusDay { get; set; }
        public string explain { get; set; }
        public string couponNum { get; set; }
    }

    public class Invalid
    {
        public string couponName { get; set; }
        public string couponValue { get; set; }
        public string products { get; set; }
        public string expirationTime { get; set; }
        public string useThreshold { get; set; }
        public string whetherUseName { get; set; }
        public string surplusDay { get; set; }
        public string explain { get; set; }
    }
    /// <summary>
    /// The single type argument T types both phoneList and resultData, so a caller picks one
    /// element type per read, such as PhoneList or ResultData, to fit the codeType that is
    /// expected.
    /// </summary>
    public class ActivationCode<T>
    {

        //0.盘大小
        //1.用户vip
        //2.手机vip
        //3.云管家
        //4.节点
        public int codeType { get; set; }
        /// <summary>
        /// codeType为0时是盘的大小（单位：G）；codeType为1，2或4时，youxiaoqi有值
        /// </summary>
        public int codeValue { get; set; }
        /// <summary>
        /// mealTypeName为试用编号：如果codeType为1，2或4时有值，mealTypeName是vip的类型
        /// </summary>
        public string mealTypeName { get; set; }
        /// <summary>
        /// 如果codeType为0，phoneList有值
        /// </summary>
        public T[] phoneList { get; set; }
        /// <summary>
        ///如果codeType为1，2或4时，resultData有值
        /// </summary>
        public T resultData { get; set; }
        public int status { get; set; }

    }
    public class PhoneList
    {
        /// <summary>
        /// 盘id
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 盘地址
        /// </summary>
        public string diskName { get; set; }
        /// <summary>
        /// 续费日期
        /// </summary>
        public string exceptTime { get; set; }
        public int dayNum { get; set; }
        public int astrolabeNum { get; set; }
    }
    public class ResultData
    {
        /// <summary>
        /// 钱包支付是5
        /// </summary>
        public int payType { get; set; }
        /// <summary>
        /// vip用户名
        /// </summary>
        public string description { get; set; }
        /// <summary>
        /// 6是资讯中心
        /// </summary>
        public int buyType { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string myOrderNum { get; set; }
        public string diskName { get; set; }
        /// <summary>
        /// 试用天数
        /// </summary>
        public string buyVipType { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public string finishTime { get; set; }
        /// <summary>
        /// 磁片地址
        /// </summary>
        public string exceptTime { get; set; }
        public string ctime { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string username { get; set; }

        public int buyTime { get; set; }
    }
    public class CloudPhoneUploadFile
    {
        /// <summary>
        /// Sizes and the card id are long, so values above int range, such as file sizes over 2 GB
        /// in bytes, still fit.
        /// </summary>
        public long userCardId { get; set; }

        public int fileId { get; set; }

        public int id { get; set; }

        public string fileName { get; set; }

        public long totalSize { get; set; }

        public string suffix { get; set; }

        public long fileSpace { get; set; }

        public int code{ get; set; }

        public int uploadStatus { get; set; }

        public string localPath { get; set; }

        public string md5 { get; set; }
    }
    public class CloudPhoneSpace
    {
        public long statisticsSpace { get; set; }

        public long totalFlowSpace { get; set; }

        public long residueSpace { get; set; }

        public string residueSize { get; set; }

        public string totalSize { get; set; }

        public string expansionCapacity { get; set; }
    }


    public class Delreply
    {
        /// <summary>
        /// This reply carries its result in code rather than the status field that the other
        /// replies use.
        /// </summary>
        public int code { get; set; }
        public string msg { get; set; }
        public string data { get; set; }
    }
    public class FeedbackType
    {
        public string problemType { get; set; }
        public int typeId { get; set; }
    }
    public class PhoneOther
    {
        public string diskName { get; set; }
    }
    public class VideoSwitch{
        public string configKey { get; set; }

        public string configValue { get; set; }
    }
    public class BurialSiteLog
    {
    }
}

namespace vClientManage.Common
{
    /// <summary>
    /// 旧版聊天：按会话查询消息的返回
    /// </summary>
    public class findUserMsgById<T>
    {
        public int status { get; set; }
        public T data { get; set; }
    }

    public class findUserMsg<T>
    {
        public string friendName { get; set; }
        public int? groupId { get; set; }
        public int? userId { get; set; }
        public string myImgData { get; set; }
        public string friendImgData { get; set; }
        public string surfaceName { get; set; }
        public int? friendId { get; set; }
        public T data { get; set; }
    }

    public class findUser<T>
    {
        public System.Collections.Generic.IEnumerable<T> list { get; set; }
    }

    public class find
    {
        public int? id { get; set; }
        public int? createUserId { get; set; }
        public int? msgType { get; set; }
        public long ctime { get; set; }
        public string content { get; set; }
        public string coinsNum { get; set; }
        public string fileName { get; set; }
        public string thumbnail { get; set; }
        public string fileUrl { get; set; }
        public string fileSize { get; set; }
        public string fileTime { get; set; }
    }
}

namespace vClientManage.Common
{
    /// <summary>
    /// 网盘剩余空间是否足够：status 0 足够
    /// </summary>
    public class selectCloudDiskSpace
    {
        public int status { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// 云盘文件发送到聊天：data 为文件 id
    /// </summary>
    public class cloudDiskFileSend
    {
        public int status { get; set; }
        public string msg { get; set; }
        public long data { get; set; }
    }

    /// <summary>
    /// 按手机号找好友的结果
    /// </summary>
    public class BaseListResponseF<T>
    {
        public int friendType { get; set; }
        public int? groupId { get; set; }
        public T userInfo { get; set; }
    }

    public class BaseIMF
    {
        public int? userId { get; set; }
        public string surfaceName { get; set; }
        public string headImgUrl { get; set; }
        public bool whetherFriend { get; set; }
    }
}
