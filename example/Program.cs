using System;

/// <summary>
/// The program's start: builds GM's scene, shows it, then plays one typed command a line until the
/// input ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        SceneHost Host = new SceneHost();
        Console.Write(Host.Show());
        string Line;
        while ((Line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + Line);
            Console.Write(Host.Run(Line));
        }
    }
}
