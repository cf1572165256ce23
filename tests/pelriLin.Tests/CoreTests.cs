/*
 * Prepares the process through a custom xunit test framework before any test class loads. The
 * tests then cover the client's reply envelope, its HTTP reply checks and error mapping, and its
 * remembered-accounts store. The framework's static constructor points XDG_DATA_HOME at a new temp
 * folder and registers a resolver that serves a dynamically built assembly. HttpRuleTests reach
 * private static methods of Http by reflection and unwrap TargetInvocationException, so
 * Assert.Throws sees the client's own exception type. The account tests share one static store, so
 * each clears it first and relies on tests running one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using pelriLin;
using pelriLin.Common;
using pelriLin.Models;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// Tests share static state (NativeConfig, the SQLite file, the app data folder): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestFramework("pelriLin.Tests.WpfAttributeStandIn", "pelriLin.Tests")]

namespace pelriLin.Tests
{
    /// <summary>
    /// VWindow.AppDataDir (NativeConfig, VLoggin, the transfer list) comes from VWindow.AppGuid, which reads the client's
    /// [assembly: Guid]. Mono resolves every assembly attribute for that, and the client's [assembly: ThemeInfo] lives in
    /// PresentationFramework, which Mono lacks; Mono also remembers a failed load for good, even one made before this
    /// handler is in place (Mono loads client types while it prepares IMTests' constructor, before a module initializer
    /// would run). xunit creates this test framework before it touches any test class, so the handler is there first:
    /// it hands Mono an in-memory PresentationFramework holding only that attribute type.
    /// </summary>
    public class WpfAttributeStandIn : XunitTestFramework
    {
        /// <summary>
        /// The base class does all of the framework work; this type adds only its static
        /// constructor and the lazy field.
        /// </summary>
        public WpfAttributeStandIn(IMessageSink messageSink) : base(messageSink) { }

        static WpfAttributeStandIn()
        {
            // Keep the app data folder out of the real profile: under Mono it follows XDG_DATA_HOME.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "pelriLin-tests-" + Guid.NewGuid().ToString("N")));
            // Only names starting with "PresentationFramework," are answered, and every other
            // request gets null so normal resolution goes on. Static field initializers run before
            // the static constructor body, so ThemeInfoOnly is already set although it is declared
            // below, and the Lazy builds the assembly once and returns the same instance for every
            // request.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? ThemeInfoOnly.Value : null;
        }

        static readonly Lazy<Assembly> ThemeInfoOnly = new Lazy<Assembly>(() =>
        {
            // The assembly is built for running only, is never saved, and carries the name
            // PresentationFramework with version 4.0.0.0.
            var asm = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework") { Version = new Version(4, 0, 0, 0) }, System.Reflection.Emit.AssemblyBuilderAccess.Run);
            var module = asm.DefineDynamicModule("PresentationFramework");
            // ThemeInfoAttribute's constructor takes two ResourceDictionaryLocation values, so
            // that enum is defined first under the same full name, with members 0 to 2.
            var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int));
            location.DefineLiteral("None", 0);
            location.DefineLiteral("SourceAssembly", 1);
            location.DefineLiteral("ExternalAssembly", 2);
            // The enum must be created before it can serve as the constructor's parameter type.
            var locationType = location.CreateType();
            var attr = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public | TypeAttributes.Class, typeof(Attribute));
            var ctor = attr.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { locationType, locationType });
            var il = ctor.GetILGenerator();
            // The constructor only calls Attribute's protected parameterless constructor and
            // returns, so both enum arguments are ignored.
            il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
            il.Emit(System.Reflection.Emit.OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            // The attribute type is created before the assembly is handed out, so the type can be
            // loaded from it.
            attr.CreateType();
            return asm;
        });
    }
}

namespace pelriLin.Tests
{
    /// <summary>
    /// ApiResult: the result envelope the client reads every reply through.
    /// </summary>
    public class ApiResultTests
    {
        /// <summary>
        /// A successful login reply: status "0", and data holding the user fields, a null
        /// nextCloudIp and a one-item coupon list.
        /// </summary>
        const string LoginReply = "{\"status\":\"0\",\"msg\":\"登录成功\",\"data\":{\"username\":\"u1001\",\"token\":\"tk-1\",\"nextCloudIp\":null,\"couponList\":[{\"couponName\":\"新人券\",\"couponValue\":\"5\"}]}}";

        [Fact]
        public void As_ReadsTheDataObjectIntoTheModel()
        {
            // Json parses the string into the envelope; As then reads the data object into the
            // model type.
            var res = LoginReply.Json<ApiResult<UserModel>>();

            Assert.True(res.IsSuccess);
            var user = res.As();
            Assert.Equal("u1001", user.username);
            Assert.Equal("tk-1", user.token);
            // The null nextCloudIp in the reply comes back as an empty string, not null.
            Assert.Equal("", user.nextCloudIp);
            Assert.Equal("新人券", user.couponList.Single().couponName);
        }

        [Fact]
        public void As_OfPlainResult_GivesTheTextOfData()
        {
            // On the non-generic ApiResult, As gives data as text when data is a JSON string.
            var res = "{\"status\":\"0\",\"data\":\"https://help.example/docs\"}".Json<ApiResult>();

            Assert.Equal("https://help.example/docs", res.As());
        }

        [Fact]
        public void As_OfNullData_GivesNothing()
        {
            // Any status other than "0" here makes IsSuccess false, and with data null, As returns
            // null instead of throwing.
            var unpaid = "{\"status\":\"5002\",\"msg\":\"订单未支付\",\"data\":null}".Json<ApiResult>();

            Assert.False(unpaid.IsSuccess);
            Assert.Null(unpaid.As());
        }

        [Fact]
        public void AsPath_MissingPath_GivesDefault()
        {
            var res = "{\"status\":\"0\",\"data\":{\"qqNumber\":\"12345\",\"slogan\":null}}".Json<ApiResult>();

            // Paths are read under data. A null value, a path that does not exist and an absent
            // number each give the type's default (null, null and 0) rather than throwing.
            Assert.Equal("12345", res.As<string>("qqNumber"));
            Assert.Null(res.As<string>("slogan"));
            Assert.Null(res.As<string>("nothing.here"));
            Assert.Equal(0, res.As<int>("count"));
        }

        [Fact]
        public void AsPath_WithDataPrefix_ReadsFromDataItself()
        {
            var count = "{\"status\":\"0\",\"data\":{\"applyCount\":3,\"unReadCount\":1}}".Json<ApiResult>();
            var visit = "{\"status\":\"0\",\"data\":\"v-778\"}".Json<ApiResult>();
            var unread = "{\"status\":\"0\",\"data\":4}".Json<ApiResult>();

            // A path starting with "data." starts at the data node itself, and the bare path
            // "data" reads data when it is a plain string or number.
            Assert.Equal(3, count.As<int>("data.applyCount"));
            Assert.Equal("v-778", visit.As<string>("data"));
            Assert.Equal(4, unread.As<int>("data"));
        }
    }

    /// <summary>
    /// Http's reply checks (IsDisconnect) and its error mapping (HttpRequestError), reached without WPF.
    /// </summary>
    public class HttpRuleTests
    {
        /// <summary>
        /// Check runs Http.IsDisconnect on a response built from the body and status code; when the
        /// reply is not one it rejects, it returns the body text.
        /// </summary>
        static string Check(string body, HttpStatusCode code = HttpStatusCode.OK)
        {
            var method = typeof(Http).GetMethod("IsDisconnect", BindingFlags.NonPublic | BindingFlags.Static);
            var response = new HttpResponseMessage(code) { Content = new StringContent(body) };
            try
            {
                // AsTask followed by GetResult blocks until the ValueTask completes and consumes
                // it exactly once.
                return ((ValueTask<string>)method.Invoke(null, new object[] { response })).AsTask().GetAwaiter().GetResult();
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps anything the method throws in TargetInvocationException;
                // rethrowing the inner exception lets Assert.Throws match the client's own
                // exception type.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Error runs Http.HttpRequestError, which turns a request exception into a JSON reply
        /// string.
        /// </summary>
        static string Error(Exception ex)
        {
            var method = typeof(Http).GetMethod("HttpRequestError", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                return (string)method.Invoke(null, new object[] { ex });
            }
            catch (TargetInvocationException tie)
            {
                throw tie.InnerException;
            }
        }

        [Fact]
        public void ForcedOffline_Frozen_Maintenance_Cancelled_Throw()
        {
            // Status 2 logs out only together with 401. Statuses 1 and 3003 log out even on 200,
            // 5100 throws the maintenance exception and 3004 the cancelled-account exception.
            Assert.Throws<LogoutException>(() => Check("{\"status\":\"2\",\"msg\":\"token失效\"}", HttpStatusCode.Unauthorized));
            Assert.Throws<LogoutException>(() => Check("{\"status\":\"1\",\"msg\":\"您已被迫下线\"}"));
            Assert.Throws<LogoutException>(() => Check("{\"status\":\"3003\",\"msg\":\"账号异常\"}"));
            Assert.Throws<WeihuException>(() => Check("{\"status\":\"5100\",\"msg\":\"维护中\"}"));
            Assert.Throws<AccountCancellationException>(() => Check("{\"status\":\"3004\",\"msg\":\"已注销\"}"));
        }

        [Fact]
        public void Status2_WithoutUnauthorized_IsNotALogout()
        {
            const string body = "{\"status\":\"2\",\"msg\":\"参数错误\"}";
            // With 200, the same status 2 body comes back unchanged.
            Assert.Equal(body, Check(body));
        }

        [Fact]
        public void ServerErrorBody_Throws_ExceptBadPhoneOnTheCodeAddress()
        {
            // A body shaped like a server error object, with timestamp, numeric status, error and
            // path, throws HttpServerException.
            Assert.Throws<HttpServerException>(() => Check("{\"timestamp\":\"2024-01-01T00:00:00\",\"status\":500,\"error\":\"Internal Server Error\",\"path\":\"/api/x\"}"));

            // When the error body's path equals the path of the phone-code address, it becomes a
            // failed ApiResult carrying the server's message instead of an exception.
            var path = new Uri(ApiUri.VCodePhone).AbsolutePath;
            var res = Check("{\"timestamp\":\"2024-01-01T00:00:00\",\"status\":400,\"message\":\"手机号格式不正确\",\"path\":\"" + path + "\"}").Json<ApiResult>();
            Assert.False(res.IsSuccess);
            Assert.Equal("手机号格式不正确", res.msg);
        }

        [Fact]
        public void RequestErrors_BecomeErrorReplies()
        {
            // The socket error inside the WebException decides the status: TimedOut maps to
            // NetworkError, while ConnectionRefused and a cancelled task map to ServerError.
            var timedOut = Error(new HttpRequestException("send", new WebException("x", new SocketException((int)SocketError.TimedOut)))).Json<ApiResult>();
            var refused = Error(new HttpRequestException("send", new WebException("x", new SocketException((int)SocketError.ConnectionRefused)))).Json<ApiResult>();
            var canceled = Error(new TaskCanceledException()).Json<ApiResult>();

            Assert.Equal(HttpResult.NetworkError, timedOut.status);
            Assert.Equal(HttpResult.ServerError, refused.status);
            Assert.Equal(HttpResult.ServerError, canceled.status);
            Assert.False(refused.IsSuccess);
            // Exception types outside these mappings are rethrown rather than turned into replies.
            Assert.Throws<InvalidOperationException>(() => Error(new InvalidOperationException()));
        }
    }

    /// <summary>
    /// NativeConfig: the remembered-accounts store (encrypted file under the app data folder).
    /// </summary>
    [Collection("NativeConfig")]
    public class NativeConfigTests
    {
        /// <summary>
        /// Clear removes each stored account by username2; ToList copies the accounts first, so
        /// removing does not change the sequence being looped over.
        /// </summary>
        static void Clear()
        {
            foreach (var u in NativeConfig.Enumerables().ToList())
            {
                NativeConfig.Remove(u.username2);
            }
        }

        /// <summary>
        /// Accounts are keyed by username2, the phone number here, and the other fields are built
        /// from it so reloaded values can be checked.
        /// </summary>
        static UserModel User(string phone) => new UserModel { username = "u" + phone, username2 = phone, password2 = "pw" + phone };

        [Fact]
        public void Add_KeepsThreeAccounts_DroppingTheOldest_AndUpdatesInPlace()
        {
            Clear();
            NativeConfig.Add(User("13800000001"));
            NativeConfig.Add(User("13800000002"));
            NativeConfig.Add(User("13800000003"));
            // Adding an existing username2 replaces that entry in place: the count stays 3 and the
            // entry stays second rather than moving to the end.
            NativeConfig.Add(new UserModel { username = "changed", username2 = "13800000002" });

            Assert.Equal(3, NativeConfig.Enumerables().Count());
            Assert.Equal("changed", NativeConfig.Get("13800000002").username);

            // A fourth distinct account drops the earliest one, leaving 2, 3 and 4 in insertion
            // order, and GetLast returns the newest.
            NativeConfig.Add(User("13800000004"));

            Assert.Equal(new[] { "13800000002", "13800000003", "13800000004" }, NativeConfig.Enumerables().Select(x => x.username2));
            Assert.Null(NativeConfig.Get("13800000001"));
            Assert.Equal("13800000004", NativeConfig.GetLast().username2);
        }

        [Fact]
        public void Save_ThenLoad_ReadsTheAccountsBackFromDisk()
        {
            Clear();
            NativeConfig.Add(User("13900000001"));
            NativeConfig.Add(User("13900000002"));
            // SetUser marks the chosen account, and Save then writes the file under AppDataDir.
            NativeConfig.SetUser("13900000002");
            NativeConfig.Save();

            var file = Path.Combine(VWindow.AppDataDir, "NativeConfig.json");
            // Account numbers must not appear as plain text in the saved file.
            Assert.DoesNotContain("13900000001", File.ReadAllText(file));

            // The account added after Save is lost because Load replaces the list with the file's
            // contents; the selected account comes back with its password.
            NativeConfig.Add(User("13900000009"));
            NativeConfig.Load();

            Assert.Equal(new[] { "13900000001", "13900000002" }, NativeConfig.Enumerables().Select(x => x.username2));
            Assert.Equal("pw13900000002", NativeConfig.GetUser().password2);
            Assert.True(NativeConfig.IsCount());
        }

        [Fact]
        public void Remove_ByAccount_RemovesItAndSaysSo()
        {
            Clear();
            var user = User("13700000001");
            NativeConfig.Add(user);

            Assert.True(NativeConfig.Remove(user));
            // Remove returns true when it removed the account, and IsCount is false once no
            // accounts remain.
            Assert.False(NativeConfig.IsCount());
        }

        [Fact]
        public void Agreement_IsTrueOnlyAfterSavingTrue()
        {
            // The agreement flag is saved as a string: "false" reads back false and "true" reads
            // back true.
            NativeConfig.SaveAgreement("false");
            Assert.False(NativeConfig.LoadAgreement());
            NativeConfig.SaveAgreement("true");
            Assert.True(NativeConfig.LoadAgreement());
        }
    }
}
