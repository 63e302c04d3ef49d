/*
 * Declares a managed binding to a native voting SDK, made of four parts. ToJsonMy3 and AnswerKey
 * are the JSON shapes for answer packets. The delegate types are callbacks that native code
 * invokes. The enums hold connection, vote, parameter and keypad-result codes, all passed as plain
 * ints. SunVoteDll wraps private P/Invoke imports in public virtual A-suffixed methods. Callers
 * use those wrappers, so a subclass can send the same calls to another library by overriding them.
 * The imports return only int codes, and the delegate types carry strings from native code back to
 * managed handlers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace HidApiClass
{
    /// <summary>
    /// Target type for JavaScriptSerializer in the SWApi and SWHid handlers: a packet's device
    /// serial and its list of key presses. AnswerKey is a public field rather than a property, and
    /// the serializer fills both kinds of member.
    /// </summary>
    public struct ToJsonMy3
    {
        public string DevSN { get; set; }

        public List<AnswerKey> AnswerKey;
    }

    /// <summary>
    /// One key press. The handlers turn ID, which is hexadecimal text, into decimal with
    /// Convert.ToInt64(ID, 16), so "1F" becomes "31". Key is passed on unchanged.
    /// </summary>
    public struct AnswerKey
    {
        public string ID { get; set; }

        public string Key { get; set; }

        public string Time { get; set; }
    }

    /// <summary>
    /// Wraps the library named by DllPath. The imports are private statics, except VoteStart2. Each
    /// public virtual A method forwards its arguments unchanged and returns the native int as is.
    /// SunVoteDll64 overrides these methods to reach the x64 library instead.
    /// </summary>
    public class SunVoteDll
    {
        /// <summary>
        /// The library is found by the normal DLL search and loaded only when the first import is
        /// called. A missing file therefore surfaces as DllNotFoundException at that call, not when
        /// the object is constructed.
        /// </summary>
        private const string DllPath = "SunVoteSDK.dll"; //sdk.dll路径，默认为当前目录
        /// <summary>
        /// True when pointers are 8 bytes, that is, in a 64-bit process. Such a process cannot load
        /// a 32-bit library, and a 32-bit process cannot load a 64-bit one.
        /// </summary>
        public static bool Is64Exe()
        {
            return IntPtr.Size == 8;
        }

        #region 枚举定义

        /// <summary>
        /// Cdecl must match the convention the native library uses when it calls back. Native code
        /// receives only a function pointer, so the delegate instance must stay referenced from
        /// managed code while it is registered, or the garbage collector may collect it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ConnectEventCallbackDelegate(int iBaseID, int iMode, string sInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void HDParamEventCallbackDelegate(int iBaseID, int iMode, string sInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void VoteEventCallbackDelegate(int iBaseID, int iMode, string sInfo);

        /// <summary>
        /// Unlike the other callbacks, key events arrive already split into base ID, keypad ID,
        /// serial, mode and a float time, plus the info string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void KeyEventCallbackDelegate(int iBaseID, int KeyID, string keySN, int iMode, float Time, string sInfo);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogEventCallbackDelegate(string sInfo);

        //连接类型
        public enum ConnectType
        {
            /// <summary>
            /// These values are passed to Connect as the int iMode, so they must match the native
            /// numbering.
            /// </summary>
            conn_type_usb = 1,      //USB连接类型
            conn_type_tcpip = 2,     //网络连接类型
        }

        //表决类型
        public enum VoteType
        {
            /// <summary>
            /// The values are not contiguous; 3 and 6 to 8, among others, are absent. They are cast
            /// to int for the iMode of VoteStart or VoteStart2.
            /// </summary>
            VoteType_Free = 0,                                //自由抢答
            VoteType_Signin = 1,                              //签到
            VoteType_Vote = 2,                                //表决
            VoteType_Number = 4,                              //数字
            VoteType_TrueFalse = 5,                           //是非
            VoteType_KeyPadTest = 9,                          //终端闪显测试
            VoteType_Choice = 10,                             //单选择
            VoteType_Sequence = 11,                           //选择题
            VoteType_FillBlanks = 12,                         //填空题
            VoteType_Quiz = 13,                               //快问快答
            VoteType_Examination = 14,                        //考分、问卷
            VoteType_Homework = 15,                           //作业
            VoteType_Election = 22,                           //选举（单选、多选）
            VoteType_KeyPadPair = 40,                         //终端设置2.4G配对 
            VoteType_continue = 100,                          //允许继续，快问快答使用
            VoteType_submitAndContinue = 101,                 //提交并继续，快问快答使用
            VoteType_End = 102,                               //结束,快问快答使用
        }

        //参数类型
        public enum ParamType
        {
            //基站设置及状态信息

            BaseStation_RFPower = 1,				//发射功率
            BaseStation_Channel = 2,				//通讯频道
            BaseStation_CommunicationChannels = 3,	//手机可使用的通道数
            BaseStation_IP = 4,						//IP
            BaseStation_MAC = 5,					//MAC
            BaseStation_SubnetMask = 6,				//子网掩码
            BaseStation_Gateway = 7,				//网关
            BaseStation_Title = 8,					//标题
            BaseStation_ID = 9,						//ID
            BaseStation_SN = 10,					//序列号
            BaseStation_Version = 11,				//版本
            /// <summary>
            /// PairCode and MatchCode share 12, and the KeyPad_ entries further down repeat 17 to
            /// 24 and 35. Such aliases are interchangeable once cast to int. However, Enum.ToString
            /// cannot tell which name was meant, and a switch cannot list two names with the same
            /// value as separate cases.
            /// </summary>
            BaseStation_PairCode = 12,				//配对码, 2.4G终端:表示终端组；3.0LAN:表示配对码
            BaseStation_MatchCode = 12,				//匹配码, 2.4G终端:表示终端组；3.0LAN:表示配对码

            SoftwareDongle_VerifyPWD = 13,			//验证密码
            SoftwareDongle_A_PWD = 14,				//程序加密
            SoftwareDongle_A_Zone = 15,				//程序加密密匙

            SoftwareDongle_B_Zone = 16,				//随机密匙

            //按键设置及状态信息
            Keypad_Config = 17,						//按键设置
            Keypad_WorkingMode = 18,				//按键工作模式
            Keypad_IdentificationMode = 19,			//按键识别功能
            Keypad_ID = 20,							//按键终端号
            Keypad_UserID = 21,						//用户号码
            Keypad_SN = 22,							//SN号
            Keypad_Version = 23,					//版本
            Keypad_MatchCode = 24,					//匹配码

            WiFi_SSID = 25,							//WiFi名称
            WiFi_WorkMode = 26,						//WiFi模式
            WiFi_Password = 27,						//WiFi密码

            Background_SignIn = 28,					//设置背景显示图片

            Keypad_AuthorizeByID = 29,				//按键授权 各位对应表决状态,高位在前 最多表示512个按键 0表示未授权终端表决,1表示授权终端表决
            Keypad_AuthorizeBySN = 30,				//按键授权 各位对应表决状态,高位在前 最多表示512个按键 0表示未授权终端表决,1表示授权终端表决

            BaseStation_ChannelInterference = 31,	//频道是否有干扰	0：没有干扰	1：有干扰
            BaseStation_AutoChangeChannel = 32,		//基站是否自动跳频	0：对应终端需要手动跳频	1：对应终端跳频

            //终端
            BaseStation_Model = 33,					//基站型号，描述设备等信息

            //终端
            Keypad_Model = 34,						//终端型号，用于文件传输的设备区分

            Keypad_UserName = 35,					//用户姓名

            Keypad_MonitorEnable = 36,				//终端开启或关闭考场监控功能，1：开启，0：关闭

            Keypad_KeepPowerOn = 37,					//终端开机或关机，1：常开，0：关机

            Keypad_SignalFrequence = 38,				//信号强度探测频率，2：2s一次，5：5s一次

            Keypad_SignalPower = 39,					//终端信号强度，0~（C第1版:10，其它版本：5）

            BaseStation_MatchPassword = 40,			//2.4G匹配密码

            BaseStation_Time = 41,					//基站时间

            BaseStation_AttendanceRepeatFilter = 42,	//签到答题过滤重键

            SoftwareDongle_C_Zone = 43,				//软件狗传递随机码，计算出来的time用于分析

            SoftwareDongle_D_Zone = 44,				//随机生成的result，软件狗在与授权码匹配成功后，通过lpResult返回result值

            BaseStation_UID = 45,						//基站加密UID号，每个客户每台电脑各不相同

            BaseStation_OEM = 46,						//基站OEM号，每个客户每台电脑各不相同

            Keypad_OEM = 47,							//终端OEM号，每个客户各不相同

            BaseStation_WhiteList = 48,						//基站终端白名单配置

            Device_FirmUpdateMode = 50,//设备加密固件升级模式，0x01为计数器模式，0x02为时间模式

            Device_FirmSendProgress = 51,//设备加密固件发送进度，0-100

            Device_firmUpdateError = 52,//升级时错误码：0正常，不是0寄币

            Device_FirmUpdateProgress = 53,//设备固件升级时进度0-100

            Keypad_FirmUpdateMode = 54,//设备某型号加密固件升级模式，0x01为计数器模式，0x02为时间模式

            Keypad_FirmUpdateProgress = 55,//设备某型号加密固件发送进度，0-100

            Keypad_firmUpdateError = 56,//升级时错误码：0正常，不是0寄币

            Keypad_Shareholder = 57,//车辆终端上传股东姓名


            Keypad_Shares = 58,//车辆终端股数，返回值为"%d"

            Keypad_SharesShow = 59,//车辆终端股数，返回值为"%d(%.2f%%)"，例30(10.0%)，括号里的为占比

            Keypad_DataDownloadMode = 60,//身份证型号数据下载方式，当朔天身份证扫描器接在BaseStation时可使用模拟键盘方式全速传输

            Keypad_DataDownloadProgress = 61,//身份证型号数据下载进度

            Keypad_HomewordEnable = 62,//终端作业功能是否开启

            BaseStation_FreeMatchSnModeConfig = 63,//无线基站自由匹配SN号模式

            //=========按键常量===========

            KeyPad_PowerOff = 222,//关机

            //终端设置及状态信息
            KeyPad_Config = 17,	       //终端设置
            KeyPad_ConnectionMode = 18,//无线工作模式
            KeyPad_IdentificationMode = 19,//终端识别功能
            KeyPad_ID = 20,             //终端编号
            KeyPad_UserID = 21,         //用户号码
            KeyPad_SN = 22,             //SN号
            KeyPad_Version = 23,        //终端版本
            KeyPad_PairCode = 24,        //终端讲台序列号
            KeyPad_UserName = 35,       //用户姓名

            /// <summary>
            /// Takes the value after the previous member, KeyPad_UserName = 35, so it is 36. That
            /// equals Keypad_MonitorEnable and is below KeyPad_PowerOff = 222, so it is not a
            /// member count or an upper bound.
            /// </summary>
            param_End,
        }

        //键盘类型
        public enum KeypadResultType
        {
            KeyResult_info = 1,//按键信息
            KeyResult_status = 2,//按键状态
            KeyResult_loginInfo = 3,//按键应答器应答信息
            KeyResult_remoteControl = 4,//按键遥控结果
            KeyResult_match = 5,//按键对讲
            KeyResult_attendance = 6,//签到结果
            KeyResult_end = 7,//推送数据结束
        }

        #endregion

        #region 函数定义
        /// <summary>
        /// Strings are marshalled as ANSI, the default character set for DllImport, so they pass
        /// through the system code page. Each function returns a native int status, which the
        /// wrappers pass back without checking it.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int CheckBaseConnection();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int Connect(int iMode, string sParam);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int Disconnect(int baseId);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int WriteHDParam(int BaseID, int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int ReadHDParam(int BaseID, int iMode);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoteStart(int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        public static extern int VoteStart2(int iBaseID, int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoteStop();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoteStop2(int iBaseID);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int SetLogOn(int isEnable);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int License(int Mode, string sInfo);

        #endregion
        #region 回调函数
        /// <summary>
        /// Each registration passes the delegate as a function pointer that the native side keeps.
        /// The caller must keep the same delegate object alive, for example in a field, until
        /// another one is registered.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetConnectEventCallBack(ConnectEventCallbackDelegate ConnectEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetHDParamEventCallBack(HDParamEventCallbackDelegate HDParamEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetVoteEventCallBack(VoteEventCallbackDelegate VoteEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetKeyEventCallBack(KeyEventCallbackDelegate KeyEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetLogEventCallBack(LogEventCallbackDelegate LogEventCallback);
        #endregion



        #region 对外函数
        /// <summary>
        /// The wrappers below add no checks and no conversion. Being virtual lets SunVoteDll64 bind
        /// the same calls to its own imports.
        /// </summary>
        public virtual int CheckBaseConnectionA()
        {
            return CheckBaseConnection();
        }
        public virtual int ConnectA(int iMode, string sParam)
        {
            return Connect(iMode, sParam);
        }
        public virtual int DisconnectA(int baseId)
        {
            return Disconnect(baseId);
        }
        public virtual int WriteHDParamA(int BaseID, int iMode, string sSetting)
        {
            return WriteHDParam(BaseID, iMode, sSetting);
        }
        public virtual int ReadHDParamA(int BaseID, int iMode)
        {
            return ReadHDParam(BaseID, iMode);
        }
        public virtual int VoteStartA(int iMode, string sSetting)
        {
            return VoteStart(iMode, sSetting);
        }
        public virtual int VoteStart2A(int iBaseID, int iMode, string sSetting)
        {
            return VoteStart2(iBaseID, iMode, sSetting);
        }
        public virtual int VoteStopA()
        {
            return VoteStop();
        }
        public virtual int VoteStop2A(int iBaseID)
        {
            return VoteStop2(iBaseID);
        }
        public virtual int SetLogOnA(int isEnable)
        {
            return SetLogOn(isEnable);
        }
        /// <summary>
        /// Takes only the mode. The info string is a fixed literal here, so every caller licenses
        /// with the same text.
        /// </summary>
        public virtual int LicenseA(int Mode)
        {
            return License(Mode, "YOUR_LICENSE_KEY");
        }
        public virtual void SetConnectEventCallBackA(ConnectEventCallbackDelegate ConnectEventCallback)
        {
            SetConnectEventCallBack(ConnectEventCallback);
        }
        public virtual void SetHDParamEventCallBackA(HDParamEventCallbackDelegate HDParamEventCallback)
        {
            SetHDParamEventCallBack(HDParamEventCallback);
        }
        public virtual void SetVoteEventCallBackA(VoteEventCallbackDelegate VoteEventCallback)
        {
            SetVoteEventCallBack(VoteEventCallback);
        }
        public virtual void SetKeyEventCallBackA(KeyEventCallbackDelegate KeyEventCallback)
        {
            SetKeyEventCallBack(KeyEventCallback);
        }
        public virtual void SetLogEventCallBackA(LogEventCallbackDelegate LogEventCallback)
        {
            SetLogEventCallBack(LogEventCallback);
        }
        #endregion
    }
}
