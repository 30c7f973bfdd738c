using UnityEngine;

/// <summary>
/// One orb of the board. GM.Init sets its row i and column j; a click on the orb paints it with
/// GM's chosen colour, in the board and on the orb's sprite, as GM.FillAllDrop does for all orbs.
/// </summary>
public class Drop : MonoBehaviour
{
    public int i;
    public int j;

    private void OnClick()
    {
        GM Board = GameObject.Find("GM").GetComponent<GM>();
        Board.DropColor[i, j] = Board.ChoiceColor;
        GetComponentInChildren<UISprite>().spriteName = string.Empty + Board.ChoiceColor;
    }
}
