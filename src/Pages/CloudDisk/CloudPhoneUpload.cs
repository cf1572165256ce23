/*
 * Reuses the phone selector but sends "download" messages with a matching success text.
 */
namespace pelriLin.Pages.CloudDisk
{
    /// <summary>
    /// 选择云手机，通知其从云盘下载文件
    /// </summary>
    public class CloudPhoneUpload : CloudPhoneSelector
    {
        public CloudPhoneUpload() : base("download", "已通知云手机从云盘下载文件")
        {
        }
    }
}
