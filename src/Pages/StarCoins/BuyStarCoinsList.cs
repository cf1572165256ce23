/*
 * Holds one coin package from the package list response, as Buy2 deserializes it.
 */
namespace pelriLin.Pages.StarCoins
{
    public class BuyStarCoinsList
    {
        public string id { get; set; }
        public string coinsNum { get; set; }//下拉标题名称
        public string coinsMoney { get; set; }//支付金额
    }
}
