/*
 * Moves an NPC along a list of map tiles in whole-pixel steps, paid from a movement budget that
 * grows with frame time and the configured speed. The owner calls Process each frame until it
 * returns true. Process points the NPC's tile position at the tile being approached, converts that
 * tile to a pixel target in the NPC's offset space, and steps toward it.
 * _checkIfMovementTargetIsReached advances the path index, sets sprite depth, and picks row-only
 * or axis-by-axis stepping for the next tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace HexagonGameProject.Data.Code
{
    class CellMoveObject
    {
        /// <summary>
        /// nextPathPos indexes the tile being approached and equals the count once the last tile is
        /// reached.
        /// </summary>
        private List<Vector2> _currentPath;
        private int nextPathPos = 0;
        private INpcSlime _npc;
        private GameMapInformation _map;
        /// <summary>
        /// Pixel budget carried between frames; Process adds delta times speed, and each step
        /// subtracts from it.
        /// </summary>
        private float _movementoverflow;
        private bool _onlySideways = false;
        private Vector2 _pixelTarget;

        public CellMoveObject( List<Vector2> inPath, INpcSlime inNpc, GameMapInformation inMap )
        {
            _currentPath = inPath;
            _npc = inNpc;
            _map = inMap;

            // Short paths are checked at once, so an NPC already standing on the first tile's
            // pixel skips that tile before the first frame.
            if( inPath.Count < 3)
            {
                _checkIfMovementTargetIsReached();
            }
        }

        public bool Process( float inDelta )
        {
            // Example: delta 0.016 at speed 100 adds 1.6; while the budget is below 1, nothing
            // moves this frame.
            _movementoverflow += inDelta * Settings.Get().MovementSpeed;

            if ( _movementoverflow < 1)
            {
                return false;
            }

            if (nextPathPos == _currentPath.Count)
            {
                return true;
            }

            // The tile position switches as soon as movement toward a tile starts, not when its
            // pixel is reached.
            _npc.CurrentPosition = _currentPath[nextPathPos];
            
            _pixelTarget = _map.TileToPixel(_currentPath[nextPathPos]);
            // The sprite offset is subtracted so that the target is compared in the same space as
            // _npc.Offset.
            _pixelTarget = new Vector2(_pixelTarget.x - _npc.GameObject.OffsetX, _pixelTarget.y - _npc.GameObject.OffsetY);

            if ( _onlySideways )
            {
                _moveSideways();
            }
            else
            {
                _moveDiagonal();
            }

            return _checkIfMovementTargetIsReached();
        }

        private void _moveDiagonal()
        {
            // Stops early once the target pixel is reached, so any overflow left over carries to
            // the next frame. The axis is chosen again for each step.
            while (_movementoverflow > 1)
            {
                Vector2 tmpTarget = _npc.Offset - _pixelTarget;
                tmpTarget = new Vector2(Math.Abs(tmpTarget.x), Math.Abs(tmpTarget.y));

                if (tmpTarget.x > tmpTarget.y)
                {
                    // The cast truncates, so the step is 1 pixel, or 0 when less than a pixel
                    // remains on this axis.
                    int tmpMoveX = (int)Math.Min(1.0f,  Math.Abs(_pixelTarget.x - _npc.Offset.x));
                    if (_pixelTarget.x < _npc.Offset.x)
                    {
                        tmpMoveX *= -1;
                    }
                    _npc.UpdateOffset(new Vector2(_npc.Offset.x + tmpMoveX, _npc.Offset.y ));
                    if ((_npc as NPCSlime).DisplaySprite != null)
                    {
                        _npc.TextureMap.SetTextureForMovement((_npc as NPCSlime).DisplaySprite, new Vector2(tmpMoveX, 0));
                    }
                }
                else
                {
                    int tmpMoveY = (int)Math.Min(1.0f, Math.Abs(_pixelTarget.y - _npc.Offset.y));
                    if (_pixelTarget.y < _npc.Offset.y)
                    {
                        tmpMoveY *= -1;
                    }
                    _npc.UpdateOffset(new Vector2(_npc.Offset.x, _npc.Offset.y + tmpMoveY ));

                }

                // Each step costs 0.8; with 2.5 available, steps run at 2.5 and 1.7, and 0.9
                // carries over.
                _movementoverflow -= 0.8f;
                if (_currentTargetReached())
                {
                    break;
                }
            }
        }

        private void _moveSideways()
        {
            // Moves by the whole-pixel part of the budget, capped at the horizontal distance left;
            // with budget 3.4 and 2 pixels left it jumps 2 and keeps 1.4.
            int tmpDiffX = (int)_movementoverflow;
            tmpDiffX = Math.Min(tmpDiffX, (int)Math.Abs(_pixelTarget.x - _npc.Offset.x));
            _movementoverflow -= tmpDiffX;
            if ( _pixelTarget.x < _npc.Offset.x )
            {
                tmpDiffX *= -1;
            }
            _npc.TextureMap.SetTextureForMovement((_npc as NPCSlime).DisplaySprite, new Vector2(tmpDiffX, 0));
            _npc.UpdateOffset(new Vector2(_npc.Offset.x + tmpDiffX, _npc.Offset.y ));
        }

        private bool _checkIfMovementTargetIsReached()
        {
            _pixelTarget = _map.TileToPixel(_currentPath[nextPathPos]);
            _pixelTarget = new Vector2(_pixelTarget.x - _npc.GameObject.OffsetX, _pixelTarget.y - _npc.GameObject.OffsetY);

            if ( _currentTargetReached())
            {
                nextPathPos++;

                if (nextPathPos == _currentPath.Count)
                {
                    return true;
                }

                // _pixelTarget still holds the tile just reached, so depth is taken from it before
                // the target moves on to the next tile.
                if ((_npc as NPCSlime).DisplaySprite != null)
                {

                    (_npc as NPCSlime).DisplaySprite.ZIndex = SpriteHelper.CalculateZIndex((int)_pixelTarget.x, (int)_pixelTarget.y) + 1;

                    _pixelTarget = _map.TileToPixel(_currentPath[nextPathPos]);
                    _pixelTarget = new Vector2(_pixelTarget.x - _npc.GameObject.OffsetX, _pixelTarget.y - _npc.GameObject.OffsetY);

                    // Row-only mode changes only while a sprite exists, and it compares truncated
                    // y values.
                    _onlySideways = (int)_npc.Offset.y == (int)_pixelTarget.y;
                }
                
            }

            return false;
        }

        private bool _currentTargetReached()
        {
            return (int)_npc.Offset.x == (int)_pixelTarget.x && (int)_npc.Offset.y == (int)_pixelTarget.y;
        }
    }
}
