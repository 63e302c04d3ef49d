using System;
using System.IO;
using System.Threading;
using DataClass;
using DataClass.Utils;

namespace HidApiClass
{
    /// <summary>
    /// A press that the terminal responder reports: id is the team's number from 1, time the press time in 1/10000 s.
    /// </summary>
    public class ReportRaceZu : EventArgs
    {
        public int id;
        public int time;
    }

    /// <summary>
    /// The terminal responder, a USB HID unit opened as a file of fixed-size reports (Linux's /dev/hidrawN) at the
    /// path that [终端抢答器] 设备 names in the program's INI file.
    /// Reports are ReportLength bytes:
    ///   output (a command): byte 0 report id 0, byte 1 the command's code (its place in Commands, from 1), the rest 0;
    ///   input (a press):    byte 0 report id 0, byte 1 the kind (1 green: the winner, 2 red: an early press),
    ///                       byte 2 the team's number from 1, bytes 3-6 the press time in 1/10000 s (little-endian).
    /// </summary>
    public class HIDInterfaceRace : IDisposable
    {
        public const int ReportLength = 8;
        public const byte Green = 1;
        public const byte Red = 2;
        public static readonly string[] Commands = { "雷达模式开启", "雷达模式关闭", "取消倒计时", "全复位", "抢答倒计时设定为多组", "抢答倒计时设定为单组", "抢答允许" };

        public event EventHandler<ReportRaceZu> eventDataReceivedGREEN;
        public event EventHandler<ReportRaceZu> eventDataReceivedRED;

        readonly FileStream device;

        public HIDInterfaceRace()
        {
            string path = Class_Function.ReadIniStr("终端抢答器", "设备", "/dev/hidraw0");
            try
            {
                device = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                new Thread(Read) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
            }
        }

        public void send(string command)
        {
            int code = Array.IndexOf(Commands, command) + 1;
            if (device == null || code == 0)
            {
                return;
            }
            byte[] report = new byte[ReportLength];
            report[1] = (byte)code;
            device.Write(report, 0, ReportLength);
            device.Flush();
        }

        void Read()
        {
            byte[] report = new byte[ReportLength];
            try
            {
                while (true)
                {
                    for (int got = 0; got < ReportLength; )
                    {
                        int n = device.Read(report, got, ReportLength - got);
                        if (n <= 0)
                        {
                            return;
                        }
                        got += n;
                    }
                    ReportRaceZu e = new ReportRaceZu { id = report[2], time = BitConverter.ToInt32(report, 3) };
                    if (report[1] == Green)
                    {
                        eventDataReceivedGREEN?.Invoke(this, e);
                    }
                    if (report[1] == Red)
                    {
                        eventDataReceivedRED?.Invoke(this, e);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
            }
        }

        public void Dispose()
        {
            device?.Dispose();
        }
    }
}
