/*
 * Carries a token string together with an id string, both freely settable.
 */
namespace pelriLin.Models
{
    public class LoginToken
    {
        public string token { get; set; }

        public string id { get; set; }
    }
}
