/*
 * Reads the responder type, settings ID, optional seconds and ports from the arguments. It seeds
 * the database when no team exists, then builds a form with a question label above a tip label and
 * hands both to Respond. Respond starts the round when the form is shown and is stopped and
 * disposed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MDSL;
using MyWinformControl;
using RespondDll;

// A buzz-in round on screen: RespondExample.exe <SW_HID|HID|有线|无线> <settings ID> [seconds open] [port ...]
// Settings 1-4 are the demo rounds 普通, 犯规无语音, 犯规有语音 and 雷达, written to the database beside the program.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var type = (ResponderType)Enum.Parse(typeof(ResponderType), args[0]);
        int id = int.Parse(args[1]);
        // The default of zero leaves the form open until it is closed by hand. The ports are every
        // argument from the fourth on.
        int seconds = args.Length > 2 ? int.Parse(args[2]) : 0;
        List<string> ports = args.Skip(3).ToList();
        var db = new MyModule();
        if (db.getDataTable("select * from 代表队信息").Rows.Count == 0)
        {
            foreach (RespondType mode in Enum.GetValues(typeof(RespondType)))
            {
                // Each RespondType value gets one settings row whose ID is its enum number plus
                // one, so the first value gets ID 1.
                db.getsqlcom("insert into 系统设置 (ID, 环节名称, 名称, 抢答模式, 是否立即倒计时) values (?, '抢答环节', ?, ?, ?)", (int)mode + 1, mode.ToString(), (int)mode, false);
            }
            db.getsqlcom("insert into 代表队信息 (Id, 名称, 编号) values (1, '红队', '11'), (2, '蓝队', '12'), (3, '绿队', '13')");
        }

        var form = new Form { Text = "抢答", Width = 640, Height = 400 };
        var question = new Control_Biaoqian { Dock = DockStyle.Top, Height = 180 };
        var tip = new Control_Biaoqian { Dock = DockStyle.Fill };
        // The Fill label is added before the Top one because WinForms docks later-added controls
        // first. This way the question takes the top strip and the tip fills what remains.
        form.Controls.Add(tip);
        form.Controls.Add(question);
        // 有线 receives the whole port list. Every other type receives only the first port, or an
        // empty string when no port is given.
        Respond respond = type == ResponderType.有线 ? new Respond(question, tip, id, true, type, ports)
            : new Respond(question, tip, id, true, type, ports.FirstOrDefault() ?? "");
        form.Shown += (s, e) => Console.WriteLine(respond.StartRespond("第一题：请抢答"));
        form.FormClosed += (s, e) => { respond.StopRespond(); respond.Dispose(); Console.WriteLine(tip.Str_name); };
        if (seconds > 0)
        {
            var close = new Timer { Interval = seconds * 1000 };
            close.Tick += (s, e) => form.Close();
            close.Start();
        }
        Application.Run(form);
    }
}
