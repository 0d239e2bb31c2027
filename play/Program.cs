using System;
using System.Globalization;

// Plays the engine's part: builds the scene, then reads one command a line until the input ends
// and prints what the screen shows after each.
var scene = Scene.Build();
Console.WriteLine(scene.Describe());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    float value = words.Length > 1 ? float.Parse(words[1], CultureInfo.InvariantCulture) : 0;
    switch (words[0])
    {
        case "tap": scene.Tap(); break;
        case "tutorial": scene.Tutorial(); break;
        case "pause": scene.Pause(); break;
        case "quit": scene.Quit(); break;
        case "touch": scene.Touch(value); break;
        case "move": scene.Move(value); break;
        case "release": scene.Release(); break;
        case "wait": scene.Wait(value); break;
        default:
            Console.WriteLine("unknown command " + words[0] + ": tap, tutorial, pause, quit, touch X, move X, release, wait S");
            continue;
    }
    Console.WriteLine(scene.Describe());
}
