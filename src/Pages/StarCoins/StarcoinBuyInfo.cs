/*
 * Holds the display data for one coin package in a purchase popup. Every value is stored as a
 * string, including counts and statuses, so any arithmetic or comparison needs parsing first.
 */
namespace pelriLin.Pages.StarCoins
{
    /// <summary>
    /// 星币⭐️套餐购买弹窗信息
    /// </summary>
    class StarcoinBuyInfo
    {
        public string id { get; set; }

        public string starMenu { get; set; }

        public string originalStarNum { get; set; }

        public string actualNum { get; set; }

        public string moveStatus { get; set; }

        public string preferentialContent { get; set; }

        public string customStatement { get; set; }
    }
}
