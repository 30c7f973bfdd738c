/*
 * Finds a drag path on a 5 by 6 board of colored drops that reaches as many combos as possible in
 * as few moves as possible, then draws and animates that path. SearchCombo grows paths
 * breadth-first from every start cell. PATHLIST.AddDrop moves the carried drop one cell at a time
 * by swapping colors. ComboCalculate scores each board: it finds runs of three or more, merges
 * runs that touch, clears them, lets drops fall, and repeats. CreateNextDrop records paths that
 * meet a combo tier and shrinks the move budgets, which both shortens the search and filters the
 * final list. DropColor holds the board; the first SearchCombo call searches, later calls animate
 * the shown result through the TweenEnd callback chain, and CreatePath draws it with the
 * LineRenderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Board cells are indexed [row, column], with row 0 at the top and row 4 at the bottom; cell
/// values are colors 1 to 8, and 0 marks a cell emptied by a clear.
/// </summary>
public class GM : MonoBehaviour
{

    /// <summary>
    /// A board cell: x is the row index and y the column index, matching [x, y] indexing into the
    /// board arrays.
    /// </summary>
    private struct DROP
    {
        public int x;
        public int y;
        public DROP(int i, int j) { x = i; y = j; }
    }
    /// <summary>
    /// One cleared combo: its color in byType and the number of cells it covered in
    /// byComboQuantity.
    /// </summary>
    private struct COMBOSUMMARY
    {
        public int byType;
        public int byComboQuantity;
        public COMBOSUMMARY(int iType, int iComboQuantity) { byType = iType; byComboQuantity = iComboQuantity; }
    }
    /// <summary>
    /// A combo being built during one scoring pass: its color and every cell it covers, which may
    /// come from several merged runs.
    /// </summary>
    private class COMBO
    {
        public int byType;
        public List<DROP> Drops = new List<DROP>();
    }
    /// <summary>
    /// One candidate drag: the cells visited in order, the board after the swaps so far (without
    /// clears), and the combos that board produces.
    /// </summary>
    private class PATHLIST
    {
        public int[,] byDropBoard;
        public List<DROP> Path = new List<DROP>();
        public List<COMBOSUMMARY> TotalCombo = new List<COMBOSUMMARY>();
        /// <summary>
        /// Starts a path at (x, y) with its own copy of the board, so swaps on it leave DropColor
        /// unchanged.
        /// </summary>
        public PATHLIST(byte x, byte y, int[,] DropBoard)
        {
            Path.Add(new DROP(x, y));
            byDropBoard = (int[,])DropBoard.Clone();
        }
        /// <summary>
        /// Copies the path, the combo list and the board, so a child path can be extended without
        /// changing its parent; DROP and COMBOSUMMARY are structs, so the elements are copied by
        /// value.
        /// </summary>
        public PATHLIST(PATHLIST temp)
        {
            int iArraySize;
            iArraySize = temp.Path.Count;
            for (byte i = 0; i < iArraySize; i++)
            {
                Path.Add(temp.Path[i]);
            }
            iArraySize = temp.TotalCombo.Count;
            for (byte i = 0; i < iArraySize; i++)
            {
                TotalCombo.Add(temp.TotalCombo[i]);
            }
            byDropBoard = (int[,])temp.byDropBoard.Clone();
        }
        /// <summary>
        /// Scratch list shared by every PATHLIST. ComboCalculate clears it before use and after
        /// each pass, and DropsClear reads it, so only one calculation may use it at a time.
        /// </summary>
        public static List<COMBO> ComboList = new List<COMBO>();
        /// <summary>
        /// Moves the carried drop from the path's last cell into (x, y): the two cells swap colors,
        /// (x, y) becomes the new last cell, and the combos are recounted. Returns the combo count.
        /// </summary>
        public int AddDrop(int x, int y)
        {
            int iLastDropArrayNum = Path.Count - 1;
            // Equal colors need no swap. The check also keeps the XOR swap below from running on a
            // cell with itself, which would zero it.
            if (byDropBoard[Path[iLastDropArrayNum].x, Path[iLastDropArrayNum].y] != byDropBoard[x, y])
            {
                // XOR swap of the two cells. Example: values 3 and 5 become 6 and 5, then 6 and 3,
                // then 5 and 3.
                byDropBoard[Path[iLastDropArrayNum].x, Path[iLastDropArrayNum].y] ^= byDropBoard[x, y];
                byDropBoard[x, y] = byDropBoard[x, y] ^ byDropBoard[Path[iLastDropArrayNum].x, Path[iLastDropArrayNum].y];
                byDropBoard[Path[iLastDropArrayNum].x, Path[iLastDropArrayNum].y] ^= byDropBoard[x, y];
            }
            Path.Add(new DROP(x, y));
            // Scoring works on a clone inside ComboCalculate, so byDropBoard keeps the swapped
            // colors without any clears or falls.
            ComboCalculate(byDropBoard);
            return TotalCombo.Count;
        }
        
        /// <summary>
        /// Scores a board as if the drag ended on it. Each pass finds horizontal and vertical runs,
        /// merges runs that touch, clears them, lets drops fall, and appends one summary per combo
        /// to TotalCombo. Passes repeat while a pass adds at least one combo, so cascades are
        /// counted.
        /// </summary>
        private void ComboCalculate(int[,] Temp)
        {
            TotalCombo.Clear();
            ComboList.Clear();
            int[,] DropBoardClone;
            DropBoardClone = (int[,])Temp.Clone();
            int CheckPoint;
            do
            {
                // TotalCombo is not cleared between passes, so an unchanged count means the last
                // pass matched nothing and the loop ends.
                CheckPoint = TotalCombo.Count;
                for (byte i = 0; i < DROPSROW; i++)
                {
                    // A run of three can start only in columns 0 to 3 of the six; cells further
                    // right are reached by the k loop.
                    for (int j = 0; j < 4; j++)
                    {
                        if (DropBoardClone[i, j] == 0)
                        {
                            continue;
                        }
                        byte byEqualDropCount = 1;
                        // Counts equal drops to the right of (i, j), stopping at the board edge or
                        // at the first different color.
                        for (byte k = 1; k < DROPSCOLUMN - j; k++)
                        {
                            if (DropBoardClone[i, j + k] == DropBoardClone[i, j])
                            {
                                byEqualDropCount++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (byEqualDropCount >= 3)
                        {
                            DROP[] NewCombo = new DROP[byEqualDropCount];
                            for (byte k = 0; k < byEqualDropCount; k++)
                            {
                                NewCombo[k].x = i;
                                NewCombo[k].y = j + k;
                            }
                            int iArraySize;
                            iArraySize = ComboList.Count;
                            
                            bool bOriginalCombo = false;
                            // Joins the new horizontal run to an existing combo of the same color
                            // that has a cell directly above one of the run's cells (row one less,
                            // same column). Example: same-color runs in rows 1 and 2 that both
                            // cover column 3 end up in one combo.
                            for (byte k = 0; k < iArraySize; k++)
                            {
                                if (ComboList[k].byType == DropBoardClone[i, j])
                                {
                                    int iDropQuantity;
                                    iDropQuantity = ComboList[k].Drops.Count;
                                    for (byte h = 0; h < iDropQuantity; h++)
                                    {
                                        for (byte m = 0; m < byEqualDropCount; m++)
                                        {
                                            if (ComboList[k].Drops[h].x + 1 == NewCombo[m].x)
                                            {
                                                if (ComboList[k].Drops[h].y == NewCombo[m].y)
                                                {
                                                    for (byte n = 0; n < byEqualDropCount; n++)
                                                    {
                                                        ComboList[k].Drops.Add(NewCombo[n]);
                                                    }
                                                    bOriginalCombo = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (bOriginalCombo)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }                            
                            if (!bOriginalCombo)
                            {
                                COMBO TempCombo = new COMBO();
                                TempCombo.byType = DropBoardClone[i, j];
                                for (byte k = 0; k < byEqualDropCount; k++)
                                {                               
                                    TempCombo.Drops.Add(NewCombo[k]);
                                }
                                ComboList.Add(TempCombo);
                            }
                            // Skips past the run so its cells are not read again as the start of a
                            // shorter run. With six columns a row can still hold a second run, as
                            // in columns 0-2 and 3-5.
                            j = j + byEqualDropCount - 1;
                        }
                    }
                }
                // Vertical runs are merged here only with combos added after this index. A
                // vertical run therefore joins other vertical runs at this stage, and reaches
                // horizontal ones only through the overlap merge below.
                int ComboStartIndexCache = ComboList.Count;
                for (byte j = 0; j < DROPSCOLUMN; j++)
                {
                    // A run of three can start only in rows 0 to 2 of the five.
                    for (byte i = 0; i < 3; i++)
                    {
                        if (DropBoardClone[i, j] == 0)
                        {
                            continue;
                        }
                        byte byEqualDropCount = 1;
                        for (byte k = 1; k < DROPSROW - i; k++)
                        {
                            if (DropBoardClone[i + k, j] == DropBoardClone[i, j])
                            {
                                byEqualDropCount++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (byEqualDropCount >= 3)
                        {       
                            DROP[] NewCombo = new DROP[byEqualDropCount];
                            for (byte k = 0; k < byEqualDropCount; k++)
                            {
                                NewCombo[k].x = i + k;
                                NewCombo[k].y = j;
                            }
                            int iArraySize;
                            iArraySize = ComboList.Count;

                            bool bOriginalCombo = false;
                            // Joins the vertical run to a vertical combo of the same color that
                            // has a cell on the same row in the column to its left.
                            for (int k = ComboStartIndexCache; k < iArraySize; k++)
                            {
                                if (ComboList[k].byType == DropBoardClone[i, j])
                                {
                                    int iDropQuantity;
                                    iDropQuantity = ComboList[k].Drops.Count;
                                    for (byte h = 0; h < iDropQuantity; h++)
                                    {
                                        for (byte m = 0; m < byEqualDropCount; m++)
                                        {
                                            if (ComboList[k].Drops[h].x == NewCombo[m].x)
                                            {
                                                if (ComboList[k].Drops[h].y + 1 == NewCombo[m].y)
                                                {
                                                    for (int n = 0; n < byEqualDropCount; n++)
                                                    {
                                                        ComboList[k].Drops.Add(NewCombo[n]);
                                                    }
                                                    bOriginalCombo = true;
                                                    break;
                                                }
                                            }
                                        }
                                        if (bOriginalCombo)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }                            
                            if (!bOriginalCombo)
                            {
                                COMBO TempCombo = new COMBO();
                                TempCombo.byType = DropBoardClone[i, j];
                                for (byte k = 0; k < byEqualDropCount; k++)
                                {
                                    TempCombo.Drops.Add(NewCombo[k]);
                                }
                                ComboList.Add(TempCombo);
                            }                            
                            // With five rows a column can hold only one run of three or more, so
                            // the scan moves to the next column after the first run it finds.
                            break;
                        }
                    }
                }
                // Repeatedly merges the first pair of combos that share a cell, such as a
                // horizontal and a vertical run crossing in an L, T or plus shape, until no two
                // combos overlap. Cells already in the first combo are not added twice, and the
                // second combo is removed.
                int iOverlapIndex;
                do
                {
                    // 0 means no overlap was found. A real overlap index is always j, which is at
                    // least 1, so it can't be confused with 0.
                    iOverlapIndex = 0;
                    int ComboCount;
                    ComboCount = ComboList.Count;
                    for (byte i = 0; i < ComboCount - 1; i++)
                    {
                        for (int j = i + 1; j < ComboCount; j++)
                        {
                            int iArraySize = ComboList[i].Drops.Count;
                            int ComboDropCount = ComboList[j].Drops.Count;
                            for (byte k = 0; k < iArraySize; k++)
                            {
                                for (byte l = 0; l < ComboDropCount; l++)
                                {
                                    if (ComboList[i].Drops[k].x == ComboList[j].Drops[l].x)
                                    {
                                        if (ComboList[i].Drops[k].y == ComboList[j].Drops[l].y)
                                        {
                                            iOverlapIndex = j;
                                            break;
                                        }
                                    }
                                }
                                if (iOverlapIndex != 0)
                                {
                                    break;
                                }
                            }
                            if (iOverlapIndex != 0)
                            {
                                bool bAlreadyHeld = false;
                                ComboDropCount = ComboList[j].Drops.Count;
                                for (byte k = 0; k < ComboDropCount; k++)
                                {
                                    for (byte l = 0; l < iArraySize; l++)
                                    {
                                        if (ComboList[i].Drops[l].x == ComboList[j].Drops[k].x)
                                        {
                                            if (ComboList[i].Drops[l].y == ComboList[j].Drops[k].y)
                                            {
                                                bAlreadyHeld = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (bAlreadyHeld)
                                    {
                                        bAlreadyHeld = false;
                                    }
                                    else
                                    {
                                        ComboList[i].Drops.Add(ComboList[j].Drops[k]);
                                    }
                                }                                
                                break;
                            }
                        }
                        if (iOverlapIndex != 0)
                        {
                            // Removing entry j shifts the later indices, so the search starts over
                            // from the first pair.
                            ComboList.RemoveAt(iOverlapIndex);
                            break;
                        }
                    }
                } while (iOverlapIndex != 0);
                // Clearing and falling act on the clone; the next pass then scans the board after
                // the fall.
                DropsClear(DropBoardClone);
                int iComboQuantity;
                iComboQuantity = ComboList.Count;
                for (byte i = 0; i < iComboQuantity; i++)
                {
                    // One summary per combo of this pass; cells shared by merged runs count once.
                    // Example: two runs of three that share a corner cell form one combo of size
                    // 5.
                    TotalCombo.Add(new COMBOSUMMARY(ComboList[i].byType, ComboList[i].Drops.Count));
                }
                ComboList.Clear();
            } while (CheckPoint != TotalCombo.Count);
        }
        
        /// <summary>
        /// Empties every cell of the current combos, then lets the drops above each empty cell fall
        /// toward the higher row indexes. Nothing refills the top, so cleared cells stay 0 and
        /// later scans skip them.
        /// </summary>
        private void DropsClear(int[,] DropBoard)
        {
            int iComboQuantity;
            iComboQuantity = ComboList.Count;
            for (byte i = 0; i < iComboQuantity; i++)
            {
                int iDropQuantity;
                iDropQuantity = ComboList[i].Drops.Count;
                for (byte j = 0; j < iDropQuantity; j++)
                {
                    DropBoard[ComboList[i].Drops[j].x, ComboList[i].Drops[j].y] = 0;
                }
            }
            // Works upward from bottom row 4; row 0 has nothing above it. For an empty cell, the
            // column above shifts down one row at a time, with 0 entering at the top, until the
            // cell is filled or i shifts have run. Example: a column A, B, 0, 0, C from top to
            // bottom becomes 0, 0, A, B, C after two shifts at row 3.
            for (byte i = 4; i > 0; i--)
            {
                for (byte j = 0; j < DROPSCOLUMN; j++)
                {
                    if (DropBoard[i, j] == 0)
                    {
                        for (byte k = 0; k < i; k++)
                        {
                            for (byte l = 0; l < i; l++)
                            {
                                DropBoard[i - l, j] = DropBoard[i - l - 1, j];
                            }
                            DropBoard[0, j] = 0;
                            if (DropBoard[i, j] != 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
        
    }

    //Number of Vertical Drops
    const byte DROPSROW = 5;
    //Number of Horizental Drops
    const byte DROPSCOLUMN = 6;
    //Number of Types of Drops
    const byte COLORQUANTITY = 8;
    //BackGround Panel Size
    const float BoardScale = 68f;
    //Object Drop Size
    const float DropScale = 65.38461f;

    /// <summary>
    /// Two background tile prefabs, alternated by (i + j) % 2 to form a checkerboard.
    /// </summary>
    public GameObject[] BGPrefab = new GameObject[2];
    public GameObject DropPrefab;
    public GameObject[,] BoardBG = new GameObject[DROPSROW, DROPSCOLUMN];
    public GameObject[,] Drop = new GameObject[DROPSROW, DROPSCOLUMN];
    /// <summary>
    /// Board being solved, in the same [row, column] layout, with 0 for empty and 1 to 8 for
    /// colors. Start fills every cell with 1.
    /// </summary>
    public int[,] DropColor = new int[DROPSROW, DROPSCOLUMN];
    /// <summary>
    /// One checkbox per color; index i stands for color i + 1 throughout, and the loops expect
    /// COLORQUANTITY entries.
    /// </summary>
    public UICheckbox[] DropChoice;
    public Transform BGParent;
    public Transform DropParent;
    public GameObject ProgressBar;

    public int ChoiceColor = 2;
    /// <summary>
    /// Passed as the time argument of each TweenPosition step in the path animation.
    /// </summary>
    public float ChosenDropSpeed;
    public GameObject ChosenDrop;
    public GameObject StartPoint;
    public GameObject EndPoint;
    /// <summary>
    /// Move limit for the search, kept between 5 and 50 by Awake and OnSubmit.
    /// </summary>
    private int MaxMovementQuantity;
    /// <summary>
    /// Estimated best combo count for DropColor, from MaxComboCalculate; tier t of the search
    /// targets MaxCombo - t combos.
    /// </summary>
    private int MaxCombo;
    /// <summary>
    /// Breadth-first frontier for the current start cell; after each round it holds only paths of
    /// one length.
    /// </summary>
    private List<PATHLIST> PathList = new List<PATHLIST>();
    /// <summary>
    /// Paths recorded when they meet a tier within its move budget. After the search it holds the
    /// ordered results, and while it is non-empty SearchCombo animates instead of searching.
    /// </summary>
    private List<PATHLIST> SearchedPathList = new List<PATHLIST>();
    private byte PathIndex;
    private int PathListIndex;
    /// <summary>
    /// Frontier size above which low-combo paths are pruned; pruning aims to leave a third of it.
    /// </summary>
    private int PerformanceVariable = 2000;
    private LineRenderer PathLine;
    private TweenPosition TweenPos;
    private UISlider Slider;

    /// <summary>
    /// Runs after Awake: sets every cell to color 1, builds the board objects, and caches the
    /// progress slider for LoadingBar.
    /// </summary>
    void Start()
    {
        for (byte i = 0; i < DROPSROW; i++)
        {
            for (byte j = 0; j < DROPSCOLUMN; j++)
            {
                DropColor[i, j] = 1;
            }
        }
        Init();
        Slider = ProgressBar.GetComponent<UISlider>();
    }
    
    private void Init()
    {
        for (byte i = 0; i < DROPSROW; i++)
        {
            for (byte j = 0; j < DROPSCOLUMN; j++)
            {
                BoardBG[i, j] = Instantiate(BGPrefab[(i + j) % 2], Vector3.zero, Quaternion.identity) as GameObject;
                BoardBG[i, j].transform.parent = BGParent;
                BoardBG[i, j].transform.localScale = new Vector3(BoardScale, BoardScale, 1);
                // Tiles are 68 units apart from (-170, -54), moving right with the column and down
                // with the row; cell (4, 5) lands at (170, -326).
                BoardBG[i, j].transform.localPosition = new Vector3(-170 + j * BoardScale, -54 - i * BoardScale, 0);
                Drop[i, j] = Instantiate(DropPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                Drop[i, j].transform.parent = DropParent;
                Drop[i, j].transform.localScale = new Vector3(DropScale, DropScale, 1);
                // Each drop sits on its tile; CreatePath and the animation later read these
                // positions as the cell locations.
                Drop[i, j].transform.localPosition = BoardBG[i, j].transform.localPosition;
                Drop[i, j].GetComponent<Drop>().i = i;
                Drop[i, j].GetComponent<Drop>().j = j;
            }
        }
    }

    // Use this for initialization
    void Awake()
    {        
        int temp = PlayerPrefs.GetInt("MaxMovement");
        // Saved values outside 5 to 50 fall back to 35 instead of being clamped. This includes the
        // 0 that GetInt returns when no value has been saved.
        if (temp < 5)
        {
            MaxMovementQuantity = 35;
        }
        else if (temp > 50)
        {
            MaxMovementQuantity = 35;
        }
        else
        {
            MaxMovementQuantity = temp;
        }
        // Writes the limit into the InputBox label, the same label OnSubmit reads.
        GameObject.Find("InputBox").GetComponentInChildren<UILabel>().text = string.Empty + MaxMovementQuantity;
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Callback for each finished tween step. It moves on to the next path cell and chains a new
    /// tween with itself as the callback, or hides the chosen drop after the last cell.
    /// </summary>
    private void TweenEnd()
    {
        
        PathIndex++;
        if (PathIndex < SearchedPathList[PathListIndex].Path.Count)
        {
            TweenPos = null;
            TweenPos = TweenPosition.Begin(ChosenDrop, ChosenDropSpeed, Drop[SearchedPathList[PathListIndex].Path[PathIndex].x, SearchedPathList[PathListIndex].Path[PathIndex].y].transform.localPosition);
            TweenPos.eventReceiver = gameObject;
            TweenPos.callWhenFinished = "TweenEnd";
        }
        else
        {
            ChosenDrop.SetActive(false);
        }
        
    }
    
    /// <summary>
    /// Takes the first checked box in index order; if none is checked, ChoiceColor keeps its value.
    /// </summary>
    private void OnActivate()
    {
        for (byte i = 0; i < COLORQUANTITY; i++)
        {
            if (DropChoice[i].isChecked)
            {
                ChoiceColor = i + 1;
                break;
            }
        }
    }
    
    /// <summary>
    /// Paints the whole board, both data and sprites, with the first checked color; the sprite name
    /// is the color number. If a result line is showing, the old results are dropped and the labels
    /// return to the input state, because they no longer match the board.
    /// </summary>
    private void FillAllDrop()
    {
        for (byte i = 0; i < COLORQUANTITY; i++)
        {
            if (DropChoice[i].isChecked)
            {
                int temp = i + 1;
                for (byte j = 0; j < DROPSROW; j++)
                {
                    for (byte k = 0; k < DROPSCOLUMN; k++)
                    {
                        DropColor[j, k] = temp;
                        Drop[j, k].GetComponentInChildren<UISprite>().spriteName = string.Empty + temp;
                    }
                }
                if (GetComponent<LineRenderer>().enabled)
                {
                    GetComponent<LineRenderer>().enabled = false;
                    ResetDisplay(false);
                    GameObject.Find("SearchBtn").GetComponentInChildren<UILabel>().text = "SearchStart";
                    GameObject.Find("StatusLabel").GetComponent<UILabel>().text = "Input Drops";
                }
                break;
            }
        }
    }
    /// <summary>
    /// Sets the progress slider, then yields one frame.
    /// </summary>
    private IEnumerator LoadingBar(float ProgressDegree)
    {
        Slider.sliderValue = ProgressDegree;
        yield return null;
    }

    /// <summary>
    /// Coroutine with two modes. With no results it searches every start cell and builds the sorted
    /// result list; otherwise it animates the selected result from its first cell.
    /// </summary>
    private IEnumerator SearchCombo()
    {
        if (SearchedPathList.Count == 0)
        {
            ProgressBar.SetActive(true);
            MaxCombo = MaxComboCalculate(DropColor);
            int byReserveComboQuantity;
            // Number of combo tiers kept, where tier t means MaxCombo - t combos. Example:
            // MaxCombo 10 gives 20 / 5 + 1 = 5 tiers.
            byReserveComboQuantity = (MaxCombo * 2) / DROPSROW + 1;
            int[] byReserveComboMovement = new int[byReserveComboQuantity];
            // Tier t starts with a budget of MaxMovementQuantity - t moves, so each weaker tier
            // must use fewer moves. Example: a limit of 35 gives 35, 34, 33, 32, 31.
            for (byte i = 0; i < byReserveComboQuantity; i++)
            {
                byReserveComboMovement[i] = MaxMovementQuantity - i;
            }
            for (byte x = 0; x < DROPSROW; x++)
            {
                for (byte y = 0; y < DROPSCOLUMN; y++)
                {
                    // Progress is the start cell's index out of the 30 cells. The yield lets a
                    // frame draw before the long search for this cell.
                    StartCoroutine( "LoadingBar", (x * DROPSCOLUMN + y) / 30f);
                    yield return null;
                    PathList.Add(new PATHLIST(x, y, DropColor));
                    // Each round extends every path by one move. The bound is read again each
                    // round, so when a path reaches tier 0 the depth shrinks to that path's move
                    // count.
                    for (byte byLoopCount = 0; byLoopCount < byReserveComboMovement[0]; byLoopCount++)
                    {
                        int iExistArraySize;
                        iExistArraySize = PathList.Count;
                        int byPreviousMaxComboMovement = byReserveComboMovement[0];
                        for (int i = 0; i < iExistArraySize; i++)
                        {
                            DROP NextDrop = new DROP();
                            int PreviousIndex;
                            // PreviousIndex is the cell before the last one, so the step straight
                            // back is skipped. For a one-cell path it is the start cell itself,
                            // which is never a neighbor, so all directions are tried.
                            if (PathList[i].Path.Count < 2)
                            {
                                PreviousIndex = 0;
                            }
                            else
                            {
                                PreviousIndex = PathList[i].Path.Count - 2;
                            }
                            // Rows 0 and 4 have one vertical neighbor and other rows have two; the
                            // column switch below does the same for columns 0 and 5.
                            switch (PathList[i].Path[PathList[i].Path.Count - 1].x)
                            {
                                case 0:
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x + 1;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                                case (DROPSROW - 1):
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x - 1;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                                default:
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x + 1;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x - 1;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                            }
                            switch (PathList[i].Path[PathList[i].Path.Count - 1].y)
                            {
                                case 0:
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y + 1;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                                case (DROPSCOLUMN - 1):
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y - 1;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                                default:
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y + 1;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    NextDrop.x = PathList[i].Path[PathList[i].Path.Count - 1].x;
                                    NextDrop.y = PathList[i].Path[PathList[i].Path.Count - 1].y - 1;
                                    CreateNextDrop(NextDrop, i, PreviousIndex, byReserveComboQuantity, byLoopCount, byReserveComboMovement);
                                    break;
                            }
                        }
                        // Tier 0 was just reached at byLoopCount + 1 moves, which is also the new
                        // loop bound, so the round loop would end anyway; breaking here skips the
                        // trimming and pruning.
                        if (byReserveComboMovement[0] < byPreviousMaxComboMovement)
                        {
                            break;
                        }
                        // Drops the parent paths, which sit at the front of the list, leaving only
                        // paths one move longer.
                        PathList.RemoveRange(0, iExistArraySize);
                        int iArraySize;
                        iArraySize = PathList.Count;
                        // Pruning counts paths by combo count and finds the best count below
                        // MaxCombo. It then raises a cutoff, starting two below that count, until
                        // at most PerformanceVariable / 3 (666) paths survive or the cutoff
                        // reaches the best count. Paths under the cutoff are removed.
                        if (iArraySize > PerformanceVariable)
                        {                            
                            // Combo counts index this array, so no path's count may exceed
                            // MaxCombo.
                            int[] iComboCount = new int[MaxCombo + 1];
                            for (int i = 0; i < iArraySize; i++)
                            {
                                iComboCount[PathList[i].TotalCombo.Count]++;
                            }
                            int iMaxCombo;
                            iMaxCombo = 0;
                            int iCutlineCombo;
                            iCutlineCombo = 0;
                            // If every path has zero combos, none is removed by combo count.
                            if(iComboCount[0] != iArraySize)
                            {
                                for (int i = MaxCombo - 1; i > 0; i--)
                                {
                                    if (iComboCount[i] != 0)
                                    {
                                        iMaxCombo = i;
                                        break;
                                    }
                                }
                                
                                // Example: a best count of 6 gives a cutoff of 4. If 900 paths
                                // have 4 or more combos and 300 of them have exactly 4, the cutoff
                                // rises to 5 and 600 paths survive.
                                iCutlineCombo = iMaxCombo - 2;
                                if (iCutlineCombo > 1)
                                {
                                    int iSurviveCount;
                                    iSurviveCount = iArraySize;
                                    for (byte j = 0; j < iCutlineCombo; j++)
                                    {
                                        iSurviveCount -= iComboCount[j];
                                    }
                                    while (iSurviveCount > PerformanceVariable / 3)
                                    {
                                        if (iMaxCombo == iCutlineCombo)
                                        {
                                            break;
                                        }
                                        iSurviveCount -= iComboCount[iCutlineCombo];
                                        iCutlineCombo++;
                                    }
                                }
                                else
                                {
                                    // A best count of 3 or less keeps every path with at least one
                                    // combo.
                                    iCutlineCombo = 1;
                                }
                                for (int i = iArraySize - 1; i >= 0; i--)
                                {
                                    if (iCutlineCombo > PathList[i].TotalCombo.Count)
                                    {
                                        PathList.RemoveAt(i);
                                    }
                                }                                
                            }
                            iArraySize = PathList.Count;
                            // Hard cap: while more than 10922 paths remain, the path at index 3 ×
                            // n modulo the current count is removed, for n = 0, 1, 2, and so on.
                            if (iArraySize > 10922)
                            {
                                int iIndex = 0;                                
                                while (iArraySize > 10922)
                                {
                                    PathList.RemoveAt(iIndex * 3 % iArraySize);
                                    iArraySize = PathList.Count;
                                    iIndex++;
                                }
                            }
                        }                        
                    }
                    // The frontier is discarded before the next start cell; only SearchedPathList
                    // carries results across start cells.
                    PathList.Clear();
                }
            }
            ProgressBar.SetActive(false);
            // No path met any tier, so each color label shows X.
            if (SearchedPathList.Count == 0)
            {
                for (byte i = 0; i < COLORQUANTITY; i++)
                {
                    DropChoice[i].GetComponentInChildren<UILabel>().text = "X";
                }
            }
            else
            {                
                List<PATHLIST> TempPathList = new List<PATHLIST>();
                int iArraySize;
                iArraySize = SearchedPathList.Count;
                for (int i = 0; i < iArraySize; i++)
                {
                    TempPathList.Add(SearchedPathList[i]);
                }
                SearchedPathList.Clear();
                // Rebuilds the list tier by tier, best first. It keeps only paths whose combo
                // count equals the tier target and whose move count equals the tier's final
                // budget, so entries saved under an earlier, looser budget are dropped.
                for (int i = 0; i < byReserveComboQuantity; i++)
                {
                    for (int j = 0; j < iArraySize; j++)
                    {
                        int byPathListComboCount = TempPathList[j].TotalCombo.Count;
                        int byPathListMovementCount = TempPathList[j].Path.Count - 1; // - 1 calibrates the difference
                        if (byPathListComboCount == MaxCombo - i && byPathListMovementCount == byReserveComboMovement[i])
                        {
                            SearchedPathList.Add(TempPathList[j]);
                        }
                    }
                }
                PathListIndex = 0;
                CreatePath();
                GameObject.Find("SearchBtn").GetComponentInChildren<UILabel>().text = "DropMove";
            }
        }
        else
        {
            // Animation mode: the chosen drop appears on the start cell with that cell's color,
            // then tweens to the second cell, and TweenEnd carries it through the rest. Every
            // recorded path has at least two cells, since each was extended by AddDrop.
            PathIndex = 0;
            ChosenDrop.transform.localPosition = Drop[SearchedPathList[PathListIndex].Path[PathIndex].x, SearchedPathList[PathListIndex].Path[PathIndex].y].transform.localPosition;
            ChosenDrop.SetActive(true);
            ChosenDrop.GetComponentInChildren<UISprite>().spriteName = string.Empty + DropColor[SearchedPathList[PathListIndex].Path[PathIndex].x, SearchedPathList[PathListIndex].Path[PathIndex].y];
            PathIndex++;
            TweenPos = TweenPosition.Begin(ChosenDrop, ChosenDropSpeed, Drop[SearchedPathList[PathListIndex].Path[PathIndex].x, SearchedPathList[PathListIndex].Path[PathIndex].y].transform.localPosition);
            TweenPos.eventReceiver = gameObject;
            TweenPos.callWhenFinished = "TweenEnd";
        }        
    }

    /// <summary>
    /// Adds a child of path iPathListIndex that moves to NextDrop, unless NextDrop is the cell the
    /// path just left. The child is recorded in SearchedPathList under the best tier it meets
    /// within that tier's budget.
    /// </summary>
    private void CreateNextDrop(DROP NextDrop, int iPathListIndex, int PreviousIndex, int iReserveComboQuantity, byte byLoopCount, int[] byReserveComboMovement)
    {        
        if (PathList[iPathListIndex].Path[PreviousIndex].x != NextDrop.x || PathList[iPathListIndex].Path[PreviousIndex].y != NextDrop.y)
        {
            PathList.Add(new PATHLIST(PathList[iPathListIndex]));
            PathList[PathList.Count - 1].AddDrop(NextDrop.x, NextDrop.y);
            for (byte j = 0; j < iReserveComboQuantity; j++)
            {
                // Tiers are checked best first, and only the first tier met is updated.
                // byLoopCount counts the loops before this step, so the path now has
                // byLoopCount + 1 moves.
                if (MaxCombo - j <= PathList[PathList.Count - 1].TotalCombo.Count && byReserveComboMovement[j] > byLoopCount)
                {
                    byReserveComboMovement[j] = byLoopCount + 1;
                    // Lower tiers must need strictly fewer moves than higher ones to be worth
                    // listing. Each lower tier k above the new limit minus (k - j) is pulled down
                    // to it. Example: tier 0 set to 12 makes tiers 1 and 2 at most 11 and 10.
                    for (int k = j + 1; k < iReserveComboQuantity; k++)
                    {
                        if (byReserveComboMovement[j] - k + j < byReserveComboMovement[k])
                        {
                            byReserveComboMovement[k] = byReserveComboMovement[j] - k + j;
                        }
                    }
                    // A copy is stored because the child in PathList keeps growing. Ties are kept
                    // as well: a second path reaching the tier at the same move count finds the
                    // budget at byLoopCount + 1, still above byLoopCount, and is stored too.
                    SearchedPathList.Add(new PATHLIST(PathList[PathList.Count - 1]));
                    break;
                }
            }
            
        }
    }
    
    /// <summary>
    /// Shows SearchedPathList[PathListIndex]: combo sizes under each color's checkbox, the status
    /// text, the start and end markers, and the drag path as a line with rounded corners.
    /// </summary>
    private void CreatePath()
    {
        LabelClear();
        int iArraySize;
        iArraySize = SearchedPathList[PathListIndex].TotalCombo.Count;
        for (byte i = 0; i < iArraySize; i++)
        {
            // byType - 1 maps a color to its checkbox. A color with several combos gets one line
            // per combo, for example 3 and 4 on two lines.
            UILabel temp = DropChoice[SearchedPathList[PathListIndex].TotalCombo[i].byType - 1].GetComponentInChildren<UILabel>();
            temp.text = temp.text + SearchedPathList[PathListIndex].TotalCombo[i].byComboQuantity + "\n";
        }
        GameObject.Find("StatusLabel").GetComponent<UILabel>().text = SearchedPathList[PathListIndex].TotalCombo.Count + " Combo - (" + (PathListIndex + 1) + " / " + SearchedPathList.Count + ")";
        int iPathLength = SearchedPathList[PathListIndex].Path.Count;
        PathLine = GetComponent<LineRenderer>();
        PathLine.enabled = true;
        ChangeMarker(true);
        StartPoint.transform.localPosition = Drop[SearchedPathList[PathListIndex].Path[0].x, SearchedPathList[PathListIndex].Path[0].y].transform.localPosition;
        EndPoint.transform.localPosition = Drop[SearchedPathList[PathListIndex].Path[iPathLength - 1].x, SearchedPathList[PathListIndex].Path[iPathLength - 1].y].transform.localPosition;
        Color StartColor = ChooseColor(DropColor[SearchedPathList[PathListIndex].Path[0].x, SearchedPathList[PathListIndex].Path[0].y]);
        Color EndColor = new Color();
        // When the end cell has the same board color as the start cell, the end color is the start
        // color raised by 0.2 in red and green and by 2 in alpha, so the two ends of the line
        // still differ.
        if (DropColor[SearchedPathList[PathListIndex].Path[0].x, SearchedPathList[PathListIndex].Path[0].y]
            == DropColor[SearchedPathList[PathListIndex].Path[iPathLength - 1].x, SearchedPathList[PathListIndex].Path[iPathLength - 1].y])
        { EndColor = StartColor + new Color(0.2f, 0.2f, 0, 2); }
        else
        { EndColor = ChooseColor(DropColor[SearchedPathList[PathListIndex].Path[iPathLength - 1].x, SearchedPathList[PathListIndex].Path[iPathLength - 1].y]); }
        PathLine.SetColors(StartColor, EndColor);
        PathLine.SetWidth(0.1f, 0.01f);

        // Reserves 11 vertices per cell, enough if every inner cell is a corner; the count is
        // trimmed to the vertices actually used at the end.
        PathLine.SetVertexCount(iPathLength * 11);
        PathLine.SetPosition(0, Drop[SearchedPathList[PathListIndex].Path[0].x, SearchedPathList[PathListIndex].Path[0].y].transform.position + new Vector3(0, 0, 0.3f));
        int iIndex = 1;
        for (int i = 1; i < iPathLength - 1; i++)
        {
            // A cell is a corner when its neighbors on the path differ in both row and column; a
            // straight-through cell gets one vertex at its center.
            if (SearchedPathList[PathListIndex].Path[i - 1].x != SearchedPathList[PathListIndex].Path[i + 1].x && SearchedPathList[PathListIndex].Path[i - 1].y != SearchedPathList[PathListIndex].Path[i + 1].y)
            {
                // The arc runs from the midpoint between the previous cell and this one to the
                // midpoint between this cell and the next.
                Vector3 StartPosition = (Drop[SearchedPathList[PathListIndex].Path[i - 1].x, SearchedPathList[PathListIndex].Path[i - 1].y].transform.position + new Vector3(0, 0, 0.3f)
                    + Drop[SearchedPathList[PathListIndex].Path[i].x, SearchedPathList[PathListIndex].Path[i].y].transform.position + new Vector3(0, 0, 0.3f)) / 2;
                Vector3 EndPosition = (Drop[SearchedPathList[PathListIndex].Path[i + 1].x, SearchedPathList[PathListIndex].Path[i + 1].y].transform.position + new Vector3(0, 0, 0.3f)
                    + Drop[SearchedPathList[PathListIndex].Path[i].x, SearchedPathList[PathListIndex].Path[i].y].transform.position + new Vector3(0, 0, 0.3f)) / 2;
                Vector3 MiddlePosition = (StartPosition + EndPosition) / 2;
                // The tiny push away from the cell center keeps Vec1 and Vec2 from being exactly
                // opposite, so Slerp has one defined side to swing through.
                MiddlePosition = MiddlePosition + 0.001f * (MiddlePosition - Drop[SearchedPathList[PathListIndex].Path[i].x, SearchedPathList[PathListIndex].Path[i].y].transform.position);
                Vector3 Vec1 = StartPosition - MiddlePosition;
                Vector3 Vec2 = EndPosition - MiddlePosition;
                // Eleven points at t = 0, 0.1, up to 1.0 along the arc, each with z set to 0.3.
                for (byte j = 0; j < 11; j++)
                {
                    Vector3 Vec3;
                    Vec3 = Vector3.Slerp(Vec1, Vec2, 0.1f * j);
                    Vector3 FPos;
                    FPos = Vec3 + MiddlePosition;
                    FPos.z = 0.3f;
                    PathLine.SetPosition(iIndex, FPos);
                    iIndex++;
                }
            }
            else
            {
                PathLine.SetPosition(iIndex, Drop[SearchedPathList[PathListIndex].Path[i].x, SearchedPathList[PathListIndex].Path[i].y].transform.position + new Vector3(0, 0, 0.3f));
                iIndex++;
            }
        }
        // Subtracting (0, 0, -0.3) adds 0.3 to z, as for the first vertex.
        PathLine.SetPosition(iIndex, Drop[SearchedPathList[PathListIndex].Path[iPathLength - 1].x, SearchedPathList[PathListIndex].Path[iPathLength - 1].y].transform.position - new Vector3(0, 0, -0.3f));
        PathLine.SetVertexCount(iIndex + 1);
    }

    /// <summary>
    /// Shows or hides the markers and the chosen drop. It always forgets the results and clears the
    /// color labels, which sends SearchCombo back to search mode.
    /// </summary>
    private void ResetDisplay(bool bStatus)
    {
        ChangeMarker(bStatus);
        ChosenDrop.SetActive(bStatus);
        SearchedPathList.Clear();
        LabelClear();
    }


    private void ChangeMarker(bool bStatus)
    {
        StartPoint.SetActive(bStatus);
        EndPoint.SetActive(bStatus);
    }

    /// <summary>
    /// Line color for colors 1 to 8, each at 0.7 alpha; any other value gives a color with all
    /// components 0.
    /// </summary>
    private Color ChooseColor(int byColor)
    {
        Color Temp = new Color();
        switch (byColor)
        {
            case 1:
                Temp = new Color(0.9294118f, 0.2f, 0.1882353f, 0.7f);
                break;
            case 2:
                Temp = new Color(0.1137255f, 0.3882353f, 0.7333334f, 0.7f);
                break;
            case 3:
                Temp = new Color(0.2392157f, 0.9137255f, 0.3764706f, 0.7f);
                break;
            case 4:
                Temp = new Color(0.9921569f, 0.9254902f, 0.3294118f, 0.7f);
                break;
            case 5:
                Temp = new Color(0.7490196f, 0.3137255f, 0.6666667f, 0.7f);
                break;
            case 6:
                Temp = new Color(0.6392157f, 0.05490196f, 0.3215686f, 0.7f);
                break;
            case 7:
                Temp = new Color(0.01568628f, 0.07058824f, 0.2039216f, 0.7f);
                break;
            case 8:
                Temp = new Color(0.07058824f, 0.01960784f, 0.05882353f, 0.7f);
                break;
            default:
                break;
        }
        return Temp;
    }

    /// <summary>
    /// Estimates the most combos the board allows. Each color contributes a value based on how many
    /// drops it has, and the values are summed. Empty cells are skipped; other values must be 1 to
    /// 8.
    /// </summary>
    private int MaxComboCalculate(int[,] DropBoard)
    {
        int[] ColorCount = new int[COLORQUANTITY];
        int MaxComboQuantity;
        MaxComboQuantity = 0;
        for (byte i = 0; i < DROPSROW; i++)
        {
            for (byte j = 0; j < DROPSCOLUMN; j++)
            {
                if (DropBoard[i, j] != 0)
                {
                    ColorCount[DropBoard[i, j] - 1]++;
                }
            }
        }
        // Up to 15 drops, a color gives one combo per three drops (15 gives 5, 8 gives 2). From 16
        // up the value falls as the count rises: 16-19 give 5, 20-21 give 4, 22-23 give 3, 24-25
        // give 2 and 26 or more give 1, so a board all of one color scores 1.
        for (byte i = 0; i < COLORQUANTITY; i++)
        {
            if (ColorCount[i] <= 15)
            {
                ColorCount[i] = ColorCount[i] / 3;
            }
            else if (ColorCount[i] < 20)
            {
                ColorCount[i] = 5;
            }
            else if (ColorCount[i] < 22)
            {
                ColorCount[i] = 4;
            }
            else if (ColorCount[i] < 24)
            {
                ColorCount[i] = 3;
            }
            else if (ColorCount[i] < 26)
            {
                ColorCount[i] = 2;
            }
            else
            {
                ColorCount[i] = 1;
            }
            MaxComboQuantity += ColorCount[i];
        }
        return MaxComboQuantity;
    }

    /// <summary>
    /// Without results, moves the check to the previous color, wrapping from the first to the
    /// eighth. With results, shows the previous result, stopping at the first.
    /// </summary>
    private void LeftButton()
    {
        int iSearchedCount = SearchedPathList.Count;
        if (iSearchedCount == 0)
        {
            for (byte i = 0; i < COLORQUANTITY; i++)
            {
                if (DropChoice[i].isChecked)
                {
                    int temp;
                    if (i == 0)
                    {
                        temp = 7;
                    }
                    else
                    {
                        temp = i - 1;
                    }
                    DropChoice[i].isChecked = false;
                    DropChoice[temp].isChecked = true;
                    ChoiceColor = temp + 1;
                    break;
                }
            }
        }
        else if (PathListIndex > 0)
        {
            PathListIndex--;
            LeftRightButtonAction();
        }
    }
    /// <summary>
    /// Mirror of LeftButton: moves to the next color, wrapping from the eighth to the first, or to
    /// the next result, stopping at the last.
    /// </summary>
    private void RightButton()
    {
        int iSearchedCount = SearchedPathList.Count;
        if (iSearchedCount == 0)
        {
            for (byte i = 0; i < COLORQUANTITY; i++)
            {
                if (DropChoice[i].isChecked)
                {
                    int temp;
                    if (i == 7)
                    {
                        temp = 0;
                    }
                    else
                    {
                        temp = i + 1;
                    }
                    DropChoice[i].isChecked = false;
                    DropChoice[temp].isChecked = true;
                    ChoiceColor = temp + 1;
                    break;
                }
            }
        }
        else if (PathListIndex < iSearchedCount - 1)
        {
            PathListIndex++;
            LeftRightButtonAction();
        }
    }
    /// <summary>
    /// Redraws for the new PathListIndex and hides the chosen drop; the next SearchCombo call
    /// animates the new result from its first cell.
    /// </summary>
    private void LeftRightButtonAction()
    {
        CreatePath();
        ChosenDrop.SetActive(false);
        PathIndex = 0;
    }
    private void LabelClear()
    {
        for (byte i = 0; i < COLORQUANTITY; i++)
        {
            DropChoice[i].GetComponentInChildren<UILabel>().text = string.Empty;
        }
    }

    /// <summary>
    /// Reads the move limit from the InputBox label and clamps it to 5 to 50. Convert.ToByte throws
    /// on text that isn't a whole number from 0 to 255, which leaves the limit unchanged.
    /// </summary>
    private void OnSubmit()
    {
        string Temp;
        Temp = GameObject.Find("InputBox").GetComponentInChildren<UILabel>().text;
        byte byInputMovement;
        byInputMovement = Convert.ToByte(Temp);
        if (byInputMovement < 5)
        {
            MaxMovementQuantity = 5;
        }
        else if (byInputMovement > 50)
        {
            MaxMovementQuantity = 50;
        }
        else
        {
            MaxMovementQuantity = byInputMovement;
        }
        // The raw input is saved, not the clamped value. Awake maps saved values outside 5 to 50
        // to 35, so entering 60 gives a limit of 50 now and 35 after a restart.
        PlayerPrefs.SetInt("MaxMovement", byInputMovement);
    }
}
