using pelriLin;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// Cloud phones: the authorization record's type, which AuthMain reads to open the details page.
    /// </summary>
    public class PhoneOrderTests
    {
        [Fact]
        public void AuthRecordType_FollowsItsAuthCode()
        {
            // AuthMain.PageAuth_ToReportEvent: AuthTypeStr.Contains("授权码") ? 0 (code) : 1 (account).
            var byCode = "{\"id\":5,\"authCode\":\"AB12CD\",\"subUser\":null}".Json<AuthRecord>();
            var byAccount = "{\"id\":6,\"authCode\":null,\"subUser\":\"13800000000\"}".Json<AuthRecord>();
            Assert.Contains("授权码", byCode.AuthTypeStr);
            Assert.DoesNotContain("授权码", byAccount.AuthTypeStr);
        }
    }
}
