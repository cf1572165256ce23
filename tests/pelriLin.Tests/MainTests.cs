using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using pelriLin;
using pelriLin.Common;
using pelriLin.Models;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// The password login: its request body and the remembered account it leaves behind.
    /// </summary>
    [Collection("NativeConfig")]
    public class LoginTests
    {
        const string Key = "PLACEHOLDER_KEY!";

        [Fact]
        public void LoginBody_CarriesThePhoneAndTheEncryptedPassword()
        {
            string psd = VAES.AesEncrypt("abc12345", Key, null, CipherMode.ECB, PaddingMode.PKCS7);
            var body = JObject.Parse(new
            {
                phone = "13800000001",
                psd = psd ?? "",
                mac = CommonEx.GetMacAddress(),
                type = CommonEx.GetSystemType(),
                op = "3",
                ip = CommonEx.GetIp()
            }.ToJson());

            Assert.Equal(new[] { "phone", "psd", "mac", "type", "op", "ip" }, body.Properties().Select(x => x.Name));
            Assert.Equal("3", (string)body["op"]);
            Assert.NotEqual("abc12345", (string)body["psd"]);
            Assert.Equal("abc12345", VAES.AesDecrypt((string)body["psd"], Key, null, CipherMode.ECB, PaddingMode.PKCS7));
        }

        [Fact]
        public void FailedLogin_GivesTheServerMessageAndNoUser()
        {
            var res = "{\"status\":\"1\",\"msg\":\"密码错误\",\"data\":null}".Json<ApiResult<UserModel>>();

            Assert.False(res.IsSuccess);
            Assert.Null(res.As());
            Assert.Equal("密码错误", res.msg);
        }

        [Fact]
        public void SavedAccount_LetsASwitchLogInAgainWithTheSameBody()
        {
            // what the login window keeps after a successful login
            var user = "{\"status\":\"0\",\"data\":{\"username\":\"u1\",\"token\":\"tk\"}}".Json<ApiResult<UserModel>>().As();
            user.password = VAES.AesEncrypt("abc12345", Key, null, CipherMode.ECB, PaddingMode.PKCS7);
            user.password2 = "abc12345";
            user.username2 = "13700000001";
            user.status = "0";
            user.LoginMethod = LoginMethod._00;
            NativeConfig.Add(user);
            NativeConfig.SetUser(user.username2);
            NativeConfig.Save();

            NativeConfig.Load();

            // what MainWindow.SwitchLogout reads back to log in again
            var s = NativeConfig.Get("13700000001");
            Assert.Same(s, NativeConfig.GetUser());
            Assert.Equal(user.password, VAES.AesEncrypt(s.password2, Key, null, CipherMode.ECB, PaddingMode.PKCS7));
            Assert.Equal(LoginMethod._00, s.LoginMethod);
            Assert.Equal("0", s.status);
            NativeConfig.Remove(s.username2);
            NativeConfig.Save();
        }
    }
}
