/*
 * xUnit tests for ConfigManager and ConfigItem. xUnit makes a new instance for each test, so each
 * test gets its own temp file path, and Dispose deletes that file afterwards. Filled builds three
 * items of string, integer and double type, and AssertFilled checks those items after a reload.
 * The tests cover replacement on Add, Get adding a default, typed getters and their fallbacks,
 * plain and encrypted round trips, and the failing cases.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

namespace DorsaVia.Tests
{
    public class ConfigManagerTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "dorsavia-" + Guid.NewGuid() + ".cfg");

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so tests that never write a file
            // still clean up without error.
            File.Delete(file);
        }

        private ConfigManager Filled()
        {
            ConfigManager cm = new ConfigManager(file);
            // The value holds a semicolon, quotes and CR LF, so a round trip checks that the
            // stored form keeps separators and line breaks intact.
            cm.Add(new ConfigItem("Name", "a;b 'c'\r\nd"));
            cm.Add(new ConfigItem("Volume", 7));
            cm.Add(new ConfigItem("Scale", 1.25));
            return cm;
        }

        private static void AssertFilled(ConfigManager cm)
        {
            Assert.Equal(3, cm.Count);
            Assert.Equal("a;b 'c'\r\nd", cm.Get("Name").ValueAsString);
            Assert.Equal(7, cm.Get("Volume").ValueAsInteger);
            Assert.Equal(1.25, cm.Get("Scale").ValueAsDouble);
        }

        [Fact]
        public void AddReplacesAndGetReturnsStoredOrAddsDefault()
        {
            ConfigManager cm = new ConfigManager(file);
            cm.Add(new ConfigItem("Volume", 3));
            cm.Add(new ConfigItem("Volume", 7));
            // Adding an existing name replaces the item instead of appending a second one.
            Assert.Single(cm);
            Assert.Equal(7, cm.Get("Volume", 1).ValueAsInteger);
            // Get of a missing name returns the default and also adds it, which is why Count rises
            // to 2 on the next line.
            Assert.Equal(1, cm.Get("Missing", 1).ValueAsInteger);
            Assert.Equal(2, cm.Count);
        }

        [Fact]
        public void ConfigItemGivesBackTypedValuesOrFallback()
        {
            DateTime dt = new DateTime(2026, 12, 13, 10, 30, 59);
            Assert.Equal("x;'y'\r\nz", new ConfigItem("s", "x;'y'\r\nz").ValueAsString);
            Assert.True(new ConfigItem("b", true).ValueAsBoolean);
            Assert.Equal(-42, new ConfigItem("i", -42).ValueAsInteger);
            Assert.Equal(12345678901234L, new ConfigItem("l", 12345678901234L).ValueAsLong);
            Assert.Equal(-0.5, new ConfigItem("d", -0.5).ValueAsDouble);
            Assert.Equal(dt, new ConfigItem("t", dt).ValueAsDateTime);
            Assert.Equal(Color.Red.ToArgb(), new ConfigItem("c", Color.Red).ValueAsColor.ToArgb());

            // "abc" parses as nothing: the numeric getters give -1, the boolean getter gives false
            // and the color getter gives White.
            ConfigItem bad = new ConfigItem("bad", "abc");
            Assert.Equal(-1, bad.ValueAsInteger);
            Assert.Equal(-1, bad.ValueAsLong);
            Assert.Equal(-1, bad.ValueAsDouble);
            Assert.False(bad.ValueAsBoolean);
            Assert.Equal(Color.White, bad.ValueAsColor);
        }

        [Fact]
        public void PlainFileRoundTrips()
        {
            Assert.True(Filled().Save(false));
            ConfigManager loaded = new ConfigManager(file);
            Assert.True(loaded.Load(false));
            AssertFilled(loaded);
        }

        [Fact]
        public void SaveOfEmptyAndLoadOfMissingFileFail()
        {
            // Save with no items returns false, so no file exists and the following Load fails as
            // a load of a missing file.
            Assert.False(new ConfigManager(file).Save(false));
            Assert.False(new ConfigManager(file).Load(false));
        }

        [Fact]
        public void EncryptedFileRoundTripsAndHidesText()
        {
            Assert.True(Filled().Save(true));
            // The file is read as UTF-16 and must not contain the item name, so names are not
            // stored as plain text.
            Assert.DoesNotContain("Volume", File.ReadAllText(file, System.Text.Encoding.Unicode));
            ConfigManager loaded = new ConfigManager(file);
            Assert.True(loaded.Load(true));
            AssertFilled(loaded);
        }

        [Fact]
        public void EncryptedLoadOfPlainFileFails()
        {
            Assert.True(Filled().Save(false));
            ConfigManager loaded = new ConfigManager(file);
            // A failed encrypted load returns false and leaves the manager with no items at all,
            // not a partial set.
            Assert.False(loaded.Load(true));
            Assert.Empty(loaded);
        }
    }
}
