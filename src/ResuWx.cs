/*
 * Plain property bag of identity, token, profile and session strings, with no logic of its own.
 */
namespace pelriLin
{
    public class ResuWx
    {
        public string uid { get; set; }
        public string openId { get; set; }
        public string accessToken { get; set; }
        public string unionid { get; set; }
        public string name { get; set; }
        public string gender { get; set; }
        public string iconurl { get; set; }
        public string client { get; set; }
        public string sessionId { get; set; }
        /// <summary>
        /// The only initialized property, so it reads as an empty string rather than null until
        /// assigned.
        /// </summary>
        public string authorizationType { get; set; } = "";
    }
}
