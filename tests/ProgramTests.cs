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
        static readonly string OutputDir = Path.GetFullPath(Path.Combine(BaseDir, "..", "..", "..", "..",
            "src", "bin", new DirectoryInfo(BaseDir).Parent.Name, "net48"));

        static Process Start(string file, params string[] args)
        {
            var info = new ProcessStartInfo(file) { RedirectStandardOutput = true };
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            info.Environment["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        // Starts ProcessExecute.exe under Mono, waits until a window captioned like box shows,
        // then presses Return until the program exits. Returns its exit code and standard output.
        static (int ExitCode, string Output) Run(string dir, string box, params string[] args)
        {
            using Process program = Start("mono", [Path.Combine(dir, "ProcessExecute.exe"), .. args]);
            using Process search = Start("xdotool", "search", "--sync", "--name", box);
            bool shown = search.WaitForExit(20000);
            if (!shown)
                search.Kill();
            for (int i = 0; i < 60 && !program.WaitForExit(500); i++)
                Start("xdotool", "key", "Return").WaitForExit();
            if (!program.HasExited)
                program.Kill();
            Assert.True(shown, "no box captioned " + box);
            return (program.ExitCode, program.StandardOutput.ReadToEnd());
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A script that writes its arguments to <script>.out, to see whether and how it was started.
        static string Script()
        {
            string script = Path.Combine(TempDir(), "app.sh");
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"$0.out\"\n");
            Start("chmod", "+x", script).WaitForExit();
            return script;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrongAccessShowsTheRefusalAndStartsNothing(bool oneArgument)
        {
            string script = Script();

            var result = oneArgument ? Run(OutputDir, "^OK$", script) : Run(OutputDir, "^OK$");

            Assert.Equal(0, result.ExitCode);
            Assert.False(File.Exists(script + ".out"));
        }

        [Fact]
        public void MsgFileHolding2ShowsTheSteps()
        {
            string dir = TempDir();
            foreach (string file in Directory.GetFiles(OutputDir))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.WriteAllText(Path.Combine(dir, "msg.txt"), "2");

            Assert.Equal(0, Run(dir, "^_killProductName$", "/nonexistent/app", "", "Nothing").ExitCode);
        }

        [Fact]
        public void FailedLaunchShowsTheException()
        {
            Assert.Equal(0, Run(OutputDir, "StartWithShellExecuteEx", "/nonexistent/app", "x", "Nothing").ExitCode);
        }
    }
}
