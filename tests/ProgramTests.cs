/*
 * Integration tests that start ProcessExecute.exe under Mono with a stub directory first on PATH.
 * Each test sets up processes, windows or a recording script, then checks what the program ended
 * or started. Run and WaitForWindow use xdotool to find a window by caption and keep pressing
 * Return until the program exits. Tests expecting no window pass null and just wait for exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ProcessExecute.Tests
{
    // One class, so the tests run one at a time: Return goes to whichever box has the focus.
    public class ProgramTests
    {
        static readonly string BaseDir = AppContext.BaseDirectory;
        /// <summary>
        /// Four levels up from BaseDir, for example from tests/bin/Debug/net8.0/ to the repository
        /// root.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(BaseDir, "..", "..", "..", ".."));
        /// <summary>
        /// BaseDir ends in a separator, so its Parent is the configuration folder, such as Debug.
        /// The tests therefore use the net48 build of src in that same configuration.
        /// </summary>
        static readonly string OutputDir = Path.Combine(Root, "src", "bin", new DirectoryInfo(BaseDir).Parent.Name, "net48");

        static Process Start(string file, params string[] args)
        {
            var info = new ProcessStartInfo(file) { RedirectStandardOutput = true };
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            info.Environment["MONO_IOMAP"] = "all";
            // Commands in the stubs folder are found before system ones. The ':' separator assumes
            // a Unix PATH.
            info.Environment["PATH"] = Path.Combine(Root, "stubs") + ":" + info.Environment["PATH"];
            return Process.Start(info);
        }

        static bool WaitForWindow(string name)
        {
            using Process search = Start("xdotool", "search", "--sync", "--name", name);
            // With --sync, xdotool blocks until a matching window appears, so success is an exit
            // within 20 seconds.
            if (search.WaitForExit(20000))
                return true;
            search.Kill();
            return false;
        }

        // Starts ProcessExecute.exe under Mono. Where box is given, waits until a window captioned
        // like it shows, then presses Return until the program exits. Returns its exit code and
        // standard output.
        static (int ExitCode, string Output) Run(string dir, string box, params string[] args)
        {
            using Process program = Start("mono", [Path.Combine(dir, "ProcessExecute.exe"), .. args]);
            try
            {
                Assert.True(box == null || WaitForWindow(box), "no box captioned " + box);
                // At most 60 rounds of 500 ms, about 30 seconds of pressing Return. It stops early
                // once the program exits, and never runs when box is null.
                for (int i = 0; box != null && i < 60 && !program.WaitForExit(500); i++)
                    Start("xdotool", "key", "Return").WaitForExit();
                Assert.True(program.WaitForExit(30000), "the program did not exit");
                // Output is read only after exit, so the whole stream is returned.
                return (program.ExitCode, program.StandardOutput.ReadToEnd());
            }
            finally
            {
                // Kills a program left running by a failed assertion, so it cannot outlive the
                // test.
                if (!program.HasExited)
                    program.Kill();
            }
        }

        static string TempDir()
        {
            // A GUID in "N" form gives each call its own empty folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A script that writes its arguments to <script>.out, to see whether and how it was started.
        static string Script()
        {
            string script = Path.Combine(TempDir(), "app.sh");
            // $0 is the script's own path, so output goes to app.sh.out. The arguments are joined
            // by spaces.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            Start("chmod", "+x", script).WaitForExit();
            return script;
        }

        // A copy of /bin/sleep, so that a process of that name runs.
        static Process Sleeper(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            File.Copy("/bin/sleep", file);
            // The copy's file name becomes the process name, and sleep 60 keeps it alive for the
            // test to watch.
            return Start(file, "60");
        }

        [Fact]
        public void RestartClosesTheWindowEndsBothProcessesAndStartsTheExe()
        {
            string script = Script();
            string dir = Path.GetDirectoryName(script);
            using Process oldApp = Sleeper(dir, "OldApp"), vshost = Sleeper(dir, "OldApp.vshost");
            using Process window = Start("env", "LANG=C.UTF-8", "xmessage", "-title", "결재호출", "wait");
            Assert.True(WaitForWindow("결재호출"));

            Assert.Equal(0, Run(OutputDir, null, script, "a b", "OldApp.vshost").ExitCode);

            Assert.True(oldApp.WaitForExit(5000));
            Assert.True(vshost.WaitForExit(5000));
            Assert.True(window.WaitForExit(5000));
            // The script received "a b" and echo appended a newline.
            Assert.Equal("a b\n", File.ReadAllText(script + ".out"));
        }

        [Fact]
        public void EmptyArgumentsOnlyEndTheProcesses()
        {
            string script = Script();
            using Process oldApp = Sleeper(Path.GetDirectoryName(script), "OldApp");

            Assert.Equal(0, Run(OutputDir, null, script, "", "OldApp").ExitCode);

            Assert.True(oldApp.WaitForExit(5000));
            Assert.False(File.Exists(script + ".out"));
        }

        [Fact]
        public void TestModeEndsLawXmlShowsTheSettingsAndOpensTheFixedAddress()
        {
            using Process lawXml = Sleeper(TempDir(), "LawXml");

            // xdotool matches names as regular expressions, so "^0$" needs a caption of exactly 0.
            var result = Run(OutputDir, "^0$", "test1360");

            Assert.True(lawXml.WaitForExit(5000));
            Assert.Contains("www.naver.com", result.Output);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrongAccessShowsTheRefusalAndStartsNothing(bool oneArgument)
        {
            string script = Script();

            // Covers both one argument and none, and each must still show the "OK" box.
            var result = oneArgument ? Run(OutputDir, "^OK$", script) : Run(OutputDir, "^OK$");

            Assert.Equal(0, result.ExitCode);
            Assert.False(File.Exists(script + ".out"));
        }

        [Fact]
        public void MsgFileHolding2ShowsTheSteps()
        {
            string dir = TempDir();
            // Works on a copy so that msg.txt sits beside the exe without changing the shared
            // output folder.
            foreach (string file in Directory.GetFiles(OutputDir))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(dir, "msg.txt"), "2");

            Assert.Equal(0, Run(dir, "^_killProductName$", "/nonexistent/app", "", "Nothing").ExitCode);
        }

        [Fact]
        public void FailedLaunchShowsTheException()
        {
            // Unanchored, so any caption containing this text matches.
            Assert.Equal(0, Run(OutputDir, "StartWithShellExecuteEx", "/nonexistent/app", "x", "Nothing").ExitCode);
        }
    }
}
