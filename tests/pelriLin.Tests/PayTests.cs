using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using pelriLin;
using pelriLin.Api;
using pelriLin.Common;
using pelriLin.Windows;
using vClientManage.Common;
using Xunit;

namespace pelriLin.Tests
{
    /// <summary>
    /// Payments, wallet, coupons, activation codes and feedback tickets: the replies and bodies
    /// these screens read and send, reached without WPF.
    /// </summary>
    public class PayTests
    {
        [Fact]
        public void OrderCreateReply_IsReadIntoOrderObj()
        {
            var res = "{\"status\":\"0\",\"msg\":\"ok\",\"data\":{\"myOrderNum\":\"P2024001\",\"price\":\"9.90\",\"priceCoins\":\"99\",\"totalCoins\":\"120\",\"description\":null,\"giveStarNum\":5}}"
                .Json<ApiResult<OrderObj>>();

            Assert.True(res.IsSuccess);
            var order = res.As();
            Assert.Equal("P2024001", order.myOrderNum);
            Assert.Equal("9.90", order.price);
            Assert.Equal("99", order.priceCoins);
            Assert.Equal("120", order.totalCoins);
            Assert.Equal(5, order.giveStarNum);
        }

        [Fact]
        public void OrderResult_PaidGivesCodes_UnpaidKeepsStatus5002()
        {
            var paid = "{\"status\":\"0\",\"data\":{\"payResult\":1,\"payType\":\"4\",\"price\":\"12.00\",\"StarCoin\":\"120\"}}".Json<ApiResult<PayResult>>();
            Assert.True(paid.IsSuccess);
            Assert.Equal(1, paid.As().payResult);
            Assert.Equal(4, paid.As().payType);
            Assert.Equal("120", paid.As().StarCoin);

            var failed = "{\"status\":\"0\",\"data\":{\"payResult\":0,\"payType\":-1,\"price\":\"50\"}}".Json<ApiResult<PayResult>>();
            Assert.Equal(0, failed.As().payResult);
            Assert.Equal(-1, failed.As().payType);

            var unpaid = "{\"status\":\"5002\",\"msg\":\"订单未支付\",\"data\":null}".Json<ApiResult<PayResult>>();
            Assert.False(unpaid.IsSuccess);
            Assert.Equal("5002", unpaid.status);
            Assert.Null(unpaid.As());
        }

        [Fact]
        public void WalletTopUp_RuleOrCustomAmount_Body()
        {
            // invest.ZF_Checked: a rule radio sends its rule id, the custom amount (m0) sends rule 0 and the amount.
            Assert.Equal("{\"params1\":3,\"params2\":0}", new bb<int, int>(3, 0).Json<bb<int, int>>(Formatting.None));
            Assert.Equal("{\"params1\":0,\"params2\":\"50\"}", new ba<int, string>(0, "50").Json<ba<int, string>>(Formatting.None));
        }

        [Fact]
        public void CouponAndActivationReplies_AreRead()
        {
            var coupons = "{\"status\":\"0\",\"data\":{\"use\":[{\"couponName\":\"满减券\",\"couponValue\":\"5\",\"whetherUseName\":\"已使用\"}],\"invalid\":[]}}"
                .Json<ApiResult<getInvalidCoupon<Use>>>().As();
            Assert.Equal("已使用", coupons.use.Single().whetherUseName);
            Assert.Empty(coupons.invalid);

            var code = "{\"status\":\"0\",\"data\":{\"status\":1,\"codeType\":1,\"codeValue\":30,\"mealTypeName\":\"星动\",\"phoneList\":[{\"id\":7,\"diskName\":\"A1\",\"dayNum\":0,\"astrolabeNum\":2}]}}"
                .Json<ApiResult<ActivationCode<PhoneList>>>().As();
            Assert.Equal(1, code.status);
            Assert.Equal(30, code.codeValue);
            Assert.Equal(2, code.phoneList.Single().astrolabeNum);
        }

        [Fact]
        public void TicketDetail_SplitsUserAndServiceMessages()
        {
            var res = "{\"status\":\"0\",\"data\":{\"schedule\":[{\"user_id\":\"-1\",\"content\":\"无法开机\",\"picture\":[\"https://t.example/1.png\"],\"disk_name\":\"A1\"},{\"user_id\":\"12\",\"content\":\"请重启\",\"picture\":null}]}}"
                .Json<ApiResult<Details<QuestionDetail>>>();

            Assert.True(res.IsSuccess);
            var schedule = res.As().schedule;
            Assert.Equal(new[] { "无法开机" }, schedule.Where(x => x.user_id == "-1").Select(x => x.content));
            Assert.Equal("https://t.example/1.png", schedule[0].picture.Single());
            Assert.Equal("请重启", schedule[1].content);
        }
    }
}
