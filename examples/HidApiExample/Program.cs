/*
 * Each branch drives a different receiver API: SWApi through its AnswerEvent and KeyEvent
 * properties, SWHid through KeyEvent, SWNet through static members, and SunVoteDll through
 * callbacks registered before connecting. With no argument the usb-answers branch runs. A name
 * that matches no case does nothing.
 */
using System;
using System.Threading;
using HidApiClass;

// Opens the receiver named on the command line and prints each event for a few seconds:
// usb-answers | usb-buzzers | network | swhid | swnet | sunvote
class Program
{
    /// <summary>
    /// Held in static fields rather than locals so the delegates handed to SunVoteDll stay
    /// referenced for the whole run.
    /// </summary>
    static SunVoteDll.KeyEventCallbackDelegate keyCallback;
    static SunVoteDll.ConnectEventCallbackDelegate connectCallback;

    static void Main(string[] args)
    {
        string receiver = args.Length > 0 ? args[0] : "usb-answers";
        switch (receiver)
        {
            case "usb-answers":
            case "usb-buzzers":
            case "network":
                // usb-answers and usb-buzzers both use the USB device and differ only in DataType.
                // network uses the TCP device with answer-keypad data.
                var api = new SWApi(receiver == "network" ? SWApi.DeviceType.sw_tcp : SWApi.DeviceType.sw_usb,
                    receiver == "usb-buzzers" ? SWApi.DataType.抢答器数据 : SWApi.DataType.答题器数据);
                api.AnswerEvent = (id, key) => Console.WriteLine("answer: " + id + " " + key);
                api.KeyEvent = id => Console.WriteLine("buzz-in: " + id);
                Console.WriteLine(api.OpenDevice());
                Thread.Sleep(3000);
                api.SWHid_ReleaseCloseDevice();
                break;
            case "swhid":
                var hid = new SWHid();
                hid.KeyEvent = (id, key) => Console.WriteLine("key: " + id + " " + key);
                Console.WriteLine(hid.OpenDevice());
                Thread.Sleep(3000);
                hid.SWHid_ReleaseCloseDevice();
                break;
            case "swnet":
                Console.WriteLine("open: " + SWNet.OpenDevice());
                Thread.Sleep(3000);
                // Prints SWNet's static boolbreak flag after the wait. The receiver tests show
                // this flag cleared while a session runs and set again when the link drops.
                Console.WriteLine("link dropped: " + SWNet.boolbreak);
                SWNet.SWNET_ReleaseCloseDevice();
                break;
            case "sunvote":
                // SunVoteDll64 is chosen when Is64Exe returns true. Both are used through the
                // SunVoteDll type, so the calls below are the same either way.
                SunVoteDll sdk = SunVoteDll.Is64Exe() ? new SunVoteDll64() : new SunVoteDll();
                connectCallback = (baseId, mode, info) => Console.WriteLine("connect event: base " + baseId + ", mode " + mode);
                keyCallback = (baseId, keyId, keySN, mode, time, info) => Console.WriteLine("key: " + keyId + " " + keySN + " " + info + " at " + time + " s");
                // The callbacks are set before ConnectA. The SunVote test shows the connect
                // callback firing with base ID 1 during ConnectA.
                sdk.SetConnectEventCallBackA(connectCallback);
                sdk.SetKeyEventCallBackA(keyCallback);
                int id = sdk.ConnectA((int)SunVoteDll.ConnectType.conn_type_usb, "");
                // The licence result is only printed; the vote below runs whether it is accepted
                // or refused.
                Console.WriteLine("licence: " + (sdk.LicenseA(1) != 0 ? "accepted" : "refused"));
                sdk.VoteStart2A(id, (int)SunVoteDll.VoteType.VoteType_Choice, "1,0,0,0,4,1");
                Thread.Sleep(3000);
                sdk.VoteStop2A(id);
                sdk.DisconnectA(id);
                break;
        }
    }
}
