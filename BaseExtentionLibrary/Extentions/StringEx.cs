using System;
using System.Globalization;
using System.IO;

namespace BaseExtentionLibrary.Extentions
{
    public static class StringEx
    {
        /// <summary>
        /// Enum value by its name, or null when the text names none
        /// </summary>
        public static T? TryParseOrNull<T>(this string value) where T : struct
        {
            return Enum.TryParse(value, out T result) ? result : (T?)null;
        }

        public static int ToInt32(this string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static long ToInt64(this string value)
        {
            return long.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deletes what the folder holds, keeping the folder
        /// </summary>
        public static void ClearFolder(this string path)
        {
            var folder = new DirectoryInfo(path);
            if (!folder.Exists)
                return;
            foreach (var file in folder.GetFiles())
                file.Delete();
            foreach (var subfolder in folder.GetDirectories())
                subfolder.Delete(true);
        }
    }
}
