// Stand-in for the game executables that the launcher's Play starts: Bubsy.exe (DirectX 11) and
// Bubsy_DX9.exe (DirectX 9). It prints its own name, its working directory and the mode that
// config.ini in the user's Documents/Bubsy folder gives it, then stays up a few seconds.
using System;
using System.IO;
using System.Threading;

internal static class Game
{
    private static void Main()
    {
        Console.WriteLine(Path.GetFileName(Environment.GetCommandLineArgs()[0]));
        Console.WriteLine(Environment.CurrentDirectory);
        string configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Bubsy", "config.ini");
        foreach (string line in File.Exists(configFile) ? File.ReadAllLines(configFile) : new string[0])
        {
            if (line.StartsWith("width=") || line.StartsWith("height=") || line.StartsWith("selected_dx="))
            {
                Console.WriteLine(line);
            }
        }
        Thread.Sleep(5000);
    }
}
