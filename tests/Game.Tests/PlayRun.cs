// Test helper: runs the program's start (play) in its own process, as a player does, and reads its transcript.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class PlayRun
	{
		public readonly string[] Lines;
		public readonly string PrefsFile;

		PlayRun(string[] lines, string prefsFile)
		{
			Lines = lines;
			PrefsFile = prefsFile;
		}

		/// <summary>Runs `play SCENE ARGS...` with a prefs file of its own (or the one given) and returns its transcript.</summary>
		public static PlayRun Start(string scene, int frames, string prefsFile = null, params string[] args)
		{
			return Begin(scene, frames, prefsFile, args).Wait();
		}

		/// <summary>Starts `play SCENE ARGS...` beside the test (a second peer, say); Wait reads its transcript.</summary>
		public static Running Begin(string scene, int frames, string prefsFile = null, params string[] args)
		{
			prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			string dll = Path.Combine(AppContext.BaseDirectory, "play.dll");
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			foreach (string a in new[] { "exec", dll, scene, "--frames", frames.ToString(), "--prefs", prefsFile }.Concat(args))
				psi.ArgumentList.Add(a);
			return new Running(Process.Start(psi), prefsFile);
		}

		public sealed class Running
		{
			readonly Process process;
			readonly string prefsFile;
			readonly System.Threading.Tasks.Task<string> output, err;

			internal Running(Process process, string prefsFile)
			{
				this.process = process;
				this.prefsFile = prefsFile;
				output = process.StandardOutput.ReadToEndAsync();
				err = process.StandardError.ReadToEndAsync();
			}

			public bool Ended { get { return process.HasExited; } }

			public void Stop() { process.Kill(); }

			public PlayRun Wait()
			{
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, "play exited with " + process.ExitCode + ": " + err.Result);
				return new PlayRun(output.Result.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray(), prefsFile);
			}
		}

		/// <summary>`--at FRAME:EVENT` arguments.</summary>
		public static string[] At(params string[] events) { return events.SelectMany(e => new[] { "--at", e }).ToArray(); }

		public IEnumerable<string> Errors { get { return Lines.Where(l => l.Contains(" error: ")); } }

		/// <summary>The frame of the first line holding the text, or -1.</summary>
		public int FrameOf(string text, int from = 0)
		{
			string line = Lines.FirstOrDefault(l => l.Contains(text) && Frame(l) >= from);
			return line == null ? -1 : Frame(line);
		}

		public static int Frame(string line)
		{
			int n;
			return int.TryParse(line.Split(' ')[0], out n) ? n : -1;
		}

		public bool Has(string text) { return Lines.Any(l => l.Contains(text)); }

		public override string ToString() { return string.Join("\n", Lines.Take(400)); }
	}
}
