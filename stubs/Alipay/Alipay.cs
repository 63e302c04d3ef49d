// Billing stand-in for the Alipay face-to-face SDK (Com.Alipay*, Aop.Api), with the members that the
// program calls. It reaches no server: an order is kept in memory, its QR link is made from the order
// number, an amount that is not a positive number is refused, and every order stays unpaid unless a
// test marks it paid with F2FBiz.MarkPaid.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using Aop.Api.Response;
using Com.Alipay.Business;
using Com.Alipay.Domain;
using Com.Alipay.Model;

namespace Com.Alipay
{
    public class Config
    {
        public static string serverUrl = "";
        public static string appId = "";
        public static string pid = "";
        public static string merchant_private_key = "";
        public static string alipay_public_key = "";
        public static string version = "1.0";
        public static string sign_type = "RSA2";
        public static string charset = "utf-8";
    }

    public class F2FBiz
    {
        internal static readonly ConcurrentDictionary<string, bool> paid = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Every argument is ignored here and no gateway client is configured. The SDK's
        /// CreateClientInstance, by contrast, builds its client from the server URL, app ID, keys,
        /// version, signing type and charset.
        /// </summary>
        public static IAlipayTradeService CreateClientInstance(string serverUrl, string appId, string merchant_private_key, string version,
            string sign_type, string alipay_public_key, string charset)
        {
            return new AlipayTradeService();
        }

        /// <summary>Only a test calls this: the order counts as paid from now on.</summary>
        public static void MarkPaid(string outTradeNo) => paid[outTradeNo] = true;
    }

    class AlipayTradeService : IAlipayTradeService
    {
        public AlipayF2FPrecreateResult tradePrecreate(AlipayTradePrecreateContentBuilder builder)
        {
            var result = new AlipayF2FPrecreateResult { response = new AlipayTradePrecreateResponse { OutTradeNo = builder.out_trade_no } };
            if (!decimal.TryParse(builder.total_amount, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount) || amount <= 0)
            {
                result.Status = ResultEnum.FAILED;
                result.response.Body = "{\"code\":\"40004\",\"msg\":\"Business Failed\",\"sub_msg\":\"total_amount 不是正数: " + builder.total_amount + "\"}";
                return result;
            }
            F2FBiz.paid[builder.out_trade_no] = false;
            result.Status = ResultEnum.SUCCESS;
            result.response.QrCode = "https://qr.alipay.com/" + builder.out_trade_no;
            result.response.Body = "{\"code\":\"10000\",\"msg\":\"Success\",\"out_trade_no\":\"" + builder.out_trade_no + "\"}";
            return result;
        }

        public AlipayF2FQueryResult tradeQuery(string outTradeNo)
        {
            bool known = F2FBiz.paid.TryGetValue(outTradeNo, out bool isPaid);
            return new AlipayF2FQueryResult { Status = !known ? ResultEnum.FAILED : isPaid ? ResultEnum.SUCCESS : ResultEnum.UNKNOWN };
        }
    }
}

namespace Com.Alipay.Business
{
    public interface IAlipayTradeService
    {
        AlipayF2FPrecreateResult tradePrecreate(AlipayTradePrecreateContentBuilder builder);
        AlipayF2FQueryResult tradeQuery(string outTradeNo);
    }
}

namespace Com.Alipay.Domain
{
    public class GoodsInfo
    {
        public string goods_id { get; set; }
        public string goods_name { get; set; }
        public string price { get; set; }
        public string quantity { get; set; }
    }

    public class AlipayTradePrecreateContentBuilder
    {
        public string seller_id { get; set; }
        public string out_trade_no { get; set; }
        public string total_amount { get; set; }
        public string subject { get; set; }
        public string timeout_express { get; set; }
        public string body { get; set; }
        public string store_id { get; set; }
        public string operator_id { get; set; }
        public List<GoodsInfo> goods_detail { get; set; }
    }
}

namespace Com.Alipay.Model
{
    public enum ResultEnum { SUCCESS, FAILED, UNKNOWN }

    public class AlipayF2FPrecreateResult
    {
        public ResultEnum Status { get; set; }
        public AlipayTradePrecreateResponse response { get; set; }
    }

    public class AlipayF2FQueryResult
    {
        public ResultEnum Status { get; set; }
    }
}

namespace Aop.Api.Response
{
    public class AlipayTradePrecreateResponse
    {
        public string Body { get; set; }
        public string QrCode { get; set; }
        public string OutTradeNo { get; set; }
    }
}

namespace Aop.Api
{
    /// <summary>The gateway client's settings; the stand-in sends nothing.</summary>
    public class DefaultAopClient
    {
        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format, string version, string signType,
            string alipayPublicKey, string charset, bool keyFromFile)
        {
        }
    }
}
