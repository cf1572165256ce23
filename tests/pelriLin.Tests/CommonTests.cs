using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using pelriLin;
using pelriLin.Common;
using Xunit;

namespace pelriLin.Tests
{
    public class CommonTests
    {
        [Fact]
        public void InputChecks_PhoneEmailNumber()
        {
            Assert.True("13812345678".IsPhone());
            Assert.False("12812345678".IsPhone());
            Assert.False("1381234567".IsPhone());
            Assert.True(CommonEx.IsEmail("a.b@mail.example.com"));
            Assert.False(CommonEx.IsEmail("a@b"));
            Assert.True(CommonEx.IsNumber("0123"));
            Assert.False(CommonEx.IsNumber("1a"));
            Assert.False(CommonEx.IsNumberF0("05"));
            Assert.True(CommonEx.IsNumberF0("50"));
        }

        [Fact]
        public void Round_FormatsPricesHalfAwayFromZero()
        {
            Assert.Equal("12.35", CommonEx.Round("12.345", "0.00"));
            Assert.Equal("0.01", 0.005m.Round("0.00"));
            Assert.Equal("0.00", CommonEx.Round(null, "0.00"));
        }

        [Fact]
        public void GetFileSzieString_PicksUnit()
        {
            Assert.Equal("0B", CommonEx.GetFileSzieString(0));
            Assert.Equal("1.50KB", CommonEx.GetFileSzieString(1536));
            Assert.Equal("MB", CommonEx.GetFileSzieUnit(5L * 1024 * 1024));
        }

        [Fact]
        public void GetFirstCharCode_GroupsByPinyinInitial()
        {
            Assert.Equal(("Z", 25), CommonEx.GetFirstCharCode("张三"));
            Assert.Equal(("L", 11), CommonEx.GetFirstCharCode("李"));
            Assert.Equal(("A", 0), CommonEx.GetFirstCharCode("abc"));
            Assert.Equal(("#", 26), CommonEx.GetFirstCharCode("1号"));
        }

        [Fact]
        public void DataExtend_BadInputGivesZero()
        {
            Assert.Equal(0, DataExtend.ToDouble("abc"));
            Assert.Equal(0, DataExtend.ToInt32(null));
            Assert.Equal(12.5, "12.5".ToDouble());
            Assert.Equal(13, "12.6".ToInt32());
            Assert.Equal(0, "abc".ToInt32());
            Assert.Equal("星币", PayType.XingBiPay.GetPayType());
        }

        [Fact]
        public void VWebSocket_RoutesByType()
        {
            var ws = new VWebSocket();
            var got = new List<string>();
            ws.RegisterMessageEvent("chatMsg", x => got.Add("old"));
            ws.RegisterMessageEvent("chatMsg", x => got.Add(x));
            ws.RegisterMessageEvent("fileMsg", x => got.Add("file"));
            ws.Dispatch("{\"type\":\"chatMsg\",\"data\":{\"id\":1}}");
            ws.Dispatch("not json");
            ws.Dispatch("{\"type\":\"other\"}");
            ws.RemoveMessageEvent("fileMsg");
            ws.Dispatch("{\"type\":\"fileMsg\"}");
            Assert.Equal(new[] { "{\"type\":\"chatMsg\",\"data\":{\"id\":1}}" }, got);
        }

        [Fact]
        public void HttpFileTransfer_SaveLoadPerUser()
        {
            string user = "test-" + Guid.NewGuid().ToString("N");
            var t = new HttpFileTransfer();
            string file = Path.GetTempFileName();
            t.Add(new LcalFileInfo(file, HttpFileTransferType.Upload) { DirName = "/我的云盘" });
            t.Add(new DownloadFileInfo { Name = "a.txt", Size = 3, Path = "/tmp/a.txt", State = HttpFileState.Completed, UriPath = new Uri("http://disk.invalid/a.txt") });
            try
            {
                t.Save(user);
                var back = new HttpFileTransfer();
                back.Load(user);
                var up = back.ToList(HttpFileTransferType.Upload).Single();
                var down = back.ToList(HttpFileTransferType.Download).Single();
                Assert.IsType<LcalFileInfo>(up);
                Assert.Equal(Path.GetFileName(file), up.Name);
                Assert.Equal(HttpFileState.Failed, up.State);
                Assert.False(back.IsUpload());
                Assert.IsType<DownloadFileInfo>(down);
                Assert.Equal(HttpFileState.Completed, down.State);
                Assert.Equal("http://disk.invalid/a.txt", down.UriPath.AbsoluteUri);
            }
            finally
            {
                File.Delete(file);
                Directory.Delete(Path.Combine(VWindow.AppDataDir, "Users", user), true);
            }
        }
    }
}
