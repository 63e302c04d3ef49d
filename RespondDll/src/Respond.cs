/*
 * Runs a quiz buzzer round for a table of teams over one of four links: a list of wired serial
 * ports, one wireless serial receiver, an SW_HID device reached through SWApi callbacks, or an HID
 * terminal raising green and red events. The constructor loads teams from 代表队信息, the round mode
 * from the 系统设置 row chosen by id, and options from the INI file. StartRespond opens the link,
 * clears team states, takes a new RespondNum and starts the clock. In 犯规有语音 mode it also starts a
 * 3-2-1 countdown, and presses during that countdown count as fouls. Serial and SW_HID presses go
 * through RespondSuccess to ResultSuccess or ResultFaild and then InsertRespondData, while HID
 * presses go through raceSucceeded or raceIllegal to InsertBlRespondData; each path updates team
 * state, the tip label and 抢答数据. Callers construct, then call StartRespond and StopRespond per
 * round, then Dispose.
 */
using DataClass;
using DataClass.PlayMp3;
using DataClass.Utils;
using HidApiClass;
using MDSL;
using MyWinformControl;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace RespondDll
{
    public class Respond : IDisposable
    {
        /// <summary>
        /// Backing field for PortName; it is read when the wireless port is built.
        /// </summary>
        private string ptname;
        /// <summary>
        /// Changing the name closes an open wireless port before renaming it, because SerialPort
        /// does not allow PortName to change while open. The port is not reopened here;
        /// StartRespond opens it again.
        /// </summary>
        public string PortName
        {
            get { return ptname; }
            set
            {
                if (ptname != value)
                {
                    if (comPort != null)
                    {
                        if (comPort.IsOpen)
                        {
                            comPort.Close();
                        }
                        comPort.PortName = value;
                    }
                    ptname = value;
                }
            }
        }

        /// <summary>
        /// Port names for ResponderType.有线, one SerialPort per entry.
        /// </summary>
        public List<string> PortNames;

        /// <summary>
        /// Tick stamp the elapsed times are measured from: set at the start of each round and reset
        /// in AllowRespond when presses become valid.
        /// </summary>
        private TimeSpan timeSpan;
        /// <summary>
        /// Round mode, loaded from 抢答模式; it decides between countdown-with-fouls, radar and plain
        /// rounds.
        /// </summary>
        public RespondType respondtype;
        public ResponderType respondertype;

        #region 连接抢答器对象
        private SWApi sWHid = null;
        //终端抢答器
        private HIDInterfaceRace usbRace = null;
        List<SerialPort> comPortList = null;
        private SerialPort comPort;
        /// <summary>
        /// Round id from GetID on 抢答数据; every row written in one round carries it, and the
        /// late-press check counts by it.
        /// </summary>
        public long RespondNum;

        #endregion
        
        /// <summary>
        /// Seconds from round start to the moment presses were allowed, used to turn foul times
        /// into negative offsets.
        /// </summary>
        private double ReadyTime = 0;
        /// <summary>
        /// True while presses are taken; success clears it in every mode but 雷达, and a foul with
        /// fangui_stop also clears it.
        /// </summary>
        public bool bool_startrespond = false;
        /// <summary>
        /// When true, countdowndelegate runs on the UI thread after a winner is recorded.
        /// </summary>
        public bool bool_respondtime;
        /// <summary>
        /// In 犯规有语音 mode, the first foul ends the countdown and the round.
        /// </summary>
        public bool fangui_stop;
        /// <summary>
        /// In 犯规有语音 mode, the winner's clip is played after all fouled teams' clips by PlayAllMusic
        /// rather than alone.
        /// </summary>
        public bool play_allaudio = false;
        /// <summary>
        /// Teams in id order; xuhao is each team's position in this list, which both the HID id and
        /// the wired index fallback rely on.
        /// </summary>
        public List<TeamInfo> list_dbd = null;
        /// <summary>
        /// When set, the next success goes to this team no matter who pressed, the presser is
        /// marked 抢答无效, and the field is cleared.
        /// </summary>
        public TeamInfo InterInfo;
        MyModule MyMc = null;
        System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// Invoked through ct_ts on the UI thread after a success when bool_respondtime is true;
        /// null skips it.
        /// </summary>
        public Action countdowndelegate;
        /// <summary>
        /// xuhao of the last winner from ResultSuccess, or -1 after a round is reset.
        /// </summary>
        public int respondid = 0;
        /// <summary>
        /// Tip label that collects one "&lt;team&gt;&lt;state&gt;!" line per event.
        /// </summary>
        Control_Biaoqian ct_ts;
        /// <summary>
        /// Question label that shows the countdown digits and gets its text, font, color and
        /// alignment back afterwards; may be null.
        /// </summary>
        Control_Biaoqian ct_timu;
        /// <summary>
        /// True from a round's reset until StopRespond, so late presses can still be logged after
        /// bool_startrespond goes false.
        /// </summary>
        bool boolstart = false;

        bool IsDisposed = false;
        #region 构析

        /// <summary>
        /// Dispose(true) releases the device for the current ResponderType and the countdown clips,
        /// then the serial ports are handled again here and finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            if (respondertype == ResponderType.有线)
            {
                foreach (SerialPort serialPort in comPortList)
                {
                    if (serialPort.IsOpen)
                    {
                        serialPort.Close();
                    }
                    serialPort.Dispose();
                }
            }
            if (respondertype == ResponderType.无线)
            {
                if (comPort.IsOpen)
                {
                    comPort.Close();
                }
                comPort.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IsDisposed makes a second call do nothing; with disposing false nothing is released.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // The HID terminal is told to leave radar mode, cancel its countdown and reset
                    // all groups before it is disposed.
                    if (respondertype == ResponderType.HID)
                    {
                        if (respondtype == RespondType.雷达)
                        {
                            usbRace.send("雷达模式关闭");
                        }
                        usbRace.send("取消倒计时");
                        usbRace.send("全复位");
                        usbRace.Dispose();
                    }
                    // SW_HID works through static SWHidApi calls, so the callback is released and
                    // the device closed globally, not per object.
                    if (respondertype == ResponderType.SW_HID)
                    {
                        SWHidApi.SWHid_ReleaseCallBack();
                        SWHidApi.SWHid_CloseDevice();
                    }
                    if (respondertype == ResponderType.有线)
                    {
                        foreach (SerialPort serialPort in comPortList)
                        {
                            if (serialPort.IsOpen)
                            {
                                serialPort.Close();
                            }
                            serialPort.Dispose();
                        }
                    }
                    if (respondertype == ResponderType.无线)
                    {
                        if (comPort.IsOpen)
                        {
                            comPort.Close();
                        }
                        comPort.Dispose();
                    }
                    // The three countdown clips exist only in 犯规有语音 mode, and ?. covers the case
                    // where they were not created.
                    if (respondtype == RespondType.犯规有语音)
                    {
                        audio3?.Closed();
                        audio3?.Dispose();
                        audio2?.Closed();
                        audio2?.Dispose();
                        audio1?.Closed();
                        audio1?.Dispose();
                    }
                }
            }
            IsDisposed = true;
        }

        /// <summary>
        /// The finalizer passes false: the ports, device and audio objects it would touch may
        /// already be finalized, so only Dispose releases them.
        /// </summary>
        ~Respond()
        {
            Dispose(false);
        }
        /// <summary>
        /// 抢答开始模式 from the INI file; "响铃前" allows presses when the start sound plays, any other
        /// value two ticks after it.
        /// </summary>
        private string qdqstyle = "";
        /// <summary>
        /// 抢答通道关闭时机; only "不关闭" makes RespondSuccess log late presses.
        /// </summary>
        private string boolclosechannel = ""; 
        /// <summary>
        /// When false, nothing is written to 抢答数据, though team states and labels still change.
        /// </summary>
        private bool boolinsertdata = true;
        /// <summary>
        /// Question text restored to ct_timu after the countdown.
        /// </summary>
        private string strtimu = "";
        #endregion

        /// <summary>
        /// Sets PortName first, while comPort is still null, so the setter only stores the name
        /// that IniWirelessRespond then reads.
        /// </summary>
        public Respond(Control_Biaoqian control_timu, Control_Biaoqian control_Biaoqian, int id, bool insertdata, ResponderType type, string portname)
        {
            PortName = portname;
            IniRespond(control_timu, control_Biaoqian, id, insertdata, type);
        }
        /// <summary>
        /// Wired form: each name in the list gets its own port in IniWiredRespond.
        /// </summary>
        public Respond(Control_Biaoqian control_timu, Control_Biaoqian control_Biaoqian, int id, bool insertdata, ResponderType type, List<string> portname)
        {
            PortNames = portname;
            IniRespond(control_timu, control_Biaoqian, id, insertdata, type);
        }
        public Respond(Control_Biaoqian control_timu, Control_Biaoqian control_Biaoqian, int id, bool insertdata, ResponderType type)
        {
            IniRespond(control_timu, control_Biaoqian, id, insertdata, type);
        }
        /// <summary>
        /// The forms without control_timu show no countdown digits and use the INI section "系统设置"
        /// without the round names.
        /// </summary>
        public Respond(Control_Biaoqian control_Biaoqian, int id, bool insertdata, ResponderType type)
        {
            IniRespond(null, control_Biaoqian, id, insertdata, type);
        }
        public Respond(Control_Biaoqian control_timu, Control_Biaoqian control_Biaoqian, int id, ResponderType type)
        {
            IniRespond(control_timu, control_Biaoqian, id, true, type);
        }
        public Respond(Control_Biaoqian control_Biaoqian, int id, ResponderType type)
        {
            IniRespond(null, control_Biaoqian, id, true, type);
        }

        /// <summary>
        /// Builds but does not open one port per name at 115200 baud with no handshake;
        /// StartRespond opens them. A name that throws is logged and left out of the list.
        /// </summary>
        void IniWiredRespond()
        {
            comPortList = new List<SerialPort>();
            foreach (var item in PortNames)
            {
                try
                {

                    // This local shadows the comPort field, so each handler reads from its own
                    // port.
                    SerialPort comPort = new SerialPort();
                    //串口参数
                    comPort.BaudRate = 115200;
                    //根据当前串口号设置参数
                    comPort.PortName = item;

                    if (comPort.IsOpen)
                    {
                        comPort.Close();
                    }

                    //设置数据流控制
                    comPort.Handshake = Handshake.None;
                    //关联串口数据接收事件处理方法
                    comPort.DataReceived += new SerialDataReceivedEventHandler((object sender, SerialDataReceivedEventArgs e) =>
                    {
                        //获取串口可读字节数

                        var bytesCount = comPort.BytesToRead;

                        var dataBuffer = new byte[bytesCount];

                        comPort.Read(dataBuffer, 0, bytesCount);

                        // Bytes 2-3 of the frame are the team code and byte 2 alone the 1-based
                        // team index; a read shorter than 4 bytes is ignored, and a non-digit at
                        // byte 2 gives index 0.
                        if (dataBuffer.Length < 4)
                        {
                            return;
                        }
                        // Example: a frame with bytes 2-3 as ASCII "07" gives code "07" and index
                        // 0 from the "0"; "31" gives code "31" and index 3.
                        var bh = Encoding.ASCII.GetString(dataBuffer, 2, 2);
                        int index;
                        int.TryParse(Encoding.ASCII.GetString(dataBuffer, 2, 1), out index);

                        // Contains on the team's code list needs an exact match with one of the
                        // lines of its 编号.
                        var old_team = list_dbd.Find(s => s.str_bianhao.Contains(bh));
                        if (old_team == null)
                        {
                            // When no team code matches, the index falls back to the team's
                            // position in list_dbd; an index of 0 matches no team.
                            if (index > 0 && index - 1 < list_dbd.Count)
                            {
                                old_team = list_dbd[index - 1];
                            }
                            else
                            {
                                return;
                            }
                        }
                        RespondSuccess(old_team);
                    });
                    comPortList.Add(comPort);
                }
                catch (Exception ex)
                {

                    LogHelper.AppendLog(ex);
                }
            }
        }
        /// <summary>
        /// Closes any port still held, then builds a new receiver port on PortName with the same
        /// settings as the wired ones; it is opened in StartRespond.
        /// </summary>
        void IniWirelessRespond()
        {
            try
            {
                if (comPort != null)
                {
                    while (comPort.IsOpen)
                    {
                        comPort.Close();
                    }
                }
                comPort = new SerialPort();
                //串口参数
                comPort.BaudRate = 115200;
                //根据当前串口号设置参数
                comPort.PortName = PortName;

                if (comPort.IsOpen)
                {
                    comPort.Close();
                }

                //设置数据流控制
                comPort.Handshake = Handshake.None;
                //关联串口数据接收事件处理方法
                comPort.DataReceived += new SerialDataReceivedEventHandler((object sender, SerialDataReceivedEventArgs e) =>
                {

                    //获取串口可读字节数

                    var bytesCount = comPort.BytesToRead;

                    var dataBuffer = new byte[bytesCount];

                    comPort.Read(dataBuffer, 0, bytesCount);
                    // A read shorter than 10 bytes is dropped.
                    if (dataBuffer.Length < 10)
                    {
                        return;
                    }
                    // Bytes 2 to 8 become the code, each in hex without zero padding. Example:
                    // 0x12,0x05,0xAB,0x00,0x3C,0x7F,0x01 gives "125AB03C7F1", so team codes must
                    // be stored in that same unpadded form.
                    string bianhao = "";
                    for (int i = 2; i < 9; i++)
                    {
                        bianhao += dataBuffer[i].ToString("X");
                    }
                    // An unknown code is ignored.
                    TeamInfo info = list_dbd.Find(s => s.str_bianhao.Contains(bianhao));
                    if(info!=null)
                        RespondSuccess(info);
                });
            }
            catch (Exception ex)
            {
                LogHelper.AppendLog(ex);
            }
        }

        /// <summary>
        /// Wires up the device for the type, the 200 ms countdown timer and INI options, then loads
        /// the mode row and the teams.
        /// </summary>
        private void IniRespond(Control_Biaoqian control_timu, Control_Biaoqian control_Biaoqian, int id, bool insertdata, ResponderType type)
        {
            MyMc = new MyModule();
            respondertype = type;
            //单片机版
            if (type == ResponderType.有线)
            {
                IniWiredRespond();
            }
            //Hid有线
            if (type == ResponderType.SW_HID)
            {
                sWHid = new SWApi(SWApi.DeviceType.sw_usb, SWApi.DataType.抢答器数据);

                // The SW_HID device reports the team code as a string, looked up by
                // RespondSuccess(string).
                sWHid.KeyEvent = ((string str) =>
                {
                    RespondSuccess(str);
                });
            }
            //Hid无线
            if (type == ResponderType.无线)
            {
                IniWirelessRespond();
            }
            //终端抢答器
            if (type == ResponderType.HID)
            {
                // Green events are valid presses, red events are fouls from the terminal itself.
                usbRace = new HIDInterfaceRace();
                usbRace.eventDataReceivedGREEN += raceSucceeded;
                usbRace.eventDataReceivedRED += raceIllegal;
            }
            boolinsertdata = insertdata;
            ct_ts = control_Biaoqian;
            ct_timu = control_timu;
            // 200 ms per tick; Timer_Tick counts int_daojishi down from 20, so the digit 3 appears
            // after about 1 s and the start sound at 3.6 s or 4 s.
            timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += Timer_Tick;
            // The second value is the default when the key is missing; the check below also covers
            // an empty value.
            qdqstyle = Class_Function.ReadIniStr("系统设置", "抢答开始模式", "响铃前");
            boolclosechannel = Class_Function.ReadIniStr("系统设置", "抢答通道关闭时机", "关闭");
            if (string.IsNullOrEmpty(qdqstyle))
            {
                qdqstyle = "响铃前";
            }

            // Without a matching row the method returns here, before the team list, respondtype
            // and the countdown clips are set up.
            DataTable dt = MyMc.getDataTable("select * from 系统设置 where ID=" + id);
            if (dt.Rows.Count <= 0)
            {
                return;
            }
            var row = dt.Rows[0];
            string huanjie = "";
            string biaoti = "";
            // Round and title names are read only when there is a question label, and they prefix
            // the INI section for 犯规立停 and 语音播报.
            if (control_timu != null)
            {
                huanjie = row["环节名称"].ToString();
                biaoti = row["名称"].ToString();
            }
            list_dbd = new List<TeamInfo>();
            dt = MyMc.getDataTable("select * from 代表队信息 order by id");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // ts -100 marks a team with no time yet; xuhao is the position in the query order.
                TeamInfo temp = new TeamInfo { respondState = RespondState.没有抢答, ts = -100, xuhao = i, Id = dt.Rows[i]["Id"].ToString(), Str_Name = dt.Rows[i]["名称"].ToString() };
                // One code per line of 编号; the string is split at each carriage return and line
                // feed.
                temp.str_bianhao = dt.Rows[i]["编号"].ToString().Split(Environment.NewLine.ToCharArray()).ToList();
                if (dt.Rows[i]["音频"] != DBNull.Value)
                {
                    // The team's own clip, played when it wins.
                    temp.AudioStream = new MemoryStream((byte[])dt.Rows[i]["音频"]);
                }
                // The 犯规音频 column may be absent from the table; teams then have no foul clip.
                if (dt.Columns.Contains("犯规音频"))
                {
                    if (dt.Rows[i]["犯规音频"] != DBNull.Value)
                    {
                        temp.AudioFanguiStream = new MemoryStream((byte[])dt.Rows[i]["犯规音频"]);
                    }
                }
                list_dbd.Add(temp);
            }
            // An empty 抢答模式 means 犯规有语音; otherwise the stored number is cast to the enum.
            respondtype = string.IsNullOrEmpty(row["抢答模式"].ToString()) ? RespondType.犯规有语音 : (RespondType)int.Parse(row["抢答模式"].ToString());
            // bool.Parse accepts only "True" or "False" text in any case and throws on anything
            // else, including an empty cell.
            bool_respondtime = bool.Parse(row["是否立即倒计时"].ToString());
            if (respondtype == RespondType.犯规有语音)
            {

                fangui_stop = Class_Function.ReadIniBool(huanjie + biaoti + "系统设置", "犯规立停", "false");
                play_allaudio = Class_Function.ReadIniBool(huanjie + biaoti + "系统设置", "语音播报", "false");
                // The clips 3.wav, 2.wav and 1.wav from the program folder are played at ticks 15,
                // 10 and 5; only this mode starts the timer that uses them.
                audio3 = new AudioPlay(new AudioModel(Application.StartupPath + "\\3.wav", Guid.NewGuid().ToString()));
                audio2 = new AudioPlay(new AudioModel(Application.StartupPath + "\\2.wav", Guid.NewGuid().ToString()));
                audio1 = new AudioPlay(new AudioModel(Application.StartupPath + "\\1.wav", Guid.NewGuid().ToString()));
            }

        }

        /// <summary>
        /// Handles a valid press from the HID terminal; results go through InsertBlRespondData,
        /// which stores the device time rather than the local clock.
        /// </summary>
        public void raceSucceeded(object o, ReportRaceZu e)
        {
            if (!bool_startrespond)
                return;
            // e.time divided by 10000 gives seconds, made positive; for example 25000 gives 2.5.
            double ts = Convert.ToSingle(e.time) / 10000;
            if (ts < 0)
                ts = -ts;
            // The terminal numbers groups from 1 while xuhao starts at 0, so id 1 is the first
            // team.
            TeamInfo info = list_dbd.Find(s => s.xuhao.Equals(e.id - 1));
            if (info == null)
                return;
            // A report with the same time the team already holds is treated as a repeat and
            // ignored.
            if (info.ts == ts)
            {
                return;
            }
            if (InterInfo != null)
            {
                InsertBlRespondData(InterInfo, RespondState.抢答成功, ct_ts, boolinsertdata, ts);
                InsertBlRespondData(info, RespondState.抢答无效, null, boolinsertdata, ts);
                info = InterInfo;
                InterInfo = null;
            }
            else
            {
                InsertBlRespondData(info, RespondState.抢答成功, ct_ts, boolinsertdata, ts);
            }
            // Radar rounds keep taking presses after a winner so more teams can be recorded.
            if (respondtype != RespondType.雷达)
            {
                bool_startrespond = false;
            }
            // ct_ts must be set here, since the playlist is built on its UI thread.
            if (respondtype == RespondType.犯规有语音 && play_allaudio)
            {
                ct_ts.Invoke(new Action(() =>
                {
                    PlayAllMusic(list_dbd.FindAll(s => s.respondState == RespondState.抢答犯规), info);
                }));
            }
            else
            {
                if (info.AudioStream != null)
                {
                    DealMusic.PlayMusic(info.AudioStream);
                }
            }
            if (bool_respondtime)
            {
                if (countdowndelegate != null)
                {
                    ct_ts.Invoke(countdowndelegate);
                }
            }
        }
        /// <summary>
        /// Like InsertRespondData, but it always stores the given time and state, records fouls
        /// too, and writes to the table only for the HID terminal.
        /// </summary>
        private void InsertBlRespondData(TeamInfo info, RespondState state, Control_Biaoqian ct_ts, bool boolinsertdata, double time)
        {
            info.ts = time;
            info.respondState = state;
            if (ct_ts != null)
            {
                string strtip = info.Str_Name + state.ToString() + "!";
                if (!string.IsNullOrEmpty(ct_ts.Str_name))
                {
                    // A new line is added only when the label already has text, so the first entry
                    // has no blank line above it.
                    strtip = Environment.NewLine + strtip;
                }
                if (ct_ts.InvokeRequired)
                {
                    ct_ts.Invoke(new Action(() => { ct_ts.Str_name += strtip; }));
                }
                else
                {
                    ct_ts.Str_name += strtip;
                }
            }
            // This method serves the terminal responder (HID), whose results are written here.
            if (!boolinsertdata)
            {
                return;
            }
            if (respondertype == ResponderType.HID)
            {
                MyMc.getsqlcom("insert into 抢答数据 (respondid,userid,SpanTime,State,RespondTime) values (?,?,?,?,?)",
                    RespondNum,
                     info.Id,
                    Math.Round(time, 3),
                  state.ToString(),
                     DateTime.Now.ToString());
            }
        }
        /// <summary>
        /// Handles a foul report from the HID terminal.
        /// </summary>
        public void raceIllegal(object o, ReportRaceZu e)
        {
            if (!bool_startrespond)
                return;
            // The time is moved back by 3 s and forced non-positive; for example 12000 gives 1.2 -
            // 3 = -1.8, and 40000 gives 4 - 3 = 1, stored as -1.
            double ts = Convert.ToSingle(e.time) / 10000 - 3;
            if (ts > 0)
                ts = -ts;
            TeamInfo info = list_dbd.Find(s => s.xuhao.Equals(e.id - 1));
            if (info == null)
                return;
            // The team in InterInfo cannot foul.
            if (InterInfo != null && info.Id == InterInfo.Id)
            {
                return;
            }
            InsertBlRespondData(info, RespondState.抢答犯规, ct_ts, boolinsertdata, ts);
            //当第一个回答犯规时终止
            if (respondtype == RespondType.犯规有语音 && fangui_stop)
            {
                if (ct_timu != null)
                {
                    ct_timu.Invoke(new Action(() =>
                    {
                        ct_timu.lab.ForeColor = ct_timucolor;
                        ct_timu.lab.TextAlign = ct_timualign;
                        ct_timu.lab.Font = ct_timufont;
                        ct_timu.Str_name = strtimu;
                    }));
                }
                timer.Enabled = false;
                bool_startrespond = false;
                if (info.AudioFanguiStream != null)
                {
                    DealMusic.PlayMusic(info.AudioFanguiStream);
                }
            }
        }
        /// <summary>
        /// The StartRespond overloads without resetfangui reset all team states, and those without
        /// timu restore an empty question text.
        /// </summary>
        public SWApi.BaseState StartRespond(bool resetfangui)
        {
            return StartRespond("", resetfangui);
        }
        public SWApi.BaseState StartRespond()
        {
            return StartRespond("", true);
        }
        public SWApi.BaseState StartRespond(string timu)
        {
            return StartRespond(timu, true);
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void IniRespond(bool resetfangui)
        {
            // Resets the round: respondid -1, a fresh RespondNum and start time, and an empty tip
            // label. With resetfangui false, earlier fouls stay, so those teams stay shut out by
            // RespondSuccess.
            boolstart = true;
            respondid = -1;

            if (resetfangui)
            {
                foreach (TeamInfo item in list_dbd)
                {
                    item.respondState = RespondState.没有抢答;
                    item.ts = -100;
                }
            }
            if (ct_ts != null)
            {
                ct_ts.Str_name = "";
            }
            RespondNum = MyMc.GetID("抢答数据", "RespondID", 1);
            timeSpan = new TimeSpan(DateTime.Now.Ticks);
            bool_startrespond = true;
        }
        /// <summary>
        /// Opens the link for the current type and returns its state; for HID it stays 状态未知. A
        /// running countdown returns 正在抢答中 and changes nothing.
        /// </summary>
        public SWApi.BaseState StartRespond(string timu, bool resetfangui)
        {
            if (timer.Enabled)
            {
                return SWApi.BaseState.正在抢答中;
            }

            // The reset runs before the link is opened, so a press that arrives while opening
            // already counts toward the new round.
            IniRespond(resetfangui);
            SWApi.BaseState openStatus = SWApi.BaseState.状态未知;
            if (respondertype == ResponderType.HID)
            {
                usbRace.send("取消倒计时");
                usbRace.send("全复位");
            }
            // Wired ports are rebuilt from PortNames for every round and then opened one by one.
            if (respondertype == ResponderType.有线)
            {
                if (comPortList != null)
                {
                    foreach (SerialPort item in comPortList)
                    {
                        item.Close();
                        item.Dispose();
                    }
                }
                IniWiredRespond();
                foreach (SerialPort serialPort in comPortList)
                {
                    try
                    {
                        if (!serialPort.IsOpen)
                        {
                            serialPort?.Open();
                        }
                        // Success is stored only until a failure has been seen.
                        if (openStatus != SWApi.BaseState.有线抢答器打开端口时失败)
                        {
                            openStatus = SWApi.BaseState.有线抢答器打开端口成功;
                        }
                    }
                    catch (Exception ex)
                    {
                        serialPort.Close();
                        serialPort.Dispose();
                        // 串口打开失败
                        LogHelper.AppendLog(ex.Message);
                        // One failing port sets the status to fail, and a later port that opens
                        // leaves it so.
                        openStatus = SWApi.BaseState.有线抢答器打开端口时失败;
                    }
                }
            }
            if (respondertype == ResponderType.无线)
            {
                try
                {
                    // A port released after a failed open is not rebuilt here, since the field is
                    // no longer null.
                    if (comPort == null)
                    {
                        IniWirelessRespond();
                    }
                    if (!comPort.IsOpen)
                    {
                        comPort?.Open();
                    }
                    // 串口打开成功
                    openStatus = SWApi.BaseState.新款抢答器接收器打开端口成功;
                }
                catch (Exception ex)
                {
                    comPort.Close();
                    comPort.Dispose();
                    // 串口打开失败
                    LogHelper.AppendLog(ex.Message);
                    openStatus = SWApi.BaseState.新款抢答器接收器打开端口失败;
                }
            }
            if (respondertype == ResponderType.SW_HID)
            {
                if (sWHid == null)
                {
                    sWHid = new SWApi(SWApi.DeviceType.sw_usb, SWApi.DataType.抢答器数据);

                    sWHid.KeyEvent = ((string str) =>
                    {
                        RespondSuccess(str);
                    });
                }
                openStatus = sWHid.OpenDevice();
                // The callback delegate is stored in the static SWApi.call_delegatehid and passed
                // to SWHidApi, which delivers data to GetRespondData on this device object.
                SWApi.call_delegatehid = new SWHidApi.CallbackDelegate(sWHid.GetRespondData);
                SWHidApi.SWHid_SetCallbackAddrWithJsonNoSort(SWApi.call_delegatehid);
            }

            // 犯规有语音 always runs the local countdown, so presses before the start sound become
            // fouls for every device type.
            if (respondtype == RespondType.犯规有语音)
            {
                int_daojishi = 20;
                intxianshi = 0;
                timer.Enabled = true;
                if (ct_timu != null)
                {
                    ct_timu.Str_name = "";
                    strtimu = timu;
                    ct_timufont = ct_timu.lab.Font;
                    ct_timucolor = ct_timu.lab.ForeColor;
                    ct_timualign = ct_timu.lab.TextAlign;
                    // The font size in points is (height - 36) / 96 * 72 for labels taller than 36
                    // pixels, else 8; a 132-pixel label gives 72 pt and an 84-pixel one 36 pt.
                    float s = ct_timu.Height > 36 ? (ct_timu.Height - 36) / 96.0f * 72 : 8;
                    // GdiCharSet 134 is the GB2312 character set.
                    ct_timu.lab.Font = new Font("微软雅黑", s, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                    ct_timu.lab.TextAlign = ContentAlignment.MiddleCenter;
                }
            }
            else
            {
                if (respondertype == ResponderType.HID)
                {
                    if (respondtype == RespondType.犯规无语音 || respondtype == RespondType.普通)
                    {
                        // The calling thread is blocked 500 ms before the terminal gets its start
                        // commands.
                        Thread.Sleep(500);
                        usbRace.send("抢答倒计时设定为单组");
                        usbRace.send("抢答允许");
                    }
                    if (respondtype == RespondType.雷达)
                    {
                        Thread.Sleep(500);
                        usbRace.send("雷达模式开启");
                    }
                }
            }

            return openStatus;
        }

        /// <summary>
        /// Also clears boolstart, so RespondSuccess no longer logs late presses.
        /// </summary>
        public void StopRespond()
        {
            boolstart = false;
            // A countdown still running is ended and the question shown again, and later presses
            // are no longer taken.
            if (timer.Enabled && ct_timu != null)
            {
                ct_timu.lab.ForeColor = ct_timucolor;
                ct_timu.lab.TextAlign = ct_timualign;
                ct_timu.lab.Font = ct_timufont;
                ct_timu.Str_name = strtimu;
            }
            timer.Enabled = false;
            bool_startrespond = false;
            // The terminal is told to cancel its countdown and reset all groups.
            if (respondertype == ResponderType.HID)
            {
                usbRace.send("取消倒计时");
                usbRace.send("全复位");
            }
        }

        /// <summary>
        /// One tick per 200 ms. Above 2 the digits 3, 2, 1 and their clips come at 15, 10 and 5. At
        /// 2 and below the question text is restored and presses are allowed, either at 2 with the
        /// sound in "响铃前" mode, or at -3 after the sound at 0.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            int_daojishi--;
            if (int_daojishi > 2)
            {
                if (int_daojishi == 15)
                {
                    audio3.Open();
                    audio3.Play();
                    if (respondertype == ResponderType.HID)
                    {
                        // The HID terminal is set to track several groups when fouls do not end
                        // the round, and a single group when they do.
                        if (!fangui_stop)
                        {
                            usbRace.send("抢答倒计时设定为多组");
                        }
                        else
                        {
                            usbRace.send("抢答倒计时设定为单组");
                        }
                    }

                }
                if (int_daojishi == 10)
                {
                    audio2.Open();
                    audio2.Play();
                
                }
                if (int_daojishi == 5)
                {
                    audio1.Open();
                    audio1.Play();
                }
                if (ct_timu != null)
                {
                    // Ticks divisible by 5 set the shown digit, and later ticks keep showing it;
                    // from 19 to 16 nothing is shown yet.
                    if (int_daojishi > 0 && int_daojishi % 5 == 0)
                    {
                        intxianshi = int_daojishi / 5;
                        ct_timu.Str_name = intxianshi.ToString();
                    }
                    else
                    {
                        ct_timu.Str_name = intxianshi == 0 ? "" : intxianshi.ToString();
                    }
                }
            }
            else
            {
                // The label is restored on each tick in this branch until the timer stops.
                if (ct_timu != null)
                {
                    ct_timu.lab.ForeColor = ct_timucolor;
                    ct_timu.lab.TextAlign = ct_timualign;
                    ct_timu.lab.Font = ct_timufont;
                    ct_timu.Str_name = strtimu;
                }
                // Presses become valid at tick 2, together with the start sound.
                if (qdqstyle == "响铃前")
                {
                    SoundPlayer play = new SoundPlayer(Resource1.开始);
                    //播放音乐
                    play.Play();
                    AllowRespond();
                    return;
                }
                if (int_daojishi == 0)
                {
                    SoundPlayer play = new SoundPlayer(Resource1.开始);
                    //播放音乐
                    play.Play();
                }
                // Otherwise presses become valid at tick -3, three ticks (600 ms) after the sound
                // at tick 0.
                if (int_daojishi < -2)
                {
                    AllowRespond();
                }
            }
        }

        /// <summary>
        /// Ends the countdown, so RespondSuccess counts later presses as successes. For SW_HID and
        /// wireless it turns stored foul times into offsets before the start and writes them.
        /// </summary>
        private void AllowRespond()
        {
            timer.Enabled = false;
            if (respondertype == ResponderType.HID)
            {
                usbRace.send("抢答允许");
            }
            if (respondertype == ResponderType.SW_HID || respondertype == ResponderType.无线)
            {
                // Seconds from the round start to now, taken as an absolute value.
                ReadyTime = new TimeSpan(DateTime.Now.Ticks).Subtract(timeSpan).Duration().TotalMilliseconds / 1000;
                List<TeamInfo> list_fangui = list_dbd.FindAll(s => s.respondState == RespondState.抢答犯规);
                if (list_fangui != null && list_fangui.Count > 0)
                {
                    List<SqlStrParameter> list_sqlstr = new List<SqlStrParameter>();
                    foreach (TeamInfo temp in list_fangui)
                    {
                        // A foul's ts holds seconds from the start, so it becomes minus the time
                        // left before presses were allowed; with ReadyTime 4.6 and a foul at 3.1
                        // the stored value is -1.5.
                        double ts = -Math.Round(ReadyTime - temp.ts, 3);
                        temp.ts = ts;
                        list_sqlstr.Add(new SqlStrParameter("insert into 抢答数据 (respondid,userid,SpanTime,State,RespondTime) values (?,?,?,?,?)",
                        RespondNum,
                           temp.Id,
                        ts,
                        "抢答犯规",
                           DateTime.Now.ToString()));
                    }
                    // Fouls are written only here, in one batch, because InsertRespondData skips
                    // them.
                    if (boolinsertdata)
                    {
                        MyMc.getsqlcom(list_sqlstr);
                    }
                }
                // From here on, success times are measured from the moment presses were allowed;
                // wired rounds keep measuring from the round start.
                timeSpan = new TimeSpan(DateTime.Now.Ticks);
            }

        }

        private void InsertRespondData(TeamInfo info, RespondState state, bool boolinsertdata)
        {
            InsertRespondData(info, state, null, boolinsertdata);
        }

        /// <summary>
        /// Sets the state, appends the label line on the UI thread if needed, then computes elapsed
        /// seconds into info.ts and writes the row for SW_HID and wireless only.
        /// </summary>
        private void InsertRespondData(TeamInfo info, RespondState state, Control_Biaoqian ct_ts, bool boolinsertdata)
        {
            info.respondState = state;
            if (ct_ts != null)
            {
                string strtip = info.Str_Name + state.ToString() + "!";
                if (!string.IsNullOrEmpty(ct_ts.Str_name))
                {
                    strtip = Environment.NewLine + strtip;
                }
                if (ct_ts.InvokeRequired)
                {
                    ct_ts.Invoke(new Action(() => { ct_ts.Str_name += strtip; }));
                }
                else
                {
                    ct_ts.Str_name += strtip;
                }
            }
            // With writing off, info.ts is not updated either.
            if (!boolinsertdata)
            {
                return;
            }
            // Fouls stop here; their ts was set by ResultFaild and is written by AllowRespond.
            if (state == RespondState.抢答犯规)
            {
                return;
            }
            // Seconds since timeSpan to three places; 2345.6789 ms gives 2.346.
            TimeSpan ts = timeSpan.Subtract(new TimeSpan(DateTime.Now.Ticks)).Duration();
            double ts1 = Math.Round(ts.TotalMilliseconds / 1000, 3);
            info.ts = ts1;

            if (respondertype == ResponderType.SW_HID || respondertype == ResponderType.无线)
            {
                MyMc.getsqlcom("insert into 抢答数据 (respondid,userid,SpanTime,State,RespondTime) values (?,?,?,?,?)",
                    RespondNum,
                     info.Id,
                    ts1,
                  state.ToString(),
                     DateTime.Now.ToString());
            }
        }


        /// <summary>
        /// Builds a playlist of the fouled teams' clips, sorted by ts ascending, followed by the
        /// winner's clip, and plays it on the calling thread.
        /// </summary>
        public void PlayAllMusic(List<TeamInfo> list_fangui, TeamInfo info)
        {
            List<AudioModel> list_music = new List<AudioModel>();
            string path = Application.StartupPath + @"\音频\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            list_fangui = list_fangui.OrderBy(e => e.ts).ToList();
            string playpath = "";
            // Teams with no 犯规音频 are left out.
            foreach (TeamInfo temp in list_fangui.Where(t => t.AudioFanguiStream != null))
            {
                // Clips are written to the 音频 folder as <Id><name>.wav; a file that already exists
                // is played as it is.
                playpath = path + temp.Id.ToString() + temp.Str_Name + ".wav";
                if (!File.Exists(playpath))
                {
                    using (FileStream fileStream = new FileStream(playpath, FileMode.Create, FileAccess.Write))
                    {
                        temp.AudioFanguiStream.WriteTo(fileStream);
                    }
                }

                list_music.Add(new AudioModel(playpath, Guid.NewGuid().ToString()));
            }
            path = Application.StartupPath + @"\音频\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The winner's clip uses the file name suffix 成功.
            playpath = path + info.Id.ToString() + info.Str_Name + "成功.wav";
            // A winner with no 音频 has no clip.
            if (info.AudioStream != null && !File.Exists(playpath))
            {
                using (FileStream fileStream = new FileStream(playpath, FileMode.Create, FileAccess.Write))
                {
                    info.AudioStream.WriteTo(fileStream);
                }
            }
            if (File.Exists(playpath))
            {
                list_music.Add(new AudioModel(playpath, Guid.NewGuid().ToString()));
            }
            AudioPlay audioPlay = new AudioPlay(list_music);
            // Each clip's end moves on to the next one in the list.
            audioPlay.EventAudioPlayEnd += new PlayEnd(() =>
            {
                audioPlay.NextPlay();
            });
            audioPlay.Open();
            audioPlay.Play();
        }


        #region 犯规有语音
        /// <summary>
        /// Records a winner, or InterInfo in its place, ends the round unless in radar mode, plays
        /// audio and optionally starts the answer countdown.
        /// </summary>
        public void ResultSuccess(TeamInfo info)
        {
            if (InterInfo != null)
            {
                InsertRespondData(InterInfo, RespondState.抢答成功, ct_ts, boolinsertdata);
                InsertRespondData(info, RespondState.抢答无效, null, boolinsertdata);
                info = InterInfo;
                InterInfo = null;
            }
            else
            {
                InsertRespondData(info, RespondState.抢答成功, ct_ts, boolinsertdata);
            }
            // respondid is set after the swap, so it holds the team that was recorded as the
            // winner.
            respondid = info.xuhao;
            if (respondtype != RespondType.雷达)
            {
                bool_startrespond = false;
            }
            if (respondtype == RespondType.犯规有语音 && play_allaudio)
            {
                ct_ts.Invoke(new Action(() =>
                {
                    PlayAllMusic(list_dbd.FindAll(s => s.respondState == RespondState.抢答犯规), info);

                }));
            }
            else
            {
                if (info.AudioStream != null)
                {
                    DealMusic.PlayMusic(info.AudioStream);
                }
            }
            if (bool_respondtime)
            {
                if (countdowndelegate != null)
                {
                    ct_ts.Invoke(countdowndelegate);
                }
            }
        }

        /// <summary>
        /// Records a foul with seconds since the round start in ts; when fangui_stop is on in 犯规有语音
        /// mode it also ends the countdown and the round and plays the team's foul clip.
        /// </summary>
        public void ResultFaild(TeamInfo info)
        {
            if (InterInfo != null && info.Id == InterInfo.Id)
            {
                return;
            }
            TimeSpan ts = timeSpan.Subtract(new TimeSpan(DateTime.Now.Ticks)).Duration();
            info.ts = ts.TotalMilliseconds / 1000;
            InsertRespondData(info, RespondState.抢答犯规, ct_ts, boolinsertdata);

            //当第一个回答犯规时终止
            if (respondtype == RespondType.犯规有语音 && fangui_stop)
            {
                if (ct_timu != null)
                {
                    ct_timu.Invoke(new Action(() =>
                    {
                        ct_timu.lab.ForeColor = ct_timucolor;
                        ct_timu.lab.TextAlign = ct_timualign;
                        ct_timu.lab.Font = ct_timufont;
                        ct_timu.Str_name = strtimu;
                    }));
                }
                timer.Enabled = false;
                bool_startrespond = false;
                if (info.AudioFanguiStream != null)
                {
                    DealMusic.PlayMusic(info.AudioFanguiStream);
                }
            }
        }

        /// <summary>
        /// Presses from several ports arrive on separate threads; they are taken one at a time, so
        /// only the first can win.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RespondSuccess(TeamInfo info)
        {
            //开始抢答
            if (bool_startrespond)
            {
                // A team that has already fouled cannot win or foul again in this round.
                if (list_dbd.Find(s => s.Id.Equals(info.Id) && (s.respondState == RespondState.抢答犯规)) != null)
                {
                    return;
                }
                // A running timer means the countdown is still on, so the press is a foul.
                if (timer.Enabled)
                {
                    ResultFaild(info);

                }
                else
                {
                    ResultSuccess(info);

                }
            }
            //开始计时但没有开始抢答
            else
            {
                // After a winner, presses are only logged, and only when the channel is set to
                // "不关闭".
                if (boolstart && boolclosechannel == "不关闭")
                {
                    if (respondertype == ResponderType.SW_HID || respondertype == ResponderType.无线)
                    {
                        int num;
                        long userid;
                        // Only numeric team ids are checked, since the id is put straight into the
                        // count query.
                        if (long.TryParse(info.Id, out userid))
                        {
                            MyMc.getnumsql("select count(*) from 抢答数据 where respondid=" + RespondNum + " and userid=" + userid, out num);
                            // A team's first late press is written as 抢答无效, and it is not added to
                            // the tip label.
                            if (num < 1)
                            {
                                InsertRespondData(info, RespondState.抢答无效, boolinsertdata);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Maps a device code to its team by exact match with one of the team's code lines; unknown
        /// codes are dropped.
        /// </summary>
        public void RespondSuccess(string inputdata)
        {
            TeamInfo old_team = list_dbd.Find(s => s.str_bianhao.Contains(inputdata));
            if (old_team == null)
                return;
            RespondSuccess(old_team);
        }

        #endregion

        AudioPlay audio3;
        AudioPlay audio2;
        AudioPlay audio1;
        private Color ct_timucolor;
        private Font ct_timufont;
        private ContentAlignment ct_timualign;
        /// <summary>
        /// Countdown tick counter, set to 20 by StartRespond and counting below zero until presses
        /// are allowed.
        /// </summary>
        private int int_daojishi;
        /// <summary>
        /// The digit currently shown on the question label, 0 before the first digit.
        /// </summary>
        private int intxianshi;
    }
}
