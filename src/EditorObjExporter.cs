/*
 * Asset type holding static vertex, normal and UV offsets and an output folder name.
 */
using UnityEngine;

public class EditorObjExporter : ScriptableObject
{
    private static int vertexOffset = 0;
    private static int normalOffset = 0;
    private static int uvOffset = 0;

    static string targetFolder = "ExportedObj";
}
