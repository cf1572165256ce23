/*
 * Converts loosely typed values to numbers, with 0 as the fallback, and names payment types. Also
 * opens file and folder choosers and renders a URL as a QR bitmap. Number parsing uses the
 * invariant culture throughout. Both file choosers share one dialog builder, which turns a
 * semicolon-separated list of suffixes into a filter.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using QRCoder;

namespace pelriLin
{
    /// <summary>
    /// 支付方式：0 微信支付，1 支付宝支付，2 余额支付，3 账号支付，4 星币支付
    /// </summary>
    public enum PayType
    {
        WeChatPay = 0,
        AliPay = 1,
        BalancePay = 2,
        AccountPay = 3,
        XingBiPay = 4
    }

    /// <summary>
    /// 数据转换与文件选择
    /// </summary>
    public static class DataExtend
    {
        /// <summary>
        /// 转 double，空值或无法转换时为 0
        /// </summary>
        public static double ToDouble(this object value)
        {
            try
            {
                // DBNull is treated like null, so data-reader values can be passed in directly.
                if (value == null || value is DBNull) return 0;
                if (value is string s)
                {
                    // Invariant culture with NumberStyles.Float: "1.5" gives 1.5, while "1,5"
                    // gives 0.
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
                }
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转 int，小数四舍五入（银行家舍入，与 Convert 相同），空值或无法转换时为 0
        /// </summary>
        public static int ToInt32(this object value)
        {
            try
            {
                if (value == null || value is DBNull) return 0;
                if (value is string s)
                {
                    s = s.Trim();
                    // Whole numbers parse directly; text such as "2.5" falls back to double
                    // parsing.
                    if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                    // Convert.ToInt32 rounds half to even, so "2.5" gives 2 and "3.5" gives 4;
                    // values beyond int range throw, and the catch returns 0.
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? Convert.ToInt32(d) : 0;
                }
                // Non-string values such as 2.5 round the same way; a type Convert cannot handle
                // throws and becomes 0.
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 转 long，空值或无法转换时为 0
        /// </summary>
        public static long ToInt64(this object value)
        {
            try
            {
                if (value == null || value is DBNull) return 0;
                if (value is string s)
                {
                    s = s.Trim();
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return l;
                    // Same half-to-even rounding as ToInt32, but with the range of long.
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? Convert.ToInt64(d) : 0;
                }
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static bool IsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// 支付方式名称（调用处再拼接“支付”）
        /// </summary>
        public static string GetPayType(this PayType payType)
        {
            // Returns only the method name, such as "支付宝"; undefined enum values give "未知".
            switch (payType)
            {
                case PayType.WeChatPay:
                    return "微信";
                case PayType.AliPay:
                    return "支付宝";
                case PayType.BalancePay:
                    return "余额";
                case PayType.AccountPay:
                    return "账号";
                case PayType.XingBiPay:
                    return "星币";
                default:
                    return "未知";
            }
        }

        /// <summary>
        /// 按后缀选择文件，取消时为 null
        /// </summary>
        /// <param name="postfix">"*" 或 ";*.jpg;*.png;" 形式的后缀</param>
        /// <param name="multiselect">是否多选</param>
        public static string[] OpenFileDialogByPostfixMulT(string postfix, bool multiselect)
        {
            return OpenFileDialog(postfix, multiselect, "文件");
        }

        /// <summary>
        /// 按后缀选择图片（可多选），取消时为 null
        /// </summary>
        public static string[] OpenImgFileDialogByPostfix(string postfix)
        {
            return OpenFileDialog(postfix, true, "图片");
        }

        static string[] OpenFileDialog(string postfix, bool multiselect, string title)
        {
            // ";*.jpg;*.png;" splits into *.jpg and *.png, and a bare "*" becomes "*.*". Null
            // input or a list with no entries ends up as "*.*".
            var patterns = (postfix ?? "*").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).Where(x => x.Length > 0)
                .Select(x => x == "*" ? "*.*" : x).ToArray();
            string pattern = patterns.Length == 0 ? "*.*" : string.Join(";", patterns);
            // The filter shows the title with the patterns, for example
            // 图片(*.jpg;*.png)|*.jpg;*.png.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = multiselect,
                Filter = title + "(" + pattern + ")|" + pattern
            };
            // FileNames holds every chosen path, and has one entry when multiselect is false.
            return dialog.ShowDialog() == true ? dialog.FileNames : null;
        }

        /// <summary>
        /// 选择保存的文件夹，取消时为 ""
        /// </summary>
        public static string saveLocal()
        {
            // A WinForms dialog, disposed once the choice has been read.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : "";
            }
        }

        /// <summary>
        /// 地址生成二维码图片
        /// </summary>
        public static Bitmap UrlToQRImage(string url)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.Q))
            using (var code = new QRCode(data))
            {
                // 10 pixels per module at error correction level Q; the caller owns the returned
                // Bitmap and should dispose it.
                return code.GetGraphic(10);
            }
        }
    }
}
