using System;
using UnityEngine;

// The start: the game begins in the room and takes one typed line a frame until the input ends or the
// game quits.
Game.Start();
string line;
while (!Engine.Quit && (line = Console.ReadLine()) != null)
{
    Game.Run(line);
}
