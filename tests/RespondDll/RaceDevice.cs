/*
 * Simulates the terminal responder with a socat pseudo-terminal pair in a fresh temp folder. The
 * code under test opens DevicePath, and this class holds the host end. A background thread reads
 * fixed-length reports from the host end and records each one's command name, looked up by byte 1.
 * Report writes a reply the other way. Dispose kills socat and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using HidApiClass;

/// <summary>
/// The terminal responder's stand-in: a pair of raw pseudo-terminals made by socat. HIDInterfaceRace opens
/// DevicePath; the other end reads its commands and writes the responder's reports.
/// </summary>
class RaceDevice : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly Process socat;
    readonly FileStream host;
    public readonly List<string> Commands = new List<string>();
    public string DevicePath => Path.Combine(folder, "device");

    public RaceDevice()
    {
        Directory.CreateDirectory(folder);
        socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={DevicePath} pty,raw,echo=0,link={folder}/host") { UseShellExecute = false });
        // Waits until socat has created both links, since opening the host end earlier would fail.
        Receivers.WaitFor(() => File.Exists(DevicePath) && File.Exists(folder + "/host"));
        // A buffer size of 1 keeps reads and writes from being held in a buffer, so each report
        // crosses as soon as it is written.
        host = new FileStream(folder + "/host", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        new Thread(() =>
        {
            var report = new byte[HIDInterfaceRace.ReportLength];
            try
            {
                // Stops on a short read or any exception, as when socat is killed. A command byte
                // of 1 maps to the first entry of HIDInterfaceRace.Commands.
                while (host.Read(report, 0, report.Length) == report.Length)
                    lock (Commands) Commands.Add(HIDInterfaceRace.Commands[report[1] - 1]);
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Report(byte kind, byte team, int time)
    {
        var report = new byte[HIDInterfaceRace.ReportLength];
        report[1] = kind;
        report[2] = team;
        // The time's BitConverter bytes follow kind at offset 1 and team at offset 2; byte 0 stays
        // zero.
        BitConverter.GetBytes(time).CopyTo(report, 3);
        host.Write(report, 0, report.Length);
        host.Flush();
    }

    public void Dispose()
    {
        socat.Kill();
        Directory.Delete(folder, true);
    }
}
