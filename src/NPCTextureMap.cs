/*
 * Holds an NPC's textures and sets a sprite's idle texture to face the direction of its horizontal
 * movement.
 */
using System.Collections.Generic;
using Godot;

namespace HexagonGameProject.Data.Code
{
	public class NPCTextureMap
	{
		public Texture LeftIdle;
		public Texture RightIdle;
		public List<Texture> WiggleAnimation;
		public IList<Texture> WiggleUp;
		public Texture WiggleBase;

		public void SetTextureForMovement(Sprite inSprite, Vector2 inMovementVector)
		{
			// Zero or negative x selects LeftIdle. The texture is only reassigned when it differs.
			if (inMovementVector.x > 0)
			{
				if (inSprite.Texture != RightIdle)
					inSprite.Texture = RightIdle;
			}
			else if (inSprite.Texture != LeftIdle)
				inSprite.Texture = LeftIdle;
		}
	}
}
