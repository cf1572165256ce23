/*
 * Wraps outgoing HTTP calls for the client. Each request method builds a fresh HttpClient through
 * Instance, adds the caller's headers, sends a JSON, form, multipart, stream or range request, and
 * disposes the client afterwards. Instance picks the inner handler from the URL, attaches a
 * bundled client certificate for HTTPS hosts, and stamps version, client and device headers on
 * every client it creates. Most text responses pass through IsDisconnect, which turns server error
 * shapes and account-state codes into exceptions; the catch blocks then hand failures to
 * HttpRequestError, which maps network, server and timeout failures to an error JSON string and
 * rethrows anything else. The download helpers return raw streams, bytes or files instead, and
 * mostly log failures and return null or false, while the generic overloads deserialize the string
 * result with JsonExtends.ToEntity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using pelriLin.Common;
using pelriLin.Controls;
using pelriLin.tools;

namespace pelriLin
{
    /// <summary>
    /// A class of static helpers that keeps no fields; the only shared state it writes is the
    /// process-wide ServicePointManager.SecurityProtocol, which the HTTPS handler builders set.
    /// </summary>
    public class Http
    {
        /// <summary>
        /// Reads the whole response body as a string and either returns it or throws, so callers
        /// only ever receive bodies that passed these checks. A non-JSON body goes straight
        /// through. A JSON body is checked first as an error object carrying a timestamp, then as
        /// an ApiResult whose status and message decide the account-state exceptions.
        /// </summary>
        static async ValueTask<string> IsDisconnect(HttpResponseMessage response)
        {

            string str= await response.Content.ReadAsStringAsync();

            // Only bodies that JsonExtends.IsValidJson accepts are inspected; any other text is
            // printed and returned unchanged.
            if (JsonExtends.IsValidJson(str))
            {
                HttpError json = JsonExtends.Json<HttpError>(str);
                // A non-null timestamp marks the server's error shape. Every such body throws,
                // except for the single case below.
                if (json != null&&json.timestamp!=null)
                {
                    // The phone-format error message becomes an ordinary error result, through
                    // HttpResult.SetMsg, only when the error's path is listed in
                    // ApiUri.VCodePhone. The caller then gets a result string instead of an
                    // exception.
                    if (str.Contains("手机号格式不正确") && ApiUri.VCodePhone.Contains(json.path))
                    {
                        return JsonExtends.ToJson(HttpResult.SetMsg(HttpResult.Error, "手机号格式不正确"));
                    }
                    else {
                        // In the request methods that route failures to HttpRequestError, this
                        // exception becomes a ServerError result string; PostFile and PostForm
                        // swallow it instead.
                        throw new HttpServerException(str);
                    }

                    
                }
                    
                // Bodies without a timestamp are parsed a second time as ApiResult, and their
                // status and msg fields drive the checks below.
                ApiResult apiResult = JsonExtends.Json<ApiResult>(str);
                // A 401 HTTP status together with status "2" or "401", or a message containing the
                // forced-offline text, throws LogoutException. HttpRequestError does not map that
                // exception, so it is rethrown to whoever called the request method.
                if((response.StatusCode==HttpStatusCode.Unauthorized&&(apiResult.status=="2"|| apiResult.status == "401"))|| (apiResult.msg != null && apiResult.msg.Contains("被迫下线")))
                {
                    throw new LogoutException(apiResult.msg);
                }
                // Status "3003", or a message containing the frozen-account text, throws the same
                // LogoutException, so callers cannot tell the two cases apart by exception type.
                if (apiResult.status == "3003" || (apiResult.msg != null && apiResult.msg.Contains("已被冻结")))
                {
                    throw new LogoutException(apiResult.msg);
                }
                // Status "5100" throws WeihuException and status "3004" throws
                // AccountCancellationException. HttpRequestError maps neither, so both reach the
                // caller of the request method.
                if (apiResult.status == "5100")
                {
                    throw new WeihuException(apiResult.msg);
                }
                if (apiResult.status == "3004")
                {
                    throw new AccountCancellationException(apiResult.msg);
                }
            }
            // Every body that reaches this point is echoed to the console before it is returned.
            Console.WriteLine(str);
            return str;
           
        }

        /// <summary>
        /// Builds the handler for HTTPS hosts other than the file server. It loads the certificate
        /// file named by VConst.Certification from the application's resources under
        /// /Resource/Certificates and adds it as a client certificate. Setting
        /// ServicePointManager.SecurityProtocol to TLS 1.2 changes the protocol for the whole
        /// process, not just this handler, and UseProxy false makes these requests bypass the
        /// system proxy.
        /// </summary>
        private static HttpClientHandler HttpsClientHandler()
        {
            var handle = new WebRequestHandler();
            // Manual makes the handler present the certificates added to ClientCertificates below.
            handle.ClientCertificateOptions = ClientCertificateOption.Manual;
            X509Certificate2 certificats = new X509Certificate2(new X509Certificate(CommonEx.AsBytes(Application.GetResourceStream(CommonEx.GetResource($"/Resource/Certificates/{VConst.Certification}")).Stream)));
            handle.ClientCertificates.Add(certificats);
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            handle.UseProxy = false;
            return handle;
        }

        /// <summary>
        /// Same as HttpsClientHandler, except that it loads the certificate named by
        /// VConst.FileServerCertification; Instance uses it for URLs that name the file server
        /// host.
        /// </summary>
        private static HttpClientHandler FileHttpsClientHandler()
        {
            var handle = new WebRequestHandler();
            handle.ClientCertificateOptions = ClientCertificateOption.Manual;
            X509Certificate2 certificats = new X509Certificate2(new X509Certificate(CommonEx.AsBytes(Application.GetResourceStream(CommonEx.GetResource($"/Resource/Certificates/{VConst.FileServerCertification}")).Stream)));
            handle.ClientCertificates.Add(certificats);
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            handle.UseProxy = false;
            return handle;
        }
        /// <summary>
        /// Returns a new client on each call; every caller owns it and disposes it in a using
        /// block. An https URL that names the file server host gets the file-server certificate
        /// handler when one is configured, and a plain handler otherwise. Any other https URL gets
        /// the main certificate handler, and all remaining URLs get a plain handler. Any
        /// DelegatingHandler passed in, such as a ProgressMessageHandler, is chained in front of
        /// the chosen inner handler by HttpClientFactory.Create.
        /// </summary>
        public static HttpClient Instance(string name, params DelegatingHandler[] handler)
        {
            HttpClient client;
            // This is a plain substring test on the whole URL, so "https" appearing anywhere in
            // it, including the query string, selects this branch.
            if (name.Contains("https"))
            {

                if (name.Contains(ApiUri.FileServer.Replace("https://", "").Replace("http://", "").Replace(":9090","").Trim('/')))
                {
                    if (!string.IsNullOrWhiteSpace(VConst.FileServerCertification))
                    {
                        client = HttpClientFactory.Create(FileHttpsClientHandler(), handler);
                    }
                    else
                    {
                        // With no file-server certificate configured, the file server is reached
                        // through a default HttpClientHandler, which leaves the proxy and TLS
                        // settings untouched.
                        client = HttpClientFactory.Create(new HttpClientHandler(), handler);
                    }
                }
                else
                {
                    client = HttpClientFactory.Create(HttpsClientHandler(), handler);
                }

            }
            else client = HttpClientFactory.Create(new HttpClientHandler(), handler);
            // These four headers are default headers, so they go out on every request made with
            // this client. Each method then appends the caller's headers after them.
            client.DefaultRequestHeaders.Add("versionName", Application.ResourceAssembly.GetName().Version.ToString());
            client.DefaultRequestHeaders.Add("versionCode", "0");
            client.DefaultRequestHeaders.Add("client", "3");
            client.DefaultRequestHeaders.Add("devicesId", VContext.CpuNum);
            return client;
        }
        /// <summary>
        /// Synchronous POST of a string body that returns the checked response body, or the error
        /// JSON from HttpRequestError. It blocks on both the send and IsDisconnect through .Result.
        /// </summary>
        public static string Post(string url, string postData = null, string contentType = "application/json", int timeOut = 3000, Dictionary<string, string> headers = null)
        {
            try
            {
                // StringContent rejects a null string, so a null body is sent as an empty one.
                postData = postData ?? "";
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (HttpContent httpContent = new StringContent(postData, Encoding.UTF8))
                    {
                        // Setting ContentType replaces StringContent's default "text/plain;
                        // charset=utf-8", so no charset parameter is sent unless contentType
                        // contains one. A null contentType keeps the default header.
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                        return IsDisconnect(client.PostAsync(url, httpContent).Result).Result;

                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Uploads each FileKeyValues entry as a file part: the part is named by the key, its
        /// content is read from the path in the value, and its file name is taken from that path.
        /// Every exception is caught here, including the account-state exceptions from
        /// IsDisconnect; only the URL is printed and null is returned.
        /// </summary>
        public static string PostFile(string url, Dictionary<string, string> FileKeyValues, Dictionary<string, string> headers = null)
        {
            string result=null;

            try
            {
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var multipartFormDataContent = new MultipartFormDataContent())
                    {
                        foreach (var kv in FileKeyValues)
                        {
                            var fileName = Path.GetFileName(kv.Value);
                            multipartFormDataContent.Add(new StreamContent(System.IO.File.OpenRead(kv.Value)), kv.Key, fileName);
                        }
                        // .Result blocks the calling thread until the response has been received
                        // and its body checked.
                        result = IsDisconnect(client.PostAsync(url, multipartFormDataContent).Result).Result;
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("PostFile请求异常：" + url);
            }
           
            
            return result;
        }

        /// <summary>
        /// Sends each KeyValues entry as a text part whose value comes from ToString, and returns
        /// the checked body. Any failure, including a null value or an exception thrown by
        /// IsDisconnect, is logged through VLoggin and returns null rather than an error JSON.
        /// </summary>
        public static async ValueTask<string> PostForm(string url, IDictionary<string, object> KeyValues, Dictionary<string, string> headers = null)
        {
            string Result = null;
            try
            {
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var multipartFormDataContent = new MultipartFormDataContent())
                    {
                        foreach (var keys in KeyValues.Keys)
                        {
                            multipartFormDataContent.Add(new StringContent(KeyValues[keys].ToString()), keys);
                        }
                        return Result = await IsDisconnect(await client.PostAsync(url, multipartFormDataContent));
                    }
                }
            }
            catch(Exception ex)
            {
                VLoggin.Log(ex);
            }
            return Result;
        }

        /// <summary>
        /// Posts a single file as multipart form data. The part name defaults to the file name
        /// without its extension, while the sent file name keeps the extension: for "photo.png"
        /// with no name given, the part is "photo" and the file name is "photo.png".
        /// </summary>
        public static async ValueTask<string> File(string url, string file, string name = null, Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        httpContent.Add(new StreamContent(System.IO.File.OpenRead(file)), name ?? Path.GetFileNameWithoutExtension(file), Path.GetFileName(file));
                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Only the part names and file names come from FileKeyValues. Every part's content is a
        /// new MemoryStream over the same uploadState.bytes, so each entry sends identical bytes
        /// under its own key and file name.
        /// </summary>
        public static async ValueTask<string> PostFileBar(string url, Dictionary<string, string> FileKeyValues, UploadItem uploadState, Dictionary<string, string> headers = null)
        {
            try
            {

                var progressHandler = new ProgressMessageHandler();
                using (var client = Instance(url, progressHandler))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        foreach (var kv in FileKeyValues)
                        {
                            var fileName = Path.GetFileName(kv.Value);
                            httpContent.Add(new StreamContent(new MemoryStream(uploadState.bytes)), kv.Key, fileName);
                        }

                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Uploads files from disk and writes the progress and speed into
        /// uploadState.uploadProgress as "percent_speed", from inside the send-progress event.
        /// </summary>
        public static async ValueTask<string> PostFileBar(string url, Dictionary<string, string> FileKeyValues, UpRecordInfo uploadState, Dictionary<string, string> headers = null)
        {
            // time1 and jinDu hold the time and the percentage of the last recorded point, and
            // sum1 holds the total upload size. The event handler updates all three between
            // callbacks.
            DateTime time1 = DateTime.Now;
            long jinDu = 0;
            long sum1 = 0;
            try
            {
                
                var progressHandler = new ProgressMessageHandler();
                var process = System.Diagnostics.Process.GetCurrentProcess();
                progressHandler.HttpSendProgress += (_, e) =>
                {
                    // Events without a known total size are ignored, because the speed calculation
                    // needs the total.
                    if (!e.TotalBytes.HasValue) return;
                    else
                    {
                        sum1 = e.TotalBytes.Value;
                        // The first event with a total only records a baseline. While the
                        // percentage is still 0, every event records the baseline again, so speeds
                        // are reported only after the first nonzero percentage.
                        if (jinDu == 0)
                        {
                            time1 = DateTime.Now;
                            jinDu = e.ProgressPercentage;
                        }
                        else
                        {
                            var speed = "";
                            var time2 = DateTime.Now - time1;
                            // An event with zero elapsed time, or with no change in percentage, is
                            // skipped and leaves the baseline untouched, so the next speed is
                            // measured over the longer span.
                            if (time2.TotalSeconds != 0)
                            {
                                if (e.ProgressPercentage - jinDu == 0)
                                {
                                    return;
                                }
                                // Bytes sent since the baseline are the total times the percentage
                                // gain over 100, worked out in long arithmetic before the division
                                // by seconds. For example, a 10,485,760-byte upload going from 10
                                // to 20 percent in 2 seconds gives 10485760*10/1024/100 = 1024,
                                // and 1024/2 = 512.00KB/s.
                                double AvgRate = (sum1 * (e.ProgressPercentage - jinDu) / 1024 / 100) / time2.TotalSeconds;//求出速度值
                                speed = AvgRate.ToString("0.00") + "KB/s";
                                // A value above 1024 is scaled once to M/s, and if it is still
                                // above 1024 it is scaled again to G/s.
                                if (AvgRate > 1024)
                                {
                                    AvgRate = AvgRate / 1024;
                                    speed = AvgRate.ToString("0.00") + "M/s";
                                }
                                if (AvgRate > 1024)
                                {
                                    AvgRate = AvgRate / 1024;
                                    speed = AvgRate.ToString("0.00") + "G/s";
                                }
                                // The current point becomes the new baseline, and the stored
                                // string reads, for example, "20_512.00KB/s".
                                time1 = DateTime.Now;
                                jinDu = e.ProgressPercentage;
                                uploadState.uploadProgress = e.ProgressPercentage.ToString()+ "_" + speed;
                               
                            }
                            
                        }
                    }
                    Console.WriteLine(e.ProgressPercentage.ToString());
                };
                using (var client = Instance(url, progressHandler))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    // TimeSpan(0, 4, 0) is four minutes. HttpClient.Timeout limits the whole
                    // request, including the upload itself.
                    client.Timeout = new TimeSpan(0, 4, 0);
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        
                        foreach (var kv in FileKeyValues)
                        {
                            var fileName = Path.GetFileName(kv.Value);
                            httpContent.Add(new StreamContent(System.IO.File.OpenRead(kv.Value)), kv.Key, fileName);
                        }

                        
                        
                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Passes every send-progress event to sendProgressAction unchanged. Only entries whose key
        /// is exactly "file" are uploaded; all other entries are ignored, and no text fields are
        /// sent.
        /// </summary>
        public static async ValueTask<string> PostFileBar(string url, Dictionary<string, string> FileKeyValues, Action<Object, HttpProgressEventArgs> sendProgressAction, Dictionary<string, string> headers = null)
        {
            try
            {

                var progressHandler = new ProgressMessageHandler();
                var process = System.Diagnostics.Process.GetCurrentProcess();
                progressHandler.HttpSendProgress += (s, e) =>
                {
                    sendProgressAction.Invoke(s,e );
                };
                using (var client = Instance(url, progressHandler))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    // The four-minute whole-request timeout matches the UpRecordInfo overload.
                    client.Timeout = new TimeSpan(0, 4, 0);
                    using (var httpContent = new MultipartFormDataContent())
                    {

                        foreach (var kv in FileKeyValues)
                        {
                            if (kv.Key == "file")
                            {
                                var fileName = Path.GetFileName(kv.Value);
                                httpContent.Add(new StreamContent(System.IO.File.OpenRead(kv.Value)), kv.Key, fileName);
                            }
                            
                        }

                        return await IsDisconnect(await client.PostAsync(url, httpContent));

                        
                       
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }


        /// <summary>
        /// Plain multi-file upload without progress reporting. TimeSpan(0, 200, 0) sets a
        /// whole-request timeout of 200 minutes.
        /// </summary>
        public static async ValueTask<string> PostFileBar1(string url, Dictionary<string, string> FileKeyValues, Dictionary<string, string> headers = null)
        {
            var time1 = DateTime.Now;
            try
            {
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    client.Timeout = new TimeSpan(0, 200, 0);
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        foreach (var kv in FileKeyValues)
                        {
                            var fileName = Path.GetFileName(kv.Value);
                            httpContent.Add(new StreamContent(System.IO.File.OpenRead(kv.Value)), kv.Key, fileName);
                        }

                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }


        /// <summary>
        /// Builds the multipart body from an ordered list. Entries of type "string" become text
        /// parts, and entries of type "file" become file parts read from the path in value; any
        /// other type is skipped. Parts keep the order of the list.
        /// </summary>
        public static async ValueTask<string> UploadImg(string url, List<(string type, (string key, string value))> list, Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                        // The Accept-Encoding, Accept-Language and keep-alive headers are added
                        // only inside this block. With null headers, the request carries only the
                        // defaults set by Instance.
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
                        client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("zh-CN"));
                        client.DefaultRequestHeaders.Connection.Add("keep-alive");
                    }
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        foreach (var t in list)
                        {
                            if (t.type == "string")
                            {
                                httpContent.Add(new StringContent(t.Item2.value), t.Item2.key);
                            }
                            if (t.type == "file")
                            {
                                httpContent.Add(new StreamContent(System.IO.File.OpenRead(t.Item2.value)), t.Item2.key, Path.GetFileName(t.Item2.value));
                            }

                        }
                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Turns a caught exception into an error JSON string or rethrows it. A SocketException
        /// found through GetException with one of the listed codes gives NetworkError. Failing
        /// that, HttpRequestException, HttpServerException and TaskCanceledException (which
        /// HttpClient raises on timeout) give ServerError. Anything else, such as LogoutException
        /// from IsDisconnect or a missing file, is rethrown to the caller of the request method.
        /// </summary>
        private static string HttpRequestError(Exception ex)
        {
            var socketEx = ex.GetException<SocketException>();
            if (socketEx != null)
            {
                if (socketEx.SocketErrorCode == SocketError.NetworkDown ||
                     socketEx.SocketErrorCode == SocketError.TimedOut ||
                     socketEx.SocketErrorCode == SocketError.ConnectionReset ||
                     socketEx.SocketErrorCode == SocketError.AccessDenied ||
                     socketEx.SocketErrorCode == SocketError.NetworkUnreachable ||
                     socketEx.SocketErrorCode == SocketError.NetworkDown)
                {
                    return JsonExtends.ToJson(HttpResult.SetError(HttpResult.NetworkError, ex.ToString()));
                }
            }
            if (ex is HttpRequestException)
            {
                return JsonExtends.ToJson(HttpResult.SetError(HttpResult.ServerError, ex.ToString()));
            }
            else if (ex is HttpServerException)
            {
                return JsonExtends.ToJson(HttpResult.SetError(HttpResult.ServerError, ex.ToString()));
            }
            else if (ex is TaskCanceledException)
            {
                return JsonExtends.ToJson(HttpResult.SetError(HttpResult.ServerError, ex.ToString()));
            }
            throw ex;
        }
        /// <summary>
        /// Sends fileStream as the raw PUT body. A given timeout replaces the client's default one.
        /// Disposing the StreamContent at the end also disposes fileStream, so the caller cannot
        /// reuse the stream afterwards.
        /// </summary>
        public static async ValueTask<string> PutFile(string url, string filename, Stream fileStream, Dictionary<string, string> headers = null, TimeSpan? timeout = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (timeout.HasValue) client.Timeout = timeout.Value;
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var httpContent = new StreamContent(fileStream))
                    {
                        return await IsDisconnect(await client.PutAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Same as PutFile but with POST; the passed stream is likewise disposed together with the
        /// content.
        /// </summary>
        public static async ValueTask<string> PostStream(string url, Stream fileStream, Dictionary<string, string> headers = null, TimeSpan? timeout = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (timeout.HasValue) client.Timeout = timeout.Value;
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (var httpContent = new StreamContent(fileStream))
                    {
                        return await IsDisconnect( await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Sends each dic entry as a text part through ToString, then the stream as a part named
        /// "file" with the given file name. As in UploadImg, the extra encoding, language and
        /// keep-alive headers are added only when headers is non-null.
        /// </summary>
        public static async ValueTask<string> PostFile(string url, Dictionary<string, object> dic, string filename, Stream fileStream, Dictionary<string, string> headers = null, TimeSpan? timeout = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (timeout.HasValue) client.Timeout = timeout.Value;
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
                        client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("zh-CN"));
                        client.DefaultRequestHeaders.Connection.Add("keep-alive");
                    }
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        if (dic != null && dic.Count > 0)
                        {
                            foreach (var item in dic.Keys)
                            {
                                httpContent.Add(new StringContent(dic[item].ToString()), item);
                            }
                        }
                        // The file part always comes last, after all the text fields, and
                        // disposing the multipart content also disposes fileStream.
                        httpContent.Add(new StreamContent(fileStream), "file", filename);
                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Works like the stream overload of PostFile, but opens filename itself and sends it under
        /// the part name "upfile". The file stays open until the response body has been read and
        /// checked.
        /// </summary>
        public static async ValueTask<string> PostImgFile(string url, Dictionary<string, object> dic, string filename, Dictionary<string, string> headers = null, TimeSpan? timeout = null)
        {
            try
            {
                using (var client = Instance(url))
                {

                    if (timeout.HasValue) client.Timeout = timeout.Value;
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
                        client.DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue("zh-CN"));
                        client.DefaultRequestHeaders.Connection.Add("keep-alive");
                    }
                    using (var httpContent = new MultipartFormDataContent())
                    {
                        if (dic != null && dic.Count > 0)
                        {
                            foreach (var item in dic.Keys)
                            {
                                httpContent.Add(new StringContent(dic[item].ToString()), item);
                            }
                        }
                        using (FileStream fs = System.IO.File.OpenRead(filename))
                        {
                            httpContent.Add(new StreamContent(fs), "upfile", Path.GetFileName(filename));
                            return await IsDisconnect(await client.PostAsync(url, httpContent));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Asynchronous counterpart of Post with the same body and content-type rules. This
        /// StringContent gets no explicit encoding, which means UTF-8 by default.
        /// </summary>
        public static async Task<string> PostAsync(string url, string postData = null, string contentType = "application/json", int timeOut = 10000, Dictionary<string, string> headers = null)
        {
            try
            {
                postData = postData ?? "";
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (HttpContent httpContent = new StringContent(postData))
                    {
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                        return await IsDisconnect(await client.PostAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Blocks on PutAsync, which already does its own error mapping. This catch passes only an
        /// HttpRequestException to HttpRequestError; any other exception propagates.
        /// </summary>
        public static string Put(string url, string postData = null, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                return PutAsync(url, postData, contentType, headers).Result;
            }
            catch (HttpRequestException ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// The content type is set in two places: as a default request header literally named
        /// "ContentType", and as the Content-Type of the UTF-8 body. Null postData is sent as an
        /// empty body.
        /// </summary>
        public static async Task<string> PutAsync(string url, string postData = null, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    postData = postData ?? "";
                    using (HttpContent httpContent = new StringContent(postData, Encoding.UTF8))
                    {
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

                        return await IsDisconnect(await client.PutAsync(url, httpContent));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Synchronous GET that returns the checked body. A GET carries no content here, so
        /// contentType is sent only as a request header literally named "ContentType".
        /// </summary>
        public static string Get(string url, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    return IsDisconnect(client.GetAsync(url).Result).Result;
                }
            }
            catch (Exception ex)
            {

                return HttpRequestError(ex);
            }
        }
        /// <summary>
        /// Asynchronous counterpart of Get, with the same header handling and error mapping.
        /// </summary>
        public static async Task<string> GetAsync(string url, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    return await IsDisconnect(await client.GetAsync(url));
                }
            }
            catch (Exception ex)
            {

                return HttpRequestError(ex);
            }
        }

        /// <summary>
        /// Typed wrappers. Each one runs the matching string method and deserializes its result
        /// with JsonExtends.ToEntity, so an error JSON from HttpRequestError or IsDisconnect is
        /// deserialized into T as well.
        /// </summary>
        public static T Post<T>(string url, string postData = null, string contentType = "application/json", int timeOut = 30, Dictionary<string, string> headers = null)
        => JsonExtends.ToEntity<T>(Post(url, postData, contentType, timeOut, headers));
        /// <summary>
        /// entity is serialized with the ToJson extension, and the resulting text is posted exactly
        /// like a string body.
        /// </summary>
        public static T Post<T>(string url, Object entity, string contentType = "application/json", int timeOut = 30, Dictionary<string, string> headers = null)
        => JsonExtends.ToEntity<T>(Post(url, entity.ToJson(), contentType, timeOut, headers));
        public static async Task<T> PostAsync<T>(string url, string postData = null, string contentType = "application/json", int timeOut = 10000, Dictionary<string, string> headers = null)
            => JsonExtends.ToEntity<T>(await PostAsync(url, postData, contentType, timeOut, headers));
        public static T Get<T>(string url, string contentType = "application/json", Dictionary<string, string> headers = null)
            => JsonExtends.ToEntity<T>(Get(url, contentType, headers));
        public static async Task<T> GetAsync<T>(string url, string contentType = "application/json", Dictionary<string, string> headers = null)
            => JsonExtends.ToEntity<T>(await GetAsync(url, contentType, headers));

        /// <summary>
        /// Blocks on DeleteAsync; as in Put, only an HttpRequestException is passed to
        /// HttpRequestError here.
        /// </summary>
        public static string Delete(string url, string postData = null, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                return DeleteAsync(url, postData, contentType, headers).Result;
            }
            catch (HttpRequestException ex)
            {
                return HttpRequestError(ex);
            }
        }

        //自定义用什么方式请求
        public static string CustomMethod(string url, string method, Dictionary<string, string> headDict)
        {
            // Sends a request with any HTTP method through HttpWebRequest without going through
            // Instance, so none of the version, client or device headers and no client certificate
            // are added. It uses a 5-second timeout, reads the whole body as UTF-8 and catches
            // nothing. A WebException from GetResponse, for example on an error status, reaches
            // the caller, and so does a NullReferenceException when headDict is null.
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

            request.Timeout = 5000;//设置超时
            request.Method = method;//请求方式

            foreach (var item in headDict)
            {
                request.Headers.Add(item.Key, item.Value);
            }

            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
            {
                string restlut = reader.ReadToEnd();
                return restlut;
            }
        }
        /// <summary>
        /// Downloads url to downLoadPath as a GET with a 5-second timeout, adding the caller's
        /// headers plus versionName and versionCode. It returns true once the copy completes, and
        /// false on any exception, which is swallowed.
        /// </summary>
        public static bool CustomHttpDownLoad(string url, Dictionary<string, string> headDict, string downLoadPath)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                request.Timeout = 5000;//设置超时
                request.Method = "GET";//请求方式

                foreach (var item in headDict)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
                request.Headers.Add("versionName", Application.ResourceAssembly.GetName().Version.ToString().ToLower());
                request.Headers.Add("versionCode", "0");
                int l;
                byte[] buff = new byte[1024];
                // FileMode.Create truncates an existing file, and the file is opened before the
                // response is requested, so it exists even when the request fails.
                using (FileStream fs = new FileStream(downLoadPath, FileMode.Create))
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                using (Stream bs = response.GetResponseStream())
                {
                    // Copies the body in 1 KB chunks until Read returns 0 at the end of the
                    // stream.
                    l = bs.Read(buff, 0, buff.Length);
                    while (l > 0)
                    {
                        fs.Write(buff, 0, l);
                        l = bs.Read(buff, 0, buff.Length);
                    }
                    fs.Close();
                    bs.Close();
                }
                return true;
            }
            catch (Exception ex)
            {

            }
            return false;
        }
        /// <summary>
        /// HttpClient.DeleteAsync takes no body, so a DELETE HttpRequestMessage carries the UTF-8
        /// content and is sent with SendAsync. TimeSpan(0, 0, 5) gives this request a 5-second
        /// timeout.
        /// </summary>
        public static async Task<string> DeleteAsync(string url, string postData = null, string contentType = "application/json", Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    client.Timeout = new TimeSpan(0, 0, 5);
                    postData = postData ?? "";
                    using (HttpRequestMessage rmsg = new HttpRequestMessage(HttpMethod.Delete, url))
                    using (HttpContent httpContent = new StringContent(postData, Encoding.UTF8))
                    {
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);


                        rmsg.Content = httpContent;
                        return await IsDisconnect(await client.SendAsync(rmsg));
                    }
                }
            }
            catch (Exception ex)
            {
                return HttpRequestError(ex);
            }
        }
        public static T Delete<T>(string url, string postData = null, string contentType = "application/json", Dictionary<string, string> headers = null)
        => JsonExtends.ToEntity<T>(Delete(url, postData, contentType, headers));

        /// <summary>
        /// Returns the response body as a stream, with no IsDisconnect and no status check, so the
        /// body of an error response is returned like any other. Failures are logged and give null.
        /// </summary>
        public static async ValueTask<Stream> DownloadStream(string url, string contentType = null, Dictionary<string, string> headers = null, TimeSpan? timeOut = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (timeOut.HasValue) client.Timeout = timeOut.Value;
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    var response = await client.GetAsync(url);
                    return await response.Content.ReadAsStreamAsync();
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return null;
            }
        }

        /// <summary>
        /// Downloads to filename through HttpWebRequest rather than Instance. Caller headers are
        /// set through the indexer, which replaces any existing value, and then versionName and
        /// versionCode are added. For https URLs, the main client certificate is attached. Unlike
        /// the other download helpers, failures here are logged and then rethrown.
        /// </summary>
        public static async Task DownloadFile(string url, string filename, Dictionary<string, string> headers = null)
        {
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                if (headers != null)
                {
                    foreach (var item in headers.Keys)
                    {
                        request.Headers[item] = headers[item];
                    }
                }
                request.Headers.Add("versionName", Application.ResourceAssembly.GetName().Version.ToString().ToLower());
                request.Headers.Add("versionCode", "0");
                if (url.Contains("https://"))
                {
                    X509Certificate2 certificats = new X509Certificate2(new X509Certificate(CommonEx.AsBytes(Application.GetResourceStream(CommonEx.GetResource($"/Resource/Certificates/{VConst.Certification}")).Stream)));
                    request.ClientCertificates.Add(certificats);
                }
                HttpWebResponse response = await request.GetResponseAsync() as HttpWebResponse;
                using (Stream responseStream = response.GetResponseStream())
                using (Stream stream = new FileStream(filename, FileMode.Create))
                    await responseStream.CopyToAsync(stream);
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                throw;
            }
        }
        /// <summary>
        /// Requests the bytes from "from" through "to", both inclusive, by setting the Range
        /// header; for example, 0 and 1023 ask for the first 1024 bytes. It returns the body stream
        /// together with the response's Content-Range, which is null when the server answers with
        /// the full body. After a logged failure, the whole result is null.
        /// </summary>
        public static async ValueTask<(Stream value, System.Net.Http.Headers.ContentRangeHeaderValue contentRange)?> DownloadStreamRange(string url, long from, long to, Dictionary<string, string> headers = null, TimeSpan? timeOut = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (timeOut.HasValue) client.Timeout = timeOut.Value;
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    client.DefaultRequestHeaders.Range = new RangeHeaderValue(from, to);
                    var response = await client.GetAsync(url);
                    var result = await response.Content.ReadAsStreamAsync();
                    return (result, response.Content.Headers.ContentRange);
                }

            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
            }
            return null;
        }
        /// <summary>
        /// Posts postData (null becomes empty) and returns the raw response stream without any
        /// status check; a logged failure gives null.
        /// </summary>
        public static async ValueTask<Stream> DownloadStreamPost(string url, string postData, string contentType = null, Dictionary<string, string> headers = null)
        {
            try
            {
                postData = postData ?? "";
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (HttpContent httpContent = new StringContent(postData, Encoding.UTF8))
                    {
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                        var response = await client.PostAsync(url, httpContent);
                        return await response.Content.ReadAsStreamAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return null;
            }
        }
        /// <summary>
        /// Same as DownloadStreamPost, except that the whole body is read into a byte array.
        /// </summary>
        public static async ValueTask<byte[]> DownloadByteArrayPost(string url, string postData, string contentType = null, Dictionary<string, string> headers = null)
        {
            try
            {
                postData = postData ?? "";
                using (var client = Instance(url))
                {
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    using (HttpContent httpContent = new StringContent(postData, Encoding.UTF8))
                    {
                        if (contentType != null) httpContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                        var response = await client.PostAsync(url, httpContent);
                        return await response.Content.ReadAsByteArrayAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return null;
            }
        }
        /// <summary>
        /// GET counterpart of DownloadByteArrayPost; contentType, when given, is sent as a request
        /// header named "ContentType".
        /// </summary>
        public static async ValueTask<byte[]> DownloadByteArray(string url, string contentType = null, Dictionary<string, string> headers = null)
        {
            try
            {
                using (var client = Instance(url))
                {
                    if (contentType != null) client.DefaultRequestHeaders.Add("ContentType", contentType);
                    if (headers != null)
                    {
                        foreach (var item in headers)
                        {
                            client.DefaultRequestHeaders.Add(item.Key, item.Value);
                        }
                    }
                    var response = await client.GetAsync(url);
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return null;
            }
        }

        /// <summary>
        /// Streams url into fileName and forwards receive-progress events to func, which may be
        /// null. GetStreamAsync throws on a non-success status, in which case the method logs and
        /// returns false; the target file has already been created or truncated by that point.
        /// </summary>
        public static async Task<bool> DownloadFile(string url, string fileName, Action<HttpProgressEventArgs> func, Dictionary<string, string> headers)
        {
            try
            {
                var progressHandler = new ProgressMessageHandler();
                progressHandler.HttpReceiveProgress += (_, e) => func?.Invoke(e);

                using (var client = Instance(url, progressHandler))
                {
                    if (headers != null)
                    {
                        foreach (var s in headers.Keys)
                        {
                            client.DefaultRequestHeaders.Add(s, headers[s]);
                        }
                    }
                    using (var filestream = new FileStream(fileName, FileMode.Create))
                    {
                        var response = await client.GetStreamAsync(url);
                        await response.CopyToAsync(filestream);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                VLoggin.Log(ex);
                return false;
            }
        }
    }
}
