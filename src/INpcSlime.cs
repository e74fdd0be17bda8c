using System.Linq;
using Godot;
using Godot.Collections;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Model;

namespace HexagonGameProject.Data.Code
{
    /// <summary>
    /// Interface for any class that needs access to the npcSlime interface. Never pass the npcSlime class, always only this interfaces.
    /// </summary>
    public interface INpcSlime
    {
        /// <summary>
        /// Current position of the cell.
        /// </summary>
        Vector2 CurrentPosition { get; set; }

        /// <summary>
        /// Nation the Npc belongs to.
        /// </summary>
        Nation Nation { get; set; }

        /// <summary>
        /// Offset inside the cell.
        /// </summary>
        Vector2 Offset { get; set; }

        /// <summary>
        /// GameObject of this object. Should be used only to pass to methods. Not to use for logic!
        /// </summary>
        GameObject GameObject { get; set; }

        /// <summary>
        /// Building the Npc currently is associated with. In case of porters the building where he recently picked up an item from. For workers the building they work in currently.
        /// </summary>
        Building AssociatedBuilding { get; set; }

        /// <summary>
        /// Adds an item to the npc (only possible if he is a porter)
        /// </summary>
        /// <param name="inItem"></param>
        /// <returns>true if item was successfully added. false if the npc already has an item</returns>
        bool AddItem(Item inItem);

        /// <summary>
        /// Returns true if the NPC carries an item (only for porter possible)
        /// </summary>
        bool CarriesItem();

        /// <summary>
        /// Removes the current item from the npc (only possible if he is a porter)
        /// </summary>
        /// <returns>The item that was removed</returns>
        Item RemoveItem();

        /// <summary>
        /// Current health of the NPC
        /// </summary>
        int Health { get; set; }
        
        /// <summary>
        /// Updates the current offset of the npc and forwards the call to the visual component.
        /// </summary>
        /// <param name="inNewVector"></param>
        void UpdateOffset(Vector2 inNewVector);

        /// <summary>
        /// Wrapper method for the visual class to set the visibility state of the Npc. Other methods that manage the visibility should call this method.
        /// </summary>
        /// <param name="inVisible">New visibility state</param>
        void SetVisibleState(bool inVisible);

        /// <summary>
        /// Wrapper method for the visual class to set the current action to default. Interrupt all loops and sleep cycles.
        /// </summary>
        void AbortCurrentAction();

        /// <summary>
        /// Returns the current texture map of the npc
        /// </summary>
        NPCTextureMap TextureMap { get; }
    }
}
