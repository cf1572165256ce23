using System.Net.Http;
using pelriLin;
using pelriLin.Models;
using Xunit;

namespace pelriLin.Tests
{
    public class AuthorizationHeaderTests
    {
        /// <summary>
        /// Before login (forgotten password) the request headers go onto an HttpClient as Http adds them, and the main
        /// window still reads "" as "not logged in"; after login the token is sent.
        /// </summary>
        [Fact]
        public void AuthorizationHeaderBeforeAndAfterLogin()
        {
            var user = VContext.User;
            try
            {
                VContext.User = new UserModel();
                using (var client = new HttpClient())
                {
                    foreach (var item in VContext.AuthorizationHeader)
                        client.DefaultRequestHeaders.Add(item.Key, item.Value);
                    Assert.False(client.DefaultRequestHeaders.Contains("Authorization"));
                }
                Assert.Equal("", VContext.AuthorizationHeader["Authorization"]);

                VContext.User = new UserModel { token = "t1" };
                Assert.Equal("t1", VContext.AuthorizationHeader["Authorization"]);
            }
            finally
            {
                VContext.User = user;
            }
        }
    }
}
