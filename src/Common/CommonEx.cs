/*
 * Static extension helpers used across the app: colour parsing, timestamps and date text, rounding
 * and input validation, and file-size text. Also pinyin initial grouping, exception-chain search,
 * reflection-based property copying and data-reader mapping. Windows registry lookups cover
 * installed products and their MSI upgrade codes, alongside network and system details and WPF
 * image and visual-tree helpers. The methods are independent of each other, apart from small
 * private helpers reused within a region, such as SizeUnitIndex for both file-size methods and
 * FindUninstallKeys for both registry queries. No member writes shared state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;

namespace pelriLin
{
    /// <summary>
    /// 通用扩展方法
    /// </summary>
    public static class CommonEx
    {
        #region 颜色
        /// <summary>
        /// 十六进制颜色（或颜色名）转画刷
        /// </summary>
        public static SolidColorBrush Brush(this string hex)
        {
            // Parses through ColorConverter, so hex forms such as "#RRGGBB" or "#AARRGGBB" and
            // named colours such as "Red" work; text the converter rejects throws.
            return new SolidColorBrush(Color(hex));
        }

        public static T Brush<T>(this string hex) where T : System.Windows.Media.Brush
        {
            // Returns null when T is a brush type that a SolidColorBrush cannot be cast to.
            return Brush(hex) as T;
        }

        public static System.Windows.Media.Color Color(this string hex)
        {
            return (System.Windows.Media.Color)ColorConverter.ConvertFromString(hex);
        }
        #endregion

        #region 时间
        /// <summary>
        /// 当前 UTC 1970 毫秒时间戳
        /// </summary>
        public static long MillisecondTimestampUTC1970 => DateTime.UtcNow.GetMillisecondTimestampUTC1970();

        public static long GetMillisecondTimestampUTC1970(this DateTime time)
        {
            // ToUniversalTime treats Local and Unspecified kinds as local time, so only Utc values
            // pass through unchanged. One second past the epoch gives 1000, and fractional
            // milliseconds are dropped by the cast.
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// 日期格式化：DateTime、毫秒/秒时间戳或日期字符串
        /// </summary>
        public static string Date(object value, string format)
        {
            if (value == null) return "";
            if (value is DateTime dt) return dt.ToString(format);
            string s = value.ToString().Trim();
            // Only 10 or 13 digits count as a timestamp: 10 digits are seconds and 13 are
            // milliseconds, so "1234567890" is read as seconds. Any other digit count falls
            // through to DateTime.TryParse.
            if (Regex.IsMatch(s, @"^\d{10}(\d{3})?$"))
            {
                long ts = long.Parse(s);
                var utc = s.Length == 10 ? DateTimeOffset.FromUnixTimeSeconds(ts) : DateTimeOffset.FromUnixTimeMilliseconds(ts);
                // Timestamps are UTC instants and are shown in the machine's local time.
                return utc.LocalDateTime.ToString(format);
            }
            if (DateTime.TryParse(s, out DateTime d)) return d.ToString(format);
            // Text that cannot be parsed comes back trimmed rather than empty.
            return s;
        }

        public static void StopX(this DispatcherTimer timer)
        {
            // Null-safe, so callers may stop a timer that was never created.
            timer?.Stop();
        }
        #endregion

        #region 数字与字符串
        /// <summary>
        /// 四舍五入并按格式输出（如 "0.00"）；非数字按 0 处理
        /// </summary>
        public static string Round(this object value, string format)
        {
            decimal d;
            // Every input becomes a decimal first; null, NaN, infinities and text that cannot be
            // parsed all become 0.
            switch (value)
            {
                case null:
                    d = 0;
                    break;
                case double db:
                    d = (double.IsNaN(db) || double.IsInfinity(db)) ? 0 : (decimal)db;
                    break;
                case float f:
                    d = (float.IsNaN(f) || float.IsInfinity(f)) ? 0 : (decimal)f;
                    break;
                // Strings are excluded here because string implements IConvertible; they go to the
                // trimmed invariant TryParse below, so bad text yields 0 instead of throwing.
                case IConvertible c when !(value is string):
                    d = c.ToDecimal(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                default:
                    // NumberStyles.Float allows a sign, a decimal point and an exponent but not
                    // thousands separators, so "1,234" becomes 0.
                    if (!decimal.TryParse(value.ToString().Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                        d = 0;
                    break;
            }
            int dot = format.IndexOf('.');
            // Decimal places are counted after the first dot: in "0.00" the dot is at index 1 and
            // the length is 4, giving 2 digits. A format without a dot rounds to a whole number.
            int digits = dot < 0 ? 0 : format.Length - dot - 1;
            // Rounding is done explicitly and away from zero before formatting: "1.005" with
            // "0.00" gives "1.01", and 2.5 with "0" gives "3".
            return Math.Round(d, digits, MidpointRounding.AwayFromZero).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static bool IsNumber(string text)
        {
            // ASCII digits only, with leading zeros allowed, so "007" passes; signs, spaces and
            // decimal points fail.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^[0-9]+$");
        }

        /// <summary>
        /// 不以 0 开头的正整数
        /// </summary>
        public static bool IsNumberF0(string text)
        {
            // Same as IsNumber, except a leading zero is rejected, so "0" and "05" fail.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"^[1-9][0-9]*$");
        }

        /// <summary>
        /// 中国大陆手机号
        /// </summary>
        public static bool IsPhone(this string text)
        {
            // After trimming, the text must be exactly 11 digits: a 1, then a digit from 3 to 9,
            // then nine more digits.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^1[3-9]\d{9}$");
        }

        public static bool IsEmail(string text)
        {
            // The text is trimmed first; the domain needs at least one dot, and its last label
            // must be two or more letters.
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^[A-Za-z0-9._%+-]+@[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*\.[A-Za-z]{2,}$");
        }

        /// <summary>
        /// 显示长度：全角/中文按 2 计
        /// </summary>
        public static int ToLength(this string text)
        {
            // Each UTF-16 char above 0xFF counts as 2, so "ab中" gives 4.
            return string.IsNullOrEmpty(text) ? 0 : text.Sum(c => c > 0xFF ? 2 : 1);
        }

        /// <summary>
        /// 把 %XX 形式的 UTF-8 编码文本（如云盘 WebDAV 路径）还原为文字；未编码的文本不变
        /// </summary>
        public static string ToUTF8(this string text)
        {
            // Only %XX sequences are decoded, so "a%20b" becomes "a b" while "+" is left as it is.
            return string.IsNullOrEmpty(text) ? text : Uri.UnescapeDataString(text);
        }

        static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the last unit, TB, is reached. Larger
        /// sizes stay in TB, and negative sizes stay in B.
        /// </summary>
        static int SizeUnitIndex(long size)
        {
            int i = 0;
            double v = size;
            while (v >= 1024 && i < SizeUnits.Length - 1)
            {
                v /= 1024;
                i++;
            }
            return i;
        }

        /// <summary>
        /// 文件大小文本，如 "1.50MB"
        /// </summary>
        public static string GetFileSzieString(long size)
        {
            int i = SizeUnitIndex(size);
            // The scaled value is recomputed from the index: 1572864 gives index 2 and 1.5, shown
            // as "1.50MB". Bytes have no decimals, so 500 shows as "500B".
            double v = size / Math.Pow(1024, i);
            return (i == 0 ? v.ToString("0") : v.ToString("0.00")) + SizeUnits[i];
        }

        /// <summary>
        /// 文件大小所用的单位，如 "MB"
        /// </summary>
        public static string GetFileSzieUnit(long size)
        {
            return SizeUnits[SizeUnitIndex(size)];
        }

        /// <summary>
        /// 文件已存在时取 "名称(n).扩展名" 中第一个空闲的名称
        /// </summary>
        public static string FileRename(string path)
        {
            // A path that does not exist yet is returned unchanged.
            if (!File.Exists(path)) return path;
            string dir = Path.GetDirectoryName(path) ?? "";
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            // For a.txt this tries a(1).txt, a(2).txt and so on; the loop has no upper bound and
            // stops at the first free name.
            for (int i = 1; ; i++)
            {
                string p = Path.Combine(dir, $"{name}({i}){ext}");
                if (!File.Exists(p)) return p;
            }
        }

        /// <summary>
        /// An ascending table with one entry more than the 26 letters. GetFirstCharCode picks the
        /// index of the last entry that is not above a character's code, and uses the final entry
        /// only as an upper bound.
        /// </summary>
        static readonly int[] PinyinAreaCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52698, 52698, 52980, 53689, 54481, 55290 };
        const string PinyinLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// 首字母分组：字母取大写，汉字取拼音首字母（GB2312 一级字），其他为 "#"（排在最后）
        /// </summary>
        public static (string, int) GetFirstCharCode(string text)
        {
            // Empty text and non-letter ASCII return index 26, so these entries sort after Z.
            if (string.IsNullOrEmpty(text)) return ("#", 26);
            char c = text[0];
            if (c < 0x80)
            {
                char u = char.ToUpperInvariant(c);
                // Letters map to their 0-based position in the alphabet, so 'b' gives ("B", 1).
                return u >= 'A' && u <= 'Z' ? (u.ToString(), u - 'A') : ("#", 26);
            }
            try
            {
                // Code page 936 gives two bytes for a CJK character; the big-endian value of those
                // two bytes is compared with the table.
                byte[] b = Encoding.GetEncoding(936).GetBytes(c.ToString());
                if (b.Length == 2)
                {
                    int code = b[0] * 256 + b[1];
                    // Codes outside the table's first and last entries, and single-byte results,
                    // end as "#".
                    if (code >= PinyinAreaCodes[0] && code < PinyinAreaCodes[PinyinAreaCodes.Length - 1])
                    {
                        // The walk starts at the second-to-last entry and goes down. Where
                        // neighbouring entries are equal, the higher index is reached first.
                        for (int i = PinyinAreaCodes.Length - 2; i >= 0; i--)
                        {
                            if (code >= PinyinAreaCodes[i])
                            {
                                return (PinyinLetters[i].ToString(), i);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also reached when the encoding lookup throws, because the empty catch above takes
            // any exception.
            return ("#", 26);
        }

        /// <summary>
        /// 逐项处理(项, 序号)后装入集合
        /// </summary>
        public static ObservableCollection<T> AddRange<T>(this IEnumerable<T> items, Action<T, int> each = null)
        {
            // The sequence is enumerated only once; null input gives an empty collection.
            var list = (items ?? Enumerable.Empty<T>()).ToList();
            for (int i = 0; each != null && i < list.Count; i++)
            {
                // The callback runs on every item before the collection exists, so it raises no
                // change notifications.
                each(list[i], i);
            }
            return new ObservableCollection<T>(list);
        }

        /// <summary>
        /// QQ 会话链接
        /// </summary>
        public static string Tencent(this string qq)
        {
            // The number is inserted without escaping.
            return "tencent://message/?uin=" + qq + "&Site=&Menu=yes";
        }
        #endregion

        #region 异常
        public static void Log(this Exception ex)
        {
            VLoggin.Log(ex);
        }

        /// <summary>
        /// 在异常及其内部异常链中查找 T
        /// </summary>
        public static T GetException<T>(this Exception ex) where T : Exception
        {
            // Follows InnerException from the outer exception inward and returns the first T, so a
            // wrapped LogoutException is still found.
            while (ex != null)
            {
                if (ex is T t) return t;
                // An AggregateException is searched through each inner exception, depth first, and
                // the walk ends there; this is how exceptions wrapped by a Task are reached.
                if (ex is AggregateException ag)
                {
                    foreach (var inner in ag.InnerExceptions)
                    {
                        var r = inner.GetException<T>();
                        if (r != null) return r;
                    }
                    return null;
                }
                ex = ex.InnerException;
            }
            return null;
        }
        #endregion

        #region 对象复制与读取
        /// <summary>
        /// 把 source 的非空属性值复制到 target 的同名可写属性
        /// </summary>
        public static T ToEntityByCopy<T>(this T target, object source)
        {
            // Returns the same target instance after changing it; a null target or source returns
            // the target untouched.
            if (target == null || source == null) return target;
            var targetProps = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var sp in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0) continue;
                // Names must match exactly, including case; indexers on either side are ignored.
                var tp = targetProps.FirstOrDefault(x => x.Name == sp.Name && x.CanWrite && x.GetIndexParameters().Length == 0);
                // The target type must accept the source type as it is. No conversion is tried, so
                // an int is not copied into a string property.
                if (tp == null || !tp.PropertyType.IsAssignableFrom(sp.PropertyType)) continue;
                var v = sp.GetValue(source);
                // Null source values are skipped, so they never clear a value the target already
                // has.
                if (v != null) tp.SetValue(target, v);
            }
            return target;
        }

        public static List<T> ToListByCopy<T>(this IEnumerable<T> source) where T : new()
        {
            // Each element is copied into a new T, giving shallow copies; property values of
            // reference type are shared with the source items.
            return source == null ? new List<T>() : source.Select(x => new T().ToEntityByCopy(x)).ToList();
        }

        public static List<T> ToListByCopy<T>(this IEnumerable source) where T : new()
        {
            // Non-generic overload for sequences of any element type; properties are matched by
            // name, as in ToEntityByCopy.
            return source == null ? new List<T>() : source.Cast<object>().Select(x => new T().ToEntityByCopy(x)).ToList();
        }

        /// <summary>
        /// 按列名（不区分大小写）把读取器的行映射为实体
        /// </summary>
        public static List<T> ToEntityList<T>(this DbDataReader reader) where T : new()
        {
            var list = new List<T>();
            // Only writable public instance properties can receive values.
            var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite).ToList();
            while (reader.Read())
            {
                var item = new T();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Column names match property names ignoring case; unmatched columns and
                    // DBNull values leave the property at its default.
                    var p = props.FirstOrDefault(x => string.Equals(x.Name, reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                    if (p == null || reader.IsDBNull(i)) continue;
                    // Nullable properties convert to their underlying type, so an int? property
                    // takes an int value.
                    var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    var v = reader.GetValue(i);
                    // A value that already has the property's type is assigned directly.
                    if (t.IsInstanceOfType(v))
                    {
                        p.SetValue(item, v);
                        continue;
                    }
                    // 行以文本写入（空值为 ''），空文本或无法转换的值保持默认值
                    if (v is string text && string.IsNullOrWhiteSpace(text)) continue;
                    try
                    {
                        //对象列以 json 文本写入
                        if (v is string json && t.IsClass)
                            p.SetValue(item, Newtonsoft.Json.JsonConvert.DeserializeObject(json, t));
                        else
                            p.SetValue(item, t.IsEnum ? Enum.Parse(t, v.ToString()) : Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture));
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is Newtonsoft.Json.JsonException)
                    {
                    }
                }
                // A row is added even when no column matched, so each row read yields one item;
                // the reader is not closed here.
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// 读取对象的属性值
        /// </summary>
        public static T Val<T>(this object obj, string property)
        {
            var p = obj?.GetType().GetProperty(property);
            // A null object or a missing property gives default(T); a value of another type throws
            // InvalidCastException at the cast.
            return p == null ? default : (T)p.GetValue(obj);
        }
        #endregion

        #region 系统
        /// <summary>
        /// 按显示名称在卸载注册表中查找已安装的软件
        /// </summary>
        public static bool IsAppInstall(string displayName)
        {
            // The registry name is trimmed and compared ignoring case; the argument is used as
            // given.
            return FindUninstallKeys().Any(x => string.Equals(x.displayName?.Trim(), displayName, StringComparison.OrdinalIgnoreCase));
        }

        static IEnumerable<(string keyName, string displayName)> FindUninstallKeys()
        {
            const string uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            var result = new List<(string, string)>();
            // The 64-bit and 32-bit views of the machine hive are both read, plus the current
            // user's hive, so one product may appear more than once.
            var roots = new[]
            {
                (RegistryHive.LocalMachine, RegistryView.Registry64),
                (RegistryHive.LocalMachine, RegistryView.Registry32),
                (RegistryHive.CurrentUser, RegistryView.Default)
            };
            foreach (var (hive, view) in roots)
            {
                // A hive that fails to open is skipped by the empty catch, and the other hives are
                // still read.
                try
                {
                    using (var root = RegistryKey.OpenBaseKey(hive, view))
                    using (var key = root.OpenSubKey(uninstall))
                    {
                        if (key == null) continue;
                        foreach (var name in key.GetSubKeyNames())
                        {
                            using (var sub = key.OpenSubKey(name))
                            {
                                // DisplayName is null when it is missing or is not a string value.
                                // The key name is kept because GetUpgradeCode parses it as a
                                // product GUID.
                                result.Add((name, sub?.GetValue("DisplayName") as string));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// 已安装产品（按显示名称）的 MSI UpgradeCode，未安装时为空
        /// </summary>
        public static string GetUpgradeCode(string productName)
        {
            // A blank name returns "" without touching the registry.
            if (string.IsNullOrWhiteSpace(productName)) return "";
            try
            {
                foreach (var (keyName, displayName) in FindUninstallKeys())
                {
                    // Unlike IsAppInstall, this match is exact and case-sensitive, and only
                    // uninstall keys named as a GUID are considered.
                    if (displayName != productName || !Guid.TryParse(keyName, out Guid productCode)) continue;
                    // The Installer UpgradeCodes branch stores GUIDs in packed form, so the
                    // product code is packed to match its value names.
                    string packedProduct = PackGuid(productCode);
                    foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
                    {
                        using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                        using (var codes = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes"))
                        {
                            if (codes == null) continue;
                            foreach (var packedUpgrade in codes.GetSubKeyNames())
                            {
                                using (var sub = codes.OpenSubKey(packedUpgrade))
                                {
                                    // Each upgrade-code subkey lists the packed codes of its
                                    // products as value names; finding this product there
                                    // identifies its upgrade code.
                                    if (sub != null && sub.GetValueNames().Any(x => string.Equals(x, packedProduct, StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // The packed key name is unpacked and returned in braces,
                                        // in upper case.
                                        return UnpackGuid(packedUpgrade).ToString("B").ToUpperInvariant();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Also returned when any registry access throws.
            return "";
        }

        static string PackGuid(Guid guid)
        {
            // Works on the 32 upper-case hex digits without dashes.
            string s = guid.ToString("N").ToUpperInvariant();
            var sb = new StringBuilder();
            // The first three groups of 8, 4 and 4 digits are reversed, so 12345678 becomes
            // 87654321.
            sb.Append(new string(s.Substring(0, 8).Reverse().ToArray()));
            sb.Append(new string(s.Substring(8, 4).Reverse().ToArray()));
            sb.Append(new string(s.Substring(12, 4).Reverse().ToArray()));
            // The last 16 digits stay in place as pairs, with each pair's two digits swapped, so
            // AB becomes BA.
            for (int i = 16; i < 32; i += 2)
            {
                sb.Append(s[i + 1]).Append(s[i]);
            }
            return sb.ToString();
        }

        static Guid UnpackGuid(string packed)
        {
            // Packing is its own inverse, so packing the packed text again restores the original
            // GUID.
            return Guid.ParseExact(PackGuid(Guid.ParseExact(packed, "N")), "N");
        }

        public static string GetMacAddress()
        {
            // Only interfaces that are up, are not loopback and have a 6-byte hardware address
            // qualify; Ethernet is preferred over other types.
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback && x.GetPhysicalAddress().GetAddressBytes().Length == 6)
                .OrderBy(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet ? 0 : 1)
                .FirstOrDefault();
            // Bytes are written as upper-case hex joined by dashes, such as AA-BB-CC-DD-EE-FF; no
            // qualifying interface gives "".
            return nic == null ? "" : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        public static string GetIp()
        {
            try
            {
                // The first IPv4 address of the host name that is not loopback; "" when there is
                // none or when DNS lookup fails.
                return Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(x))?.ToString() ?? "";
            }
            catch (SocketException)
            {
                return "";
            }
        }

        /// <summary>
        /// 操作系统名称与位数
        /// </summary>
        public static string GetSystemType()
        {
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64位" : " 32位");
        }

        public static bool IsInternet()
        {
            // Only reports whether a network interface is up; no host is contacted.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Ping 一次，出错时为 null
        /// </summary>
        public static async Task<PingReply> PingTest(string host)
        {
            try
            {
                using (var ping = new Ping())
                {
                    // Waits up to 3000 ms. A timeout still returns a reply, with a non-success
                    // status, while errors such as an unresolvable host give null.
                    return await ping.SendPingAsync(host, 3000);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 文件 MD5
        /// </summary>
        public static class MD5Checker
        {
            public static string getMD5ByHashAlgorithm(string path)
            {
                // The file is opened read-only with read sharing; a missing or locked file throws
                // to the caller.
                using (var md5 = MD5.Create())
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The result is 32 lower-case hex characters.
                    return string.Concat(md5.ComputeHash(fs).Select(b => b.ToString("x2")));
                }
            }
        }
        #endregion

        #region 资源与图片
        /// <summary>
        /// 程序集资源的 pack 地址
        /// </summary>
        public static Uri GetResource(string path)
        {
            if (Uri.TryCreate(path, UriKind.Absolute, out Uri abs) && abs.Scheme == "pack") return abs;
            return new Uri("pack://application:,,,/" + path.TrimStart('/', '\\').Replace('\\', '/'), UriKind.Absolute);
        }

        public static BitmapSource GetResourceImage(string path)
        {
            var img = new BitmapImage(GetResource(path));
            // Frozen, so the image can be used from other threads and cannot be changed
            // afterwards.
            img.Freeze();
            return img;
        }

        /// <summary>
        /// 相对路径或绝对地址的图片
        /// </summary>
        public static ImageSource GetImageAbs(string path)
        {
            // Goes through GetResource, so the same pack rules apply.
            return GetResourceImage(path);
        }

        public static Style StyleResource(FrameworkElement element, string key)
        {
            // TryFindResource searches up the element tree and then the application resources; a
            // missing key or a value that is not a Style gives null.
            return element.TryFindResource(key) as Style;
        }

        public static T ResourceValue<T>(this FrameworkElement element, string key)
        {
            return element.TryFindResource(key) is T t ? t : default;
        }

        /// <summary>
        /// 元素上 UI.Url 的相对（根）地址
        /// </summary>
        public static Uri GetRelativeUri(DependencyObject element)
        {
            // Leading slashes are trimmed before one is added, so the result starts with exactly
            // one slash.
            return new Uri("/" + UI.GetUrl(element).TrimStart('/'), UriKind.Relative);
        }

        public static byte[] AsBytes(this Stream stream)
        {
            // For a MemoryStream the whole buffer is returned whatever its Position; other streams
            // are read from their current position.
            if (stream is MemoryStream ms) return ms.ToArray();
            using (var m = new MemoryStream())
            {
                stream.CopyTo(m);
                return m.ToArray();
            }
        }

        /// <summary>
        /// 从文件加载图片（不锁定文件）
        /// </summary>
        public static ImageSource Image(string filePath)
        {
            // ReadWrite sharing lets the file open while another process has it open for writing,
            // and the file is closed once its bytes are copied.
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return ImageeFormStream(fs);
            }
        }

        public static BitmapSource ImageeFormStream(Stream stream)
        {
            if (stream == null) return null;
            // The bytes are copied into a separate stream, so the caller may dispose its own
            // stream right after the call.
            var ms = new MemoryStream(stream.AsBytes());
            var img = new BitmapImage();
            img.BeginInit();
            // OnLoad decodes the whole image during EndInit, so nothing reads from the stream
            // afterwards.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.StreamSource = ms;
            img.EndInit();
            img.Freeze();
            return img;
        }

        /// <summary>
        /// data:image/...;base64,xxx 或纯 base64 文本转图片
        /// </summary>
        public static BitmapSource ImageFormBase64(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            int comma = base64.IndexOf(',');
            // For a data URL, everything up to the first comma is dropped; invalid base64 makes
            // FromBase64String throw FormatException.
            string data = base64.StartsWith("data:", StringComparison.OrdinalIgnoreCase) && comma >= 0 ? base64.Substring(comma + 1) : base64;
            using (var ms = new MemoryStream(Convert.FromBase64String(data)))
            {
                return ImageeFormStream(ms);
            }
        }

        public static ImageSource Jpeg(this Stream stream)
        {
            // Decodes whatever format the bytes hold; JPEG is not required.
            return ImageeFormStream(stream);
        }

        public static ImageSource AsJpeg(this Stream stream)
        {
            return ImageeFormStream(stream);
        }

        public static BitmapSource AsPng(this Stream stream)
        {
            return ImageeFormStream(stream);
        }
        #endregion

        #region 可视树与窗口
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Depth first: each child is tested and then its subtree, before the next sibling. The
            // parent itself is never returned.
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var r = FindVisualChild<T>(child);
                if (r != null) return r;
            }
            return null;
        }

        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return FindVisualChild<T>(parent);
        }

        /// <summary>
        /// 把 child 放到 owner 的正中
        /// </summary>
        public static void CenterOwner(Window owner, Window child)
        {
            if (owner == null || child == null) return;
            double ow = owner.ActualWidth, oh = owner.ActualHeight, ol = owner.Left, ot = owner.Top;
            // A maximized window's Left and Top give its restored position, so the work area is
            // used as the owner's bounds instead.
            if (owner.WindowState == WindowState.Maximized)
            {
                var area = SystemParameters.WorkArea;
                ol = area.Left; ot = area.Top; ow = area.Width; oh = area.Height;
            }
            // An unset Width falls back to ActualWidth, which is 0 before the child has been laid
            // out.
            double cw = double.IsNaN(child.Width) ? child.ActualWidth : child.Width;
            double ch = double.IsNaN(child.Height) ? child.ActualHeight : child.Height;
            // Manual is set so that the startup location setting does not override Left and Top.
            child.WindowStartupLocation = WindowStartupLocation.Manual;
            // With an owner at Left 100 that is 1000 wide and a child 400 wide: 100 + (1000 - 400)
            // / 2 = 400.
            child.Left = ol + (ow - cw) / 2;
            child.Top = ot + (oh - ch) / 2;
        }

        public static void SetTag(this DependencyObject element, object value)
        {
            UI.SetTag(element, value);
        }

        public static object GetTag(this DependencyObject element)
        {
            return UI.GetTag(element);
        }
        #endregion
    }
}
