using UnityEngine;

/// <summary>
/// Native phone features. This player runs as the editor does, with no phone underneath.
/// </summary>
public class DGNative : DGSingleton<DGNative>
{
    // No app can be installed beside the editor's player, so callers open the web page instead.
    public static bool IsFacebookAppInstalled()
    {
        return false;
    }

    // The share sheet belongs to the phone; here the text and the image size are logged.
    public void ShareImageNative(string text, Texture2D image)
    {
        Debug.Log(string.Format("Share: {0} ({1}x{2} image)", text, image.width, image.height));
    }
}
