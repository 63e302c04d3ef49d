/*
 * Programs a ViKey USB protection key through native calls into ViKey.dll, reporting every outcome
 * in a Paway message box instead of throwing. Both public methods follow the same sequence:
 * VikeyFind counts the attached keys, VikeyAdminLogin opens a key by its zero-based index, and
 * only then are writes such as VikeySetSoftIDString or VikeyResetPassword issued. The key must be
 * found and logged into before it is written. Only a zero status is treated as success.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace QuizshowRegClass
{
    public class SoftDog
    {
        /*
     * Error Code Of vikey
     * */
        const long VIKEY_SUCCESS = 0x00000000;
        /// <summary>
        /// Status codes from the ViKey functions, which return them as UInt32. The methods below
        /// test only for zero and otherwise show the raw number.
        /// </summary>
        const long VIKEY_ERROR_NO_VIKEY = 0x80000001;
        const long VIKEY_ERROR_INVALID_PASSWORD = 0x80000002;
        const long VIKEY_ERROR_NEED_FIND = 0x80000003;
        const long VIKEY_ERROR_INVALID_INDEX = 0x80000004;
        const long VIKEY_ERROR_INVALID_VALUE = 0x80000005;
        const long VIKEY_ERROR_INVALID_KEY = 0x80000006;
        const long VIKEY_ERROR_GET_VALUE = 0x80000007;
        const long VIKEY_ERROR_SET_VALUE = 0x80000008;
        const long VIKEY_ERROR_NO_CHANCE = 0x80000009;
        const long VIKEY_ERROR_NO_TAUTHORITY = 0x8000000A;
        const long VIKEY_ERROR_INVALID_ADDR_OR_SIZE = 0x8000000B;
        const long VIKEY_ERROR_RANDOM = 0x8000000C;
        const long VIKEY_ERROR_SEED = 0x8000000D;
        const long VIKEY_ERROR_CONNECTION = 0x8000000E;
        const long VIKEY_ERROR_CALCULATE = 0x8000000F;
        const long VIKEY_ERROR_MODULE = 0x80000010;
        const long VIKEY_ERROR_GENERATE_NEW_PASSWORD = 0x80000011;
        const long VIKEY_ERROR_ENCRYPT_FAILED = 0x80000012;
        const long VIKEY_ERROR_DECRYPT_FAILED = 0x80000013;
        const long VIKEY_ERROR_ALREADY_LOCKED = 0x80000014;
        const long VIKEY_ERROR_UNKNOWN_COMMAND = 0x80000015;
        const long VIKEY_ERROR_UNKNOWN_ERROR = 0xFFFFFFFF;


        /*
         * Protection type names of vikey
         * */
        const UInt32 ViKeyAPP = 0;
        /// <summary>
        /// Numbered key types from 0 (ViKeyAPP) to 5 (ViKeyTIME).
        /// </summary>
        const UInt32 ViKeySTD = 1;
        const UInt32 ViKeyNET = 2;
        const UInt32 ViKeyPRO = 3;
        const UInt32 ViKeyWEB = 4;
        const UInt32 ViKeyTIME = 5;



        /*
         * DLLimport the ViKey.dll
         * 
         * */

        [DllImport("ViKey.dll")]//初始化系统
        public static extern UInt32 VikeyFind(ref UInt32 pdwCount);

        /// <summary>
        /// Every call after VikeyFind takes a key index below the count that VikeyFind reported.
        /// </summary>
        [DllImport("ViKey.dll")]//获取硬件码
        public static extern UInt32 VikeyGetHID(UInt16 Index, ref UInt32 pdwHID);

        [DllImport("ViKey.dll")]//获取加密狗类型
        public static extern UInt32 VikeyGetType(UInt16 Index, ref UInt32 pType);

        /// <summary>
        /// Passwords and strings are passed as plain byte arrays, so their bytes depend on how the
        /// caller encodes them.
        /// </summary>
        [DllImport("ViKey.dll")]//用户登录
        public static extern UInt32 VikeyUserLogin(UInt16 Index, byte[] pUserPassword);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyAdminLogin(UInt16 Index, byte[] pAdminPassword);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyResetPassword(UInt16 Index, byte[] pNewUserPassword, byte[] pNewAdminPassword);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyLogoff(UInt16 Index);

        /// <summary>
        /// The caller allocates pBuffer, which must hold at least pBufferLength bytes starting from
        /// pStartAddress in the key's storage.
        /// </summary>
        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyReadData(UInt16 Index, UInt16 pStartAddress, UInt16 pBufferLength, byte[] pBuffer);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyWriteData(UInt16 Index, UInt16 pStartAddress, UInt16 pBufferLength, byte[] pBuffer);

        [DllImport("ViKey.dll")]//随机数
        public static extern UInt32 ViKeyRandom(UInt16 Index, ref UInt16 pReturn1, ref UInt16 pReturn2, ref UInt16 pReturn3, ref UInt16 pReturn4);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeySeed(UInt16 Index, ref UInt32 pSeed, ref UInt16 pReturn1, ref UInt16 pReturn2, ref UInt16 pReturn3, ref UInt16 pReturn4);

        [DllImport("ViKey.dll")]//设置字符串ID
        public static extern UInt32 VikeySetSoftIDString(UInt16 Index, byte[] SoftIDString);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyGetSoftIDString(UInt16 Index, byte[] SoftIDString);

        [DllImport("ViKey.dll")]//设置模块值
        public static extern UInt32 ViKeySetModule(UInt16 Index, UInt16 ModelueIndex, UInt16 pValue, UInt16 pDecrease);

        /// <summary>
        /// pIsZero and pCanDecrase are outputs written by the DLL for the given module index.
        /// </summary>
        [DllImport("ViKey.dll")]//检查模块
        public static extern UInt32 ViKeyCheckModule(UInt16 Index, UInt16 ModelueIndex, ref UInt16 pIsZero, ref UInt16 pCanDecrase);

        [DllImport("ViKey.dll")]
        public static extern UInt32 ViKeyDecraseModule(UInt16 Index, UInt16 ModelueIndex);

        [DllImport("ViKey.dll")]//设置产品名称
        public static extern UInt32 VikeySetPtroductName(UInt16 Index, byte[] szName);

        [DllImport("ViKey.dll")]
        public static extern UInt32 VikeyGetPtroductName(UInt16 Index, byte[] szName);

        [DllImport("ViKey.dll")]//获取时间
        public static extern UInt32 VikeyGetTime(UInt16 Index, byte[] pTime);

        [DllImport("ViKey.dll")]//设置SHA1密钥
        public static extern UInt32 VikeySetSHA1Key(UInt16 Index, byte[] pSHA1key);

        /// <summary>
        /// pResult is a caller-allocated buffer that receives the digest of the first length bytes
        /// of pText.
        /// </summary>
        [DllImport("ViKey.dll")]//HMAC-SHA1运算
        public static extern UInt32 VikeyHmacSHA1(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);

        [DllImport("ViKey.dll")]//设置3DES密钥
        public static extern UInt32 Vikey3DesSetKey(UInt16 Index, byte[] pKey, UInt16 KeyType);

        /// <summary>
        /// Encrypt and decrypt use the key last set with Vikey3DesSetKey on the same index.
        /// </summary>
        [DllImport("ViKey.dll")]//3DES运算
        public static extern UInt32 Vikey3DesEncrypt(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);

        [DllImport("ViKey.dll")]
        public static extern UInt32 Vikey3DesDecrypt(UInt16 Index, UInt16 length, byte[] pText, byte[] pResult);
        /// <summary>
        /// Writes softID to the first key found, after an admin login with adminword. Returns true
        /// only if both the login and the write succeed. Otherwise it shows a message and returns
        /// false.
        /// </summary>
        public bool ChangeSoftID(string adminword, string softID)
        {
            try
            {
                UInt32 dwCount = 0;
                byte[] aPassw = new byte[256];
                byte[] NewUser = new byte[256];
                byte[] NewAdmin = new byte[256];
                String szID = softID;
                byte[] SoftID = new byte[256];
                byte[] PCname = new byte[256];
                dwCount = 0;
                UInt32 ret = 0;
                ret = VikeyFind(ref dwCount);         //查找加密狗
                if (ret == 0)
                {
                    for (UInt16 Index = 0; Index < dwCount; Index++)
                    {
                        // Encoding.Default depends on the process and machine, so a non-ASCII
                        // password can produce different bytes on another system and fail to log
                        // in.
                        aPassw = System.Text.Encoding.Default.GetBytes(adminword);
                        ret = VikeyAdminLogin(Index, aPassw);   //管理员登陆
                        if (ret != 0)
                        {
                            // ret is shown in decimal here, so 0x80000002 appears as 2147483650.
                            Paway.Windows.Forms.Frm_msg.show("提示！", "管理员登陆ViKey加密狗失败 error code: " + ret.ToString(), 1);
                            return false;
                        }
                        SoftID = System.Text.Encoding.Default.GetBytes(szID);
                        ret = VikeySetSoftIDString(Index, SoftID);  //设置软件ID
                        if (ret != 0)
                        {
                            Paway.Windows.Forms.Frm_msg.show("提示！", "软件ID设置失败", 1);
                            return false;
                        }

                        // Returning inside the loop means only index 0 is programmed. With two
                        // keys attached, the second is never touched.
                        return true;
                    }
                    // Reached only when VikeyFind succeeds but reports a count of zero, and no
                    // message is shown in that case.
                    return false;
                }
                else
                {
                    // X4 sets a minimum width of four hex digits, so a code such as 0x80000001
                    // still prints all eight digits: 80000001.
                    Paway.Windows.Forms.Frm_msg.show("提示！", string.Format("查找ViKey加密狗错误 error code: 0x{0:X4}", ret), 1);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Covers errors such as ViKey.dll failing to load, or a null password or ID passed
                // to GetBytes, which throws ArgumentNullException.
                Paway.Windows.Forms.Frm_msg.show("提示！", ex.Message, 1);
                return false;
            }
        }
        /// <summary>
        /// For every attached key, logs in as admin, writes softID, then replaces both passwords.
        /// It stops at the first failure and leaves earlier keys already changed.
        /// </summary>
        public void LoginAndData(string userword,string adminword,string newuserword,string newadminword, string softID)
        {
            try
            {
                UInt32 dwCount = 0;
                byte[] aPassw = new byte[256];
                byte[] NewUser = new byte[256];
                byte[] NewAdmin = new byte[256];
                String szID = softID;
                byte[] SoftID = new byte[256];
                byte[] PCname = new byte[256];
                dwCount = 0;
                UInt32 ret = 0;
                ret = VikeyFind(ref dwCount);         //查找加密狗
                if (ret == 0)
                {
                    // Unlike ChangeSoftID, this loop continues through all dwCount keys and
                    // applies the same passwords and ID to each one.
                    for (UInt16 Index = 0; Index < dwCount; Index++)
                    {
                        aPassw = System.Text.Encoding.Default.GetBytes(adminword);
                        ret = VikeyAdminLogin(Index, aPassw);   //管理员登陆
                        if (ret != 0)
                        {
                            Paway.Windows.Forms.Frm_msg.show("提示！", "管理员登陆ViKey加密狗失败 error code: " + ret.ToString(), 1);
                            return;
                        }
                        SoftID = System.Text.Encoding.Default.GetBytes(szID);
                        ret = VikeySetSoftIDString(Index, SoftID);  //设置软件ID
                        if (ret != 0)
                        {
                            Paway.Windows.Forms.Frm_msg.show("提示！", "软件ID设置失败", 1);
                            return;
                        }
                        NewUser = System.Text.Encoding.Default.GetBytes(newuserword);
                        NewAdmin = System.Text.Encoding.Default.GetBytes(newadminword);
                        // The reset comes after the ID write, while the old admin login still
                        // holds. Later logins must use newadminword.
                        ret = VikeyResetPassword(Index, NewUser, NewAdmin);//设置用户口令和管理员口令
                        if(ret!=0)
                        {
                            Paway.Windows.Forms.Frm_msg.show("提示！", "软件密码修改失败", 1);
                            return;
                        }
                        
                        // Shown once per key, so two attached keys produce two success messages.
                        // With zero keys, no message appears at all.
                        Paway.Windows.Forms.Frm_msg.show("提示！", "恭喜您，数据写入成功！", 1);
                    }
                }
                else
                {
                    // Uses the same hex formatting as ChangeSoftID.
                    Paway.Windows.Forms.Frm_msg.show("提示！", string.Format("查找ViKey加密狗错误 error code: 0x{0:X4}", ret), 1);
                    return;
                }
            }
            catch (Exception ex)
            {
                Paway.Windows.Forms.Frm_msg.show("提示！", ex.Message, 1);
                return ;
            }
        }

    }
}
