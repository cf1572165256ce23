/*
 * Builds the byte commands sent to a cloud phone and maps keys to Android key codes.
 * ExecuteCommand puts sn and the command kind's name into a dictionary, adds only the fields that
 * kind uses, and serializes it to compact JSON in UTF-8. AndroidKeyMap turns a WPF Key or a button
 * name into a key code string, giving "0" for anything it does not know.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;
using Newtonsoft.Json;

namespace pelriLin.tools
{
    /// <summary>
    /// 组装发给云手机(VideoDll.SendData)的 JSON 指令
    /// </summary>
    public static class JsonCmd
    {
        public static byte[] ExecuteCommand(string sn, CmdType type, CmdParam param)
        {
            // A null param becomes a default one, so the switch reads zeros and nulls instead of
            // throwing.
            param = param ?? new CmdParam();
            var cmd = new Dictionary<string, object> { { "sn", sn }, { "type", type.ToString() } };
            // For example, sn "a", KeyDownCmd and keyCode 4 give
            // {"sn":"a","type":"KeyDownCmd","keyCode":4}; CloseServer has no case and sends only
            // sn and type.
            switch (type)
            {
                case CmdType.MouseDown:
                case CmdType.MouseMove:
                case CmdType.MouseUp:
                    cmd["x"] = param.Point.X;
                    cmd["y"] = param.Point.Y;
                    break;
                case CmdType.ChangeBitRate:
                    cmd["bitRate"] = param.bitRate;
                    break;
                case CmdType.KeyDownCmd:
                    cmd["keyCode"] = param.keyCode;
                    break;
                case CmdType.Loggin:
                    cmd["deviceId"] = param.deviceId;
                    break;
            }
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(cmd, Formatting.None));
        }
    }

    /// <summary>
    /// WPF 按键到安卓 KeyEvent 键码
    /// </summary>
    public static class AndroidKeyMap
    {
        private static readonly Dictionary<string, int> Names = new Dictionary<string, int>
        {
            { "Home", 3 }, { "Back", 4 }, { "Switch", 187 }
        };

        private static readonly Dictionary<Key, int> Keys = new Dictionary<Key, int>
        {
            { Key.VolumeUp, 24 }, { Key.VolumeDown, 25 }, { Key.Up, 19 }, { Key.Down, 20 }, { Key.Left, 21 }, { Key.Right, 22 },
            { Key.Space, 62 }, { Key.Tab, 61 }, { Key.Enter, 66 }, { Key.Back, 67 }, { Key.Delete, 112 }, { Key.Escape, 111 },
            { Key.OemComma, 55 }, { Key.OemPeriod, 56 }, { Key.OemMinus, 69 }, { Key.OemPlus, 70 }, { Key.Home, 122 }, { Key.End, 123 }
        };

        public static string GetKeyCode(Key key)
        {
            if (key >= Key.A && key <= Key.Z)
            {
                // WPF's Key.A to Key.Z run in a row, so the offset counts letters: Key.C gives 29
                // + 2 = 31.
                return (29 + (key - Key.A)).ToString();
            }
            if (key >= Key.D0 && key <= Key.D9)
            {
                // Same offset idea for the top-row digits: Key.D5 gives 7 + 5 = 12.
                return (7 + (key - Key.D0)).ToString();
            }
            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                // Key.NumPad3 gives 144 + 3 = 147.
                return (144 + (key - Key.NumPad0)).ToString();
            }
            // Keys outside the ranges above and the table give "0".
            return Keys.TryGetValue(key, out int code) ? code.ToString() : "0";
        }

        public static string GetKeyCode(string name)
        {
            // The lookup is case-sensitive, so "home" gives "0"; a null name throws from
            // TryGetValue.
            return Names.TryGetValue(name, out int code) ? code.ToString() : "0";
        }
    }
}
