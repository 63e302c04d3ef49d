/*
 * Drives one whole SunVote session against a scripted SUNVOTE_KEYS feed and checks the exact order
 * of every callback. The order is: connect, the channel read back, a logged vote start, both key
 * presses, vote stop, the refused licence, disconnect, and a second connect event.
 */
using System;
using System.Collections.Generic;
using HidApiClass;
using Xunit;
using static Receivers;

public class SunVoteTests
{
    [Fact]
    public void BaseStationConnectsKeepsParamsAndDeliversVotes()
    {
        Feed("SUNVOTE_KEYS", "100 3 00A1B2 B", "100 7 00A1B9 D");
        SunVoteDll sdk = SunVoteDll.Is64Exe() ? new SunVoteDll64() : new SunVoteDll();
        var events = new List<string>();
        SunVoteDll.ConnectEventCallbackDelegate connected = (baseId, mode, info) => events.Add("connect " + baseId);
        SunVoteDll.HDParamEventCallbackDelegate param = (baseId, mode, info) => events.Add("param " + mode + " " + info);
        // The key and log handlers lock the list because they may fire while the test thread is
        // polling it.
        SunVoteDll.KeyEventCallbackDelegate key = (baseId, keyId, keySN, mode, time, info) => { lock (events) events.Add("key " + keyId + " " + keySN + " " + info); };
        SunVoteDll.LogEventCallbackDelegate log = info => { lock (events) events.Add("log " + info); };
        sdk.SetConnectEventCallBackA(connected);
        sdk.SetHDParamEventCallBackA(param);
        sdk.SetKeyEventCallBackA(key);
        sdk.SetLogEventCallBackA(log);

        int id = sdk.ConnectA((int)SunVoteDll.ConnectType.conn_type_usb, "");
        Assert.Equal(1, sdk.CheckBaseConnectionA());
        sdk.WriteHDParamA(id, (int)SunVoteDll.ParamType.BaseStation_Channel, "12");
        sdk.ReadHDParamA(id, (int)SunVoteDll.ParamType.BaseStation_Channel);
        sdk.SetLogOnA(1);
        sdk.VoteStart2A(id, (int)SunVoteDll.VoteType.VoteType_Choice, "1,0,0,0,4,1");
        Assert.True(WaitFor(() => events.Contains("key 7 00A1B9 D")));
        sdk.VoteStop2A(id);
        Assert.Equal(0, sdk.LicenseA(1));
        sdk.DisconnectA(id);

        // The written channel value 12 comes back through the param callback with mode 2.
        // DisconnectA raises the connect callback again, after which CheckBaseConnectionA gives 0.
        Assert.Equal(new[] { "connect 1", "param 2 12", "log VoteStart 10", "key 3 00A1B2 B", "key 7 00A1B9 D", "log VoteStop 1", "log License refused 1", "log Disconnect 1", "connect 1" }, events);
        Assert.Equal(0, sdk.CheckBaseConnectionA());
        // Keeps the delegates referenced to the end so the collector cannot reclaim them while the
        // SDK may still call them.
        GC.KeepAlive(connected); GC.KeepAlive(param); GC.KeepAlive(key); GC.KeepAlive(log);
    }
}
