using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Does the Unity scene's part for GM: builds the objects that GM expects, sends Awake and Start,
/// turns typed commands into the player's clicks as NGUI's widgets send them, runs frames until no
/// coroutine or tween is left, and prints what the screen shows. The art is blank placeholders.
/// </summary>
public class SceneHost
{
    private GameObject GMObject;
    private GM Board;
    private UILabel InputLabel;
    private UILabel SearchLabel;
    private UILabel StatusLabel;
    private List<string> Route = new List<string>();

    public SceneHost()
    {
        Engine.NewScene();
        GMObject = new GameObject("GM");
        Board = GMObject.AddComponent<GM>();
        GMObject.AddComponent<LineRenderer>().enabled = false;
        Board.BGPrefab[0] = new GameObject("BoardBG1");
        Board.BGPrefab[1] = new GameObject("BoardBG2");
        Board.DropPrefab = new GameObject("Drop");
        Board.DropPrefab.AddComponent<Drop>();
        Board.DropPrefab.AddComponent<UISprite>().spriteName = "1";
        Board.DropChoice = new UICheckbox[8];
        for (int i = 0; i < 8; i++)
        {
            Board.DropChoice[i] = new GameObject("DropChoice" + (i + 1)).AddComponent<UICheckbox>();
            Board.DropChoice[i].isChecked = i == 1;
            Labelled(Board.DropChoice[i].gameObject);
        }
        Board.BGParent = new GameObject("BGParent").transform;
        Board.DropParent = new GameObject("DropParent").transform;
        Board.ProgressBar = Hidden("ProgressBar");
        Board.ProgressBar.AddComponent<UISlider>();
        Board.ChosenDropSpeed = 0.1f;
        Board.ChosenDrop = Hidden("ChosenDrop");
        Board.ChosenDrop.AddComponent<UISprite>();
        Board.StartPoint = Hidden("StartPoint");
        Board.EndPoint = Hidden("EndPoint");
        InputLabel = Labelled(new GameObject("InputBox"));
        SearchLabel = Labelled(new GameObject("SearchBtn"));
        SearchLabel.text = "SearchStart";
        StatusLabel = new GameObject("StatusLabel").AddComponent<UILabel>();
        StatusLabel.text = "Input Drops";
        GMObject.SendMessage("Awake");
        GMObject.SendMessage("Start");
    }

    private static GameObject Hidden(string name)
    {
        GameObject Made = new GameObject(name);
        Made.SetActive(false);
        return Made;
    }

    private static UILabel Labelled(GameObject parent)
    {
        GameObject Label = new GameObject("Label");
        Label.transform.parent = parent.transform;
        return Label.AddComponent<UILabel>();
    }

    /// <summary>
    /// Plays one command as the player's click, runs the frames it starts and returns the screen.
    /// An exception is printed as Unity's console prints it, and the scene goes on.
    /// </summary>
    public string Run(string command)
    {
        string[] Words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        StringBuilder Text = new StringBuilder();
        Route.Clear();
        try
        {
            switch (Words.Length == 0 ? string.Empty : Words[0])
            {
                case "color":
                    int Box = int.Parse(Words[1]) - 1;
                    for (int i = 0; i < 8; i++)
                    {
                        Board.DropChoice[i].isChecked = i == Box;
                    }
                    GMObject.SendMessage("OnActivate", true);
                    break;
                case "paint":
                    Board.Drop[int.Parse(Words[1]), int.Parse(Words[2])].SendMessage("OnClick");
                    break;
                case "fill":
                    GMObject.SendMessage("FillAllDrop");
                    break;
                case "left":
                    GMObject.SendMessage("LeftButton");
                    break;
                case "right":
                    GMObject.SendMessage("RightButton");
                    break;
                case "limit":
                    InputLabel.text = command.Trim().Substring(5).Trim();
                    GMObject.SendMessage("OnSubmit");
                    break;
                case "search":
                    GMObject.SendMessage("SearchCombo");
                    NoteRoute();
                    break;
                default:
                    Text.AppendLine("Unknown command: " + command);
                    break;
            }
            while (Engine.CoroutineCount > 0 || Tweening())
            {
                Engine.Frame();
                NoteRoute();
            }
        }
        catch (Exception Error)
        {
            Text.AppendLine(Error.GetType().Name + ": " + Error.Message);
        }
        return Text.Append(Show()).ToString();
    }

    private bool Tweening()
    {
        TweenPosition Tween = Board.ChosenDrop.GetComponent<TweenPosition>();
        return Board.ChosenDrop.activeSelf && Tween != null && Tween.enabled;
    }

    /// <summary>
    /// Notes the cell the moving orb stands on, while it moves or as it is hidden at the end.
    /// </summary>
    private void NoteRoute()
    {
        if (!Board.ChosenDrop.activeSelf && Route.Count == 0)
        {
            return;
        }
        string Cell = CellAt(Board.ChosenDrop);
        if (Cell != null && (Route.Count == 0 || Route[Route.Count - 1] != Cell))
        {
            Route.Add(Cell);
        }
    }

    /// <summary>
    /// The board cell whose orb stands where the object stands, as "(row,column)", or null.
    /// </summary>
    private string CellAt(GameObject marker)
    {
        Vector3 Position = marker.transform.localPosition;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                Vector3 Orb = Board.Drop[i, j].transform.localPosition;
                if (Orb.x == Position.x && Orb.y == Position.y)
                {
                    return "(" + i + "," + j + ")";
                }
            }
        }
        return null;
    }

    /// <summary>
    /// What the screen shows: the board as the orbs' sprites show it, the colour boxes with their
    /// labels (* marks the checked one), the status, the search button, the move-limit box, the
    /// drawn path while it is shown, and the moving orb's route after a drag.
    /// </summary>
    public string Show()
    {
        StringBuilder Text = new StringBuilder("Board:\n");
        for (int i = 0; i < 5; i++)
        {
            Text.Append("  ");
            for (int j = 0; j < 6; j++)
            {
                Text.Append(Board.Drop[i, j].GetComponentInChildren<UISprite>().spriteName);
            }
            Text.Append('\n');
        }
        Text.Append("Boxes:");
        for (int i = 0; i < 8; i++)
        {
            string Label = Board.DropChoice[i].GetComponentInChildren<UILabel>().text;
            Text.Append(" " + (i + 1) + (Board.DropChoice[i].isChecked ? "*" : string.Empty) + "[" + Label.Replace('\n', ' ').Trim() + "]");
        }
        Text.Append("\nStatus: " + StatusLabel.text);
        Text.Append("\nSearch button: " + SearchLabel.text);
        Text.Append("\nMove limit: " + InputLabel.text + "\n");
        LineRenderer PathLine = GMObject.GetComponent<LineRenderer>();
        if (PathLine.enabled)
        {
            Text.Append("Path: start " + CellAt(Board.StartPoint) + ", end " + CellAt(Board.EndPoint) + ", " + PathLine.positionCount + " line points\n");
        }
        if (Route.Count > 0)
        {
            Text.Append("Orb route: " + string.Join(" ", Route) + (Board.ChosenDrop.activeSelf ? ", still shown" : ", then hidden") + "\n");
        }
        return Text.ToString();
    }
}
