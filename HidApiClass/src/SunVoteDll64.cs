/*
 * Points the SunVoteDll wrappers at the 64-bit build of the SDK. The imports are redeclared
 * against this class's own DllPath. The base imports are private statics and cannot be overridden,
 * so each override here calls the same-named declaration in this class, which name lookup finds
 * first. Callers holding a SunVoteDll reference reach these imports through virtual dispatch.
 */
using System.Runtime.InteropServices;

namespace HidApiClass
{
    public class SunVoteDll64 : SunVoteDll
    {

        /// <summary>
        /// Hides the base constant; only the DllImport attributes in this class use it.
        /// </summary>
        private const string DllPath = "SunVoteSDK_x64.dll"; //sdk.dll路径，默认为当前目录

        #region 函数定义
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int Connect(int iMode, string sParam);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int Disconnect(int baseId);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int WriteHDParam(int BaseID, int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int ReadHDParam(int BaseID, int iMode);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int VoteStart(int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int VoteStart2(int iBaseID, int iMode, string sSetting);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int VoteStop();
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int VoteStop2(int iBaseID);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int SetLogOn(int isEnable);

        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static int License(int Mode, string sInfo);

        #endregion
        #region 回调函数
        /// <summary>
        /// No import for CheckBaseConnection or SetLogEventCallBack is declared here.
        /// CheckBaseConnectionA and SetLogEventCallBackA are therefore not overridden and still
        /// call the library named in SunVoteDll.
        /// </summary>
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static void SetConnectEventCallBack(ConnectEventCallbackDelegate ConnectEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static void SetHDParamEventCallBack(HDParamEventCallbackDelegate HDParamEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static void SetVoteEventCallBack(VoteEventCallbackDelegate VoteEventCallback);
        [DllImport(DllPath, CallingConvention = CallingConvention.Cdecl)]
        extern static void SetKeyEventCallBack(KeyEventCallbackDelegate KeyEventCallback);
        #endregion

        #region 对外函数
        /// <summary>
        /// Each override forwards its arguments unchanged, as the base wrapper does. The only
        /// difference is the library the call binds to.
        /// </summary>
        public override int ConnectA(int iMode, string sParam)
        {
            return Connect(iMode, sParam);
        }
        public override int DisconnectA(int baseId)
        {
            return Disconnect(baseId);
        }
        public override int WriteHDParamA(int BaseID, int iMode, string sSetting)
        {
            return WriteHDParam(BaseID, iMode, sSetting);
        }
        public override int ReadHDParamA(int BaseID, int iMode)
        {
            return ReadHDParam(BaseID, iMode);
        }
        public override int VoteStartA(int iMode, string sSetting)
        {
            return VoteStart(iMode, sSetting);
        }
        public override int VoteStart2A(int iBaseID, int iMode, string sSetting)
        {
            return VoteStart2(iBaseID, iMode, sSetting);
        }
        public override int VoteStopA()
        {
            return VoteStop();
        }
        public override int VoteStop2A(int iBaseID)
        {
            return VoteStop2(iBaseID);
        }
        public override int SetLogOnA(int isEnable)
        {
            return SetLogOn(isEnable);
        }
        /// <summary>
        /// Passes the same fixed info string as the base class.
        /// </summary>
        public override int LicenseA(int Mode)
        {
            return License(Mode,"YOUR_LICENSE_KEY");
        }
        /// <summary>
        /// These delegates are handed to the 64-bit library, so the caller must keep them
        /// referenced, as with the base class.
        /// </summary>
        public override void SetConnectEventCallBackA(ConnectEventCallbackDelegate ConnectEventCallback)
        {
            SetConnectEventCallBack(ConnectEventCallback);
        }
        public override void SetHDParamEventCallBackA(HDParamEventCallbackDelegate HDParamEventCallback)
        {
            SetHDParamEventCallBack(HDParamEventCallback);
        }
        public override void SetVoteEventCallBackA(VoteEventCallbackDelegate VoteEventCallback)
        {
            SetVoteEventCallBack(VoteEventCallback);
        }
        public override void SetKeyEventCallBackA(KeyEventCallbackDelegate KeyEventCallback)
        {
            SetKeyEventCallBack(KeyEventCallback);
        }
        #endregion
    }
}
