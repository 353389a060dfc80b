#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.IO;

public static class VallanixTextureEditorUtilities {
    /// <summary>
    ///     Saves given texture to .png file.
    /// </summary>
    public static void SaveTextureAsPng(Texture2D texture, bool useLogs = false, string title = "Save Texture As Png", string defaultName = "DefaultTextureName", bool showMessageOnSuccess = false)
    {
#if UNITY_EDITOR
        var path = EditorUtility.SaveFilePanel(title,Application.dataPath+"/../",defaultName,"png");
        if(path.Length!=0)
        {
            File.WriteAllBytes(path, texture.EncodeToPNG());
            if(useLogs)
                Debug.Log("Saved new texture to: "+path);
        }
#endif
    }
}
