/*
 * Keeps two small local settings files under VWindow.AppDataDir: a plain-text agreement flag and
 * an AES-encrypted JSON list of remembered accounts, together with the name chosen for auto-login.
 * The account list lives in the static Native object. Load replaces it from disk, Add, Remove and
 * SetUser change only memory, and Save writes it back, so changes are lost unless Save follows
 * them. Accounts are matched by username2, kept oldest first, and capped at three by dropping the
 * oldest before a new one is appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using pelriLin.Common;
using pelriLin.Models;

namespace pelriLin
{
    /// <summary>
    /// 配置文件模型
    /// </summary>
    public class NativeConfig
    {
        private static readonly string jsonPath = "NativeConfig.json";
        private static readonly string appData = Path.Combine(VWindow.AppDataDir, jsonPath ?? "");

        private static readonly string chooseAgreePath = "Agreement.json";
        private static readonly string agreementData = Path.Combine(VWindow.AppDataDir, chooseAgreePath ?? "");

        /// <summary>
        /// Load and Save pass the same Key, Iv, CFB mode and ISO10126 padding to VAES, so changing
        /// any of them leaves files written earlier unreadable by Load.
        /// </summary>
        static readonly string Key = "YOUR_AES_KEY_BASE64";
        static readonly string Iv = "YOUR_AES_IV_BASE64";
        
        /// <summary>
        /// 保存协议选择
        /// </summary>
        /// <param name="isChoose"></param>
        public static void SaveAgreement(string isChoose)
        {
            try
            {
                // On UnauthorizedAccessException the same write is tried once more, and a second
                // failure propagates to the caller.
                Directory.CreateDirectory(VWindow.AppDataDir);
                File.WriteAllText(agreementData, isChoose);
            }
            catch (UnauthorizedAccessException)
            {
                File.WriteAllText(agreementData, isChoose);
            }
        }

        /// <summary>
        /// 加载协议选择
        /// </summary>
        /// <returns></returns>
        public static bool LoadAgreement()
        {
            if (File.Exists(agreementData))
            {
                string plaintext = File.ReadAllText(agreementData);
                // Only the exact, case-sensitive text true counts as accepted, so True, blank
                // content or a missing file all give false.
                if (plaintext == "true")
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Starts empty, so every lookup returns null and IsCount returns false until Load finds a
        /// readable file.
        /// </summary>
        private static NativeConfigJson Native = new NativeConfigJson();

        private class NativeConfigJson
        {
            public string UserName { get; set; }
            public List<UserModel> Users { get; set; } = new List<UserModel>();
        }

        /// <summary>
        /// 获取自动登录账号
        /// </summary>
        /// <returns></returns>
        public static UserModel GetUser()
        {
            // Returns null when no auto-login name was set or when that account is no longer in
            // the list.
            return Get(Native.UserName);
        }
        /// <summary>
        /// 设置自动登录账号
        /// </summary>
        /// <param name="userName"></param>
        public static void SetUser(string userName)
        {
            // Changes only memory, so Save must run for the choice to survive a restart.
            Native.UserName = userName;
        }




        public static IEnumerable<UserModel> Enumerables()
        {
            // Returns the live list, so later Add and Remove calls show through it, but a Load
            // after this call swaps Native and leaves the caller holding the old list.
            return Native.Users;
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        public static void Load()
        {
            if (File.Exists(appData))
            {
                string plaintext = VAES.AesDecrypt(File.ReadAllText(appData), Key, Iv, CipherMode.CFB, PaddingMode.ISO10126);
                // A blank decryption result leaves the current Native untouched, and so does JSON
                // that parses to null.
                if (string.IsNullOrWhiteSpace(plaintext))
                {
                    return;
                }

                NativeConfigJson native = plaintext.ToEntity<NativeConfigJson>();
                if (native != null)
                {
                    Native = native;
                }
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(VWindow.AppDataDir);
                File.WriteAllText(appData, VAES.AesEncrypt(Native.ToJson(), Key, Iv, CipherMode.CFB, PaddingMode.ISO10126));
            }
            catch (UnauthorizedAccessException)
            {
                File.WriteAllText(appData, VAES.AesEncrypt(Native.ToJson(), Key, Iv, CipherMode.CFB, PaddingMode.ISO10126));
            }
        }



        /// <summary>
        /// 添加或更新账号
        /// </summary>
        /// <param name="item"></param>
        public static void Add(UserModel item)
        {
            if (Native != null)
            {
                var res = Native.Users.FirstOrDefault(x => x.username2 == item.username2);
                if (res != null)
                {
                    // An existing entry with the same username2 is passed to ToEntityByCopy with
                    // the new item and keeps its place, so the count does not change.
                    res.ToEntityByCopy(item);
                    return;
                }

                // Trims before appending so the list never exceeds three: with [a, b, c], adding d
                // yields [b, c, d].
                RemoveFirst();
                Native.Users.Add(item);
            }
        }

        /// <summary>
        /// 删除账号
        /// </summary>
        /// <param name="item"></param>
        public static bool Remove(UserModel item)
        {
            if (Native.Users != null && Native.Users.Count > 0)
            {
                return Native.Users.Remove(Get(item.username2));
            }
            return false;
        }

        /// <summary>
        /// 根据用户名删除账号
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool Remove(string item)
        {
            if (Native.Users != null && Native.Users.Count > 0)
            {
                var res = Native.Users.FirstOrDefault(x => x.username2 == item);
                if (res != null)
                {
                    Native.Users.Remove(res);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 若帐号达到3条，则移除第一个
        /// </summary>
        /// <returns></returns>
        public static bool RemoveFirst()
        {
            // Trims only at exactly three entries, and index 0 holds the oldest surviving
            // addition, so that is the entry removed.
            if (Native.Users != null && Native.Users.Count == 3)
            {
                Native.Users.RemoveAt(0);
                return true;
            }
            return false;

        }
        /// <summary>
        /// 根据用户名获取账号
        /// </summary>
        /// <param name="name"></param>
        public static UserModel Get(string name)
        {
            if (Native.Users != null && Native.Users.Count > 0)
            {
                return Native.Users.FirstOrDefault(x => x.username2 == name);
            }
            return null;
        }
        /// <summary>
        /// 获取第一个账号
        /// </summary>
        /// <returns></returns>
        public static UserModel GetFrist()
        {
            if (Native.Users != null && Native.Users.Count > 0)
            {
                return Native.Users.FirstOrDefault();
            }
            return null;

        }
        /// <summary>
        /// 获取最后一个账号
        /// </summary>
        /// <returns></returns>
        public static UserModel GetLast()
        {
            if (Native.Users != null && Native.Users.Count > 0)
            {
                // The last entry is the most recently appended account, while entries updated
                // through Add keep their older position.
                return Native.Users.LastOrDefault();
            }
            return null;

        }
        /// <summary>
        /// 是否存在已保存的账号
        /// </summary>
        /// <returns></returns>
        public static bool IsCount()
        {
            if (Native.Users != null && Native.Users.Count > 0 && Native.Users.Count > 0)
            {
                return true;
            }
            return false;
        }

    }
}
