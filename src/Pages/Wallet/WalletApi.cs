/*
 * Two generic holders for top-up order arguments that differ only in their type name. Each takes
 * its two values in the constructor and exposes them as params1 and params2.
 */
namespace pelriLin.Api
{
    /// <summary>
    /// 充值下单参数（自定义金额）：params1 为充值规则ID（0），params2 为金额
    /// </summary>
    public class MoneyOrderByAmount<T1, T2>
    {
        public MoneyOrderByAmount(T1 p1, T2 p2)
        {
            params1 = p1;
            params2 = p2;
        }

        public T1 params1 { get; set; }
        public T2 params2 { get; set; }
    }

    /// <summary>
    /// 充值下单参数（按规则）：params1 为充值规则ID，params2 为金额（0）
    /// </summary>
    public class MoneyOrderByRule<T1, T2>
    {
        public MoneyOrderByRule(T1 p1, T2 p2)
        {
            params1 = p1;
            params2 = p2;
        }

        public T1 params1 { get; set; }
        public T2 params2 { get; set; }
    }
}
