using System;
using System.Drawing;
using System.Drawing.Imaging;
using QuizshowRegClass;

// ids                                  prints the machine's identifiers
// products <software name>             prints the products of that name
// order <wepay|alipay> <name> <price> <png>   makes an order, saves its QR code and prints the tip
// dongle <admin password> <software ID> [<user password> <new user password> <new admin password>]
class Program
{
    static void Main(string[] args)
    {
        switch (args[0])
        {
            case "ids":
                var info = new HardwareInfo();
                Console.WriteLine("host: " + info.GethostName());
                Console.WriteLine("disk signature: " + HardwareInfo.GetDiskSerialNumber() + ", model: " + HardwareInfo.GetHardWareInof() + ", serial: " + HardwareInfo.GetHardID());
                Console.WriteLine("MAC: " + HardwareInfo.GetMoAddress() + " / " + HardwareInfo.GetAddress());
                Console.WriteLine("CPU: " + HardwareInfo.GetCPUSerialNumber() + " / " + info.getCpu());
                Console.WriteLine("video: " + HardwareInfo.GetVideoPNPID() + ", sound: " + HardwareInfo.GetSoundPNPID());
                Console.WriteLine("board: " + HardwareInfo.GetBoardID() + ", BIOS: " + HardwareInfo.GetBIOSSerialNumber() + ", volume C: " + info.GetDiskVolumeSerialNumber());
                break;
            case "products":
                foreach (product p in new ProductInfo(args[1]).productlist)
                    Console.WriteLine(p.软件名称 + " " + p.价格 + " " + p.描述);
                break;
            case "order":
                var pay = new PayClass();
                pay.Makeorder(args[1] == "alipay" ? PayType.alipay : PayType.wepay, args[2], float.Parse(args[3]), out string tip, out Image image);
                image?.Save(args[4], ImageFormat.Png);
                Console.WriteLine("order " + pay.out_trade_no + ": " + tip + (image == null ? "" : " (QR code in " + args[4] + ")"));
                Environment.Exit(0);
                break;
            case "dongle":
                if (args.Length > 3)
                    new SoftDog().LoginAndData(args[3], args[1], args[4], args[5], args[2]);
                else
                    Console.WriteLine("written: " + new SoftDog().ChangeSoftID(args[1], args[2]));
                break;
        }
    }
}
