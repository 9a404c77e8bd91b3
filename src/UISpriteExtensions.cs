/*
 * CreateMaskSprite clones a sprite beside the original and clones its atlas under root with a
 * copied material using a solid-color shader, drawing the clone white one depth above. SetAtlas
 * loads an atlas from Resources and sets the sprite key.
 */
using GALTETOR.DataModels;
using UnityEngine;

public static class UISpriteExtensions
{
  public static UISprite CreateMaskSprite( this UISprite origin, GameObject root )
  {
    var sp = NGUITools.AddChild(origin.transform.parent.gameObject, origin.gameObject).GetComponent<UISprite>();
    var atlas = NGUITools.AddChild(root, sp.atlas.gameObject).GetComponent<UIAtlas>();

    // The material is copied so the original atlas keeps its own material.
    var mat = new Material(atlas.spriteMaterial);
    mat.shader = Shader.Find("Custom/Unlit Solid Color");

    atlas.spriteMaterial = mat;
    sp.atlas = atlas;
    sp.color = Color.white;
    sp.depth = origin.depth + 1;

    return sp;
  }

  public static void SetAtlas( this UISprite sp, CharacterGraphic data )
  {
    // The path repeats the name, as in Atlases/Name/Name.
    sp.atlas = Resources.Load<UIAtlas>("Atlases/" + data.AtlasName + "/" + data.AtlasName );
    sp.spriteName = data.SpriteKey;
  }
}
