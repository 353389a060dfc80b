// Stand-in for UnityEditor's EditorUtility: the save panel answers as a user who accepts the
// suggested file name in the suggested folder.
using System.IO;

namespace UnityEditor
{
    public static class EditorUtility
    {
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string fileName = string.IsNullOrEmpty(extension) ? defaultName : defaultName + "." + extension;
            return Path.GetFullPath(Path.Combine(directory, fileName));
        }
    }
}
