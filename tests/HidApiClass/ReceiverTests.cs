/*
 * Tests SWApi, SWHid and SWNet against message scripts that Feed writes for the SWHID_MESSAGES and
 * SWNET_MESSAGES variables. Each script line starts with numbers and may end with a payload built
 * by Answer or Buzz. Events arrive on other threads, so the handlers lock their lists and the
 * tests poll with WaitFor.
 */
using System.Collections.Generic;
using HidApiClass;
using Xunit;
using static Receivers;

public class ReceiverTests
{
    /// <summary>Opens the receiver and returns the first answer, as ID and Key.</summary>
    static string FirstAnswer(SWApi.DeviceType type)
    {
        var answers = new List<string>();
        var api = new SWApi(type, SWApi.DataType.答题器数据);
        api.AnswerEvent = (id, key) => { lock (answers) answers.Add(id + key); };
        Assert.Equal(SWApi.BaseState.接收器初始化成功, api.OpenDevice());
        Assert.True(WaitFor(() => answers.Count == 1));
        api.SWHid_ReleaseCloseDevice();
        return answers[0];
    }

    [Fact]
    public void UsbAnswerKeypadsDeliverIdAndKey()
    {
        Feed("SWHID_MESSAGES", "100 2 0 " + Answer("1A", "B"));
        // The keypad ID is delivered in decimal: hex 1A becomes 26, which joins with key B as 26B.
        Assert.Equal("26B", FirstAnswer(SWApi.DeviceType.sw_usb));
    }

    [Fact]
    public void UsbBuzzersDeliverIdsUntilUnplugged()
    {
        // The payload-free line between the two buzzes unplugs the receiver, so only the first
        // buzz, 0B delivered as 11, reaches KeyEvent. The wait for a second ID is expected to give
        // up, and its result is not asserted.
        Feed("SWHID_MESSAGES", "100 2 0 " + Buzz("0B"), "100 1 0 ", "100 2 0 " + Buzz("0C"));
        var ids = new List<string>();
        var api = new SWApi(SWApi.DeviceType.sw_usb, SWApi.DataType.抢答器数据);
        api.KeyEvent = id => { lock (ids) ids.Add(id); };
        Assert.Equal(SWApi.BaseState.接收器初始化成功, api.OpenDevice());
        WaitFor(() => ids.Count > 1, 800);
        Assert.Equal(new[] { "11" }, ids);
    }

    [Fact]
    public void NetworkReceiverDeliversAnswers()
    {
        Feed("SWNET_MESSAGES", "100 2 0 " + Answer("0F", "A"));
        // The USB script is emptied too, so the answer can only come from the network script.
        Feed("SWHID_MESSAGES");
        Assert.Equal("15A", FirstAnswer(SWApi.DeviceType.sw_tcp));
    }

    [Fact]
    public void MissingReceiversAndUnknownDeviceAreReported()
    {
        Feed("SWHID_MESSAGES");
        Feed("SWNET_MESSAGES");
        // With both scripts empty, each device type reports its own failure state, and sw_db52
        // fails at initialisation.
        Assert.Equal(SWApi.BaseState.请检查信号接收器是否连接, new SWApi(SWApi.DeviceType.sw_usb).OpenDevice());
        Assert.Equal(SWApi.BaseState.信号接收器打开失败, new SWApi(SWApi.DeviceType.sw_tcp).OpenDevice());
        Assert.Equal(SWApi.BaseState.接收器初始化失败, new SWApi(SWApi.DeviceType.sw_db52).OpenDevice());
        Assert.Equal("请检查信号接收器是否连接", new SWHid().OpenDevice());
        Assert.False(SWNet.OpenDevice());
    }

    [Fact]
    public void SWHidReaderReportsStatusAndKeys()
    {
        Feed("SWHID_MESSAGES", "300 2 0 " + Answer("10", "C"));
        var keys = new List<string>();
        var hid = new SWHid();
        hid.KeyEvent = (id, key) => { lock (keys) keys.Add(id + key); };
        Assert.Equal("接收器初始化成功", hid.OpenDevice());
        // A collection and finalizer pass after opening checks that key delivery continues through
        // garbage collection.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        Assert.True(WaitFor(() => keys.Count == 1));
        Assert.Equal("16C", keys[0]);
        hid.SWHid_ReleaseCloseDevice();
    }

    [Fact]
    public void SWNetSessionFlagsADroppedLink()
    {
        Feed("SWNET_MESSAGES", "300 2 0 " + Answer("10", "C"), "1000 1 0 ");
        // The flag is set true first, so the first wait proves the session clears it. The later
        // payload-free line is expected to set it again.
        SWNet.boolbreak = true;
        Assert.True(SWNet.OpenDevice());
        Assert.True(WaitFor(() => !SWNet.boolbreak, 1000));
        Assert.True(WaitFor(() => SWNet.boolbreak));
    }
}
