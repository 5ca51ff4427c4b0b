using System;
using System.IO;
using System.Reflection;

namespace TelsaDex.Util.Widget
{
    public static class ShortcutHelper
    {
        /// <summary>
        /// Puts a launcher for the running program into the desktop folder. On this platform a
        /// desktop shortcut is a .desktop file.
        /// </summary>
        public static void CreateShortCutInDestopFolder(string name)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            string program = Assembly.GetEntryAssembly().Location;
            File.WriteAllText(Path.Combine(desktop, name + ".desktop"),
                "[Desktop Entry]\n" +
                "Type=Application\n" +
                "Name=" + name + "\n" +
                "Exec=mono \"" + program + "\"\n" +
                "Path=" + Path.GetDirectoryName(program) + "\n" +
                "Terminal=false\n");
        }
    }
}
