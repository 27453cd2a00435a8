using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PISSystemCheck.Tests
{
    /// <summary>
    /// Form2 shown as the program shows it, inside a WinForms message loop's context; the message
    /// boxes it shows are answered at once and their texts kept in Messages.
    /// </summary>
    sealed class Window : IDisposable
    {
        public readonly Form2 Form;
        public readonly List<string> Messages = new List<string>();
        private readonly System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 };

        public Window()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            answer.Tick += (sender, e) => Messages.AddRange(AnswerMessageBoxes());
            answer.Start();
            Form = new Form2();
            Form.Show();
        }

        /// <summary>Closes the open message boxes (Mono's MessageBoxForm) and returns their texts.</summary>
        private static IEnumerable<string> AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is Form2)).ToList())
            {
                box.Close();
                yield return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            }
        }

        public T Get<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true).Single();
        }

        public void Click(string name)
        {
            Get<Button>(name).PerformClick();
        }

        /// <summary>Runs the message loop until done() holds, for 20 seconds at most.</summary>
        public static void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        public void Dispose()
        {
            answer.Dispose();
            Form.Dispose();
        }
    }

    /// <summary>The throwaway Mono registry of the test run (HOME and MONO_REGISTRY_PATH), and the stubs/ folder.</summary>
    static class Machine
    {
        public const string InternetSettings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\";

        public static readonly string Stubs = FindStubs(AppDomain.CurrentDomain.BaseDirectory);

        private static string FindStubs(string dir)
        {
            string stubs = Path.Combine(dir, "stubs");
            return Directory.Exists(stubs) ? stubs : FindStubs(Path.GetDirectoryName(dir));
        }

        /// <summary>Empties both registries: no zone map keys, nothing installed.</summary>
        public static void Clear()
        {
            Registry.CurrentUser.DeleteSubKeyTree("Software", false);
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
        }

        /// <summary>Lays down the keys every Windows install has, with the stand-in the start command runs.</summary>
        public static void ZoneMapDefaults()
        {
            Process.Start("sh", "\"" + Path.Combine(Stubs, "zonemap-defaults") + "\"").WaitForExit();
        }

        public static void Install(string uninstallKey, string displayName)
        {
            using (RegistryKey app = Registry.LocalMachine.CreateSubKey(uninstallKey))
                app.SetValue("DisplayName", displayName);
        }
    }
}
