/*
 * Reads identifying values of the local machine, mostly through WMI queries on disk, network
 * adapter, processor, video, sound, baseboard, BIOS and logical volume classes, plus the DNS host
 * name and one NetworkInterface lookup. Each method runs its own query, so no state is shared and
 * the calls can happen in any order. Most methods catch every exception and return an empty
 * string, so a caller cannot tell a failed query from a blank value. GetAddress, GetVideoPNPID and
 * GetSoundPNPID have no catch and let WMI errors reach the caller. Where several instances exist,
 * some methods keep the first one enumerated and others the last.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Net;
using System.Management;
using System.Net.NetworkInformation;

namespace QuizshowRegClass
{
    ///<summary>
    /// 获取计算机硬件信息接口
    ///</summary>
    public  class HardwareInfo
    {
       
        ///<summary>
        /// 获取本地计算机名
        ///</summary>
        public string GethostName()
        {
           return System.Net.Dns.GetHostName();
        }
     
        ///<summary>
        /// 获取硬盘卷标号
        ///</summary> 
        public static string GetDiskSerialNumber()
        {
            try
            {
                System.Management.ManagementObjectSearcher query = new System.Management.ManagementObjectSearcher();
                // The query has no condition and asks Win32_DiskDrive for only PNPDeviceID and
                // Signature, so every physical drive is returned.
                query.Query = new System.Management.SelectQuery("Win32_DiskDrive", "", new string[] { "PNPDeviceID", "Signature" });
                System.Management.ManagementObjectCollection queryCollection = query.Get();
                ManagementObjectCollection.ManagementObjectEnumerator mobjEnum = queryCollection.GetEnumerator();
                // Only the first drive the enumerator yields is read; a null Signature makes
                // ToString throw, and the catch turns that into an empty string.
                mobjEnum.MoveNext();
                string serialNumber = mobjEnum.Current.Properties["signature"].Value.ToString().Trim();

                return serialNumber;
            }
            catch (Exception)
            {

                return "";
            }
        }

        ///<summary>
        /// 获取硬盘型号
        ///</summary> 
        public static string GetHardWareInof()
        {
            try
            {
                string HardWareInfo = string.Empty;
                ManagementClass cimobject = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Each drive overwrites HardWareInfo, so the model of the last drive
                    // enumerated wins; with two drives, the second one's model is returned. The
                    // cast leaves null when Model is null, so the method can return null rather
                    // than "".
                    HardWareInfo = (string)mo.Properties["Model"].Value;

                }
                return HardWareInfo;
            }
            catch (Exception)
            {

                return "";
            }
            
        }

        ///<summary>
        /// 获取网卡物理地址
        ///</summary>
        public static string GetMoAddress()
        {
            try
            {
                // mac starts as a single space, so with no IP-enabled adapter the method returns "
                // " rather than "".
                string mac = " ";
                using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
                {
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        // Only adapters with IP enabled count, and each match overwrites mac, so
                        // the last such adapter enumerated wins.
                        if ((bool)mo["IPEnabled"] == true)
                        {
                            mac = mo["MacAddress"].ToString();
                        }
                        // Each instance is disposed inside the loop, while the using block
                        // disposes the ManagementClass.
                        mo.Dispose();
                    }
                }
                return mac.ToString();
            }
            catch (Exception)
            {

                return "";
            }
        }


        /// <summary>
        /// Does the same search as GetMoAddress through a WQL query, but compares IPEnabled as the
        /// text "True" and starts from "" instead of " ". It has no try/catch, so a WMI failure or
        /// a null MacAddress on an enabled adapter throws to the caller.
        /// </summary>
        public static string GetAddress()
      {
          
         ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
         ManagementObjectCollection queryCollection = query.Get();
         string MoAddress = "";
         foreach (ManagementObject mo in queryCollection)
         {
             if (mo["IPEnabled"].ToString() == "True")
             {
                 MoAddress = mo["MacAddress"].ToString();
             }
         }
         return MoAddress;
      }
       
        ///<summary>
        /// 获取CPU序列号
        ///</summary>
        public  static  string GetCPUSerialNumber()
        {
            try
            {
                string cpuInfo = string.Empty;
                ManagementClass cimobject = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = cimobject.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // The break keeps only the first processor's ProcessorId, so on a machine with
                    // several processors the others are ignored.
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                    break;
                }
                // Both the class and the collection are disposed before the value is returned.
                cimobject.Dispose();
                moc.Dispose();
                return cpuInfo;

            }
            catch (Exception)
            {

                return "";
            }
            
        }
		
		 

        ///<summary>
        /// 获取视频设备PNPID
        ///</summary>
        public static string GetVideoPNPID()
        {
            // Loops over all video controllers and returns the last PNPDeviceID, or "" when none
            // exists; with no catch, query errors propagate.
            string vid = "";
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select * from Win32_VideoController");
            foreach (ManagementObject mo in query.Get())
            {
                vid = mo["PNPDeviceID"].ToString();
            }
            return vid;
        }

        ///<summary>
        /// 获取声卡PNPID
        ///</summary>
        public static string GetSoundPNPID()
        {
            // Like GetVideoPNPID: the last sound device wins, "" when there is none, and errors
            // propagate.
            string sid = "";
            ManagementObjectSearcher query = new ManagementObjectSearcher("Select * from Win32_SoundDevice");
            foreach (ManagementObject mo in query.Get())
            {
                sid = mo["PNPDeviceID"].ToString();
            }
            return sid;
        }
      //主板序列号
      /// <summary>
      /// 获取主板序列号
      /// </summary>
       public static string GetBoardID() 
        {
            try
            {
                string serial="";
               ManagementObjectSearcher query = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
               ManagementObjectCollection queryCollection = query.Get();
               foreach (ManagementObject mo in queryCollection)
               {
                   // The last baseboard's SerialNumber wins; a null SerialNumber throws and the
                   // method returns "".
                   serial = mo["SerialNumber"].ToString();
               }
               return serial;

            }
            catch (Exception )
            {

                return "";
            }
        }


        ///<summary>
        /// 获取硬盘ID
        ///</summary>
        public static string GetHardID()
        {
            try
            {
                ManagementClass mangnit = new ManagementClass("Win32_PhysicalMedia");
                ManagementObjectCollection moc = mangnit.GetInstances();
                // strID starts null and the break keeps the first medium only; with no
                // Win32_PhysicalMedia instance, Trim on null throws and the catch returns "".
                string strID = null;
                foreach (ManagementObject mo in moc)
                {
                    strID = mo.Properties["SerialNumber"].Value.ToString();
                    break;
                }
                return strID.Trim();
            }
            catch (Exception)
            {

                return "";
            }
        }



        ///<summary>
        /// 获取BIOS序列号
        ///</summary>
        public static string GetBIOSSerialNumber()
        {
            try
            {
                string strBIOSNumber = string.Empty;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SerialNumber From Win32_BIOS "); //查询BIOS序列号
                ManagementObjectCollection Wmicollection = searcher.Get();

                // Count enumerates the collection once before the foreach goes through it again;
                // with no instance, strBIOSNumber stays empty and the last SerialNumber otherwise
                // wins.
                if (Wmicollection.Count > 0)
                {
                    foreach (ManagementObject mobj in Wmicollection)
                    {
                        strBIOSNumber = mobj["SerialNumber"].ToString();
                    }
                }
                return strBIOSNumber;
            }
            catch (Exception)
            {

                return "";
            }       
        }



        ///<summary>
        /// 获取逻辑卷序列号
        ///</summary>
        public string GetDiskVolumeSerialNumber()
        {
            try
            {
                // The path binds to the logical disk whose deviceid is C:, so no other volume is
                // read. Get fetches the instance and throws if it does not exist, which the catch
                // turns into "".
                ManagementObject mObject = new ManagementObject("win32_logicaldisk.deviceid=\"C:\"");
                mObject.Get();
                return mObject.GetPropertyValue("VolumeSerialNumber").ToString();

            }
            catch (Exception)
            {

                return "";
            }
        }


        ///<summary>
        /// 得到物理CPU 这是另一个办法。
        ///</summary>
        public string getCpu()
        {
            try
            {
                // Runs the same first-ProcessorId lookup as GetCPUSerialNumber, but as an instance
                // method that does not dispose its WMI objects and returns null, not "", when no
                // processor is enumerated.
                string strCpu = null;
                ManagementClass myCpu = new ManagementClass("win32_Processor");
                ManagementObjectCollection myCpuConnection = myCpu.GetInstances();
                foreach (ManagementObject myObject in myCpuConnection)
                {
                    strCpu = myObject.Properties["Processorid"].Value.ToString();
                    break;
                }
                return strCpu;

            }
            catch (Exception)
            {

                return "";
            }
        }

        /// <summary>
        /// Uses NetworkInterface instead of WMI and picks the first adapter whose Name is exactly
        /// "本地连接". PhysicalAddress.ToString gives hex digits with no separators, such as
        /// "001A2B3C4D5E". Returns "" when no adapter has that name.
        /// </summary>
        private string ShowAdapterInfo()
        {
        // 获取本地计算机的网络接口信息
        NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

        // 遍历每一个网络接口
        foreach (NetworkInterface adapter in adapters)
        {
            // 判断名称是不是本地连接
            if (adapter.Name == "本地连接")
            {
                // 返回物理地址
                return adapter.GetPhysicalAddress().ToString();
            }
        }
        return "";
        }
         

    }
}
