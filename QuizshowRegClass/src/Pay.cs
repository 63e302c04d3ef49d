/*
 * Sells a license through WeChat Pay or Alipay. Makeorder picks the channel, and the channel
 * method creates an order with the payment service, renders the returned payment link as a QR code
 * image and hands back a tip text. It then starts a background thread that polls the order once
 * per second for up to 600 tries. That thread raises DoSuccessProcessEvent as soon as the order is
 * paid, or DoFailedProcessEvent when the tries run out. Both events fire on the polling thread, so
 * Windows Forms handlers must marshal to the UI thread. out_trade_no, myThread and serviceClient
 * are overwritten by each new order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using WxPayAPI;
using ThoughtWorks.QRCode.Codec;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Security.Cryptography;
using Com.Alipay;
using DataClass;
using DataClass.CheckString;
using Aop.Api;
using Com.Alipay.Domain;
using Com.Alipay.Business;
using Com.Alipay.Model;
namespace QuizshowRegClass
{
    public enum PayType { wepay, alipay }
   /// <summary>
    /// 购买支付类
   /// </summary>
    public class PayClass
    {
        /// <summary>
        /// Holds only the most recently started polling thread; a new order replaces the reference
        /// without stopping an earlier thread.
        /// </summary>
        public Thread myThread; //查询线程
        public String  out_trade_no = "";
        /// <summary>
        /// Created by MakeAlipayOrder and read by AlipayLoopQuery, so Alipay polling depends on
        /// that method having run first.
        /// </summary>
        private IAlipayTradeService serviceClient;

        ////支付成功
        public delegate void DoSuccessProcessDelegate();
        /// <summary>
        /// Raised at most once per polling loop, when that loop sees the order paid; the loop then
        /// returns.
        /// </summary>
        public event DoSuccessProcessDelegate DoSuccessProcessEvent;
        ////支付失败
        public delegate void DoFailedProcessDelegate() ;
        /// <summary>
        /// Raised once when a polling loop has used all 600 tries without a paid result.
        /// </summary>
        public event DoFailedProcessDelegate DoFailedProcessEvent;

        //生成下单支付
        public void Makeorder(PayType paytype,string softname,float price,out string strtip, out Image image)
        {
            // Any value other than wepay, including an undefined enum value, goes to Alipay.
            if (paytype == PayType.wepay)
            {
                MakeWepayOrder(softname,price,out strtip,out image);
            }
            else
            {
                MakeAlipayOrder(softname, price, out strtip, out image);
            }
        }

        //****************微信支付-生成下单支付****************
        public void MakeWepayOrder(string softname, float price, out string strtip, out Image image)
        {
            WxPayData data = new WxPayData();
            data.SetValue("body", softname);//商品或支付单简要描述
            data.SetValue("attach", "");  //附加数据，在查询API和支付通知中原样返回，该字段主要用于商户携	带订单的自定义数据

            // The generated number is kept in the public field so the caller can read it, and it
            // is also what the polling thread receives.
            out_trade_no = WxPayApi.GenerateOutTradeNo();
            data.SetValue("out_trade_no", out_trade_no);//商户订单号

            // total_fee is counted in fen, so the yuan price is multiplied by 100; a price of 300
            // gives 30000.
            data.SetValue("total_fee", price * 100); //总金额(以分为单位)
            data.SetValue("time_start", DateTime.Now.ToString("yyyyMMddHHmmss"));//交易起始时间
            // The order expires ten minutes after creation, the same span as the 600 one-second
            // polls in WepayLoopQuery.
            data.SetValue("time_expire", DateTime.Now.AddMinutes(10).ToString("yyyyMMddHHmmss")); //交易结束时间
            data.SetValue("goods_tag", "jjj");//商品标记
            data.SetValue("trade_type", "NATIVE");//交易类型
            data.SetValue("product_id", "123456789"); //商品ID


            WxPayData result = WxPayApi.UnifiedOrder(data);//调用统一下单接口
            // code_url is the payment link that becomes the QR image.
            string url = result.GetValue("code_url").ToString();//获得统一下单接口返回的二维码链接

            //------------生成支付二维码
            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
            qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
            qrCodeEncoder.QRCodeVersion = 0;
            qrCodeEncoder.QRCodeScale = 4;
            image = qrCodeEncoder.Encode(url, Encoding.UTF8);
            // strtip stays empty on the WeChat path; only the Alipay path fills it with a status
            // message.
            strtip = "";


            //------------开启查询线程
            myThread = new Thread(new ParameterizedThreadStart(WepayLoopQuery));
            // The order number is passed as the thread argument, so the loop queries this order
            // even if the field changes later.
            myThread.Start(data.GetValue("out_trade_no"));
        }


        //微信支付-开启查询线程
        public void WepayLoopQuery(object o)
        {
            WxPayData queryOrderInput = new WxPayData();
            queryOrderInput.SetValue("out_trade_no", o);


            // 600 iterations with a one-second sleep before each query give about ten minutes,
            // matching time_expire.
            for (int i = 0; i < 600; i++)
            {
                Thread.Sleep(1000);//休眠1秒

                //// 获取查询结果
                WxPayData queryresult = WxPayApi.OrderQuery(queryOrderInput);

                // Only a trade_state of exactly "SUCCESS" ends the loop early; any other state, or
                // a reply without trade_state, keeps it polling.
                if (queryresult.IsSet("trade_state") &&
                    queryresult.GetValue("trade_state").ToString() == "SUCCESS")//支付成功
                {

                    DoSuccessProcessEvent?.Invoke();//支付成功处理

                    return;
                }

            }

            //超时后不再查询
            DoFailedProcessEvent?.Invoke();
        }



        //****************支付宝支付-生成下单支付****************
        public void MakeAlipayOrder(string softname, float price, out string strtip, out Image image)
        {
            // The client is stored in the field because AlipayLoopQuery reuses it for its queries.
            serviceClient = F2FBiz.CreateClientInstance(Config.serverUrl, Config.appId,
            Config.merchant_private_key, Config.version, Config.sign_type, Config.alipay_public_key, Config.charset);

            string serverUrl = Config.serverUrl;
            DefaultAopClient client = new DefaultAopClient(serverUrl, Config.appId, Config.merchant_private_key, "json", "1.0",
                "RSA2", Config.alipay_public_key, Config.charset, false);

            AlipayTradePrecreateContentBuilder builder = this.BuildPrecreateContent(price, softname);
            string out_trade_no = builder.out_trade_no;

            AlipayF2FPrecreateResult precreateResult = serviceClient.tradePrecreate(builder);
            //调用返回结果
            image = null;
            switch (precreateResult.Status)
            {
                case ResultEnum.SUCCESS:
                    this.DoWaitProcess(precreateResult, out image);
                    strtip = "订单已创建，请扫码支付…………";
                    break;
                case ResultEnum.FAILED:
                    // The service's response body is shown after the failure text.
                    strtip = precreateResult.response.Body;
                    strtip = "订单创建失败" + strtip;
                    break;
                case ResultEnum.UNKNOWN:
                    // A null response means no reply came back, which is reported as a
                    // configuration or network problem; otherwise it is reported as a system
                    // error.
                    strtip = (precreateResult.response == null) ? "配置或网络异常，请检查后重试" : "系统异常，请更新外部订单后重新发起请求";
                    strtip = "未知错误：" + strtip;
                    break;
                default:
                    strtip = "未知状态";
                    break;
            }
        }

        /// <summary>
        /// 构造下单请求参数
        /// </summary>
        private AlipayTradePrecreateContentBuilder BuildPrecreateContent(float float_money, string softname)
        {
            // The new number goes into the out_trade_no field as well as the builder, so the
            // caller sees the Alipay order number too.
            out_trade_no = CheckString.GenerateOrderNumber();

            // total_amount below takes the float's default text form; a price of 300 gives "300".
            AlipayTradePrecreateContentBuilder builder = new AlipayTradePrecreateContentBuilder();
            // 卖家支付宝账号ID
            builder.seller_id = Config.pid;
            // (必填) 外部订单号，需要保证在商户端不重复
            builder.out_trade_no = out_trade_no;
            // (必填) 订单总金额
           
            builder.total_amount = float_money.ToString();
            // (必填) 订单标题
              builder.subject = softname;

            // A ten-minute timeout matches the 600 one-second polls in AlipayLoopQuery.
            builder.timeout_express = "10m";
            builder.body = "";
            builder.store_id = "test store id";
            builder.operator_id = "test";

            List<GoodsInfo> goodsInfoList = new List<GoodsInfo>();

            // The goods list holds one fixed entry whose values do not follow softname or price;
            // the order total comes from total_amount.
            GoodsInfo goodsInfo = new GoodsInfo();
            goodsInfo.goods_id = "goods id";
            goodsInfo.goods_name = "goods name";
            goodsInfo.price = "0.01";
            goodsInfo.quantity = "1";
            goodsInfoList.Add(goodsInfo);

            builder.goods_detail = goodsInfoList;

            return builder;
        }

        //****************支付宝支付-生成二维码并开启查询****************
        private void DoWaitProcess(AlipayF2FPrecreateResult precreateResult,out Image image)
        {
            //生成支付二维码
            string url = precreateResult.response.QrCode;

            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
            qrCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
            qrCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.H;
            qrCodeEncoder.QRCodeScale = 3;
            // Version 8 with error correction H and scale 3 fixes the symbol size, unlike the
            // WeChat path, which uses level M, scale 4 and version 0.
            qrCodeEncoder.QRCodeVersion = 8;
                     
            image = qrCodeEncoder.Encode(url, Encoding.UTF8);

            ////开启查询线程
            myThread = new Thread(new ParameterizedThreadStart(AlipayLoopQuery));
            // Polling uses the OutTradeNo echoed in the response, not the field.
            myThread.Start(precreateResult.response.OutTradeNo);
        }



        //支付宝支付-开启查询线程
        public void AlipayLoopQuery(object o)
        {
            AlipayF2FQueryResult result = new AlipayF2FQueryResult();
            // 600 tries at 1000 ms each give about ten minutes, matching timeout_express.
            int maxQueryRetry = 600;
            int queryInterval = 1000;
            string out_trade_no = o.ToString();

            for (int retryCount = 1; retryCount <= maxQueryRetry; retryCount++)
            {
                Thread.Sleep(queryInterval);//休眠1秒

                // 获取查询结果
               result= serviceClient.tradeQuery(out_trade_no);
               // A null result or any status other than SUCCESS keeps the loop polling.
               if ((result != null) && (result.Status == ResultEnum.SUCCESS))
               {
                   DoSuccessProcessEvent?.Invoke();//支付成功处理                  
                   return;
               }
            }

            //超时后不再查询
            DoFailedProcessEvent?.Invoke();
        }

    }
}
