/*
 * Drives the download buttons of Form2 through Window and checks what each one leaves behind.
 * PressAdobeButton resets the registries, deletes the installer file and its marker, runs the
 * check and then the install button, and asserts the in-progress state: the bar is shown, the
 * result is hidden and the button is disabled. The success test starts the python server from the
 * stubs folder and waits until it accepts connections. It then waits for the bar to hide, compares
 * the downloaded bytes with the served file and waits for the marker that the started installer
 * writes. The failure test runs with no server and expects one message and no marker.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace PISSystemCheck.Tests
{
    /// <summary>Run inside stubs/adobe-host, which points the download server's host name at this machine.</summary>
    public class DownloadTests
    {
        /// <summary>
        /// The download is expected in the roaming application-data folder under this name; a
        /// sibling ending in ".started" appears only after the downloaded program has run.
        /// </summary>
        private static readonly string InstallFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AcroRdrDC1500720033_zh_TW.exe");

        private static Window PressAdobeButton()
        {
            // Clearing the registries makes the check report the item as missing, which is what
            // enables its button; deleting both files keeps an earlier run's download from
            // satisfying the later asserts.
            Machine.Clear();
            File.Delete(InstallFile);
            File.Delete(InstallFile + ".started");
            var window = new Window();
            // The check has to run first, because the install buttons stay disabled until it finds
            // their item missing.
            window.Click("ChkBtn");
            window.Click("SetAdobeBtn");
            // These asserts run right after the click, so the download must still be in progress
            // at this point.
            Assert.True(window.Get<ProgressBar>("progressBar2").Visible);
            Assert.False(window.Get<Label>("AdobeResult").Visible);
            Assert.False(window.Get<Button>("SetAdobeBtn").Enabled);
            return window;
        }

        [Fact]
        public void SignControlButtonOpensItsPageInTheBrowser()
        {
            // The history file is later compared with exactly one link plus a newline, so it is
            // deleted first.
            string history = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".browser-stand-in-history");
            string path = Environment.GetEnvironmentVariable("PATH");
            File.Delete(history);
            Machine.Clear();
            using (var window = new Window())
            {
                window.Click("ChkBtn");
                window.Click("SetSignControlBtn");
                // With no browser on PATH, opening the page fails and one message box starting
                // with the failure text appears; Single also checks that no second box appeared.
                Assert.StartsWith("安裝失敗!原因:", window.Messages.Single());

                // The stubs browser folder is put first on PATH, joined with ':', and PATH is
                // restored in finally so that a failing click cannot leave it in place for later
                // tests.
                Environment.SetEnvironmentVariable("PATH", Path.Combine(Machine.Stubs, "browser") + ":" + path);
                try
                {
                    window.Click("ChkBtn");
                    window.Click("SetSignControlBtn");
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                Assert.False(window.Get<Label>("SignControlResult").Visible);
                Assert.False(window.Get<Button>("SetSignControlBtn").Enabled);
                // The browser runs as its own process, so the file can appear later; WaitFor pumps
                // messages for up to 20 seconds.
                Window.WaitFor(() => File.Exists(history));
                Assert.Equal("http://moica.nat.gov.tw/rao_plugin.html\n", File.ReadAllText(history));
                // The count is still one, so a successful open shows no message box.
                Assert.Single(window.Messages);
            }
        }

        [Fact]
        public void AdobeButtonDownloadsTheInstallerAndStartsIt()
        {
            string root = Environment.GetEnvironmentVariable("ADOBE_STAND_IN");
            var server = Process.Start("python3", "\"" + Path.Combine(Machine.Stubs, "adobe-server.py") + "\"");
            try
            {
                // The download is only started once the server accepts connections.
                Window.WaitFor(Listening);
                using (var window = PressAdobeButton())
                {
                    var bar = window.Get<ProgressBar>("progressBar2");
                    Window.WaitFor(() => !bar.Visible);
                    Assert.Empty(window.Messages);
                    // The bar reaches 100 before it is hidden.
                    Assert.Equal(100, bar.Value);
                    Assert.Equal(File.ReadAllBytes(Path.Combine(root, "www/pub/adobe/reader/win/AcrobatDC/1500720033/AcroRdrDC1500720033_zh_TW.exe")), File.ReadAllBytes(InstallFile));
                    Window.WaitFor(() => File.Exists(InstallFile + ".started"));
                }
            }
            finally
            {
                // Killing the server in finally means no server is left listening when the failure
                // test relies on the download failing.
                server.Kill();
                server.WaitForExit();
            }
        }

        private static bool Listening()
        {
            try
            {
                // Readiness probe: a connection to port 443 on the loopback address succeeds only
                // once the server listens.
                using (new TcpClient("127.0.0.1", 443))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void AFailedDownloadHidesTheBarAndShowsItsError()
        {
            using (var window = PressAdobeButton())
            {
                // The only sign that the failed download has ended is its error box.
                Window.WaitFor(() => window.Messages.Count == 1);
                Assert.False(window.Get<ProgressBar>("progressBar2").Visible);
                Assert.NotEmpty(window.Messages[0]);
                Assert.False(File.Exists(InstallFile + ".started"));
            }
        }
    }
}
