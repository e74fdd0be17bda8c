/*
 * Translates Godot input events into map panning, zooming, pause and help toggles, building
 * placement and building clicks on a tile map. HandleUnhandledInput covers keys, left and middle
 * clicks and touch, while HandleMapMovementInput covers mouse motion, right or middle dragging and
 * wheel zoom. All handlers share _scale, the tile map's Position and the map's BuildingToPlace. A
 * screen position is divided by _scale, shifted by the map position and snapped to a tile. Zooming
 * scales the parent CanvasLayer and moves the tile map so the point under the cursor stays roughly
 * in place.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace HexagonGameProject.Data.Code
{
    public class InputHelper
    {
        /// <summary>
        /// When true and a building is selected, mouse motion shows a translucent preview of that
        /// building at the tile under the cursor.
        /// </summary>
        public bool ShowBuildingPreview;

        /// <summary>
        /// Current zoom factor, kept equal to the factor applied to the parent CanvasLayer's scale;
        /// UpdateMapZoom bounds it to roughly 0.2 to 3.
        /// </summary>
        private float _scale = 1f;
        /// <summary>
        /// The single live preview sprite, freed and recreated on every mouse event so at most one
        /// exists.
        /// </summary>
        private Sprite _previewBuilding;
        private GameMapInformation _map;
        private TileMap _gameTileMap;
        private TileMap _iconTileMap;

        /// <summary>
        /// True while the right or middle button is held; mouse motion then drags the map.
        /// </summary>
        private bool _moveMap;
        private Vector2 _lastMousePos;

        /// <summary>
        /// Set once a multi-finger gesture zooms and cleared only when every finger is lifted, so
        /// the finger left after a pinch does not pan the map.
        /// </summary>
        private bool _hasZoomed;
        /// <summary>
        /// Indices of fingers currently touching the screen, kept free of duplicates.
        /// </summary>
        private List<int> _selectedFingers = new List<int>();

        public InputHelper(TileMap inTile, TileMap inIconTileMap, GameMapInformation inMap)
        {
            _map = inMap;
            _gameTileMap = inTile;
            _iconTileMap = inIconTileMap;

            // Registers itself on the map so map code can reach it, which requires a non-null map
            // argument.
            _map.InputHelper = this;

            if (_gameTileMap != null)
            {
                _setMapPosition(_gameTileMap.Position);
            }
        }

        public void HandleUnhandledInput(InputEvent inEvent)
        {
            if (inEvent is InputEventMouse)
            {
                _handleMouseInput(inEvent as InputEventMouse);
            }

            if (inEvent is InputEventKey)
            {
                _handleKeyInput(inEvent as InputEventKey);
            }

            if (inEvent is InputEventScreenDrag)
            {
                _handleTouchScreenDragInput(inEvent as InputEventScreenDrag);
            }

            if (inEvent is InputEventScreenTouch)
            {
                _handleTouchScreenInput(inEvent as InputEventScreenTouch);
            }
        }

        /// <summary>
        /// Space toggles pause only on the press, so a release does not flip it back. Cancel clears
        /// building placement, and help toggles the help text on the Map node that is the UI
        /// layer's parent.
        /// </summary>
        private void _handleKeyInput(InputEventKey inInputEvent)
        {
            if (inInputEvent.Pressed)
            {
                if (inInputEvent.Unicode == ' ')
                {
                    _map.GamePaused = !_map.GamePaused;
                }
            }

            if (inInputEvent.IsActionPressed("ui_cancel"))
            {
                HideBuildPositionSelector();
            }

            if (inInputEvent.IsActionPressed("ui_help"))
            {
                _map.Menu.UILayer.GetParent<Map>().ToggleHelptext();
            }
        }

        /// <summary>
        /// Keeps the set of touching fingers current, because the drag handler chooses between pan
        /// and zoom by its count.
        /// </summary>
        private void _handleTouchScreenInput(InputEventScreenTouch inInputEvent)
        {
            if (inInputEvent.Pressed)
            {
                if (!_selectedFingers.Contains(inInputEvent.Index))
                {
                    _selectedFingers.Add(inInputEvent.Index);
                }
            }
            else
            {
                if (_selectedFingers.Contains(inInputEvent.Index))
                {
                    _selectedFingers.Remove(inInputEvent.Index);
                }

                if (_selectedFingers.Count == 0)
                {
                    _hasZoomed = false;
                }
            }
        }

        /// <summary>
        /// One finger pans, moving the map by twice the finger delta divided by the zoom. Any other
        /// count zooms by 1.1 per event: a drag to the right zooms out, a drag to the left zooms
        /// in, and a purely vertical drag does nothing.
        /// </summary>
        private void _handleTouchScreenDragInput(InputEventScreenDrag inInputEvent)
        {
            if (_selectedFingers.Count == 1)
            {
                if (!_hasZoomed)
                {
                    _gameTileMap.Position += inInputEvent.Relative / this._scale * 2;
                }
            }
            else
            {
                _hasZoomed = true;
                if (inInputEvent.Relative.x > 0)
                {
                    this.UpdateMapZoom(1 / 1.1f);
                }
                else if (inInputEvent.Relative.x < 0)
                {
                    this.UpdateMapZoom(1.1f);
                }
            }
        }

        /// <summary>
        /// The preview is freed first on every event, so it survives only while the cursor stays
        /// over a tile where the building may be placed.
        /// </summary>
        public void HandleMapMovementInput(InputEvent inEvent)
        {
            _freePreviewBuildingDisplay();

            if (inEvent is InputEventMouse tmpMouseEvent)

            {
                if (ShowBuildingPreview && !string.IsNullOrEmpty(_map.BuildingToPlace))

                {
                    Building tmpBuilding = BuildingHelper.FromConfig(_map.BuildingToPlace, _map,
                        NewBuildingState.New);

                    var tmpNewPosition = _calculateMousePosition(tmpMouseEvent.Position);

                    // WorldToMap followed by MapToWorld snaps the map coordinate to the origin of
                    // the tile it falls in, before PixelToTile turns it into tile indices.
                    var tmpTileMousePosition = _gameTileMap.MapToWorld(_gameTileMap.WorldToMap(tmpNewPosition));

                    tmpTileMousePosition += PlaceBuildingViewOffset(tmpBuilding);

                    var tmpTilePosition = _map.PixelToTile(tmpTileMousePosition);

                    // The preview is drawn only where placement is allowed, so an invalid tile
                    // shows nothing.
                    if (BuildingHelper.CanAddBuildingAtPosition(tmpBuilding, tmpTilePosition))
                    {
                        var tmpDisplayPosition = _map.TileToPixel(tmpTilePosition);

                        _previewBuilding = SpriteHelper.CreateSprite((int)tmpDisplayPosition.x,
                            (int)tmpDisplayPosition.y, tmpBuilding, _gameTileMap);
                        _previewBuilding.SelfModulate = new Color(1, 1, 1, 0.65f);
                    }
                }

                if (_moveMap)
                {
                    // The drag moves the map by twice the mouse delta divided by the zoom; a 10 px
                    // move shifts the map 10 px at _scale 2 and 40 px at _scale 0.5.
                    _setMapPosition(_gameTileMap.Position + (tmpMouseEvent.Position - _lastMousePos) * 2 / _scale);
                    _lastMousePos = tmpMouseEvent.Position;
                }
            }

            if (!(inEvent is InputEventMouseButton tmpButtonEvent))
            {
                return;
            }

            // Pressing right or middle starts a drag and releasing ends it. Storing the position
            // here keeps the first motion event from jumping.
            if (tmpButtonEvent.ButtonIndex == (int)ButtonList.Right ||
                tmpButtonEvent.ButtonIndex == (int)ButtonList.Middle)
            {
                _lastMousePos = tmpButtonEvent.Position;
                _moveMap = tmpButtonEvent.Pressed;
            }
            else if (tmpButtonEvent.Pressed)
            {
                // Each wheel step zooms by 1.3 in or out, and releases are ignored.
                if (tmpButtonEvent.ButtonIndex == (int)ButtonList.WheelUp)
                {
                    this.UpdateMapZoom(1.3f);
                }
                else if (tmpButtonEvent.ButtonIndex == (int)ButtonList.WheelDown)
                {
                    this.UpdateMapZoom(1 / 1.3f);
                }
            }
        }

        /// <summary>
        /// Forwards the cancel action to the global escape handler; unlike _handleKeyInput, it
        /// leaves building placement untouched.
        /// </summary>
        public void HandleEscapeInput(InputEvent inEvent)
        {
            if (inEvent is InputEventKey tmpEvent)
            {
                if (tmpEvent.IsActionPressed("ui_cancel"))
                {
                    EscapeEventHandler.Escape();
                }
            }
        }

        /// <summary>
        /// QueueFree defers deletion to the end of the frame, and nulling the field at once lets a
        /// new preview be created in the same event.
        /// </summary>
        private void _freePreviewBuildingDisplay()

        {
            if (_previewBuilding != null)

            {
                _previewBuilding.QueueFree();
                _previewBuilding = null;
            }
        }

        /// <summary>
        /// Always returns a zero vector, so the offset that callers add does not move the position.
        /// </summary>
        public Vector2 PlaceBuildingViewOffset(Building inBuilding)

        {
            return new Vector2();
        }

        /// <summary>
        /// Only button presses act here. Middle cancels placement. Left either places the selected
        /// building or, when none is selected, reports a click on the building in the clicked cell.
        /// </summary>
        private void _handleMouseInput(InputEventMouse inInputEvent)

        {
            if (!(inInputEvent is InputEventMouseButton tmpMouseEvent))
            {
                return;
            }

            if (tmpMouseEvent.Pressed)
            {
                if (tmpMouseEvent.ButtonIndex == (int)ButtonList.Middle)
                {
                    this.HideBuildPositionSelector();
                }
                else if (tmpMouseEvent.ButtonIndex == (int)ButtonList.Left)
                {
                    // Overlays are cleared on every left click, even when the click hits nothing.
                    _map.Menu.ClearAllElementOverlay();

                    var tmpNewPosition = _calculateMousePosition(tmpMouseEvent.Position);

                    var tmpTileMousePosition = _gameTileMap.MapToWorld(_gameTileMap.WorldToMap(tmpNewPosition));

                    if (!string.IsNullOrEmpty(_map.BuildingToPlace))
                    {
                        var tmpBuilding = BuildingHelper.FromConfig(_map.BuildingToPlace, _map,
                            NewBuildingState.New);
                        tmpTileMousePosition += PlaceBuildingViewOffset(tmpBuilding);
                    }

                    // Uses the same screen-to-tile conversion as the preview, so a click lands on
                    // the tile the preview showed.
                    var tmpTilePosition = _map.PixelToTile(tmpTileMousePosition);


                    if (!string.IsNullOrEmpty(_map.BuildingToPlace))
                    {
                        _addBuildingAtPositionIfPossible(tmpTilePosition, _map.BuildingToPlace);
                    }
                    else
                    {
                        // Out-of-range tiles are ignored. A cell holding an item stack swallows
                        // the click even if it also holds a building.
                        if (_map.IsPositionValidCell((int)tmpTilePosition.x, (int)tmpTilePosition.y))
                        {
                            var tmpCell = _map.GetCell(tmpTilePosition);

                            if (tmpCell.ItemStack == null)
                            {
                                if (tmpCell.BuildingObject != null)

                                {
                                    GodotEventObject tmpEvent = new GodotEventObject
                                    {
                                        Building = tmpCell.BuildingObject
                                    };
                                    tmpEvent.BuildingClicked();
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Example: mouse (200,100) at _scale 2 with map Position (-50,0) gives (150,50).
        /// </summary>
        private Vector2 _calculateMousePosition(Vector2 inMousePosition)

        {
            return inMousePosition / _scale - _gameTileMap.Position;
        }

        /// <summary>
        /// Leaves placement mode by lowering the icon tile map to ZIndex -1, clearing the selection
        /// and the preview flag, and freeing the preview sprite.
        /// </summary>
        public void HideBuildPositionSelector()
        {
            _iconTileMap.ZIndex = -1;
            _map.BuildingToPlace = null;
            this.ShowBuildingPreview = false;
            _freePreviewBuildingDisplay();
        }

        /// <summary>
        /// Multiplies the zoom by inValue. A step that would take the scale below 0.2 while zooming
        /// out, or above 3 while zooming in, is dropped; at 2.5 a 1.3 wheel step would give 3.25
        /// and is ignored. A step in the other direction is always accepted.
        /// </summary>
        public void UpdateMapZoom(float inValue)

        {
            var tmpLayer = _gameTileMap.GetParent<CanvasLayer>();

            var tmpNewScale = _scale * inValue;

            if ((tmpNewScale < 0.2 && inValue < 1) || (tmpNewScale > 3 && inValue > 1))
            {
                return;
            }


            // Must run before _scale changes, since the repositioning math takes the old zoom.
            this._setViewportForZoomAndMouseCursor(inValue, tmpLayer);

            _scale *= inValue;
            // The CanvasLayer scale is multiplied by the same factor, keeping it in step with
            // _scale.
            tmpLayer.Scale = tmpLayer.Scale * inValue;
        }

        /// <summary>
        /// Moves the map so the zoom centres on the cursor, reading the cursor position and
        /// viewport size from the layer's viewport.
        /// </summary>
        private void _setViewportForZoomAndMouseCursor(float inValue, CanvasLayer inLayer)

        {
            // zoom on mouse cursor as center
            Vector2 tmpMousePosition = inLayer.GetViewport().GetMousePosition();
            Vector2 tmpViewportSize = inLayer.GetViewport().Size;

            var tmpNewTopLeft =
                InputHelper.CalculateNewTopLeftPositionForZoomChange(inValue, _scale, tmpMousePosition, tmpViewportSize,
                    _gameTileMap.Position);


            _setMapPosition(tmpNewTopLeft);
        }

        public void _setMapPosition(Vector2 inNewPosition)

        {
            _gameTileMap.Position = inNewPosition;
        }

        /// <summary>
        /// Returns the new tile map position for a zoom by inZoomChange from inOldZoom. Zooming in
        /// shifts the map left and up by the cursor's fraction of the viewport times (1 - 1/change)
        /// / oldZoom. For example, cursor (400,300) in an 800x600 viewport with change 1.3 and old
        /// zoom 1 gives a fraction of about 0.115 and a shift of about (-92,-69). Zooming out
        /// shifts the map right and down by the second formula.
        /// </summary>
        public static Vector2 CalculateNewTopLeftPositionForZoomChange(float inZoomChange,
            float inOldZoom, Vector2 inMousePosition, Vector2 inViewportSize, Vector2 inOldPosition)
        {
            Vector2 tmpDifference = inMousePosition / inViewportSize;

            if (inZoomChange > 1)
            {
                tmpDifference = tmpDifference * (1 - (1 / inZoomChange)) / inOldZoom;
                inOldPosition -= inViewportSize * tmpDifference;
            }
            else
            {
                tmpDifference = tmpDifference * 1 / (inZoomChange * inOldZoom);
                inOldPosition += inViewportSize * tmpDifference / (1 / (1 - inZoomChange));
            }

            return inOldPosition;
        }


        /// <summary>
        /// Checks the placement rule again at the final tile, then adds the building for the host
        /// nation. The selected building type stays set, so further clicks keep placing it.
        /// </summary>
        private void _addBuildingAtPositionIfPossible(Vector2 inTilePosition, string inBuildingType)

        {
            if (string.IsNullOrEmpty(inBuildingType))
            {
                return;
            }

            Building tmpBuilding = BuildingHelper.FromConfig(inBuildingType, _map, NewBuildingState.New);
            if (!BuildingHelper.CanAddBuildingAtPosition(tmpBuilding, inTilePosition))
            {
                return;
            }

            var tmpAddedBuilding =
                _map.AddBuilding((int)inTilePosition.x, (int)inTilePosition.y, inBuildingType,
                    _map.GetHostNation());


            // When AddBuilding returns null, the only remaining change is the icon tile map's
            // ZIndex.
            if (tmpAddedBuilding != null)
            {
                tmpAddedBuilding.Nation = _map.GetHostNation();

                // In debug mode, the building's tile and each blocked tile, taken relative to the
                // building, are overwritten with tile 2 on the game tile map.
                if (Settings.Get().IsDebug)
                {
                    GD.Print("Build at: " + inTilePosition);
                    _gameTileMap.SetCell((int)inTilePosition.x, (int)inTilePosition.y, 2);
                    foreach (var tmpVector2 in tmpAddedBuilding.BlockedPositionVectorList)

                    {
                        var tmpPosition = tmpAddedBuilding.GetRelativePositionToBuilding(tmpVector2);
                        _gameTileMap.SetCell((int)tmpPosition.x, (int)tmpPosition.y, 2);
                    }
                }
            }

            _iconTileMap.ZIndex = -1;
        }
    }
}
