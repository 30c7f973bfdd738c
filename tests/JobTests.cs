/*
 * Each test builds the example's scene through SceneHost, types commands as a player would, and
 * checks the printed screen or GM's fields. The constructor points saved settings at a fresh file,
 * so a move limit saved in one test never leaks into another. Within a test, a new SceneHost
 * starts a new scene but reads the same settings file, which is how restarts are checked.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the program, from its start, with the commands a player types.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Colour 2 on (0,0), (0,1) and (1,5): the one best drag takes the orb at (1,5) three cells
    /// left, so that the colour 2 orbs fall into one row once the colour 1 group is cleared.
    /// </summary>
    private static readonly string[] ThreeMoveBoard = { "color 2", "paint 0 0", "paint 0 1", "paint 1 5", "limit 5" };

    /// <summary>
    /// xUnit makes a new instance for every test, so this runs once before each one.
    /// </summary>
    public JobTests()
    {
        Play.NewSettings();
    }

    [Fact]
    public void StartShowsTheBoardAndTheSavedMoveLimit()
    {
        string Screen = new SceneHost().Show();
        Assert.Contains("Board:\n  111111\n  111111\n  111111\n  111111\n  111111\n", Screen);
        Assert.Contains("Move limit: 35\n", Screen);
        // Find returns the GM of the latest host, because building a host clears the scene before
        // it.
        GM Board = GameObject.Find("GM").GetComponent<GM>();
        Assert.Equal("BoardBG1(Clone)", Board.BoardBG[0, 0].name);
        Assert.Equal("BoardBG2(Clone)", Board.BoardBG[0, 1].name);
        Assert.Equal("BoardBG2(Clone)", Board.BoardBG[1, 0].name);

        // The next host reads the limit that this host saved, so the check stands for a restart of
        // the program.
        Play.Commands(new SceneHost(), "limit 20");
        Assert.Contains("Move limit: 20\n", new SceneHost().Show());
        // A typed 51 is expected back as 35 at the next start.
        Play.Commands(new SceneHost(), "limit 51");
        Assert.Contains("Move limit: 35\n", new SceneHost().Show());
    }

    [Fact]
    public void ColourBoxAndArrowsChooseThePaintColour()
    {
        SceneHost Host = new SceneHost();
        Assert.Contains("  511111\n", Play.Commands(Host, "color 5", "paint 0 0"));
        // Left from box 1 goes around to box 8, so the orb at (0,1) gets colour 8; two rights from
        // 8 then give colour 2.
        string Screen = Play.Commands(Host, "color 1", "left", "paint 0 1");
        Assert.Contains("  581111\n", Screen);
        Assert.Contains(" 8*[", Screen);
        Assert.Contains("  582111\n", Play.Commands(Host, "right", "right", "paint 0 2"));
    }

    [Fact]
    public void ClickOnAnOrbPaintsThatOrb()
    {
        string Screen = Play.Commands(new SceneHost(), "color 4", "paint 2 3");
        Assert.Contains("Board:\n  111111\n  111111\n  111411\n  111111\n  111111\n", Screen);
        Assert.Equal(4, GameObject.Find("GM").GetComponent<GM>().DropColor[2, 3]);
    }

    [Fact]
    public void FillPaintsEveryOrbAndClearsTheResult()
    {
        SceneHost Host = new SceneHost();
        Play.Commands(Host, ThreeMoveBoard);
        Assert.Contains("Search button: DropMove", Host.Run("search"));
        string Screen = Play.Commands(Host, "color 6", "fill");
        Assert.Contains("Board:\n  666666\n  666666\n  666666\n  666666\n  666666\n", Screen);
        Assert.Contains("Boxes: 1[] 2[] 3[] 4[] 5[] 6*[] 7[] 8[]\n", Screen);
        Assert.Contains("Status: Input Drops\nSearch button: SearchStart\n", Screen);
        Assert.DoesNotContain("Path:", Screen);
    }

    [Fact]
    public void MoveLimitIsClampedForTheSearchAndSavedAsTyped()
    {
        SceneHost Host = new SceneHost();
        // The best drag on this board takes four moves: it is found because 3 is raised to 5.
        string Screen = Play.Commands(Host, "color 2", "paint 0 0", "paint 0 5", "paint 4 2", "limit 3", "search");
        Assert.Contains("Status: 2 Combo - (1 / 1)", Screen);
        Assert.Equal(3, PlayerPrefs.GetInt("MaxMovement"));

        // int.Parse fails on "abc"; Run prints the exception's type and message first, then the
        // screen, and the scene stays usable.
        Screen = Host.Run("limit abc");
        Assert.StartsWith("FormatException: ", Screen);
        Assert.Contains("Move limit: 7\n", Host.Run("limit 7"));
    }

    [Fact]
    public void SearchShowsTheFirstResultOrXUnderEveryBox()
    {
        SceneHost Host = new SceneHost();
        Play.Commands(Host, ThreeMoveBoard);
        string Screen = Host.Run("search");
        Assert.Equal("27", Play.Label(Screen, 1));
        Assert.Equal("3", Play.Label(Screen, 2));
        Assert.Contains("Status: 2 Combo - (1 / 1)\nSearch button: DropMove\n", Screen);
        Assert.Contains("Path: start (1,5), end (1,2), 4 line points\n", Screen);

        Screen = Play.Commands(new SceneHost(), "color 2", "paint 0 0", "paint 4 5", "paint 4 2", "limit 5", "search");
        Assert.Contains("Boxes: 1[X] 2*[X] 3[X] 4[X] 5[X] 6[X] 7[X] 8[X]\n", Screen);
        Assert.Contains("Search button: SearchStart\n", Screen);
    }

    [Fact]
    public void ArrowsBrowseTheResultsAndStopAtTheEnds()
    {
        SceneHost Host = new SceneHost();
        // 15 paint commands follow the colour command, one for each cell whose row plus column is
        // odd.
        Play.Commands(Host, Play.Checkerboard());
        // Left at the first result stays at 1, as the expected "(1 / 8)" shows.
        Assert.Contains("(1 / 8)", Play.Commands(Host, "limit 6", "search", "left"));
        Assert.Contains("(2 / 8)", Host.Run("right"));
        // Seven rights from result 2 would pass result 8, so the last one has to stay at the end.
        string[] ToTheEnd = { "right", "right", "right", "right", "right", "right", "right" };
        Assert.Contains("(8 / 8)", Play.Commands(Host, ToTheEnd));
        Assert.Contains("(7 / 8)", Host.Run("left"));
    }

    [Fact]
    public void SearchButtonAgainMovesTheOrbAlongThePath()
    {
        SceneHost Host = new SceneHost();
        Play.Commands(Host, ThreeMoveBoard);
        Host.Run("search");
        // The first search finds the drag, and the second moves the orb; the host notes its cell
        // after each frame until it is hidden.
        Assert.Contains("Orb route: (1,5) (1,4) (1,3) (1,2), then hidden\n", Host.Run("search"));
    }
}
