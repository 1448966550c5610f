/*
 * Holds the program's settings and keeps them in a key=value text file named fila.ini beside the
 * executable. LoadOrCreate writes a default file if none exists, reads it line by line into a
 * fresh instance, then forces out-of-range values back to defaults or limits. Save rewrites the
 * whole file from the current fields. Clone gives a separate copy to edit, and the two getters
 * turn the raw announcement and colour strings into display-ready values.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;

namespace QualaVel
{
    /// <summary>
    /// Fields start at the same defaults that DefaultContent writes and that the parser falls back
    /// to, so a changed default must be changed in all three places.
    /// </summary>
    internal sealed class AppConfig
    {
        // Path del INI junto al EXE
        public static string IniPath =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fila.ini");

        // Valores por defecto
        public string Role = "caller";     // caller | display
        public string Host = "127.0.0.1";
        public int Port = 5000;

        public int CounterId = 1;
        public int DwellSeconds = 10;
        public string Voice = "male";      // male | female
        public bool AutoStart = true;

        public string ShopName = "OBSAREN";
        public string Announcement = "Bienvenido";
        public int AnnouncementSpeedPx = 2;       // px por tick
        public int AnnouncementGapPx = 60;        // separación entre repeticiones (interno, no va al INI)

        public int TopBarHeight = 150;
        public int BottomBarHeight = 150;

        public string ThemeColor = "0,102,204";   // R,G,B
        
        public int ShopFontSize     = 42;
        public int NumberFontSize   = 96;
        public int AnnouncementFontSize = 28;

        // =========================
        // Carga y guarda el fila.ini
        // =========================
        public static AppConfig LoadOrCreate()
        {
            // The file is created first, so the read below never finds it missing unless the write
            // failed.
            var path = IniPath;

            if (!File.Exists(path))
            {
                File.WriteAllText(path, DefaultContent(), Encoding.UTF8);
            }

            var cfg = new AppConfig();

            try
            {
                // Fields keep their initializer values for any key the file lacks.
                var lines = File.ReadAllLines(path, Encoding.UTF8);

                foreach (var raw in lines)
                {
                    var line = (raw ?? "").Trim();
                    if (line.Length == 0) continue;
                    // Lines starting with ; or # are comments, as in common INI files.
                    if (line.StartsWith(";") || line.StartsWith("#")) continue;

                    // Splits at the first '=', so a value may itself contain '=' (for example
                    // "announcement=a=b" gives "a=b"); a line with no key before '=' is skipped.
                    int eq = line.IndexOf('=');
                    if (eq <= 0) continue;

                    // Keys are matched case-insensitively; unknown keys are ignored, and a
                    // repeated key keeps its last value.
                    var key = line.Substring(0, eq).Trim().ToLowerInvariant();
                    var val = line.Substring(eq + 1).Trim();

                    switch (key)
                    {
                        case "role":               cfg.Role = (val ?? "").Trim().ToLowerInvariant(); break;
                        case "host":               cfg.Host = val; break;
                        // A non-numeric value falls back to the default here, and range limits are
                        // applied only after the loop.
                        case "port":               cfg.Port = SafeInt(val, 5000); break;

                        case "counter_id":         cfg.CounterId = SafeInt(val, 1); break;
                        case "dwell_seconds":      cfg.DwellSeconds = SafeInt(val, 10); break;
                        // Any voice other than "female" becomes "male".
                        case "voice":               cfg.Voice = (val ?? "").Trim().ToLowerInvariant(); if (cfg.Voice != "female") cfg.Voice = "male"; break;
                        // Only "1" or "true" in any case turns this on; "yes" or "0" give false.
                        case "autostart":           cfg.AutoStart = (val == "1" || val.Equals("true", StringComparison.OrdinalIgnoreCase)); break;

                        case "shop_name":           cfg.ShopName = val; break;
                        case "shop_font_size":      cfg.ShopFontSize = SafeInt(val, 42); break;
                        case "number_font_size":    cfg.NumberFontSize = SafeInt(val, 96); break;
                        case "announcement_font_size": cfg.AnnouncementFontSize = SafeInt(val, 28); break;
                        case "announcement":        cfg.Announcement = val; break;

                        case "announcement_speed_px": cfg.AnnouncementSpeedPx = SafeInt(val, 2); break;

                        case "top_bar_height":      cfg.TopBarHeight = SafeInt(val, 150); break;
                        case "bottom_bar_height":   cfg.BottomBarHeight = SafeInt(val, 150); break;

                        case "theme_color":         cfg.ThemeColor = val; break;
                    }
                }
            }
            catch { /* si falla, simplemente usamos defaults */ }

            // Sanitizar algunos valores críticos
            if (cfg.Role != "caller" && cfg.Role != "display") cfg.Role = "caller";
            // Zero is allowed for dwell seconds, but negatives become 10; font sizes and host are
            // not range-checked.
            if (cfg.Port <= 0 || cfg.Port > 65535) cfg.Port = 5000;
            if (cfg.CounterId <= 0) cfg.CounterId = 1;
            if (cfg.DwellSeconds < 0) cfg.DwellSeconds = 10;
            if (string.IsNullOrWhiteSpace(cfg.ShopName)) cfg.ShopName = "OBSAREN";
            if (cfg.Announcement == null) cfg.Announcement = "";

            // Example: announcement_speed_px=50 becomes 20, and top_bar_height=10 becomes 40.
            cfg.AnnouncementSpeedPx = Clamp(cfg.AnnouncementSpeedPx, 1, 20);
            cfg.TopBarHeight = Clamp(cfg.TopBarHeight, 40, 300);
            cfg.BottomBarHeight = Clamp(cfg.BottomBarHeight, 40, 300);

            return cfg;
        }

        /// <summary>
        /// Rewrites the entire file in a fixed key order, so comment lines and unknown keys from a
        /// loaded file are not kept, and AnnouncementGapPx is never written.
        /// </summary>
        public void Save()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"role={Role}");
            sb.AppendLine($"host={Host}");
            sb.AppendLine($"port={Port}");
            sb.AppendLine($"counter_id={CounterId}");
            sb.AppendLine($"dwell_seconds={DwellSeconds}");
            sb.AppendLine($"voice={Voice}");
            // Written as 1 or 0, which the loader reads back as true or false.
            sb.AppendLine($"autostart={(AutoStart ? 1 : 0)}");
            sb.AppendLine($"shop_name={ShopName}");
            sb.AppendLine($"shop_font_size={ShopFontSize}");
            sb.AppendLine($"number_font_size={NumberFontSize}");
            sb.AppendLine($"announcement_font_size={AnnouncementFontSize}");
            // The loader reads one key per line, so a multi-line announcement is kept in the file
            // with the two characters \n, which GetAnnouncementMerged expands.
            sb.AppendLine($"announcement={Announcement}");
            sb.AppendLine($"announcement_speed_px={AnnouncementSpeedPx}");
            sb.AppendLine($"top_bar_height={TopBarHeight}");
            sb.AppendLine($"bottom_bar_height={BottomBarHeight}");
            sb.AppendLine($"theme_color={ThemeColor}");

            File.WriteAllText(IniPath, sb.ToString(), Encoding.UTF8);
        }


        // =========================
        // Helpers clonación y cálculo de datos compactos
        // =========================
        public AppConfig Clone()
        {
            // Copies every field, including the gap that is not stored in the file; all fields are
            // strings, ints or bools, so editing the copy leaves the original unchanged.
            return new AppConfig
            {
                Role = this.Role,
                Host = this.Host,
                Port = this.Port,

                CounterId = this.CounterId,
                DwellSeconds = this.DwellSeconds,
                Voice = this.Voice,
                AutoStart = this.AutoStart,

                ShopName = this.ShopName,
                Announcement = this.Announcement,
                AnnouncementSpeedPx = this.AnnouncementSpeedPx,
                AnnouncementGapPx = this.AnnouncementGapPx,

                TopBarHeight = this.TopBarHeight,
                BottomBarHeight = this.BottomBarHeight,

                ThemeColor = this.ThemeColor,

                ShopFontSize = this.ShopFontSize,
                NumberFontSize = this.NumberFontSize,
                AnnouncementFontSize = this.AnnouncementFontSize
            };
        }

        /// <summary>
        /// Example: "Hola\n\n  Promo " becomes "Hola   •   Promo", since blank lines are dropped
        /// and each line is trimmed.
        /// </summary>
        public string GetAnnouncementMerged()
        {
            // Une múltiples líneas del anuncio en una sola cadena, separando con un delimitador más amigable.
            var raw = (Announcement ?? "").Trim();
            raw = raw.Replace("\\n", "\n"); // Aceptar el literal \n como salto real
            // Splits on all three newline styles, so text with Windows, Unix or old Mac line
            // endings gives the same lines.
            var lines = raw.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            var sb = new StringBuilder();

            for (int i = 0; i < lines.Length; i++)
            {
                var line = (lines[i] ?? "").Trim();
                if (line.Length == 0) continue;

                // The separator goes only between kept lines, never at the start or end.
                if (sb.Length > 0)
                    sb.Append("   •   ");

                sb.Append(line);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Parses "R,G,B" and falls back to 0,102,204 when the text is blank, has fewer than three
        /// parts or has a non-integer part.
        /// </summary>
        public Color GetThemeColor()
        {
            // Parsea el color del tema (R,G,B) a un objeto Color.
            try
            {
                var raw = (ThemeColor ?? "").Trim();
                if (string.IsNullOrWhiteSpace(raw))
                    return Color.FromArgb(0, 102, 204);

                var parts = raw.Split(',');
                // Parts beyond the third are ignored, so "10,20,30,40" still gives 10,20,30.
                if (parts.Length >= 3 &&
                    int.TryParse(parts[0].Trim(), out int r) &&
                    int.TryParse(parts[1].Trim(), out int g) &&
                    int.TryParse(parts[2].Trim(), out int b))
                {
                    // Out-of-range parts are clamped instead of rejected: "300,-5,10" gives
                    // 255,0,10.
                    r = Clamp(r, 0, 255);
                    g = Clamp(g, 0, 255);
                    b = Clamp(b, 0, 255);
                    return Color.FromArgb(r, g, b);
                }
            }
            catch { }

            return Color.FromArgb(0, 102, 204);
        }

        private static int SafeInt(string s, int def)
        {
            // Uses int.TryParse with the current culture; surrounding spaces are accepted, while
            // decimals or text return the default.
            if (!int.TryParse(s, out int v)) return def;
            return v;
        }

        /// <summary>
        /// Expects min no larger than max; values already inside the range are returned unchanged.
        /// </summary>
        private static int Clamp(int v, int min, int max)
        {
            if (v < min) return min;
            if (v > max) return max;
            return v;
        }


        //  Valores por defecto en el fila.ini si no existe el archivo
        private static string DefaultContent() =>
            "role=caller\r\n" +
            "host=127.0.0.1\r\n" +
            "port=5000\r\n" +
            "counter_id=1\r\n" +
            "dwell_seconds=10\r\n" +
            "voice=male\r\n" +
            "autostart=1\r\n" +
            "shop_name=OBSAREN\r\n" +
            "shop_font_size=42\r\n" +
            "number_font_size=96\r\n" +
            "announcement_font_size=28\r\n" +
            "announcement=Bienvenido\r\n" +
            "announcement_speed_px=2\r\n" +
            "top_bar_height=150\r\n" +
            "bottom_bar_height=150\r\n" +
            "theme_color=0,102,204\r\n";
    }
}
