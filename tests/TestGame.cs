using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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
			if (type.IsGenericTypeDefinition) continue;
			// An initialiser to the default value (`static int taps = 0;`) leaves no code in the type initialiser.
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
			if (type.TypeInitializer != null) RunAgain(type.TypeInitializer);
		}
		data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		// Without a levels server, a closed port on this machine: requests fail at once.
		GameScene.Create(data, server ?? "http://127.0.0.1:1/php/");
		return data;
	}
	
	/// <summary>
	/// Runs a type initializer's code again: on .NET, Invoke on one that already ran does nothing.
	/// </summary>
	static void RunAgain(ConstructorInfo initializer)
	{
		DynamicMethod method = new DynamicMethod("RunAgain", null, Type.EmptyTypes, typeof(TestGame).Module, true);
		ILGenerator il = method.GetILGenerator();
		il.Emit(OpCodes.Ldc_I8, (long)initializer.MethodHandle.GetFunctionPointer());
		il.Emit(OpCodes.Conv_I);
		il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, typeof(void), Type.EmptyTypes, null);
		il.Emit(OpCodes.Ret);
		((Action)method.CreateDelegate(typeof(Action)))();
	}
	
	/// <summary>
	/// Posts a form to the levels server stand-in as the game does; fields are name, value pairs.
	/// </summary>
	public static string Post(LevelServer.Server server, string page, params string[] fields)
	{
		NameValueCollection form = new NameValueCollection();
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		return server.Answer(page, form);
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
