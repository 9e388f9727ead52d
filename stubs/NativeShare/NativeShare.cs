// Stand-in for the NativeShare plugin: prints what would be shared.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public string lastShared { get; private set; }

    public void Share(string body, string filePath, string url, string subject, Texture2D texture)
    {
        lastShared = body;
        Debug.Log("Share: " + body + " | file: " + filePath + " | url: " + url + " | subject: " + subject);
    }
}
