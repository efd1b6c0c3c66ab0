// The start: does the engine's part. Builds the scene, then runs frames at 60 a second on the commands
// typed (or piped) on standard input, one a line, until the input ends or the game quits.
using System;
using UnityEngine;

Commands.Begin();
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
	string answer = Commands.Run(line);
	if (answer != null) Console.WriteLine(answer);
}
