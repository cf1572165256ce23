using System.Collections.Generic;
using System.Linq;
using pelriLin;
using pelriLin.tools;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// Cloud phones: the replies the list, the upload and the stream window read, and the commands
    /// the stream window sends, reached without WPF.
    /// </summary>
    public class PhoneTests
    {
        [Fact]
        public void PhoneListReply_IsReadLikeBackUpsPhoneListWin()
        {
            // BackUpsPhoneListWin (and CloudPhoneBLL.GetCloudPhoneObjs) read CPhoneListGet this way.
            string json = "{\"status\":\"0\",\"msg\":\"ok\",\"data\":{\"diskInfo\":[" +
                "{\"id\":12,\"sn\":\"SN-1\",\"exIp\":\"10.0.0.2\",\"exPort\":\"9000\",\"diskName\":\"手机1\",\"validTime\":1500,\"exceptTime\":\"2030-01-01 00:00:00\",\"authPhone\":\"0\",\"backupStatus\":null,\"buyVipType\":\"SVIP\"}," +
                "{\"id\":13,\"sn\":\"SN-2\",\"diskName\":\"手机2\",\"validTime\":0,\"readme\":\"已过期\",\"authPhone\":\"1\"}]}}";
            var res = json.Json<ApiResult<DiskInfoList<CloudPhoneObj>>>();

            Assert.True(res.IsSuccess);
            var phones = res.As().diskInfo;
            Assert.Equal(new[] { "手机1", "手机2" }, phones.Select(p => p.diskName));
            Assert.Equal(9000, phones[0].exPort.ToInt32());
            Assert.Null(phones[0].backupStatus);
            Assert.Equal("SVIP", phones[0].buyVipType);
            // BackUps keeps only unexpired phones of one's own.
            Assert.Equal(new[] { 12L }, phones.Where(i => i.validTime > 0 && i.authPhone.ToInt32() == 0).Select(p => p.id));
        }

        [Fact]
        public void UploadResumePoint_AndRecords_AreRead()
        {
            // winUploadFile.ShuangChuanAsync resumes at the chunk GetsizeAsync returns.
            var size = "{\"status\":\"0\",\"data\":{\"schunk\":3}}".Json<ApiResult<UploadSizeObj>>();
            Assert.Equal(3, size.As().schunk);

            var records = ("{\"status\":\"0\",\"data\":[{\"id\":7,\"filename\":\"a.apk\",\"fileSize\":\"1.5MB\",\"analysisStatus\":\"5\",\"localPath\":null,\"createTime\":\"2024-05-01 10:00\"}]}")
                .Json<ApiResult<List<UpRecordItem>>>().As();
            Assert.Equal(7, records.Single().id);
            Assert.Equal("5", records.Single().analysisStatus);
            Assert.Equal("", records.Single().localPath);
        }

        [Fact]
        public void StreamCommands_CarryTheirParameters()
        {
            string touch = System.Text.Encoding.UTF8.GetString(JsonCmd.ExecuteCommand("SN-1", CmdType.MouseDown, new CmdParam { Point = new System.Drawing.PointF(120, 340) }));
            Assert.Equal("{\"sn\":\"SN-1\",\"type\":\"MouseDown\",\"x\":120.0,\"y\":340.0}", touch);

            string rate = System.Text.Encoding.UTF8.GetString(JsonCmd.ExecuteCommand("SN-1", CmdType.ChangeBitRate, new CmdParam { bitRate = 2000 }));
            Assert.Equal("{\"sn\":\"SN-1\",\"type\":\"ChangeBitRate\",\"bitRate\":2000}", rate);

            string close = System.Text.Encoding.UTF8.GetString(JsonCmd.ExecuteCommand("SN-1", CmdType.CloseServer, null));
            Assert.Equal("{\"sn\":\"SN-1\",\"type\":\"CloseServer\"}", close);
        }
    }
}
