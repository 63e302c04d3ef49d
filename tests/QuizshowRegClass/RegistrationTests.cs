/*
 * Tests the registration helpers. HardwareInfo reads WMI instances from the file that Feed names
 * in WMI_DATA, and ProductInfo lists products by software name. PayClass creates WeChat and Alipay
 * orders, which the tests mark paid through WxPayApi.MarkPaid or F2FBiz.MarkPaid. SoftDog writes
 * to a dongle whose passwords and soft ID are kept in the VIKEY_STATE file. Dongle closes every
 * Frm_msg on a timer and collects its text, so the dialogs never block a test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Com.Alipay;
using Paway.Windows.Forms;
using QuizshowRegClass;
using WxPayAPI;
using Xunit;
using static Receivers;

public class RegistrationTests
{
    [Fact]
    public void HardwareIdentifiersComeFromWmi()
    {
        // Two adapters are listed, and only the first is IP-enabled. Padded values check that
        // results are trimmed. Two logical disks with D: listed first check that C: is the one
        // picked.
        Feed("WMI_DATA", "[Win32_DiskDrive]", "Model=WDC WD10", "Signature=12345678 ", "PNPDeviceID=IDE\\DISK1",
            "[Win32_NetworkAdapterConfiguration]", "IPEnabled=True", "MacAddress=00:11:22:33:44:55",
            "[Win32_NetworkAdapterConfiguration]", "IPEnabled=False", "MacAddress=66:77:88:99:AA:BB",
            "[Win32_Processor]", "ProcessorId=BFEBFBFF000906EA", "[Win32_VideoController]", "PNPDeviceID=PCI\\VEN_10DE",
            "[Win32_SoundDevice]", "PNPDeviceID=HDAUDIO\\FUNC_01", "[Win32_BaseBoard]", "SerialNumber=BOARD-1",
            "[Win32_PhysicalMedia]", "SerialNumber=  WD-XYZ  ", "[Win32_BIOS]", "SerialNumber=BIOS-7",
            "[Win32_LogicalDisk]", "DeviceID=D:", "VolumeSerialNumber=D0D0", "[Win32_LogicalDisk]", "DeviceID=C:", "VolumeSerialNumber=C0C0");
        var info = new HardwareInfo();
        Assert.Equal(System.Net.Dns.GetHostName(), info.GethostName());
        Assert.Equal("12345678", HardwareInfo.GetDiskSerialNumber());
        Assert.Equal("WDC WD10", HardwareInfo.GetHardWareInof());
        Assert.Equal("00:11:22:33:44:55", HardwareInfo.GetMoAddress());
        Assert.Equal("00:11:22:33:44:55", HardwareInfo.GetAddress());
        Assert.Equal("BFEBFBFF000906EA", HardwareInfo.GetCPUSerialNumber());
        Assert.Equal("BFEBFBFF000906EA", info.getCpu());
        Assert.Equal("PCI\\VEN_10DE", HardwareInfo.GetVideoPNPID());
        Assert.Equal("HDAUDIO\\FUNC_01", HardwareInfo.GetSoundPNPID());
        Assert.Equal("BOARD-1", HardwareInfo.GetBoardID());
        Assert.Equal("WD-XYZ", HardwareInfo.GetHardID());
        Assert.Equal("BIOS-7", HardwareInfo.GetBIOSSerialNumber());
        Assert.Equal("C0C0", info.GetDiskVolumeSerialNumber());

        // With the file emptied, every lookup finds no instance and gives an empty string instead
        // of throwing.
        Feed("WMI_DATA");
        Assert.Equal("", HardwareInfo.GetDiskSerialNumber());
        Assert.Equal("", HardwareInfo.GetHardID());
        Assert.Equal("", info.GetDiskVolumeSerialNumber());
    }

    [Fact]
    public void ProductsOfASoftwareName()
    {
        // A blank name yields one product whose 软件名称 serves as the company name. Removing 软件 and
        // appending 知识竞赛系统 gives the name that has two priced editions.
        string company = new ProductInfo("").productlist.Single().软件名称;
        string name = company.Replace("软件", "") + "知识竞赛系统";
        var products = new ProductInfo(name).productlist;
        Assert.Equal(new[] { name + "精简版", name + "通用版" }, products.Select(p => p.软件名称));
        Assert.Equal(new[] { "300", "1000" }, products.Select(p => p.价格));
        // An unknown name yields one product with no price.
        Assert.Null(new ProductInfo("x").productlist.Single().价格);
    }

    static bool PaidAfter(PayClass pay, Action<string> markPaid)
    {
        bool paid = false;
        // The handler is registered before the order is marked paid, so the payment cannot be
        // reported before anyone is listening.
        pay.DoSuccessProcessEvent += () => paid = true;
        markPaid(pay.out_trade_no);
        return WaitFor(() => paid, 4000);
    }

    [Fact]
    public void WeChatOrderShowsQrCodeThenPays()
    {
        var pay = new PayClass();
        pay.Makeorder(PayType.wepay, "通用版", 1000, out string tip, out Image image);
        Assert.Equal("", tip);
        // A QR symbol has 17 + 4 × version modules per side. Drawn four pixels per module, the
        // width divided by four, less 17, must be a multiple of four.
        Assert.Equal(0, (image.Width / 4 - 17) % 4);
        Assert.True(PaidAfter(pay, WxPayApi.MarkPaid));
    }

    [Fact]
    public void AlipayOrderShowsQrCodeThenPays()
    {
        var pay = new PayClass();
        pay.Makeorder(PayType.alipay, "通用版", 1000, out string tip, out Image image);
        Assert.Equal("订单已创建，请扫码支付…………", tip);
        // Expects a version 8 symbol, 17 + 32 = 49 modules, drawn three pixels per module: 147
        // pixels.
        Assert.Equal((17 + 4 * 8) * 3, image.Width);
        Assert.True(PaidAfter(pay, F2FBiz.MarkPaid));
    }

    [Fact]
    public void AlipayRefusesAnAmountThatIsNotPositive()
    {
        var pay = new PayClass();
        pay.Makeorder(PayType.alipay, "通用版", -5, out string tip, out Image image);
        Assert.StartsWith("订单创建失败", tip);
        Assert.Contains("-5", tip);
        Assert.Null(image);
        // A refused order starts no payment thread.
        Assert.Null(pay.myThread);
    }

    /// <summary>Runs the call with a dongle state file; returns the messages shown, closing each dialog.</summary>
    static List<string> Dongle(string state, Action call)
    {
        // The state file is emptied first and rewritten only when a state is given, so with a null
        // state no dongle is found.
        Feed("VIKEY_STATE");
        if (state != null)
            Feed("VIKEY_STATE", state);
        var shown = new List<string>();
        // A WinForms timer ticks on this thread only while a message loop runs, as it does during
        // a modal dialog.
        var closer = new Timer { Interval = 100 };
        closer.Tick += (s, e) =>
        {
            foreach (Frm_msg dialog in Application.OpenForms.OfType<Frm_msg>().ToList())
            {
                shown.Add(dialog.Controls.OfType<Label>().Single().Text);
                dialog.Close();
            }
        };
        closer.Start();
        call();
        closer.Dispose();
        return shown;
    }

    static string State() => File.ReadAllText(Environment.GetEnvironmentVariable("VIKEY_STATE")).Trim();

    [Fact]
    public void SoftIdIsWrittenToTheDongle()
    {
        bool written = false;
        // The state file holds two passwords and then the soft ID. ChangeSoftID, given the second
        // password, replaces only the ID.
        Assert.Empty(Dongle("11111111 22222222 OLD", () => written = new SoftDog().ChangeSoftID("22222222", "QUIZ0001")));
        Assert.True(written);
        Assert.Equal("11111111 22222222 QUIZ0001", State());
    }

    [Fact]
    public void SoftIdAndNewPasswordsAreWrittenToTheDongle()
    {
        var shown = Dongle("11111111 22222222", () => new SoftDog().LoginAndData("11111111", "22222222", "33333333", "44444444", "QUIZ0002"));
        Assert.Equal(new[] { "恭喜您，数据写入成功！" }, shown);
        Assert.Equal("33333333 44444444 QUIZ0002", State());
    }

    [Fact]
    public void WrongAdminPasswordAndMissingDongleAreShown()
    {
        bool written = true;
        var shown = Dongle("11111111 22222222", () => written = new SoftDog().ChangeSoftID("99999999", "QUIZ0003"));
        Assert.False(written);
        Assert.Equal(new[] { "管理员登陆ViKey加密狗失败 error code: 2147483650" }, shown);
        // A wrong admin password writes nothing, leaving the state file as it was.
        Assert.Equal("11111111 22222222", State());

        shown = Dongle(null, () => new SoftDog().LoginAndData("1", "2", "3", "4", "QUIZ0004"));
        Assert.Equal(new[] { "查找ViKey加密狗错误 error code: 0x80000001" }, shown);
    }
}
