// The start: builds the scene from the map file named on the command line, then runs one command
// a line from standard input and prints what the screen shows after each.
using System;
using System.IO;

if (args.Length != 1)
{
	Console.Error.WriteLine("usage: dotnet run --project example -- MAPFILE");
	return 2;
}
var scene = new GameScene(File.ReadAllText(args[0]));
Console.WriteLine(scene.Run("wait 1"));
string line;
while (!scene.over && (line = Console.ReadLine()) != null)
{
	try
	{
		string shown = scene.Run(line);
		if (shown != null)
		{
			Console.WriteLine(shown);
		}
	}
	catch (FormatException)
	{
		Console.WriteLine("not a number in: " + line);
	}
}
return 0;
