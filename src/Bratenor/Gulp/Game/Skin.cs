using UnityEngine;

namespace Bratenor.Gulp.Game
{
    /// <summary>
    /// A player skin from the skin shop: its colour, material and shop picture, and the price in
    /// stars that unlocks it.
    /// </summary>
    public class Skin : ScriptableObject
    {
        public Color Color;
        public Material SkinMaterial;
        public Sprite SkinSprite;
        public ItemStatus itemStatus;
        public int Price;
    }
}
