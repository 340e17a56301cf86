using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// The start as a user makes it, through the host example (stubs/Host) in a process of its own against the
    /// server stand-in: the application's OnCreate, the splash, MainActivity and the login page; sign-in as teacher1,
    /// the choice of the user, a wrong PIN, the right one, then the student list. A fresh device has no student
    /// profiles on it: the list offers "Add Student Profiles", which downloads the user's students (the organization
    /// syncs them no other way), and the list then shows them (by their student codes, which the app shows when a
    /// student has one: Sam S001, Ava S002, Leo S003).
    /// </summary>
    [Collection("app")]
    public class HostStartTests
    {
        public HostStartTests(AppFixture app) { }

        static readonly string[] Lines =
        {
            "tap Log In", "type username teacher1", "type password catalyst", "tap signin",
            "tap Lee, Ann", "tap 1", "tap 2", "tap 4", "tap 3", "tap Unlock",
            "tap 1", "tap 2", "tap 3", "tap 4", "tap Unlock",
            "tap Add Student Profiles", "tap Add", "tap Add", "tap Add", "wait", "wait", "wait", "tap x_white", "quit",
        };

        [Fact]
        public void TheStartEndsOnTheStudentListWithTheUsersStudentsAndAWrongPinIsRefused()
        {
            var root = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..");
            var host = Path.GetFullPath(Path.Combine(root, "stubs", "Host", "bin", "Debug", "net10.0", "Host.dll"));
            var data = Path.Combine(Path.GetTempPath(), "catalyst-host-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet", $"\"{host}\" --server {AppFixture.Server} --data \"{data}\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Path.GetTempPath(),
            };
            using var process = Process.Start(start);
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", Lines) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(600_000)) process.Kill(true);
            try { Directory.Delete(data, true); } catch (IOException) { }

            // The screen after each line the user typed, the last before "quit".
            var screens = output.Result.Split("\n> ");
            Assert.True(screens.Length > Lines.Length, output.Result + errors.Result);
            Assert.DoesNotContain("! ", string.Join("\n", screens.Select(s => s.Split('\n')[0])));
            var wrongPin = Array.IndexOf(Lines, "tap Unlock");
            Assert.Contains("PinPhonePage", screens[wrongPin + 1]);
            Assert.Contains("Label \"Incorrect PIN. Please try again.\"", screens[wrongPin + 1]);

            var list = screens[Lines.Length - 1];
            Assert.Contains("ListStudentsPhone", list);
            Assert.Equal(new[] { "S001", "S002", "S003" }, list.Split('\n').Select(x => x.Trim()).Where(x => x.StartsWith("Label \"S00")).Select(x => x.Substring(7, 4)));
            Assert.DoesNotContain("No student profiles on device", list);
        }
    }
}
