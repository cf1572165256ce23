/*
 * Defines the contract that chat message controls meet, together with the menu command enum and
 * the two event argument types those controls raise. A list that holds IMMessageBase items can
 * read each message and its time, toggle and query selection, and receive menu and selection
 * events with the message attached.
 */
using System;
using System.Windows.Input;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// 聊天消息控件
    /// </summary>
    public interface IMMessageBase
    {
        IMMessageData IMMessage { get; }
        DateTime Time { get; }
        bool IsSelected { get; }
        ICommand MenuItemCommand { get; }
        event EventHandler<IMMessageArgs> IMMenuCommand;
        event EventHandler<IMMessageSelectedArgs> IMMessageSelected;
        void ShowTimestamp();
        void IsShowSelector(bool isShow);
        void IsEnabledSelector(bool isEnabled);
        void SetTouxiang(string headUrl = null);
    }

    /// <summary>
    /// 消息右键菜单命令
    /// </summary>
    public enum IMCommandMode
    {
        /// <summary>
        /// IMImageMessage parses command parameters into these members by name, so renaming a
        /// member changes which parameter text maps to it.
        /// </summary>
        Copy,
        Save,
        Forward,
        Delete,
        Multiple
    }

    public class IMMessageArgs : EventArgs
    {
        public IMMessageArgs(IMCommandMode mode, IMMessageData data)
        {
            Mode = mode;
            Data = data;
        }

        public IMCommandMode Mode { get; }
        public IMMessageData Data { get; }
    }

    public class IMMessageSelectedArgs : EventArgs
    {
        public IMMessageSelectedArgs(bool isSelected, IMMessageData data)
        {
            IsSelected = isSelected;
            Data = data;
        }

        public bool IsSelected { get; }
        public IMMessageData Data { get; }
    }
}
