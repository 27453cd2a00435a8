/*
 * Tests how the check button reads installed programs from the machine-wide uninstall keys and
 * trusted sites from the current user's zone map, and how IeTrustedSite.AddSite writes that zone
 * map. Each test starts from Machine.Clear. The zone-map tests then lay down the default keys with
 * ZoneMapDefaults, because AddSite throws when they are absent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PISSystemCheck.Tests
{
    public class RegistryTests
    {
        /// <summary>
        /// Programs are registered under this key or under its 32-bit view below, and the check
        /// must find them in either.
        /// </summary>
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Uninstall32 = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Domains = Machine.InternetSettings + @"ZoneMap\Domains\";

        /// <summary>
        /// This encodes the page's rule: a red result means the item is missing, and only then is
        /// its install button enabled; blue results leave the button disabled.
        /// </summary>
        private static void AssertResult(Window window, string result, string button, string text, Color color)
        {
            Assert.Equal(text, window.Get<Label>(result).Text);
            Assert.Equal(color, window.Get<Label>(result).ForeColor);
            Assert.Equal(color == Color.Red, window.Get<Button>(button).Enabled);
        }

        [Fact]
        public void CheckShowsWhatIsInstalledAndEnablesWhatIsMissing()
        {
            Machine.Clear();
            using (var window = new Window())
            {
                window.Click("ChkBtn");
                // After Clear nothing is installed or set, so every item reads red.
                AssertResult(window, "SignControlResult", "SetSignControlBtn", "未安裝", Color.Red);
                AssertResult(window, "AdobeResult", "SetAdobeBtn", "未安裝", Color.Red);
                AssertResult(window, "TrustSiteResult", "SetTrustSiteBtn", "未設定", Color.Red);

                // Only the DisplayName value is written, so the check matches on display names and
                // not on the key names.
                Machine.Install(Uninstall32 + "{SignControl}", "跨平台網頁元件 1.3.4");
                // A display name carrying a suffix also counts as installed.
                Machine.Install(Uninstall + "{AcroRead}", "Adobe Acrobat Reader DC - Chinese Traditional");
                window.Click("ChkBtn");
                AssertResult(window, "SignControlResult", "SetSignControlBtn", "已安裝", Color.Blue);
                AssertResult(window, "AdobeResult", "SetAdobeBtn", "已安裝", Color.Blue);

                // Each program is moved to the other registry view; both must still be found, and
                // the reader is also found under the shorter display name.
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "{AcroRead}");
                Machine.Install(Uninstall32 + "{AcroRead}", "Adobe Acrobat Reader DC");
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall32 + "{SignControl}");
                Machine.Install(Uninstall + "{SignControl}", "跨平台網頁元件 1.3.4");
                window.Click("ChkBtn");
                AssertResult(window, "AdobeResult", "SetAdobeBtn", "已安裝", Color.Blue);
                AssertResult(window, "SignControlResult", "SetSignControlBtn", "已安裝", Color.Blue);
            }
        }

        [Fact]
        public void SettingTrustedSitesWritesTheZoneMapAndTheCheckFindsThem()
        {
            Machine.Clear();
            Machine.ZoneMapDefaults();
            // A sibling entry that already holds an https value, and an empty entry for one of the
            // sites, must not count as set, as the red result below shows.
            using (RegistryKey other = Registry.CurrentUser.CreateSubKey(Domains + @"cityportal.gov.example\other"))
                other.SetValue("https", 2);
            Registry.CurrentUser.CreateSubKey(Domains + @"cityportal.gov.example\pay").Close();
            using (var window = new Window())
            {
                window.Click("ChkBtn");
                AssertResult(window, "TrustSiteResult", "SetTrustSiteBtn", "未設定", Color.Red);
                window.Click("SetTrustSiteBtn");
                // Setting shows exactly one message box, the completion text.
                Assert.Equal(new[] { "設定完成!" }, window.Messages);
                // Zone 2 is the trusted-sites zone; one site is mapped for https and the other,
                // below, for http.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Domains + @"cityportal.gov.example\pay"))
                    Assert.Equal(2, key.GetValue("https"));
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Domains + @"cityportal.gov.example\uatpay"))
                    Assert.Equal(2, key.GetValue("http"));
                // Setting also writes 0 into the 2200 value of that zone.
                using (RegistryKey zone = Registry.CurrentUser.OpenSubKey(Machine.InternetSettings + @"Zones\2"))
                    Assert.Equal(0, zone.GetValue("2200"));

                window.Click("ChkBtn");
                AssertResult(window, "TrustSiteResult", "SetTrustSiteBtn", "已設定", Color.Blue);
            }
        }

        [Fact]
        public void AnIPv4AddressTakesARangeSlotOfItsOwn()
        {
            Machine.Clear();
            Machine.ZoneMapDefaults();
            // Adding the first address again must reuse its slot, so only Range1 and Range2 exist
            // afterwards and Range3 does not.
            IeTrustedSite.AddSite("127.0.0.1");
            IeTrustedSite.AddSite("127.0.0.2");
            IeTrustedSite.AddSite("127.0.0.1");
            string ranges = Machine.InternetSettings + @"ZoneMap\Ranges\";
            using (RegistryKey range = Registry.CurrentUser.OpenSubKey(ranges + "Range1"))
            {
                Assert.Equal("127.0.0.1", range.GetValue(":Range"));
                // The "*" value maps every protocol of the range to zone 2.
                Assert.Equal(2, range.GetValue("*"));
            }
            using (RegistryKey range = Registry.CurrentUser.OpenSubKey(ranges + "Range2"))
                Assert.Equal("127.0.0.2", range.GetValue(":Range"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(ranges + "Range3"));
        }

        [Fact]
        public void WithoutTheZoneMapKeysAddingASiteFails()
        {
            Machine.Clear();
            // Without the default keys AddSite throws a plain Exception whose message names the
            // Domains key without its trailing backslash.
            var error = Assert.Throws<Exception>(() => IeTrustedSite.AddSite("https://pay.cityportal.gov.example"));
            Assert.Equal(@"BUG : parent key " + Domains.TrimEnd('\\') + " is not exist.", error.Message);
        }
    }
}
