/*
 * xUnit tests for the static Core helpers: the owner name from a registry binary value, the trust
 * mode, the screen, connectivity, the timestamp, culture-dependent decimal handling, and the text
 * forms used for saving and loading. Several tests depend on the machine they run on: the
 * registry, the user name, the display and the host's DNS entries.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace DorsaVia.Tests
{
    public class CoreTests
    {
        [Fact]
        public void OwnernameReadsRegistryAndIsEmptyWithoutKey()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey("ControlPanel\\Owner");
            // The value is UTF-16 text with a leading space, padded with NULs to 36 characters;
            // the expected name shows that Core strips both the space and the padding.
            key.SetValue("Owner", Encoding.Unicode.GetBytes(" Jane Doe".PadRight(36, '\0')), RegistryValueKind.Binary);
            key.Close();
            try
            {
                Assert.Equal("Jane Doe", Core.Ownername);
            }
            finally
            {
                // The key is removed in finally so a failed assert leaves no state behind; with
                // the key gone, Ownername must be empty.
                Registry.CurrentUser.DeleteSubKeyTree("ControlPanel\\Owner");
            }
            Assert.Equal("", Core.Ownername);
        }

        [Fact]
        public void TrustFollowsTheUser()
        {
            // Trusted is expected only for the user "root"; every other user is Restricted.
            Core.TrustMode expected = Environment.UserName == "root" ? Core.TrustMode.Trusted : Core.TrustMode.Restricted;
            Assert.Equal(expected, Core.GetCurrentTrust());
        }

        [Fact]
        public void ScreenOfXvfbIsVGA()
        {
            Assert.True(Core.IsVGA);
        }

        [Fact]
        public void IsConnectedFollowsFirstAddressOfHost()
        {
            IPAddress first = Dns.GetHostEntry(Dns.GetHostName()).AddressList[0];
            // IsConnected is expected to be true exactly when the host's first DNS address is not
            // the IPv4 loopback address.
            Assert.Equal(!first.Equals(IPAddress.Loopback), Core.IsConnected);
        }

        [Fact]
        public void TimestampIsNowIn14Digits()
        {
            // The timestamp has whole seconds, so a stamp taken at 10.7 s reads 10 s; moving the
            // lower bound back one second keeps that truncated value in range.
            DateTime before = DateTime.Now.AddSeconds(-1);
            string ts = Core.Timestamp;
            Assert.Matches("^[0-9]{14}$", ts);
            DateTime stamp = DateTime.ParseExact(ts, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            Assert.InRange(stamp, before, DateTime.Now);
        }

        [Theory]
        [InlineData("de-DE", ",")]
        [InlineData("en-US", ".")]
        public void DecimalNumbersFollowCulture(string culture, string separator)
        {
            // The culture is set on the current thread only and restored in finally, so other
            // tests keep their own culture.
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                Assert.Equal(separator, Core.GetFloatPointCharacter());
                // Under de-DE the expected result is "1,5" and under en-US "1.5": the comma is
                // replaced by the culture's separator.
                Assert.Equal("1" + separator + "5", Core.ReplaceFloatPointChar("1,5"));
                Assert.Equal(2.25, Core.parseDoubleValue("2.25"));
                Assert.Equal(2.25, Core.parseDoubleValue("2,25"));
                // The saved form always uses a point whatever the culture, and parseDoubleValue
                // accepts either separator, so a file saved under one culture loads under another.
                Assert.Equal("2.25", Core.PrepareForSave(2.25));
                Assert.Equal(2.25, Core.PrepareDoubleFromLoad("2.25"));
                Assert.Throws<FormatException>(() => Core.parseDoubleValue("two"));
                Assert.Throws<FormatException>(() => Core.PrepareDoubleFromLoad("two"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void StoredTextFormGivesValuesBackOrFallback()
        {
            DateTime dt = new DateTime(2026, 1, 2, 3, 4, 5);
            TimeSpan ts = new TimeSpan(1, 2, 3, 4, 5);
            // Dates are saved as yyyyMMddHHmmss, 14 digits with no separators.
            Assert.Equal("20260102030405", Core.PrepareForSave(dt));
            Assert.Equal(dt, Core.PrepareDateTimeFromLoad(Core.PrepareForSave(dt)));
            Assert.Equal(ts, Core.PrepareTimeSpanFromLoad(Core.PrepareForSave(ts)));
            Assert.Equal(Color.FromArgb(10, 20, 30, 40), Core.PrepareColorFromLoad(Core.PrepareForSave(Color.FromArgb(10, 20, 30, 40))));

            DateTime before = DateTime.Now.AddSeconds(-1);
            // The fallbacks differ by type: a bad date gives the current time, a bad time span
            // gives zero, and a bad color or long throws FormatException.
            Assert.InRange(Core.PrepareDateTimeFromLoad("2026"), before, DateTime.Now);
            Assert.Equal(TimeSpan.Zero, Core.PrepareTimeSpanFromLoad("1h"));
            Assert.Throws<FormatException>(() => Core.PrepareColorFromLoad("red"));
            Assert.Throws<FormatException>(() => Core.PrepareLongFromLoad("1.5"));
        }
    }
}
