using UnityEngine;

/// <summary>
/// Captures what its camera sees into a texture of width by height pixels.
/// </summary>
public class RenderTextureCamera : MonoBehaviour
{
    public int width;
    public int height;

    public Texture2D BuildTexture2D()
    {
        return new Texture2D(width, height);
    }
}
