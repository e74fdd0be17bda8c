/*
 * Right-hand column of 50 x 50 buttons, each with its own timer rather than the map's button
 * timer. Top buttons are stacked 75 pixels apart from (25, 25) as they are added. Bottom buttons
 * are placed only by Resize, counting up from the bottom edge.
 */
using System.Collections.Generic;
using Godot;
using HexagonGameProject.Data.Code;
using HexagonGameProject.Data.Code.Helper;
using HexagonGameProject.Data.Code.UI;

public class InGameRightSide : Control
{
    public override void _EnterTree()
    {
    }

    public void Resize(Vector2 inNewSize)
    {
        this.RectSize = new Vector2(this.RectSize.x, inNewSize.y);

        for (int i = 0; i < _bottomControlList.Count; i++)
        {
            // Example: at size 200 x 600, button 0 sits at (75, 525) and button 1 at (75, 450).
            _bottomControlList[i].RectPosition = this.RectSize - new Vector2(125, (i + 1) * 75);
        }
    }

    private List<Control> _bottomControlList = new List<Control>();
    private List<Control> _topControlList = new List<Control>();

    public MenuLongClickButton AddBottomButton()
    {
        MenuLongClickButton lButton = SceneLoaderHelper.LoadMenuButton(new TimerSupport());
        _bottomControlList.Add(lButton);
        lButton.SetSize(new Vector2(50, 50));
        this.AddChild(lButton);
        return lButton;
    }

    public MenuLongClickButton AddTopButton()
    {
        MenuLongClickButton lButton = SceneLoaderHelper.LoadMenuButton(new TimerSupport());
        lButton.SetSize(new Vector2(50, 50));
        lButton.RectPosition = new Vector2(25, 25 + 75 * _topControlList.Count);
        _topControlList.Add(lButton);
        this.AddChild(lButton);
        return lButton;
    }

    public override void _Process(float delta)
    {
    }
}
