/*
 * Replaces a running program with a freshly launched one. The constructors only store the
 * executable, its argument and a process name. Load then reads msg.txt to decide whether
 * diagnostic message boxes appear, and Shown does the work: it ends the named processes, waits
 * three seconds, starts the executable and closes the form. KillProgram also asks a window with a
 * fixed title to close, through the user32 calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ProcessExecute
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns a zero handle when no top-level window matches, which KillProgram tests for.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Set only in Form1_Load, and only when msg.txt holds exactly "2"; it turns on the
        /// step-by-step message boxes.
        /// </summary>
        bool BMSG = false;
        string _param = "";
        string _exe = "";
        string _killProductName = "";

        public Form1()
        {
            InitializeComponent();

            // This runs before Load, so BMSG is still false and this kill shows no diagnostics.
            KillProgram("LawXml");


            _exe = "iexplore.exe";
            _param = "www.naver.com";
            _killProductName = "LawXml.vshost";

            string _msg = string.Format("_exe:{0} _param:{1} _killProductName:{2}", _exe, _param, _killProductName);
            MessageBox.Show(_msg, "0");

        }

        /// <summary>
        /// Expects the executable, its argument and an optional process name; the third value is
        /// used only when exactly three are given.
        /// </summary>
        public Form1(string[] args)
        {
            InitializeComponent();


            if (args.Length < 2)
            {
                Close();
                return;
            }
            _exe = args[0];
            _param = args[1];

            if (args.Length == 3)
            {
                _killProductName = args[2];
            }

        }

        private void Form1_Load(object sender, EventArgs e)
        {
            string filePath = Application.StartupPath + "\\msg.txt";
            string msg = readFile(filePath);

            // The file must hold exactly 2, with no trailing newline or spaces; a missing file
            // reads as empty and leaves diagnostics off.
            if (msg.Equals("2"))
                BMSG = true;
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            if(BMSG)
                MessageBox.Show("_killProductName="+ _killProductName, "_killProductName");
            KillProgram(_killProductName);

            if (BMSG)
                MessageBox.Show("_killProductName=" + _killProductName.Replace(".vshost", ""), "_killProductName");
            // A second kill with .vshost removed, so a name like LawXml.vshost also ends LawXml; a
            // name without that suffix is simply killed twice.
            KillProgram(_killProductName.Replace(".vshost", ""));

            
            // Gives the killed processes three seconds to exit before the new one starts.
            Thread.Sleep(1000 * 3);
            
            
            StartExe();

            Close();
        }

        internal void StartExe()
        {
            try
            {
                // An empty argument means nothing is started, even when an executable was given.
                if (_param == string.Empty)
                    return;

                Process proc = new Process();
                proc.StartInfo.FileName = _exe;
                proc.EnableRaisingEvents = true;
                proc.Exited += new EventHandler(proc_Exited);
                proc.StartInfo.Arguments = _param;
                proc.Start();
                
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), ex.TargetSite.ToString());
            }
        }

        void proc_Exited(object sender, EventArgs e)
        {
        }

        public void KillProgram()
        {
            System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcessesByName(Application.ProductName);

            foreach (System.Diagnostics.Process p in processList)
            {
                p.Kill();
            }
        }

        public void KillProgram(string killProductName)
        {
            try
            {
                var findwin = FindWindow(null, "결재호출");

                if (findwin.ToString() != "0")
                {
                    if (BMSG)
                        MessageBox.Show("FindWindow=", "FindWindow");

                    // Sends message 16 and waits for the window to handle it; this happens on
                    // every call, whatever name is passed.
                    SendMessage(findwin, 16, 0, 0);
                }
                else
                {
                    if (BMSG)
                        MessageBox.Show("Not FindWindow=", "FindWindow");
                }


                System.Diagnostics.Process[] processList = System.Diagnostics.Process.GetProcessesByName(killProductName);

                foreach (System.Diagnostics.Process p in processList)
                {
                    if (BMSG)
                        MessageBox.Show("p.ProcessName=" + p.ProcessName, "p.name");
                    // Each kill is caught on its own, so a process that cannot be ended does not
                    // stop the rest.
                    try
                    {
                        if (BMSG)
                            MessageBox.Show("p.ProcessName=" + p.ProcessName, "kill");

                        p.Kill();

                        if (BMSG)
                            MessageBox.Show("p.ProcessName=" + p.ProcessName, "kill-success");
                    }
                    catch { }
                }
            }
            catch { }
        }

        public bool CreateFile(string sFileFullName, string sText)
        {
            try
            {
                FileStream fs = new FileStream(sFileFullName, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
                sw.Write(sText);
                sw.Close();
                fs.Close();
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), ex.TargetSite.ToString());
                return false;
            }

        }

        public string readFile(string filename)
        {
            if (File.Exists(filename))
            {
                // Decodes with the system default code page, while CreateFile writes UTF-8.
                StreamReader sr = new StreamReader(filename, Encoding.Default);
                string line = sr.ReadToEnd();
                sr.Close();

                return line;
            }
            else return "";
        }
    }
}
