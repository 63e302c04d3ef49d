/*
 * Runs the HID terminal responder against RaceDevice. The INI's 设备 entry points Respond at the
 * device's pseudo-terminal. The tests check the command sequence the responder sends and answer
 * with Red or Green reports for a team number and time.
 */
using HidApiClass;
using RespondDll;
using Xunit;
using static Receivers;
using ResponderType = RespondDll.ResponderType;
using RespondType = RespondDll.RespondType;

public class TerminalRoundTests
{
    [Fact]
    public void GreenReportWinsAndRedReportIsAFoul()
    {
        using (var device = new RaceDevice())
        using (var round = new Round("[终端抢答器]\n设备=" + device.DevicePath + "\n"))
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.犯规无语音), ResponderType.HID))
        {
            respond.StartRespond("第三题");
            Assert.True(WaitFor(() => device.Commands.Count == 4));
            // Starting a question sends these four commands in this order before any report is
            // taken.
            Assert.Equal(new[] { "取消倒计时", "全复位", "抢答倒计时设定为单组", "抢答允许" }, device.Commands);

            // A Red report for team 2 becomes 蓝队's foul, and a Green report for team 1 becomes
            // 红队's success. The times 12000 and 25000 give ts values of -1.8 and 2.5, as asserted
            // below.
            device.Report(HIDInterfaceRace.Red, 2, 12000);
            Assert.True(WaitFor(() => round.Tip.Str_name != ""));
            device.Report(HIDInterfaceRace.Green, 1, 25000);
            // Team 3's later Green report adds neither a foul nor a success row, so exactly two
            // such rows remain.
            device.Report(HIDInterfaceRace.Green, 3, 26000);
            Assert.True(WaitFor(() => round.Tip.Str_name.Contains("成功")));
            WaitFor(() => false, 400);
            Assert.Equal("蓝队抢答犯规!\n红队抢答成功!", round.Tip.Str_name);
            Assert.Equal(-1.8, respond.list_dbd[1].ts, 3);
            Assert.Equal(2.5, respond.list_dbd[0].ts, 3);
            Assert.Equal(2, round.Rows(respond.RespondNum).Select("State in ('抢答犯规', '抢答成功')").Length);
            // Disposing ends the round early, which sends two more commands, for six in all; the
            // using block's later Dispose runs again afterwards.
            respond.Dispose();
            Assert.True(WaitFor(() => device.Commands.Count == 6));
        }
    }

    [Fact]
    public void RadarRoundStaysOpenForASecondWinner()
    {
        using (var device = new RaceDevice())
        using (var round = new Round("[终端抢答器]\n设备=" + device.DevicePath + "\n"))
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.雷达), ResponderType.HID))
        {
            respond.StartRespond("第四题");
            Assert.True(WaitFor(() => device.Commands.Contains("雷达模式开启")));
            device.Report(HIDInterfaceRace.Green, 1, 25000);
            // In radar mode the round stays open after the first success, so both Green reports
            // are announced as winners.
            device.Report(HIDInterfaceRace.Green, 3, 26000);
            Assert.True(WaitFor(() => round.Tip.Str_name == "红队抢答成功!\n绿队抢答成功!"));
            respond.Dispose();
            Assert.True(WaitFor(() => device.Commands.Contains("雷达模式关闭")));
        }
    }
}
