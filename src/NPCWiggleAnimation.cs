/*
 * Plays a wiggle on an NPC sprite for a set duration, then resets the sprite through the texture
 * map and continues. The constructor builds a timeline of (start time, texture) pairs at 25 frames
 * per second. The timeline holds the WiggleUp frames, the base frame, an alternating wiggle
 * pattern filling the middle, and WiggleUp reversed at the end. Process adds the delta to the
 * elapsed time and shows the last frame whose start time has passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code {
  public class NPCWiggleAnimation : NPCAction {
    private float _animationDuration;
    private float _elapsedTime = 0f;
    private List<Tuple<float, Texture>> _preparedTextureList;
    private float _maxWiggle;
    private static int FPS = 25;

    public NPCWiggleAnimation(INpcSlime inNpc, float inIdleTime = 1.2f, int inMaxWiggle = 3) : base(inNpc) {
      _animationDuration = inIdleTime;
      _maxWiggle = inMaxWiggle;
      // The duration is scaled before the timeline is built, so the frames are spread over the
      // scaled length.
      _animationDuration *= Settings.Get().WaitMultiplier;
      _fillTextureList();
    }

    public override GameAction Process(float inDelta) {
      _elapsedTime += inDelta;
      Sprite tmpSprite = (npc as NPCSlime).DisplaySprite;
      if (tmpSprite != null && _preparedTextureList != null) {
        // The first entry starts at 0, so after any positive delta at least one entry qualifies.
        tmpSprite.Texture = _preparedTextureList.Last(inItem => inItem.Item1 < _elapsedTime).Item2;
      }

      if (_elapsedTime >= _animationDuration) {
        if (npc.TextureMap != null) {
          npc.TextureMap.SetTextureForMovement(tmpSprite, new Vector2(0, 0));
        }
        return base.Process(inDelta);
      }

      return this;
    }


    private void _fillTextureList() {
      if (npc.TextureMap == null) {
        return;
      }

      _preparedTextureList = new List<Tuple<float, Texture>>();

      float tmpStep = 1f / FPS;
      float tmpPos = 0;
      // Start time for the closing WiggleUp frames so that they end at the duration. For example,
      // a duration of 1.2 with 3 up frames at 0.04 s each gives 1.08.
      float tmpWiggleEndTime = _animationDuration - npc.TextureMap.WiggleUp.Count * tmpStep;
      foreach (Texture tmpTexture in npc.TextureMap.WiggleUp) {
        tmpPos = _addTextureToList(tmpStep, tmpPos, tmpTexture);
      }

      tmpPos = _addTextureToList(tmpStep, tmpPos, npc.TextureMap.WiggleBase);

      foreach (int tmpIndex in _getWiggleOffsetList(tmpPos, tmpWiggleEndTime)) {
        if (tmpIndex == 0) {
          tmpPos = _addTextureToList(tmpStep, tmpPos, npc.TextureMap.WiggleBase);
        } else if (tmpIndex < 0) {
          // Offset-to-texture mapping: -1, -2, -3 use WiggleAnimation entries 1, 3, 5, and 1, 2, 3
          // use entries 0, 2, 4. The two directions therefore use alternating entries.
          tmpPos = _addTextureToList(tmpStep, tmpPos, npc.TextureMap.WiggleAnimation[-tmpIndex * 2 - 1]);
        } else {
          tmpPos = _addTextureToList(tmpStep, tmpPos, npc.TextureMap.WiggleAnimation[tmpIndex * 2 - 2]);
        }
      }

      foreach (var tmpTexture in npc.TextureMap.WiggleUp.Reverse()) {
        tmpPos = _addTextureToList(tmpStep, tmpPos, tmpTexture);
      }
    }


    private List<int> _getWiggleOffsetList(float inPos, float inWiggleEndTime) {
      // Whole frames that fit between the current position and the wiggle end. With 3 up frames
      // and the base frame, the position is 0.16, so (1.08 - 0.16) * 25 = 23.
      int tmpWholeWiggleTextures = (int) ((inWiggleEndTime - inPos) * FPS);
      List<int> tmpReturnList = new List<int>();
      int tmpDirection = 1;
      while (tmpWholeWiggleTextures > 0) {
        // Patterns are tried in falling size, and each ends on 0. A swing out to 3 and back (6
        // frames) needs more than 11 frames left and a max wiggle above 2. A swing to 2 (4 frames)
        // needs more than 5 and above 1, and a swing to 1 (2 frames) needs more than 1. A single
        // leftover frame becomes the base frame. With 23 frames and max 3, this yields 6, 6, 4, 4,
        // 2 and 1, exactly 23.
        if (tmpWholeWiggleTextures > 11 && _maxWiggle > 2) {
          tmpReturnList.Add(tmpDirection);
          tmpReturnList.Add(2 * tmpDirection);
          tmpReturnList.Add(3 * tmpDirection);
          tmpReturnList.Add(2 * tmpDirection);
          tmpReturnList.Add(tmpDirection);
          tmpReturnList.Add(0);
          tmpWholeWiggleTextures -= 6;
        } else if (tmpWholeWiggleTextures > 5 && _maxWiggle > 1) {
          tmpReturnList.Add(tmpDirection);
          tmpReturnList.Add(2 * tmpDirection);
          tmpReturnList.Add(tmpDirection);
          tmpReturnList.Add(0);
          tmpWholeWiggleTextures -= 4;
        } else if (tmpWholeWiggleTextures > 1) {
          tmpReturnList.Add(tmpDirection);
          tmpReturnList.Add(0);
          tmpWholeWiggleTextures -= 2;
        } else if (tmpWholeWiggleTextures == 1) {
          tmpReturnList.Add(0);
          break;
        } else {
          break;
        }

        // The direction flips after each pattern, so successive swings go opposite ways.
        tmpDirection *= -1;
      }

      return tmpReturnList;
    }

    private float _addTextureToList(float inStep, float inPos, Texture inTexture) {
      // Records the texture at the current start time and returns the start time of the next
      // frame.
      _preparedTextureList.Add(new Tuple<float, Texture>(inPos, inTexture));
      inPos += inStep;
      return inPos;
    }
  }
}
