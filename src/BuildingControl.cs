/*
 * Wraps a building's scene node, whose child 0 is the background sprite and whose child 1 is the
 * flag pole sprite, with the flag itself as the pole's first child. Each method reaches the sprite
 * it needs by child index, so the node's child order must stay fixed.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public class BuildingControl : Node2D
    {
        public void SetBackgroundImage(Texture texture)
        {
            GetChild<Sprite>(0).Texture = texture;
        }

        public void SetBackgroundImageScale(Vector2 inScale)
        {
            GetChild<Sprite>(0).Scale = inScale;
        }

        public Vector2 GetTextureSize()
        {
            return GetChild<Sprite>(0).Texture.GetSize();
        }

        public void SetFlagPolePosition(Vector2 inFlagPolePosition)
        {
            GetChild<Sprite>(1).Position = inFlagPolePosition;
        }

        public void SetFlagColor(Color color)
        {
            GetFlagSprite().Modulate = color;
        }

        /// <summary>
        /// Two flag y positions. SetFlagRaisedPosition accepts only index 0 or 1; any other index
        /// throws.
        /// </summary>
        private static readonly int[] _flagPositionArray = new int[] { 6, -9 };

        public void SetFlagRaisedPosition(int inPosition = 0)
        {
            Sprite flag = GetFlagSprite();
            // Only the y coordinate changes; the flag keeps its x.
            flag.Position = new Vector2(flag.Position.x, _flagPositionArray[inPosition]);
        }

        private Sprite GetFlagSprite()
        {
            return GetChild<Sprite>(1).GetChild<Sprite>(0);
        }
    }
}
