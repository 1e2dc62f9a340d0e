/*
 * Picks a Form1 constructor from the command line: a first argument of test1360 runs the fixed
 * test setup, and otherwise at least two arguments are needed.
 */
using System;
using System.Windows.Forms;

namespace ProcessExecute
{
    internal static class Program
    {
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // With no arguments, a message is shown and no form runs.
            if (args.Length == 0)
            {
                MessageBox.Show("잘못된 접근입니다.");
                return;
            }


            if (args[0] == "test1360")
            {
                Application.Run(new Form1());
            }
            else
            {
                if (args.Length < 2)
                {
                    MessageBox.Show("잘못된 접근입니다.");
                }
                if (args.Length >= 2)
                {
                    Application.Run(new Form1(args));
                }
            }
        }
    }
}
