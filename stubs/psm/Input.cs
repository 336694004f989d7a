// Stand-in for the handheld's touch screen and game pad: SystemEvents.CheckEvents sets their state
// from the input lines on standard input (see README), and GetData reads it back.
using System.Collections.Generic;
#if PSS
namespace Sce.Pss.Core.Input;
#else
namespace Sce.PlayStation.Core.Input;
#endif

/// <summary>
/// A finger on the screen, in screen pixels from the top left corner.
/// </summary>
public struct TouchData
{
	public float X;
	public float Y;
}

public static class Touch
{
	internal static TouchData? Finger;

	public static List<TouchData> GetData (int deviceIndex)
	{
		var touches = new List<TouchData> ();
		if (Finger != null)
			touches.Add (Finger.Value);
		return touches;
	}
}

[System.Flags]
public enum GamePadButtons
{
	Triangle = 1, Square = 2, Circle = 4, Cross = 8, L = 16, R = 32,
	Left = 64, Right = 128, Up = 256, Down = 512, Start = 1024, Select = 2048
}

public struct GamePadData
{
	public GamePadButtons Buttons;
	public float AnalogLeftX;
	public float AnalogLeftY;
	public float AnalogRightX;
	public float AnalogRightY;
}

public static class GamePad
{
	internal static GamePadData Data;

	public static GamePadData GetData (int deviceIndex)
	{
		return Data;
	}
}
