// Billing stand-in for the WeChat Pay SDK (WxPayAPI), with the members that the program calls. It
// reaches no server: an order is kept in memory, its QR link is made from the order number, and it
// stays unpaid unless a test marks it paid with MarkPaid.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace WxPayAPI
{
    public class WxPayException : Exception
    {
        public WxPayException(string message) : base(message) { }
    }

    public class WxPayData
    {
        readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public void SetValue(string key, object value) => values[key] = value;

        public object GetValue(string key) => values.TryGetValue(key, out object value) ? value : null;

        public bool IsSet(string key) => values.TryGetValue(key, out object value) && value != null;
    }

    public class WxPayApi
    {
        static readonly ConcurrentDictionary<string, string> trades = new ConcurrentDictionary<string, string>();
        static readonly Random random = new Random();

        public static string GenerateOutTradeNo()
        {
            lock (random)
                return DateTime.Now.ToString("yyyyMMddHHmmss") + random.Next(1000, 9999);
        }

        /// <summary>A NATIVE order: the answer holds its code_url.</summary>
        public static WxPayData UnifiedOrder(WxPayData order)
        {
            foreach (string key in new[] { "out_trade_no", "body", "total_fee", "trade_type" })
                if (!order.IsSet(key))
                    throw new WxPayException("统一下单接口缺少必填参数" + key);
            string tradeNo = order.GetValue("out_trade_no").ToString();
            trades[tradeNo] = "NOTPAY";
            var result = new WxPayData();
            result.SetValue("return_code", "SUCCESS");
            result.SetValue("result_code", "SUCCESS");
            result.SetValue("code_url", "weixin://wxpay/bizpayurl?pr=" + tradeNo);
            return result;
        }

        public static WxPayData OrderQuery(WxPayData query)
        {
            var result = new WxPayData();
            string tradeNo = query.GetValue("out_trade_no")?.ToString() ?? "";
            result.SetValue("return_code", "SUCCESS");
            if (trades.TryGetValue(tradeNo, out string state))
                result.SetValue("trade_state", state);
            else
                result.SetValue("err_code", "ORDERNOTEXIST");
            return result;
        }

        /// <summary>Only a test calls this: the order counts as paid from now on.</summary>
        public static void MarkPaid(string outTradeNo) => trades[outTradeNo] = "SUCCESS";
    }
}
