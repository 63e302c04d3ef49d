/*
 * xUnit tests that run Respond inside a Round and feed it scripted SW_HID messages through
 * Receivers. Each test sets the script, starts a question, waits while pumping messages, and then
 * checks the Tip and Question label texts and the 抢答数据 rows for that RespondNum. They cover
 * port-name parsing, countdown fouls, late and repeated presses, stopping mid-countdown,
 * simultaneous presses and serial ports that fail to open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using HidApiClass;
using RespondDll;
using Xunit;
using static Receivers;
using ResponderType = RespondDll.ResponderType;
using RespondType = RespondDll.RespondType;

public class RespondTests
{
    /// <summary>
    /// Items look like "prefix:PORT(n)", and the finders return the text between the prefix and
    /// "(". The single form returns the first match and the list forms return all matches in order.
    /// With no match they return false with "" or an empty list.
    /// </summary>
    [Fact]
    public void FindersTakePortNamesOutOfListItems()
    {
        var list = new ListBox();
        list.Items.AddRange(new object[] { "CH340:COM3(1)", "蓝牙:COM5(2)", "CH340:COM12(3)" });
        Assert.True(RespondClass.FindComboboxItems("CH340:", list, out string first));
        Assert.Equal("COM3", first);
        Assert.True(RespondClass.FindComboboxItems("CH340:", list, out List<string> both));
        Assert.True(RespondClass.AllFindComboboxItems("CH340:", list, out List<string> all));
        Assert.Equal(new[] { "COM3", "COM12" }, both);
        Assert.Equal(both, all);
        Assert.False(RespondClass.FindComboboxItems("PL2303:", list, out string none));
        Assert.False(RespondClass.AllFindComboboxItems("PL2303:", list, out List<string> nothing));
        Assert.Equal("", none);
        Assert.Empty(nothing);
    }

    [Fact]
    public void CountdownRoundMarksFoulWinnerAndLatePress()
    {
        // 蓝队 presses during the 3-2-1 countdown, 红队 first after it, 绿队 twice after the round.
        Feed("SWHID_MESSAGES", "1000 2 0 " + Buzz("0C"), "4500 2 0 " + Buzz("0B"), "500 2 0 " + Buzz("0D"), "300 2 0 " + Buzz("0D"));
        // Buzz IDs 0B, 0C and 0D are the 编号 values 11, 12 and 13 in hex, so they press for 红队, 蓝队
        // and 绿队.
        using (var round = new Round())
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.犯规有语音), ResponderType.SW_HID))
        {
            Assert.Equal(SWApi.BaseState.接收器初始化成功, respond.StartRespond("第一题"));
            // A second start while the round is running only reports 正在抢答中 and does not restart
            // it.
            Assert.Equal(SWApi.BaseState.正在抢答中, respond.StartRespond("第一题"));
            Assert.True(WaitFor(() => round.Tip.Str_name.Contains("成功"), 8000));
            // A condition that is never true works as a plain pumped pause that lets the late 绿队
            // presses arrive.
            WaitFor(() => false, 1200);

            Assert.Equal("蓝队抢答犯规!\n红队抢答成功!", round.Tip.Str_name);
            Assert.Equal("第一题", round.Question.Str_name);
            // ToDictionary throws on a repeated userid, so this also checks that 绿队's second press
            // added no second row.
            var rows = round.Rows(respond.RespondNum).Rows.Cast<DataRow>().ToDictionary(r => Convert.ToInt64(r["userid"]));
            Assert.Equal(3, rows.Count);
            Assert.Equal("抢答犯规", rows[2]["State"]);
            // A foul's SpanTime is negative because the press came before the countdown ended.
            Assert.InRange(Convert.ToDouble(rows[2]["SpanTime"]), -4.5, -2);
            Assert.Equal("抢答成功", rows[1]["State"]);
            Assert.InRange(Convert.ToDouble(rows[1]["SpanTime"]), 0, 2);
            Assert.Equal("抢答无效", rows[3]["State"]);
            respond.StopRespond();
        }
    }

    [Fact]
    public void RoundWithoutDataAnnouncesFoulsThatHaveNoSound()
    {
        // 绿队 has no sounds; it fouls and 红队 wins, with full announcements on and no rows to be written.
        Feed("SWHID_MESSAGES", "1000 2 0 " + Buzz("0D"), "4500 2 0 " + Buzz("0B"));
        string clips = Path.Combine(Application.StartupPath, "音频");
        // The clips folder is removed first, so a clip found there afterwards must have been
        // written during this round.
        if (Directory.Exists(clips))
        {
            Directory.Delete(clips, true);
        }
        // This INI also turns on 语音播报 for the 第一轮 section of 抢答环节.
        using (var round = new Round("[系统设置]\n抢答通道关闭时机=不关闭\n[抢答环节第一轮系统设置]\n语音播报=true\n"))
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.犯规有语音), false, ResponderType.SW_HID))
        {
            respond.StartRespond("第五题");
            Assert.True(WaitFor(() => round.Tip.Str_name.Contains("成功"), 8000));
            Assert.True(WaitFor(() => File.Exists(Path.Combine(clips, "1红队成功.wav"))));
            Assert.Equal("绿队抢答犯规!\n红队抢答成功!", round.Tip.Str_name);
            Assert.Equal(0, round.Rows(respond.RespondNum).Rows.Count);
        }
    }

    [Fact]
    public void StoppedRoundEndsItsCountdownAndTakesNoPresses()
    {
        Feed("SWHID_MESSAGES", "1000 2 0 " + Buzz("0C"));
        using (var round = new Round())
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.犯规有语音), ResponderType.SW_HID))
        {
            respond.StartRespond("第六题");
            // Stops at about 400 ms, before the scripted press at 1000 ms. The pause afterwards is
            // long enough for that press to have arrived if the receiver were still listening.
            WaitFor(() => false, 400);
            respond.StopRespond();
            WaitFor(() => false, 1500);
            Assert.Equal("第六题", round.Question.Str_name);
            Assert.Equal("", round.Tip.Str_name);
            Assert.Equal(0, round.Rows(respond.RespondNum).Rows.Count);
        }
    }

    [Fact]
    public void TwoPressesAtOnceGiveOneWinner()
    {
        // With no lines the script variable is cleared, so only the two direct RespondSuccess
        // calls press.
        Feed("SWHID_MESSAGES");
        using (var round = new Round())
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.普通), ResponderType.SW_HID))
        {
            respond.StartRespond("第七题");
            // The barrier releases both threads together, so the two RespondSuccess calls race on
            // the first two teams; exactly one 抢答成功 row must result.
            var together = new Barrier(2);
            var presses = respond.list_dbd.Take(2).Select(team => new Thread(() => { together.SignalAndWait(); respond.RespondSuccess(team); })).ToList();
            presses.ForEach(press => press.Start());
            Assert.True(WaitFor(() => presses.All(press => !press.IsAlive)));
            Assert.Single(round.Rows(respond.RespondNum).Select("State = '抢答成功'"));
        }
    }

    [Fact]
    public void PlainRoundHasNoCountdownAndOneWinner()
    {
        Feed("SWHID_MESSAGES", "300 2 0 " + Buzz("0C"), "200 2 0 " + Buzz("0B"));
        // With 抢答通道关闭时机=关闭 the first press at 300 ms wins. 红队's press 200 ms later adds no row, so
        // there is one row.
        using (var round = new Round("[系统设置]\n抢答通道关闭时机=关闭\n"))
        using (var respond = new Respond(round.Question, round.Tip, Round.Settings(RespondType.普通), ResponderType.SW_HID))
        {
            Assert.Equal(SWApi.BaseState.接收器初始化成功, respond.StartRespond("第二题"));
            Assert.True(WaitFor(() => round.Tip.Str_name != ""));
            WaitFor(() => false, 600);
            Assert.Equal("蓝队抢答成功!", round.Tip.Str_name);
            Assert.Equal(1, round.Rows(respond.RespondNum).Rows.Count);
        }
    }

    [Fact]
    public void SerialRespondersReportPortsThatFailToOpen()
    {
        // The /dev/ttyNONE paths do not exist, so opening the port fails; the wired list and the
        // single wireless port each report their own failure state.
        using (var round = new Round())
        {
            using (var wired = new Respond(round.Question, round.Tip, Round.Settings(RespondType.普通), true, ResponderType.有线, new List<string> { "/dev/ttyNONE1", "/dev/ttyNONE2" }))
            {
                Assert.Equal(SWApi.BaseState.有线抢答器打开端口时失败, wired.StartRespond());
            }
            using (var wireless = new Respond(round.Question, round.Tip, Round.Settings(RespondType.普通), true, ResponderType.无线, "/dev/ttyNONE3"))
            {
                Assert.Equal(SWApi.BaseState.新款抢答器接收器打开端口失败, wireless.StartRespond());
            }
        }
    }
}
