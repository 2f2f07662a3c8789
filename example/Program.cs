// Starts the game in the host and reads commands from standard input, one a line; prints a
// status line after each.
using System;

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		Console.WriteLine("Commands: Up, Right, Down, Left, A, B, Start, Select or f, each with an optional frame count; wait N; map.");
		string line;
		while((line = Console.ReadLine()) != null)
		{
			if(!host.command(line.Trim()))
			{
				Console.WriteLine("Unknown command: " + line);
			}
			Console.WriteLine(host.status());
		}
	}
}
