/*
 * Decodes a Base64 string into the widget's main texture and, unless sizeIgnore is set, sizes the
 * widget to the image's pixels. An empty string leaves the widget as it was.
 */
using UnityEngine;

public static class UITextureExtentions
{
  public static void SetTexture( this UITexture tex,
    string enc, bool sizeIgnore = false )
  {
    if ( enc.Length <= 0 ) { return; }
    Texture2D imgTex = Ex.TextureFromBase64String( enc );
    tex.mainTexture = imgTex;

    if (sizeIgnore)
      return;

    tex.width = imgTex.width;
    tex.height = imgTex.height;
  }
}
