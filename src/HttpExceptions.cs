/*
 * Four exception types that add nothing but a message, so callers tell the cases apart by which
 * type they catch. UpRecordInfo holds a progress text and notifies bindings when it changes.
 */
using System;

namespace pelriLin.Common
{
    /// <summary>
    /// 服务端返回异常
    /// </summary>
    public class HttpServerException : Exception
    {
        /// <summary>
        /// Only the message is kept; no status code or inner exception is passed on.
        /// </summary>
        public HttpServerException(string message) : base(message) { }
    }

    /// <summary>
    /// 登录失效（被迫下线、账号冻结）
    /// </summary>
    public class LogoutException : Exception
    {
        public LogoutException(string message) : base(message) { }
    }

    /// <summary>
    /// 系统维护中
    /// </summary>
    public class WeihuException : Exception
    {
        public WeihuException(string message) : base(message) { }
    }

    /// <summary>
    /// 账号已注销
    /// </summary>
    public class AccountCancellationException : Exception
    {
        public AccountCancellationException(string message) : base(message) { }
    }

    /// <summary>
    /// 上传进度
    /// </summary>
    public class UpRecordInfo : System.ComponentModel.INotifyPropertyChanged
    {
        private string _uploadProgress;
        /// <summary>
        /// 进度（百分比_速度）
        /// </summary>
        public string uploadProgress
        {
            get { return _uploadProgress; }
            set
            {
                _uploadProgress = value;
                // Raised on every set, even when the text has not changed, so a bound view
                // refreshes each time.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(uploadProgress)));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
