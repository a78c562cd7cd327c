/*
 * Stand-in for the Playtomic analytics service behind Playtomic.Log: the service can't be had, so
 * each metric is recorded here and reported on the console instead of being sent.
 */
using System;
using System.Collections.Generic;

namespace Playtomic
{
	public static class Log
	{
		/// <summary>
		/// Every metric logged since start, one line each, in the order they came.
		/// </summary>
		public static readonly List<string> Metrics = new List<string>();
		
		private static int sent;
		
		public static void Play()
		{
			Record("Play");
		}
		
		public static void CustomMetric(string name)
		{
			Record("CustomMetric " + name);
		}
		
		public static void LevelCounterMetric(string name, int level, bool unique)
		{
			Record("LevelCounterMetric " + name + " level " + level + (unique ? " unique" : string.Empty));
		}
		
		public static void LevelRangedMetric(string name, int level, int value)
		{
			Record("LevelRangedMetric " + name + " level " + level + " value " + value);
		}
		
		/// <summary>
		/// Reports how many metrics were queued since the last send.
		/// </summary>
		public static void ForceSend()
		{
			Console.WriteLine("[Playtomic] sent " + (Metrics.Count - sent) + " metrics");
			sent = Metrics.Count;
		}
		
		private static void Record(string metric)
		{
			Metrics.Add(metric);
			Console.WriteLine("[Playtomic] " + metric);
		}
	}
}
