using Godot;

namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Interface for the visual representation of the npcSlime, never use it in other classes than the npcClass itself
    /// </summary>
    public interface INpcSlimeVisual
    {
        /// <summary>
        /// Set the visibility state of the icon that is displayed above the npc. Usually used to display which item the npc porter carries with him
        /// </summary>
        /// <param name="inTexture"></param>
        void SetWorkerIcon(Texture inTexture);

        /// <summary>
        /// Set the color of the body slime (not the icon above!)
        /// </summary>
        /// <param name="inColor"></param>
        void SetColor(Color inColor);

        /// <summary>
        /// Set the texture of the body slime. 
        /// </summary>
        /// <param name="inColor"></param>
        void SetSlimeTexture(Texture inColor);

        /// <summary>
        /// Sets the item the Npc should display above its head (through texture) mainly used by the porter
        /// </summary>
        /// <param name="inItem">Item to display</param>
        void SetItemToCarry(Item inItem);

        /// <summary>
        /// Update the offset of the npc in its cell
        /// </summary>
        /// <param name="inPosition">Current pixel position of the npc in its current cell</param>
        void SetSlimePixelPosition(Vector2 inPosition);

        /// <summary>
        /// Sets the visibility state of the node. Should be set through <see cref="INpcSlime"/> instead!
        /// </summary>
        bool Visibility { get; set; }
    }
}
