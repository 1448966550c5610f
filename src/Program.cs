using System;
using System.Reflection;

namespace QualaVel
{
    /// <summary>
    /// Arranque: carga fila.ini (lo crea si no existe), lo reescribe con --save y muestra
    /// los valores efectivos.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var cfg = AppConfig.LoadOrCreate();

            // Con --save se reescribe el INI con los valores ya saneados
            if (args.Length == 1 && args[0] == "--save")
                cfg.Save();

            foreach (var field in typeof(AppConfig).GetFields(BindingFlags.Public | BindingFlags.Instance))
                Console.WriteLine($"{field.Name}={field.GetValue(cfg)}");

            var color = cfg.GetThemeColor();
            Console.WriteLine($"GetThemeColor={color.R},{color.G},{color.B}");
            Console.WriteLine($"GetAnnouncementMerged={cfg.GetAnnouncementMerged()}");
        }
    }
}
