/*
 * Holds one friend name as a settable property and nothing else.
 */
namespace pelriLin.Pages.IM
{
    internal class IMUserMessage
    {
        public string friendName { get; set; }
    }
}
