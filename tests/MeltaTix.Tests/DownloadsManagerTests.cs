/*
 * Tests three DownloadsManager helpers: when the speed limit applies for a given clock time,
 * whether a file's CRC-32 matches the crc in a service reply, and how the download list is
 * serialized. The settings test changes the shared Properties.Settings.Default in place, so each
 * block relies on the values left by the block before.
 */
using System;
using System.IO;
using Xunit;

namespace MeltaTix.Tests
{
    public class DownloadsManagerTests
    {
        [Fact]
        public void SpeedLimitKeepsToItsTimeWindow()
        {
            var settings = Properties.Settings.Default;
            settings.DownloadLimit = false;
            Assert.False(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 12, 0, 0)));

            settings.DownloadLimit = true;
            settings.DlTimeLimitEnabled = false;
            Assert.True(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 12, 0, 0)));

            settings.DlTimeLimitEnabled = true;
            settings.DlTimeLimitFrom = "08:00";
            settings.DlTimeLimitTo = "18:00";
            Assert.True(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 8, 0, 0)));
            // The window includes its start and excludes its end: 08:00 is limited, 18:00 is not.
            Assert.False(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 18, 0, 0)));
            Assert.False(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 7, 59, 0)));

            // A window that passes midnight.
            settings.DlTimeLimitFrom = "22:00";
            settings.DlTimeLimitTo = "06:00";
            // When From is later than To, the window wraps past midnight, so both late evening and
            // early morning fall inside it.
            Assert.True(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 23, 30, 0)));
            Assert.True(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 5, 59, 0)));
            Assert.False(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 12, 0, 0)));

            // A time typed wrong in the settings keeps the limit on.
            settings.DlTimeLimitFrom = "10pm";
            Assert.True(DownloadsManager.SpeedLimitActive(new DateTime(2026, 1, 1, 12, 0, 0)));
        }

        [Fact]
        public void CrcCheckMatchesOnlyTheFilesCrc()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "123456789");

            // "123456789" is the standard CRC-32 check input, with value CBF43926. The lowercase
            // form still matches, so the hex comparison ignores case. A reply without a crc gives
            // false rather than throwing.
            Assert.True(DownloadsManager.CrcMatches(path, "{\"status\":\"OK\",\"crc\":\"cbf43926\"}"));
            Assert.False(DownloadsManager.CrcMatches(path, "{\"status\":\"OK\",\"crc\":\"CBF43927\"}"));
            Assert.False(DownloadsManager.CrcMatches(path, "{\"status\":\"Registry\"}"));
            File.Delete(path);
        }

        [Fact]
        public void DownloadsToJsonListsTheDownloads()
        {
            DownloadsManager.Instance.Downloads.Add(new DownloadInfo { Title = "Game", Number = "2", Name = "setup.exe", Size = 10, Done = 4 });

            // Contains is used rather than Equal because the singleton's list may hold downloads
            // added elsewhere. The expected text fixes the property order and shows that Status is
            // written as a number.
            Assert.Contains("{\"Title\":\"Game\",\"Number\":\"2\",\"Name\":\"setup.exe\",\"Extra\":false,\"Size\":10,\"Done\":4,\"Status\":0,\"Path\":null}",
                DownloadsManager.Instance.DownloadsToJson());
        }
    }
}
