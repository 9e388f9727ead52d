using System;

/// <summary>
/// Starts the game and reads commands from standard input, one a line (see README.md).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        using (Host host = new Host(args))
        {
            string line;
            while (!host.quit && (line = Console.ReadLine()) != null) host.Execute(line);
            host.Quit();
        }
    }
}
