/*
 * The start of the game: sets up the scene, then reads one command a line from standard input
 * until the input ends or the game quits. Options: --data DIR (Application.persistentDataPath) and
 * --server URL (the levels server's address, by default the stand-in's on this machine, port 8080).
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
		// The levels server stand-in on this machine, unless --server says otherwise.
		string server = "http://127.0.0.1:8080/php/";
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--server") server = args[++i];
		}
		
		GameScene.Create(data, server);
		
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				Console.Write(GameScene.Run(line));
			}
			catch (FormatException)
			{
				Console.WriteLine("bad command: " + line);
			}
		}
	}
}
