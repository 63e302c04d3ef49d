/*
 * USB-only receiver wrapper. OpenDevice opens the first device, starts reading and the receive
 * thread, then registers GetData. GetData turns each JSON key packet into KeyEvent calls with a
 * decimal keypad ID and the key, and closes the device on an unplug message. Results come back as
 * status strings rather than codes.
 */
using System;
using System.Web.Script.Serialization;
using System.Threading;

namespace HidApiClass
{
    public class SWHid
    {
        public delegate void KeyDelegate(string keySN, string sInfo);


        /// <summary>
        /// The first argument is the ID as a decimal string and the second is the raw Key text;
        /// handlers are raised once per key.
        /// </summary>
        public KeyDelegate KeyEvent;

        public static SWHidApi.CallbackDelegate call_delegatehid;

        public void GetData(int msg, int param1, string param2)
        {
                if (msg == 1)//设备断开
                {
                    SWHid_ReleaseCloseDevice();
                }
                if (msg == 2)//按键信息
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    ToJsonMy3 ksentity = jss.Deserialize<ToJsonMy3>(param2);
                    for (int i = 0; i < ksentity.AnswerKey.Count; i++)
                    {
                        // For example, hex "1F" becomes "31".
                        string ID = Convert.ToInt64(ksentity.AnswerKey[i].ID, 16).ToString();
                        string Key = ksentity.AnswerKey[i].Key;
                        KeyEvent?.Invoke(ID, Key);
                    }
                }

        }

        public string OpenDevice()
        {
            SWHidApi.SWHid_ReleaseCallBack();
            if (SWHidApi.SWHid_GetUsbCount() <= 0)
            {
                return "请检查信号接收器是否连接";
            }
            if (SWHidApi.SWHid_OpenDevice(0))
            {
                byte[] data = new byte[256];
                if (!SWHidApi.SWHid_GetDeviceSystemInfo(data))
                {
                    SWHidApi.SWHid_CloseDevice();
                    return "获取信号接收器信息失败";
                }
            }
            else
            {
                return "信号接收器打开失败";
            }
            // The 100 ms pauses bracket StartRead. The callback is released again after reading
            // starts, before the new one is initialised and registered.
            Thread.Sleep(100);
            SWHidApi.SWHid_StartRead();
            Thread.Sleep(100);
            SWHidApi.SWHid_ReleaseCallBack();
            SWHidApi.SWHid_DelDevCacheCount();
            bool InitSuccess = SWHidApi.SWHid_InitCallBack();
            SWHidApi.SWHid_StartRecvThread();
            // The delegate is kept in a static field, so it stays referenced while native code
            // holds it.
            call_delegatehid = new SWHidApi.CallbackDelegate(GetData);
            // A new delegate is made on every open and replaces the static one, which all SWHid
            // instances share.
            SWHidApi.SWHid_SetCallbackAddrWithJsonNoSort(call_delegatehid);
            if (InitSuccess)
            {
                return "接收器初始化成功";
            }
            return "接收器初始化失败！";
        }

        //设备关闭
        public void SWHid_ReleaseCloseDevice()
        {
            SWHidApi.SWHid_ReleaseCallBack();
            SWHidApi.SWHid_CloseDevice();
        }
    }
}
