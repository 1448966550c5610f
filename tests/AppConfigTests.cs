/*
 * Exercises AppConfig through the INI file at AppConfig.IniPath: each test writes raw lines, loads
 * them with LoadOrCreate, and checks the resulting public fields by reflection. The covered
 * behaviour includes first-run creation, line parsing, per-field sanitizing, the Save round trip,
 * Clone independence, announcement merging and theme colour parsing. Each test overwrites or
 * deletes the file first, so no test depends on another's leftovers.
 */
using System.IO;
using System.Reflection;
using Xunit;

namespace QualaVel.Tests
{
    // Todas las pruebas comparten el fila.ini junto al ensamblado de pruebas, por eso van en una sola clase.
    public class AppConfigTests
    {
        /// <summary>
        /// Every public instance field, used to compare whole configs without naming each field.
        /// </summary>
        private static readonly FieldInfo[] Fields =
            typeof(AppConfig).GetFields(BindingFlags.Public | BindingFlags.Instance);

        /// <summary>
        /// Replaces the whole file with the given lines before loading.
        /// </summary>
        private static AppConfig Load(params string[] lines)
        {
            File.WriteAllLines(AppConfig.IniPath, lines);
            return AppConfig.LoadOrCreate();
        }

        [Fact]
        public void FirstRunWritesTheDefaultsAndLoadsThem()
        {
            // Deleting the file forces the create-with-defaults path.
            File.Delete(AppConfig.IniPath);

            var cfg = AppConfig.LoadOrCreate();

            Assert.True(File.Exists(AppConfig.IniPath));
            // A freshly constructed AppConfig holds the defaults the written file is expected to
            // reproduce.
            var defaults = new AppConfig();
            foreach (var field in Fields)
                Assert.Equal(field.GetValue(defaults), field.GetValue(cfg));
        }

        [Fact]
        public void ParsingSkipsCommentsAndBadLinesAndMatchesKeys()
        {
            var cfg = Load(
                "; comentario", "# shop_name=Comentada", "", "   ",
                "sin igual", "=Vacia",
                "SHOP_Name=Primera", "shop_name=Segunda",
                "announcement=a=b", "desconocida=1",
                "port=abc", "dwell_seconds=x");

            // Both spellings match one key regardless of case, and the later line wins.
            Assert.Equal("Segunda", cfg.ShopName);
            // Only the first '=' separates key from value.
            Assert.Equal("a=b", cfg.Announcement);
            // Unparsable numbers leave the defaults in place.
            Assert.Equal(5000, cfg.Port);
            Assert.Equal(10, cfg.DwellSeconds);
        }

        /// <summary>
        /// Each row loads a single line; invalid values fall back or are bounded, e.g. port 70000
        /// gives 5000 and announcement_speed_px 50 gives 20, while dwell_seconds 0 is kept but -1
        /// gives 10.
        /// </summary>
        [Theory]
        [InlineData("voice=FEMALE", "Voice", "female")]
        [InlineData("voice=robot", "Voice", "male")]
        [InlineData("autostart=1", "AutoStart", "True")]
        [InlineData("autostart=TRUE", "AutoStart", "True")]
        [InlineData("autostart=yes", "AutoStart", "False")]
        [InlineData("role=boss", "Role", "caller")]
        [InlineData("port=0", "Port", "5000")]
        [InlineData("port=70000", "Port", "5000")]
        [InlineData("counter_id=0", "CounterId", "1")]
        [InlineData("dwell_seconds=0", "DwellSeconds", "0")]
        [InlineData("dwell_seconds=-1", "DwellSeconds", "10")]
        [InlineData("shop_name=  ", "ShopName", "OBSAREN")]
        [InlineData("announcement_speed_px=0", "AnnouncementSpeedPx", "1")]
        [InlineData("announcement_speed_px=50", "AnnouncementSpeedPx", "20")]
        [InlineData("top_bar_height=10", "TopBarHeight", "40")]
        [InlineData("bottom_bar_height=500", "BottomBarHeight", "300")]
        public void ValuesAreNormalizedAndSanitized(string line, string field, string expected)
        {
            var cfg = Load(line);

            // Comparing via ToString lets one column hold ints, strings and bools, which print as
            // "True"/"False".
            Assert.Equal(expected, typeof(AppConfig).GetField(field).GetValue(cfg).ToString());
        }

        [Fact]
        public void SaveRewritesTheFileFromTheFields()
        {
            var cfg = Load("; comentario", "desconocida=1", "port=6000");
            cfg.ShopName = "Tienda";
            cfg.AutoStart = false;
            cfg.AnnouncementGapPx = 99;

            cfg.Save();

            var text = File.ReadAllText(AppConfig.IniPath);
            // Save rewrites from the fields, so comments and unknown keys are dropped.
            Assert.DoesNotContain("comentario", text);
            Assert.DoesNotContain("desconocida", text);
            // The gap value set above is expected not to appear in the saved text.
            Assert.DoesNotContain("99", text);
            var loaded = AppConfig.LoadOrCreate();
            Assert.Equal("Tienda", loaded.ShopName);
            Assert.False(loaded.AutoStart);
            // The port read from the earlier file survives the save and reload.
            Assert.Equal(6000, loaded.Port);
        }

        [Fact]
        public void CloneCopiesEveryFieldIntoAnIndependentCopy()
        {
            var original = new AppConfig();
            foreach (var field in Fields)
            {
                var value = field.GetValue(original);
                // Changes every field away from its default; this assumes each public field is a
                // string, int or bool, otherwise the bool cast throws.
                field.SetValue(original, value is string s ? s + "x" : value is int i ? i + 1 : (object)!(bool)value);
            }

            var copy = original.Clone();
            copy.ShopName = "Otra";

            foreach (var field in Fields)
                if (field.Name != "ShopName")
                    Assert.Equal(field.GetValue(original), field.GetValue(copy));
            // Renaming the copy must leave the original's "OBSAREN" plus "x" intact.
            Assert.Equal("OBSARENx", original.ShopName);
        }

        /// <summary>
        /// Literal backslash-n, CRLF and CR all split lines; blank parts are dropped and the rest
        /// are trimmed and joined with a bullet separator.
        /// </summary>
        [Theory]
        [InlineData("A\\n\\nB ", "A   •   B")]
        [InlineData("Uno\r\nDos\rTres", "Uno   •   Dos   •   Tres")]
        [InlineData(" \t ", "")]
        public void AnnouncementIsMergedIntoOneTickerLine(string announcement, string expected)
        {
            var cfg = new AppConfig { Announcement = announcement };

            Assert.Equal(expected, cfg.GetAnnouncementMerged());
        }

        /// <summary>
        /// Components are clamped to 0..255 and extras ignored; fewer than three or non-numeric
        /// parts give 0,102,204.
        /// </summary>
        [Theory]
        [InlineData("10,20,30", 10, 20, 30)]
        [InlineData("300,-5,10,99", 255, 0, 10)]
        [InlineData("1,2", 0, 102, 204)]
        [InlineData("x,y,z", 0, 102, 204)]
        [InlineData("", 0, 102, 204)]
        public void ThemeColorIsParsedAndClamped(string themeColor, int r, int g, int b)
        {
            var color = new AppConfig { ThemeColor = themeColor }.GetThemeColor();

            Assert.Equal((r, g, b), (color.R, color.G, color.B));
        }
    }
}
