using Xunit;

/// <summary>
/// The rules that the search rests on, seen in the results it lists for small painted boards.
/// Each board is colour 1 but for the cells painted.
/// </summary>
public class SearchRuleTests
{
    public SearchRuleTests()
    {
        Play.NewSettings();
    }

    [Fact]
    public void StraightRunsOfThreeAndOfFourAreOneGroupEach()
    {
        string Screen = Play.Commands(new SceneHost(), "color 3", "paint 4 0", "paint 4 1", "paint 4 2", "limit 5", "search");
        Assert.Contains("Status: 2 Combo - (1 / ", Screen);
        Assert.Equal("3", Play.Label(Screen, 3));

        Screen = Play.Commands(new SceneHost(), "color 3", "paint 4 2", "paint 4 3", "paint 4 4", "paint 4 5", "limit 5", "search");
        Assert.Contains("Status: 2 Combo - (1 / ", Screen);
        Assert.Equal("4", Play.Label(Screen, 3));
        Assert.Equal("26", Play.Label(Screen, 1));
    }

    [Fact]
    public void LAndTShapesAndStackedRowsAreOneGroupEach()
    {
        // The first result is a drag that swaps two colour 1 orbs, so the board stands as painted.
        string Screen = Play.Commands(new SceneHost(), "color 3", "paint 2 0", "paint 3 0", "paint 4 0", "paint 4 1", "paint 4 2", "limit 5", "search");
        Assert.Contains("Status: 2 Combo - (1 / ", Screen);
        Assert.Equal("5", Play.Label(Screen, 3));

        // Drags that break the T up come first; the last result, a drag of two colour 1 orbs,
        // leaves it standing.
        SceneHost Host = new SceneHost();
        Screen = Play.Commands(Host, "color 3", "paint 0 0", "paint 0 1", "paint 0 2", "paint 1 1", "paint 2 1", "limit 5", "search");
        string Next = Host.Run("right");
        while (Next != Screen)
        {
            Screen = Next;
            Next = Host.Run("right");
        }
        Assert.Contains("Status: 2 Combo", Screen);
        Assert.Equal("5", Play.Label(Screen, 3));

        // Two stacked runs are one group, so the board as painted gives two groups: only the two
        // drags that split the block reach three.
        Screen = Play.Commands(new SceneHost(), "color 3", "paint 3 0", "paint 3 1", "paint 3 2", "paint 4 0", "paint 4 1", "paint 4 2", "limit 5", "search");
        Assert.Contains("Status: 3 Combo - (1 / 2)", Screen);
    }

    [Fact]
    public void GroupsThatFormAfterTheOrbsFallAreCounted()
    {
        // No drag of one move lines up the colour 4 orbs, but once the colour 1 group is cleared
        // they fall into one row.
        string Screen = Play.Commands(new SceneHost(), "color 4", "paint 0 0", "paint 0 1", "paint 2 2", "limit 5", "search");
        Assert.Contains("Status: 2 Combo - (1 / ", Screen);
        Assert.Contains("Path: start (0,0), end (1,0), 2 line points", Screen);
        Assert.Equal("3", Play.Label(Screen, 4));
    }

    [Fact]
    public void ResultsOfTheBestTierComeFirstAndLowerTiersNeedFewerMoves()
    {
        // The best tier found, eight groups, takes five moves, so the tier of seven groups is held
        // below five: its results take three.
        SceneHost Host = new SceneHost();
        Play.Commands(Host, Play.Checkerboard());
        Assert.Contains("Status: 8 Combo - (1 / 16)", Play.Commands(Host, "limit 7", "search"));
        Assert.Equal(6, Route(Host.Run("search")).Length);
        string[] ToTheNinth = { "right", "right", "right", "right", "right", "right", "right", "right" };
        Assert.Contains("Status: 7 Combo - (9 / 16)", Play.Commands(Host, ToTheNinth));
        Assert.Equal(4, Route(Host.Run("search")).Length);
    }

    /// <summary>
    /// The cells of the orb route on the screen.
    /// </summary>
    private static string[] Route(string screen)
    {
        int Start = screen.IndexOf("Orb route: ") + "Orb route: ".Length;
        return screen.Substring(Start, screen.IndexOf(", then", Start) - Start).Split(' ');
    }
}
