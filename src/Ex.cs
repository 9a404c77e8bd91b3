/*
 * Helpers that decode a Base64 image into a point-filtered texture and build a System.Random
 * seeded from four cryptographic random bytes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

public static class Ex
{
  public static Texture2D TextureFromBase64String(string b64st)
  {
    byte[] bytes = Convert.FromBase64String(b64st);
    Texture2D texture = new Texture2D(2048,2048);
    // LoadImage replaces the placeholder 2048 by 2048 size with the decoded image's own
    // dimensions.
    texture.LoadImage(bytes);
    texture.filterMode = FilterMode.Point;
    texture.mipMapBias = 0.0f;
    texture.Apply(true,true);
    return texture;
  }

  public static System.Random Random()
  {
    var provider = new RNGCryptoServiceProvider();
    var bytes = new byte[4];
    provider.GetBytes(bytes);
    provider.Dispose();
    var seed = BitConverter.ToInt32(bytes, 0);
    return new System.Random(seed);
  }
}
