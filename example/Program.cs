using System;

/// <summary>
/// The start: builds level_1, then runs the typed commands of standard input (see ExampleHost)
/// and prints the new log lines and what the screen shows after each.
/// </summary>
public static class Program
{
	public static void Main()
	{
		ExampleHost host = new ExampleHost("level_1");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.Write("> " + line + "\n" + host.Execute(line));
		}
	}
}
