/*
 * Declares the managed entry points into the native SWHidApi.dll for a USB HID device: counting
 * and describing attached devices, opening one by index, starting and stopping reads, reading and
 * writing parameters, time, white list and cache, and registering a callback. Every member is a
 * static cdecl P/Invoke, and no managed state is kept. Open and close take no handle, so the open
 * device is tracked inside the native library and the other calls act on it. Boolean results are
 * marshalled as 4-byte Win32 BOOL values. Each Byte[] goes across as a pointer to its first
 * element, so the caller has to size every buffer.
 */
using System;
using System.Runtime.InteropServices;
namespace HidApiClass
{
    //hidapi控制类
    public class SWHidApi
    {
        #region HidApi
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SWHid_DllInt();
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SWHid_GetUsbCount();
        /// <summary>
        /// No buffer length is passed, so pucDeviceInfo must already hold as many bytes as the
        /// library writes for one device.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_GetUsbInfo(UInt16 iIndex, Byte[] pucDeviceInfo);
        /// <summary>
        /// 打开设备
        /// </summary>
        /// <param name="iIndex">要打开的索引号（序号）</param>
        /// <returns>true成功，false失败</returns>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_OpenDevice(UInt16 iIndex);
        /// <summary>
        /// 关闭设备
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SWHid_CloseDevice();
        /// <summary>
        /// 重启设备
        /// </summary>
        /// <returns>true成功，false失败</returns>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_RebootDevice();

        /// <summary>
        /// Starts reading on the device opened by SWHid_OpenDevice; SWHid_StopRead is its
        /// counterpart.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_StartRead();

        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_StopRead();
        /// <summary>
        /// 获取设备系统信息
        /// </summary>
        /// <param name="pucSystemInfo">系统信息缓冲区</param>
        /// <returns>true成功，false失败</returns>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_GetDeviceSystemInfo(Byte[] pucSystemInfo);
        /// <summary>
        /// The device type comes back through the out byte. ucParamLength is a Byte, so at most 255
        /// parameter bytes can be requested, and pucDeviceParam must be at least that long.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_ReadDeviceParam(out Byte pucDeviceType, Byte[] pucDeviceParam, Byte ucParamLength);

        /// <summary>
        /// Same layout as the read call, in the other direction: the type byte plus up to 255 bytes
        /// taken from pucDeviceParam.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_SetDeviceParam(Byte pucDeviceType, Byte[] pucDeviceParam, Byte ucParamLength);

        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_DefaultDeviceParam();

        /// <summary>
        /// Time is exchanged as raw bytes with no length argument, so the buffer size is fixed by
        /// the library.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_ReadDeviceTime(Byte[] pucDeviceTime);
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_SetDeviceTime(Byte[] pucDeviceTime);
        /// <summary>
        /// piWhiteListNum receives the number of entries written into pucWhiteList. No capacity is
        /// passed, so the buffer must fit the largest list the device returns.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_ReadWhiteList(Byte[] pucWhiteList, out UInt16 piWhiteListNum);
        /// <summary>
        /// iWhiteListNum tells the library how many entries to take from pucWhiteList.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_WriteWhiteList(Byte[] pucWhiteList, UInt16 iWhiteListNum);
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_DeleteAllWhiteList();
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_DeleteOneWhiteList(Byte[] pucWhiteList);
        /// <summary>
        /// piDevCacheLength receives how many bytes were written, which is at most 65535 because it
        /// is a UInt16.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_GetDevCache(Byte[] pucDevJsonCache, out UInt16 piDevCacheLength);
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_DelDevCacheCount();
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_InitCallBack();
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_ReleaseCallBack();
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Boolean SWHid_StartRecvThread();

        /// <summary>
        /// param2 is marshalled from a native string on each call. A delegate passed to
        /// SWHid_SetCallbackAddrWithJsonNoSort must stay referenced from managed code while the
        /// library can call it, or the garbage collector may free it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CallbackDelegate(Int32 msg, Int32 param1, String param2);
        /// <summary>
        /// Returns an Int32 rather than the Boolean used by the other calls.
        /// </summary>
        [DllImport("SWHidApi.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SWHid_SetCallbackAddrWithJsonNoSort(CallbackDelegate pfAddr);
        
        #endregion
    }
}
