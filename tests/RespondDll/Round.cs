/*
 * Builds a fresh environment for each test. It deletes the database file and writes the given INI,
 * copies the 3-2-1 countdown sounds next to the application if they are missing, and seeds four
 * settings rows and three teams. It also shows a form holding the Question and Tip labels. Rows
 * reads one respond's records in insertion order.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using MDSL;
using MyWinformControl;

/// <summary>A round's surroundings: a fresh database with three teams, the INI file, the sounds and a shown form.</summary>
class Round : IDisposable
{
    public readonly Form Form = new Form();
    public readonly Control_Biaoqian Question = new Control_Biaoqian { Dock = DockStyle.Top, Height = 132 };
    public readonly Control_Biaoqian Tip = new Control_Biaoqian { Dock = DockStyle.Fill };
    public readonly MyModule Db;

    public Round(string ini = "[系统设置]\n抢答通道关闭时机=不关闭\n")
    {
        // Runs before MyModule is constructed, so no rows from an earlier test remain.
        File.Delete(MyModule.DatabasePath);
        File.WriteAllText(DataClass.Class_Function.IniPath, ini);
        foreach (string sound in new[] { "3.wav", "2.wav", "1.wav" })
        {
            if (!File.Exists(Path.Combine(Application.StartupPath, sound)))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sound), Path.Combine(Application.StartupPath, sound));
            }
        }
        Db = new MyModule();
        byte[] sound1 = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "1.wav"));
        // Inserts settings IDs 1 to 4 with 抢答模式 0 to 3, all without immediate countdown;
        // Settings(雷达) gives 4, which matches mode 3.
        foreach (var mode in new[] { 0, 1, 2, 3 })
        {
            Db.getsqlcom("insert into 系统设置 (ID, 环节名称, 名称, 抢答模式, 是否立即倒计时) values (?, '抢答环节', '第一轮', ?, ?)", mode + 1, mode, false);
        }
        // Only 红队 and 蓝队 get the success and foul sounds; 绿队's nulls are the no-sound case.
        Db.getsqlcom("insert into 代表队信息 (Id, 名称, 编号, 音频, 犯规音频) values (1, '红队', '11', ?, ?), (2, '蓝队', '12', ?, ?), (3, '绿队', '13', null, null)",
            sound1, sound1, sound1, sound1);
        // Tip is added first, so the later Question control docks at the top with its 132-pixel
        // height and Tip fills what is left.
        Form.Controls.Add(Tip);
        Form.Controls.Add(Question);
        Form.Show();
    }

    /// <summary>Settings ID of a RespondType: 普通 1, 犯规无语音 2, 犯规有语音 3, 雷达 4.</summary>
    public static int Settings(RespondDll.RespondType type) => (int)type + 1;

    /// <summary>
    /// rowid order is insertion order, so rows follow the order in which presses were recorded.
    /// </summary>
    public DataTable Rows(long respondNum) => Db.getDataTable("select userid, SpanTime, State from 抢答数据 where RespondID = " + respondNum + " order by rowid");

    public void Dispose() => Form.Dispose();
}
