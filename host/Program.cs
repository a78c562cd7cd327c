/*
 * The start of the game: sets up the scene, then reads one command a line from standard input
 * until the input ends or the game quits. Options: --data DIR (Application.persistentDataPath) and
 * --server URL (the levels server's address).
 */
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
		string server = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--server") server = args[++i];
		}
		
		GameScene.Create(data, server);
		
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Console.Write(GameScene.Run(line));
		}
	}
}
