/*
 * Creates a sprite for a game object at a pixel position, shifted by the object's offset, and
 * attaches it to a parent node.
 */
using Godot;

namespace HexagonGameProject.Data.Code
{
    public static class SpriteHelper
    {
        public static Sprite CreateSprite(int inX, int inY, GameObject inGameObject, Node inParent)
        {
            if (inParent == null)
            {
                // Without a parent no sprite is created and callers receive null.
                return null;
            }

            Sprite tmpSprite = new Sprite();
            tmpSprite.Position = new Vector2(inX - inGameObject.OffsetX, inY - inGameObject.OffsetY);
            tmpSprite.ZIndex = CalculateZIndex(inX, inY);
            tmpSprite.Texture = inGameObject.BaseTexture;
            tmpSprite.Scale = new Vector2(inGameObject.Scale, inGameObject.Scale);
            inParent.AddChild(tmpSprite);
            return tmpSprite;
        }

        public static int CalculateZIndex(int inX, int inY)
        {
            // Integer division puts sprites into 20-pixel bands: y from 0 to 19 gives 0, and y 45
            // gives 2. Lower sprites therefore draw over higher ones, and negative y rounds toward
            // zero.
            return inY / 20;
        }
    }
}
