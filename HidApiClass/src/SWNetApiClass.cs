/*
 * Opens a network responder device at a fixed address through SWNetApi. SWNet checks the link by
 * reading its system info, then starts reading, resets the callback and cache, starts the native
 * receive thread and registers a managed callback. The callback shares two static fields with the
 * rest of SWNet: boolbreak, which records whether the device was released, and the delegate
 * reference passed to native code. SWNetApi declares the cdecl imports of SWNetApi.dll, which hold
 * no managed state. Two enums and two structs describe responder kinds, answer modes and the shape
 * of a JSON responder message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using HidApiClass;
namespace HidApiClass
{
    /// <summary>
    /// Static wrapper that runs the native calls in the order the device needs. Only one device can
    /// be handled at a time, because all its state lives in static fields and in the native
    /// library.
    /// </summary>
    public class SWNet
    {
        /// <summary>
        /// Set to true by the callback on message 1, just before the device is released and closed,
        /// and back to false on message 2. Nothing else in this file changes it.
        /// </summary>
        public static bool boolbreak = false;
        /// <summary>
        /// Holds the delegate given to native code, so it is not collected while the library may
        /// still call it. Each OpenDevice call replaces it.
        /// </summary>
        public static SWNetApi.CallbackDelegate call_delegatenet;

        /// <summary>
        /// Target of the native callback. Message 1 sets boolbreak and then releases and closes the
        /// device from inside the callback. Message 2 only clears the flag, and any other message
        /// is ignored. param1 and param2 are not read. For example, msg = 1 leads to boolbreak =
        /// true, then SWNet_ReleaseCallBack, then SWNet_CloseDevice.
        /// </summary>
        public static void nullclasee(int msg, int param1, string param2)
        {
            if (msg == 1)
            {
                boolbreak = true;
                SWNET_ReleaseCloseDevice();
            }
            if (msg == 2)
            {
                boolbreak = false;
            }
        }
        /// <summary>
        /// Returns true only when open, the system-info read and InitCallBack all succeed. If open
        /// fails, it returns false without closing. If the info read or InitCallBack fails, it
        /// closes the device first. The results of StartRead, ReleaseCallBack, DelDevCacheCount,
        /// StartRecvThread and the callback registration are ignored.
        /// </summary>
        public static bool OpenDevice()
        {
            // 256 bytes of room for the system info. The contents are thrown away, so the read
            // serves only to confirm the device answers.
            byte[] pucSystemInfo = new Byte[256];
            // 60000 is also the default port named in the SWNet_OpenDevice description.
            UInt16 port = 60000;
            // The address is fixed here, so a device at any other address cannot be opened through
            // this method.
            if (SWNetApi.SWNet_OpenDevice("192.168.1.250", port))
            {
                if (!SWNetApi.SWNet_GetDeviceSystemInfo(pucSystemInfo))
                {
                    SWNetApi.SWNet_CloseDevice();
                    return false;
                }
            }
            else
            {

                return false;
            }
            // Each of the two sleeps blocks the calling thread for 100 ms, so a successful open
            // takes at least 200 ms plus the native calls.
            System.Threading.Thread.Sleep(100);
            SWNetApi.SWNet_StartRead();
            System.Threading.Thread.Sleep(100);
            // The release runs before InitCallBack, so calling OpenDevice a second time releases
            // before it initialises again.
            SWNetApi.SWNet_ReleaseCallBack();
            SWNetApi.SWNet_DelDevCacheCount();
            // If init fails, the device is closed and the method returns false.
            if (!SWNetApi.SWNet_InitCallBack())
            {
                SWNetApi.SWNet_CloseDevice();
                return false;
            }

            // The receive thread is started before the managed callback is registered two lines
            // below.
            SWNetApi.SWNet_StartRecvThread();

            // The new delegate goes into the static field before registration, so the reference
            // stays alive after this method returns.
            call_delegatenet = new SWNetApi.CallbackDelegate(nullclasee);
            // The returned Int32 is not checked, so OpenDevice returns true even if registration
            // fails.
            SWNetApi.SWNet_SetCallbackAddrWithJsonNoSort(call_delegatenet);
            return true;
        }
        /// <summary>
        /// 关闭网络抢答器释放RC代理
        /// </summary>
        public static void SWNET_ReleaseCloseDevice()
        {
            // Release comes before close, the reverse of the order OpenDevice sets up. This method
            // is also reached from the callback on message 1.
            SWNetApi.SWNet_ReleaseCallBack();
            SWNetApi.SWNet_CloseDevice();
        }
    }
    /// <summary>
    /// 网络抢答api控制类
    /// </summary>
    public class SWNetApi
    {
        #region NetAPI
        #region 抢答器控制接口
        /// <summary>
        /// 接口功能：打开设备
        ///     pucIPAddress：要打开的IP地址
        ///     iPort：        端口号(默认是60000)
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_OpenDevice(String pucIPAddress, UInt16 iPort);
        /// <summary>
        /// 接口功能：关闭设备
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SWNet_CloseDevice();
        /// <summary>
        /// 接口功能：重启设备
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_RebootDevice();

        /// <summary>
        /// Called by SWNet.OpenDevice only after the system-info check succeeds.
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_StartRead();

        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_StopRead();

        /// <summary>
        /// No length is passed. SWNet.OpenDevice gives it a 256-byte buffer.
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_GetDeviceSystemInfo(Byte[] pucSystemInfo);
        /// <summary>
        /// 接口功能：读取设备参数
        /// 参数：
        ///     pucDeviceType：要读取的设备类型
        ///     pucDeviceParam：设备参数指针
        ///     ucParamLength： 参数长度
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_ReadDeviceParam(out Byte pucDeviceType, Byte[] pucDeviceParam, Byte ucParamLength);
        /// <summary>
        /// 接口功能：设置设备参数
        /// 参数：
        ///     pucDeviceType：要设置的设备类型
        ///     pucDeviceParam：设备参数指针
        ///     ucParamLength： 参数长度
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_SetDeviceParam(Byte pucDeviceType, Byte[] pucDeviceParam, Byte ucParamLength);
        /// <summary>
        /// 接口功能：主机参数恢复默认
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_DefaultDeviceParam();
        /// <summary>
        /// 接口功能：读取网络参数
        /// 参数：
        ///     pucDeviceType：要读取的设备类型
        ///     pucDeviceNetParam：设备参数指针
        ///     ucParamLength： 参数长度
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_ReadDeviceNetParam(out Byte pucDeviceType, Byte[] pucDeviceNetParam, Byte ucParamLength);
        /// <summary>
        /// 接口功能：设置网络参数
        /// 参数：
        ///     pucDeviceType：要设置的设备类型
        ///     pucDeviceNetParam：设备参数指针
        ///     ucParamLength： 参数长度
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_SetDeviceNetParam(Byte pucDeviceType, Byte[] pucDeviceNetParam, Byte ucParamLength);
        /// <summary>
        /// 接口功能：网络参数恢复默认
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_DefaultDeviceNetParam();
        /// <summary>
        /// 接口功能：读取设备时间
        /// 参数：
        ///     pucDeviceTime：设备参数指针
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_ReadDeviceTime(Byte[] pucDeviceTime);
        /// <summary>
        /// 接口功能：设置设备时间
        /// 参数：
        ///     pucDeviceTime：设备参数指针
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_SetDeviceTime(Byte[] pucDeviceTime);
        /// <summary>
        /// 接口功能：读取白名单数据
        /// 参数：
        ///     pucWhiteList：白名单数据指针
        ///     piWhiteListNum：白名单数据个数
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_ReadWhiteList(Byte[] pucWhiteList, out UInt16 piWhiteListNum);
        /// <summary>
        /// 接口功能：写白名单数据
        /// 参数：
        ///     pucWhiteList：白名单数据指针
        ///     iWhiteListNum：白名单数据个数
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_WriteWhiteList(Byte[] pucWhiteList, UInt16 iWhiteListNum);
        /// <summary>
        /// 接口功能：清除所有白名单数据
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_DeleteAllWhiteList();
        /// <summary>
        /// 接口功能：删除一条白名单
        /// 参数：
        ///     pucWhiteList：白名单数据指针
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_DeleteOneWhiteList(Byte[] pucWhiteList);
        /// <summary>
        /// 接口功能：获取设备cache
        /// 参数：
        ///     pucDevJsonCache：Json数组指针
        ///     piDevCacheLength：Cache数据大小
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_GetDevCache(Byte[] pucDevJsonCache, out UInt16 piDevCacheLength);
        /// <summary>
        /// 接口功能：清除抢答器Cache
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_DelDevCacheCount();
        /// <summary>
        /// 初始化抢答器使用
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_InitCallBack();
        /// <summary>
        /// 释放抢答器使用
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_ReleaseCallBack();
        /// <summary>
        /// 接口功能：初始化接收代理
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWNet_StartRecvThread();
        /// <summary>
        /// 接口功能：设置回调函数，支持Json数组传输。
        /// 参数：
        ///     pfAddr：回调函数的地址
        /// 返回参数：
        ///     ture：表示成功
        ///     false：表示失败
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegate(Int32 msg, Int32 param1, String param2);
        /// <summary>
        /// Returns an Int32, unlike the Boolean results of the other calls. The delegate must stay
        /// referenced for as long as the library may use it, which SWNet does through
        /// call_delegatenet.
        /// </summary>
        [DllImport("SWNetApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SWNet_SetCallbackAddrWithJsonNoSort(CallbackDelegate pfAddr);
        #endregion

        #endregion
    }



    /// <summary>
    /// 抢答器设备类型
    /// </summary>
    public enum ResponderType
    {
        /// <summary>
        /// The explicit values 0 to 3 fix each member's number even if members are reordered.
        /// Casting any other integer to this enum still compiles but gives a value that names no
        /// member.
        /// </summary>
        奔流抢答器 = 3,
        有线抢答器 = 2,
        无线抢答器新款 = 1,
        无线抢答器 = 0
    }
    /// <summary>
    /// 抢答器答题类型:4种
    /// </summary>
    public enum RespondType
    {
        /// <summary>
        /// Explicit values 0 to 3 keep each mode's number fixed. A cast from any other integer
        /// yields an unnamed value.
        /// </summary>
        倒计时321结束后开始抢答 = 3,
        读题结束后再开始抢答 = 2,
        题目一出现就可以开始抢答 = 1,
        随时都可以抢答 = 0
    }
    /// <summary>
    /// json抢答结构体
    /// </summary>
    public struct ToRespondJson
    {
        /// <summary>
        /// default(ToRespondJson) leaves this field and the AttenceID list null. The DevSN property
        /// adds no check, so readers must handle null.
        /// </summary>
        private string devSN;
        /// <summary>
        /// 1：抢答器的序列号
        /// </summary>
        public string DevSN
        {
            get { return devSN; }
            set { devSN = value; }
        }
        /// <summary>
        /// 抢答的id列表
        /// </summary>
        public List<AttenceID> AttenceID;
    }
    /// <summary>
    /// id
    /// </summary>
    public struct AttenceID
    {
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }
    }
}
