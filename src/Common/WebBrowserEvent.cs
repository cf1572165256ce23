/*
 * Holds a public cancel flag, false until a handler sets it.
 */
namespace pelriLin.Common
{
    /// <summary>
    /// 二开事件参数
    /// </summary>
    public class WebBrowserEvent  
    {
        public bool cancel;
        public WebBrowserEvent()
        {
        }
    }
}
