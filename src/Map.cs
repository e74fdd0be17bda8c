/*
 * Builds a running game scene when it enters the tree. _EnterTree creates the map from the
 * new-game settings, generates the world, wires the in-game menu, selectors, UI dialogs, resize
 * handling, input and the tutorial event; the order of these steps matters because later ones read
 * what earlier ones set. The rest toggles the help and tutorial dialogs and passes input and
 * viewport size to helpers.
 */
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.Model;
using HexagonGameProject.Data.Code.UI;
using System.Collections.Generic;

public class Map : Node2D
{
    private GameMapInformation _map;
    private InputHelper _inputHelper;
    private Node _tutorial;

    public override void _EnterTree()
    {
        base._EnterTree();
        var settings = Settings.Get().NewGameSettings;
        _map = new GameMapInformation(settings.Width, settings.Height, Settings.Get().AssetsConfig);
        // Must come before InitialiseWorld, because this assignment is what sets _map.BaseTileMap.
        NodeHelper.GetChildByType<GameWorldMap>(this).Map = _map;

        GameWorldCreationHelper.InitialiseWorld(_map.BaseTileMap, _map, settings);

        _map.Menu = new InGameOverlayState(_map);

        // Selectors are set before CreateOverlay and before _setUILayer, which both use the menu.
        _map.Menu.LeftSelector = NodeHelper.GetChildByTypeRecursive<InGameLeftSelector>(GetParent());
        _map.Menu.RightSelector = _map.Menu.LeftSelector.GetParent().GetChild<InGameRightSide>(1);
        _map.Menu.LeftSelector.Map = _map;
        _setUILayer();
        _map.Menu.GameMenuLayer = _map.Menu.LeftSelector.GetParent();
        _map.Menu.CreateOverlay();

        // The game is paused exactly while the help dialog is visible.
        ToggleHelptext();

        GameEventHandler.Get().LogEvent += (inMessage) => { GD.Print(inMessage); };

        GetParent().GetParent().Connect("size_changed", this, nameof(SizeChanged));
        // A one-tick timer runs SizeChanged once shortly after start, besides the resize signal
        // connected above.
        _map.ButtonTimer.StartNewOneTickTimer(.01f, (inItem => { SizeChanged(); }));

        _inputHelper = new InputHelper(_map.BaseTileMap, _map.BaseTileMap.GetChild<TileMap>(0), _map);
        EscapeEventHandler.SetEmptyAction(new ShowIngameMenu(this, _map));
        _map.TutorialHelper.TutorialChanged += UpdateTutorialWindow;
        Engine.TargetFps = Settings.Get().MaxFps;
    }

    /// <summary>
    /// The intro dialog is added before the help dialog, which puts the help dialog at index 1
    /// where ToggleHelptext looks for it.
    /// </summary>
    private void _setUILayer()
    {
        _map.Menu.UILayer = GetChild(1);
        var tmpIntroLayer = SceneLoaderHelper.LoadInfoDialog("Mit dem Hilfstext Icon oben rechts kann eine Hilfe ein- und  ausgeblendet werden.");

        _map.Menu.UILayer.AddChild(tmpIntroLayer, false);

        var tmpHelpText = SceneLoaderHelper.LoadInfoDialog("\n\n" +
                                       "Wirtschaft:\nFür eine erfolgreiche Bauwirtschaft werden drei Gebäude benötigt: Ein Steinbruch, welcher Steine abbaut, ein Holzfäller, welcher Bäume für Baumstämme fällt und ein Sägewerk, welches Baumstämme in verwendbares Holz aufarbeitet.\nBäume können mithilfe eines Försters nachgepflanzt werden." + "\n\n" +
                                       "Gegner:\nAuf der Insel gibt es noch andere Nationen, welche mit dir um die Resourcen der Welt konkurieren.");

        tmpHelpText.ButtonTimerSupport = _map.ButtonTimer;
        _map.Menu.UILayer.AddChild(tmpHelpText, false);
    }

    public void ToggleHelptext()
    {
        // Index 1 relies on _setUILayer adding the help dialog as the second child of the UI
        // layer.
        var tmpHelp = GetChild(1)
                        .GetChild<InfoDialog>(1);
        tmpHelp.Visible = !tmpHelp.Visible;
        _map.GamePaused = tmpHelp.Visible;
    }

    /// <summary>
    /// Closes the tutorial window if it is open; otherwise builds it from the displayed steps,
    /// showing the first step's text. "&gt;" appears for two or more steps and drops the first,
    /// "&gt;&gt;" appears for three or more and drops all but the last two, e.g. five steps become
    /// two. Both rebuild the window.
    /// </summary>
    public void ToggleTutorial()
    {
        if (_tutorial != null)
        {
            _tutorial.QueueFree();
            _tutorial = null;
            return;
        }

        List<TutorialStep> tmpDoneSteps = _map.TutorialHelper.GetDisplayedSteps();
        var tmpInfoLayer = SceneLoaderHelper.LoadInfoDialog(null);
        tmpInfoLayer.ButtonTimerSupport = _map.ButtonTimer;
        tmpInfoLayer.AddTopButton("X", () =>
        {
            ToggleTutorial();
        });

        if (tmpDoneSteps.Count == 0)
        {
            tmpInfoLayer.SetText(Settings.Get().GetLanguageText("Tutorial_NoMessages", null));
        }
        else
        {
            tmpInfoLayer.SetText(Settings.Get().GetLanguageText(tmpDoneSteps[0].Description, null));

            if (tmpDoneSteps.Count > 1)
            {
                tmpInfoLayer.AddTopButton(">", () =>
                {
                    tmpDoneSteps.RemoveAt(0);
                    UpdateTutorialWindow();
                });
            }
            if (tmpDoneSteps.Count > 2)
            {
                tmpInfoLayer.AddTopButton(">>", () =>
                {
                    tmpDoneSteps.RemoveRange(0, tmpDoneSteps.Count - 2);
                    UpdateTutorialWindow();
                }, Settings.Get().GetLanguageText("Tutorial_RemoveAllOldMessages", null));
            }
        }
        _tutorial = tmpInfoLayer;
        _map.Menu.RightSelector.AddChild(_tutorial, false);
        tmpInfoLayer.Resize(new Vector2(250, 300));
        tmpInfoLayer.RectPosition = new Vector2(-250, 100);
    }

    /// <summary>
    /// Closing and reopening rebuilds the window with the current steps; nothing happens while it
    /// is closed.
    /// </summary>
    public void UpdateTutorialWindow()
    {
        if (_tutorial != null)
        {
            ToggleTutorial();
            ToggleTutorial();
        }
    }

    public void SizeChanged()
    {
        _map.Menu.Resize(GetViewportRect().Size);
    }

    /// <summary>
    /// Input that the UI did not consume goes to the map input handler.
    /// </summary>
    public override void _UnhandledInput(InputEvent inEvent)
    {
        _inputHelper.HandleUnhandledInput(inEvent);
    }

    /// <summary>
    /// Map movement and escape are handled in _Input, so they run before the UI can consume the
    /// event.
    /// </summary>
    public override void _Input(InputEvent inEvent)
    {
        _inputHelper.HandleMapMovementInput(inEvent);
        _inputHelper.HandleEscapeInput(inEvent);
    }
}
