/*
 * Models a product list reply: a success flag, an int status code, a list of product entries and a
 * long time value.
 */
using System.Collections.Generic;

namespace ScreenRecorder.Classes
{
    public class TorlaVexProductResponse
    {
        public bool succ { get; set; }
        public int statusCode { get; set; }
        public List<TorlaVexProductInfo> data { get; set; }
        public long time { get; set; }
    }

    public class TorlaVexProductInfo
    {
        public string purchasingType { get; set; }
        public string functionId { get; set; }
        public int buyCount { get; set; }
        /// <summary>
        /// price is a double while discount is a float, and recommended is text rather than a bool.
        /// </summary>
        public double price { get; set; }
        public string subject { get; set; }
        public float discount { get; set; }
        public string recommended { get; set; }
    }
}
