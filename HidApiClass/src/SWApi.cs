/*
 * Opens a USB or TCP answer receiver through SWHidApi or SWNetApi and turns its JSON packets into
 * per-keypad events. The constructor sets the device type first and then the data type. The data
 * type's setter picks GetAnswerData or GetRespondData and stores it in a static delegate, which
 * OpenDevice later registers with the native side. Each packet's hexadecimal keypad IDs become
 * decimal strings raised through AnswerEvent or KeyEvent, and an unplug message closes the device.
 */
using System;
using System.Web.Script.Serialization;
using System.Threading;
namespace HidApiClass
{
    public class SWApi
    {

        public SWApi()
        {
            deviceType = DeviceType.sw_usb;
            dataType = DataType.答题器数据;
        }

        public SWApi(DeviceType deviceType)
        {
            this.deviceType = deviceType;
            this.dataType = DataType.答题器数据;
        }

        /// <summary>
        /// deviceType must be assigned before dataType, because the dataType setter reads it to
        /// choose which static delegate to fill.
        /// </summary>
        public SWApi(DeviceType deviceType,DataType dataType)
        {
            this.deviceType = deviceType;
            this.dataType = dataType;
        }

        /// <summary>
        /// Fixed after construction, because OpenDevice and SWHid_ReleaseCloseDevice branch on it.
        /// sw_db52 matches none of their branches, so OpenDevice returns 接收器初始化失败 for it and
        /// closing does nothing.
        /// </summary>
        DeviceType deviceType { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public enum DeviceType
        {
            sw_usb,    //USB连接类型
            sw_tcp,    //网络连接类型
            sw_db52
        }


        /// <summary>
        ///抢答器模式
        /// </summary>
        public enum DataType
        {
            答题器数据,    //答题器模式
            抢答器数据,    //抢答器模式
        }


        /// <summary>
        /// Write-only: the value is not stored, only used to pick a handler, and for sw_db52
        /// neither delegate is set. The delegates are static, so constructing a later SWApi
        /// replaces the handler of an earlier one, and callbacks then reach only the newest
        /// instance's events.
        /// </summary>
        DataType dataType
        {
            set
            {//值为0答题器模式
                if (value==DataType.答题器数据 && deviceType == DeviceType.sw_usb)
                {
                    call_delegatehid = new SWHidApi.CallbackDelegate(GetAnswerData);
                }
                if(value==DataType.抢答器数据 && deviceType == DeviceType.sw_usb)
                {
                    call_delegatehid = new SWHidApi.CallbackDelegate(GetRespondData);
                }
                if (value==DataType.答题器数据 && deviceType == DeviceType.sw_tcp)
                {
                    call_delegatenet = new SWNetApi.CallbackDelegate(GetAnswerData);
                }
                if (value == DataType.抢答器数据 && deviceType == DeviceType.sw_tcp)
                {
                    call_delegatenet = new SWNetApi.CallbackDelegate(GetRespondData);
                }
            }
        }

        /// <summary>
        /// 答题器回调事件
        /// </summary>
        public Action<string, string> AnswerEvent;

        //抢答器
        public Action<string> KeyEvent;

        #region 数据读取
        //答题器数据
        public void GetAnswerData(int msg, int param1, string param2)
        {
                // msg 1 releases and closes the receiver, msg 2 carries JSON, and any other value
                // is ignored. param1 is not read.
                if (msg == 1)
                {
                        SWHid_ReleaseCloseDevice();
                }
                if(msg==2)
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    ToJsonMy3 jm = jss.Deserialize<ToJsonMy3>(param2);
                    for (int i = 0; i < jm.AnswerKey.Count; i++)
                    {
                        // For example, "00A1" gives 161 and is passed on as "161". An ID that is
                        // not hexadecimal throws FormatException out of the callback.
                        string ID = System.Convert.ToInt64(jm.AnswerKey[i].ID, 16).ToString();
                        string Key = jm.AnswerKey[i].Key;
                        // Raised once per key, in packet order; with no subscriber nothing
                        // happens.
                        AnswerEvent?.Invoke(ID, Key);
                    }
                }
        }

        /// <summary>
        /// 抢答器识别信息
        /// </summary>
        /// <param name="msg">消息类型</param>
        /// <param name="param1">设备类型</param>
        /// <param name="param2">json数据</param>
        public void GetRespondData(int msg, int param1, string param2)
        {
            if (msg == 1)//拔出信号接收器
            {
                SWHid_ReleaseCloseDevice();
                return;
            }
            if (msg == 2)//数据包
            {
                JavaScriptSerializer jsonserializer = new JavaScriptSerializer();
                ToRespondJson jsonentity = jsonserializer.Deserialize<ToRespondJson>(param2);
                for (int i = 0; i < jsonentity.AttenceID.Count; i++)
                {
                    string ID = Convert.ToInt64(jsonentity.AttenceID[i].ID, 16).ToString();
                    KeyEvent?.Invoke(ID);
                }
                    
            }
        }
        #endregion

        #region 设备打开关闭
        /// <summary>
        /// 抢答器的基础
        /// </summary>
        public enum BaseState
        {
            正在抢答中 = -2,
            状态未知 = -1,
            请检查信号接收器是否连接 = 0,
            获取信号接收器信息失败 = 1,
            信号接收器打开失败 = 2,
            接收器初始化成功 = 3,
            接收器初始化失败 = 4,
            有线抢答器打开端口时失败 = 5,
            有线抢答器打开端口成功 = 6,
            新款抢答器接收器打开端口失败 = 7,
            新款抢答器接收器打开端口成功 = 8,
        }

        /// <summary>
        /// Static, so the delegate stays referenced while the native library holds its pointer. It
        /// is shared by all instances.
        /// </summary>
        public static SWHidApi.CallbackDelegate call_delegatehid;

        public static SWNetApi.CallbackDelegate call_delegatenet;
        /// <summary>
        /// 设备打开
        /// </summary>
        public BaseState OpenDevice()
        {
            try
            {

                bool InitSuccess = false;
                // The call only has to succeed; the contents of this buffer are not read.
                byte[] systeminfo = new byte[256];

                //USB
                if (deviceType == DeviceType.sw_usb)
                {
                    // Clears any callback left from an earlier open before the device is touched.
                    SWHidApi.SWHid_ReleaseCallBack();
                    if (SWHidApi.SWHid_GetUsbCount() <= 0)
                    {
                        return BaseState.请检查信号接收器是否连接;
                    }
                    // Opens device index 0; the count check above only requires that the count be
                    // positive.
                    if (SWHidApi.SWHid_OpenDevice(0))
                    {
                        if (!SWHidApi.SWHid_GetDeviceSystemInfo(systeminfo))
                        {
                            SWHidApi.SWHid_CloseDevice();
                            return BaseState.获取信号接收器信息失败;
                        }
                    }
                    else
                    {
                        return BaseState.信号接收器打开失败;
                    }
                    // The order is: clear the cache, initialise callbacks, start the receive
                    // thread, then register the handler. InitSuccess reflects only the init step.
                    SWHidApi.SWHid_DelDevCacheCount();
                    InitSuccess = SWHidApi.SWHid_InitCallBack();
                    SWHidApi.SWHid_StartRecvThread();
                    SWHidApi.SWHid_SetCallbackAddrWithJsonNoSort(call_delegatehid);
                }
          
                //TCP
                if (deviceType == DeviceType.sw_tcp)
                {
                    // The address and port are fixed here.
                    if (SWNetApi.SWNet_OpenDevice("192.168.1.250",60000))
                    {
          
                        if (!SWNetApi.SWNet_GetDeviceSystemInfo(systeminfo))
                        {
                            SWNetApi.SWNet_CloseDevice();
                            return BaseState.获取信号接收器信息失败;
                        }
                    }
                    else
                    {
                        return BaseState.信号接收器打开失败;
                    }
                    // Unlike the USB path, TCP starts reading first, with 100 ms pauses around it,
                    // and releases the old callback only after that.
                    Thread.Sleep(100);
                    SWNetApi.SWNet_StartRead();
                    Thread.Sleep(100);
                    SWNetApi.SWNet_ReleaseCallBack();
                    SWNetApi.SWNet_DelDevCacheCount();
                    InitSuccess = SWNetApi.SWNet_InitCallBack();
                    SWNetApi.SWNet_StartRecvThread();
                    SWNetApi.SWNet_SetCallbackAddrWithJsonNoSort(call_delegatenet);
                }

                if (InitSuccess)
                {
                    return BaseState.接收器初始化成功;
                }
                return BaseState.接收器初始化失败;

            }
            catch (Exception)
            {
                // Any exception, including one from a native call, is reported as an open failure
                // and not rethrown.
                return BaseState.信号接收器打开失败;
            }
        }

        //设备关闭
        public void SWHid_ReleaseCloseDevice()
        {
            if (deviceType == DeviceType.sw_usb)
            {
                SWHidApi.SWHid_ReleaseCallBack();
                SWHidApi.SWHid_CloseDevice();
            }
            if (deviceType == DeviceType.sw_tcp)
            {
                SWNetApi.SWNet_ReleaseCallBack();
                SWNetApi.SWNet_CloseDevice();
            }
        }
        #endregion
    }
}
