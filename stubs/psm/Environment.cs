// Stand-in for the handheld SDK's system events: a background reader takes lines from standard
// input, and each CheckEvents applies at most one of them to the stand-in devices (see README).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
#if PSS
using Sce.Pss.Core.Input;
namespace Sce.Pss.Core.Environment;
#else
using Sce.PlayStation.Core.Input;
namespace Sce.PlayStation.Core.Environment;
#endif

public static class SystemEvents
{
	static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string> ();

	/// <summary>
	/// Set while the on-screen keyboard is open: the next line is its text.
	/// </summary>
	internal static Action<string> Keyboard;

	static SystemEvents ()
	{
		TextReader input = Console.In;
		new Thread (() => {
			string line;
			while ((line = input.ReadLine ()) != null)
				lines.Enqueue (line);
		}) { IsBackground = true }.Start ();
	}

	public static void CheckEvents ()
	{
		if (!lines.TryDequeue (out string line))
			return;
		if (Keyboard != null) {
			Keyboard (line);
			Keyboard = null;
			return;
		}
		string[] word = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (word.Length > 0 ? word[0] : "") {
		case "touch":
			Touch.Finger = new TouchData { X = Number (word[1]), Y = Number (word[2]) };
			break;
		case "up":
			Touch.Finger = null;
			break;
		case "pad":
			GamePad.Data.Buttons = 0;
			for (int i = 1; i < word.Length; i++)
				GamePad.Data.Buttons |= Enum.Parse<GamePadButtons> (word[i]);
			break;
		case "stick":
			GamePad.Data.AnalogLeftX = Number (word[1]);
			GamePad.Data.AnalogLeftY = Number (word[2]);
			GamePad.Data.AnalogRightX = Number (word[3]);
			GamePad.Data.AnalogRightY = Number (word[4]);
			break;
		}
	}

	static float Number (string text)
	{
		return float.Parse (text, CultureInfo.InvariantCulture);
	}
}
