using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as Unity games do, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game for a test the way the host does, in a fresh data folder, after putting the
/// game's static state back to how a new process finds it.
/// </summary>
public static class TestGame
{
	public static string Start(string server = null, string data = null)
	{
		foreach (Type type in typeof(GlobalData).Assembly.GetTypes())
		{
			if (type.TypeInitializer != null && !type.IsGenericTypeDefinition) type.TypeInitializer.Invoke(null, null);
		}
		data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		// Without a levels server, a closed port on this machine: requests fail at once.
		GameScene.Create(data, server ?? "http://127.0.0.1:1/php/");
		return data;
	}
	
	/// <summary>
	/// Runs host commands, one a line, and returns what the last one printed.
	/// </summary>
	public static string Run(params string[] commands)
	{
		string output = string.Empty;
		foreach (string command in commands) output = GameScene.Run(command);
		return output;
	}
}
