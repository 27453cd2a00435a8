/*
 * Runs the program's real entry point and inspects its window from a WinForms timer that ticks
 * inside the program's own message loop. One test collects the title, labels, images and initial
 * enabled and visible states, then closes the window. The other presses the exit button and checks
 * that the form is disposed once Main returns.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PISSystemCheck.Tests
{
    public class WindowTests
    {
        /// <summary>Runs the program's Main; once its window is up, look is called on it.</summary>
        private static void RunProgram(System.Action<Form2> look)
        {
            // The timer is started before Main, so it ticks inside Main's message loop once the
            // window is up; stopping it first makes look run only once.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                look(Application.OpenForms.OfType<Form2>().Single());
            };
            timer.Start();
            // Invoke passes no arguments, which fits a parameterless Main, and it blocks until the
            // window closes and Main returns.
            typeof(Form2).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();
        }

        [Fact]
        public void StartOpensTheWindowWithItsCheckItems()
        {
            // Results are copied into locals and asserted only after Main has returned and its
            // loop has ended.
            string title = null, chkText = null, labels = null;
            bool images = false, icon = false, buttonsEnabled = true, barsVisible = true;
            RunProgram(form =>
            {
                Control[] all = form.Controls.Find("tableLayoutPanel1", true)[0].Controls.Cast<Control>().ToArray();
                Button chk = (Button)form.Controls.Find("ChkBtn", true)[0];
                title = form.Text;
                chkText = chk.Text;
                // Labels are joined in the panel's control order, which is the order the expected
                // string checks.
                labels = string.Join("|", all.OfType<Label>().Select(l => l.Text));
                images = chk.Image != null && ((Button)form.Controls.Find("button1", true)[0]).Image != null;
                icon = form.Icon != null;
                // Before any check runs, no button in the panel may be enabled and neither
                // progress bar may be visible.
                buttonsEnabled = all.OfType<Button>().Any(b => b.Enabled);
                barsVisible = form.Controls.Find("progressBar1", true)[0].Visible || form.Controls.Find("progressBar2", true)[0].Visible;
                form.Close();
            });
            Assert.Equal("臺北市集中支付系統作業環境檢測工具", title);
            Assert.Equal("一鍵檢測", chkText.Trim());
            Assert.Equal("檢核結果|檢核項目|安裝及設定|信任網站|簽章元件|Adobe Reader DC", labels);
            Assert.True(images && icon);
            Assert.False(buttonsEnabled);
            Assert.False(barsVisible);
        }

        [Fact]
        public void ExitClosesTheWindowAndEndsTheProgram()
        {
            Form2 window = null;
            RunProgram(form =>
            {
                window = form;
                ((Button)form.Controls.Find("button1", true)[0]).PerformClick();
            });
            // The exit button closes the only window, which ends Main, and the closed form is then
            // disposed.
            Assert.True(window.IsDisposed);
        }
    }
}
