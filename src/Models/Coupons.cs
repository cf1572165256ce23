/*
 * Holds a collection of CouponModel entries under a single list property.
 */
using System.Collections.Generic;

namespace pelriLin.Models
{
    public class Coupons
    {
        public List<CouponModel> list { get; set; }
    }
}
