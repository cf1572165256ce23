/*
 * Reuses the whole image message control and changes only where the local file comes from: GetPath
 * asks IMImage for the GIF path instead of the image path.
 */
using System.Threading.Tasks;
using pelriLin.Pages.IM.IMClass;

namespace pelriLin.Pages.IM.IMCommon
{
    /// <summary>
    /// GIF 消息:与图片消息相同,缓存于 GIF 目录
    /// </summary>
    public class IMGifMessage : IMImageMessage
    {
        public IMGifMessage(IMMessageData message) : base(message)
        {
        }

        protected override ValueTask<string> GetPath()
        {
            return IMImage.GetGifPath(this.IMMessage.fileUrl, this.IMMessage.fileName);
        }
    }
}
