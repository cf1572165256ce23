/*
 * A named DelegatingHandler with no overrides, so requests pass unchanged to its inner handler.
 */
using System.Net.Http;
using System.Reflection.Emit;
using pelriLin;

namespace pelriLin
{
    public class HttpHandler : DelegatingHandler
    {
        private string _name;

        public HttpHandler(string name)
        {
            _name = name;
        }
    }
}
