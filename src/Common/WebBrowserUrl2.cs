/*
 * Immutable pair of a URL and a frame name, set only by the constructor.
 */
namespace pelriLin.Common
{
    public class WebBrowserUrl2
    {
        public WebBrowserUrl2(string url, string frame)
        {
            Url = url;
            Frame = frame;
        }
        public string Url { get; }
        public string Frame { get; }
    }
}
