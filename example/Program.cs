// Starts the game in the host and reads typed commands from standard input until the input
// ends or the game quits. `help` lists the commands.
using System;

public static class Program
{
	public static void Main()
	{
		Host host = new Host();
		string command;
		while (!host.quit && (command = Console.ReadLine()) != null) {
			if (Console.IsInputRedirected) Console.WriteLine("> " + command);
			try {
				Console.Write(host.Run(command));
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
		}
	}
}
