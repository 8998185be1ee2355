// The start: does the Unity player's part on the stand-in. Each typed line is a click; after it
// the screen is printed, then again each time the clock moves on (the computer's turns run then).
using System;
using UnityEngine;
using JalbeRel.TLMN.Example;

Scene scene = Scene.Build();
StandInPlayer.StartScene();
StandInPlayer.PrintScreen(Console.Out);
string line;
while ((line = Console.ReadLine()) != null) {
	Console.WriteLine("> " + line);
	string said = scene.Click(line);
	if (said != null) {
		Console.WriteLine(said);
		continue;
	}
	StandInPlayer.PrintScreen(Console.Out);
	StandInPlayer.RunClock(() => {
		Console.WriteLine("-- " + StandInPlayer.time + " s");
		StandInPlayer.PrintScreen(Console.Out);
	});
}
