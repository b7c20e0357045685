/*
 * Starts VendorApi.exe under mono on port 5081 reporting version 4.4. CheckForUpdates must return
 * that version while it runs and null after it is killed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Scribbler.ApiCalls;
using Xunit;

namespace Scribbler.Tests
{
    public class UpdatesTests
    {
        [Fact]
        public void CheckForUpdatesAnswersFromTheStandInAndNullWhenItIsStopped()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorApi.exe");
            using (var service = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port 5081 --scribbler 4.4") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Blocks until the process prints its first line, which serves as the ready
                // signal.
                service.StandardOutput.ReadLine();
                var answer = new Updates().CheckForUpdates();
                service.Kill();
                service.WaitForExit();
                Assert.Equal("4.4", answer.LatestVersion);
            }
            Thread.Sleep(200);
            Assert.Null(new Updates().CheckForUpdates());
        }
    }
}
