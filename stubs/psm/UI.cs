// Stand-in for the handheld SDK's UI toolkit: scenes and widgets keep their layout and text, and
// UISystem.Render writes what the screen shows as one line to standard output whenever it changes.
// A finger put down and lifted on a button presses it; on a text field it opens the on-screen
// keyboard, whose text is the next input line. Colours, fonts and effects draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
#if PSS
using Sce.Pss.Core.Environment;
using Sce.Pss.Core.Graphics;
using Sce.Pss.Core.Imaging;
using Sce.Pss.Core.Input;
namespace Sce.Pss.HighLevel.UI;
#else
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
namespace Sce.PlayStation.HighLevel.UI;
#endif

#if PSS
public enum LayoutOrientation { Landscape, Portrait }

[Flags]
public enum Anchors { Top = 1, Height = 2, Left = 4, Width = 8 }
#else
public enum LayoutOrientation { Horizontal, Vertical }

[Flags]
public enum Anchors { Left = 1, Right = 2, Top = 4, Bottom = 8 }
#endif

public enum LineBreak { Character }

public enum HorizontalAlignment { Center }

public struct UIColor
{
	public UIColor (float r, float g, float b, float a)
	{
	}
}

public class TextShadowSettings
{
	public UIColor Color { get; set; }
	public float HorizontalOffset { get; set; }
	public float VerticalOffset { get; set; }
}

/// <summary>
/// An image file; "/Application/" is the started program's folder. A missing file throws.
/// </summary>
public class ImageAsset
{
	internal readonly string Path;

	public ImageAsset (string filename)
	{
		Path = System.IO.Path.Combine (AppContext.BaseDirectory, filename.Replace ("/Application/", ""));
		File.ReadAllBytes (Path);
	}
}

public class TouchEventArgs : EventArgs
{
}

public class Widget
{
	internal float X, Y, Width, Height;

	public string Name { get; set; }
	public bool Visible { get; set; } = true;
	public Anchors Anchors { get; set; }

	public void SetPosition (float x, float y)
	{
		X = x;
		Y = y;
	}

	public void SetSize (float width, float height)
	{
		Width = width;
		Height = height;
	}

	/// <summary>
	/// What the screen line shows of this widget besides its name.
	/// </summary>
	internal virtual string Content => null;

	internal bool Under (TouchData touch)
	{
		return Visible && touch.X >= X && touch.X < X + Width && touch.Y >= Y && touch.Y < Y + Height;
	}
}

public class ContainerWidget : Widget
{
	internal readonly List<Widget> Children = new List<Widget> ();

	public void AddChildLast (Widget child)
	{
		Children.Add (child);
	}
}

public class ImageBox : Widget
{
	public ImageAsset Image { get; set; }

	internal override string Content => Image == null ? null : Path.GetFileName (Image.Path);
}

public class BusyIndicator : Widget
{
}

public class Label : Widget
{
	public string Text { get; set; }
	public UIColor TextColor { get; set; }
	public Font Font { get; set; }
	public LineBreak LineBreak { get; set; }
	public HorizontalAlignment HorizontalAlignment { get; set; }
	public TextShadowSettings TextShadow { get; set; }

	internal override string Content => Text;
}

/// <summary>
/// A text field: a label that the on-screen keyboard can write.
/// </summary>
public class EditableText : Label
{
}

public class Button : Widget
{
	public string Text { get; set; }
	public UIColor TextColor { get; set; }
	public Font TextFont { get; set; }
	public UIColor BackgroundFilterColor { get; set; }

	public event EventHandler<TouchEventArgs> ButtonAction;

	internal void Press ()
	{
		ButtonAction?.Invoke (this, new TouchEventArgs ());
	}

	internal override string Content => Text;
}

public class Scene
{
	public ContainerWidget RootWidget { get; } = new ContainerWidget ();
	public float DesignWidth { get; set; }
	public float DesignHeight { get; set; }

	public event EventHandler Showing;
	public event EventHandler Shown;

	internal void Show ()
	{
		Showing?.Invoke (this, EventArgs.Empty);
		Shown?.Invoke (this, EventArgs.Empty);
	}
}

/// <summary>
/// Brings its widget in; the stand-in draws no motion and leaves the widget in the effect's end
/// state, visible.
/// </summary>
public class BunjeeJumpEffect
{
	public Widget Widget { get; set; }

	public void Start ()
	{
		Widget.Visible = true;
	}
}

public static class UISystem
{
	static Scene scene;
	static string screen;
	static Widget pressed, under;
	static bool fingerDown;

	public static void Initialize (GraphicsContext graphics)
	{
		screen = null;
	}

	public static void SetScene (Scene newScene)
	{
		scene = newScene;
		newScene.Show ();
	}

	public static void Update (List<TouchData> touches)
	{
		if (touches.Count > 0) {
			under = scene.RootWidget.Children.LastOrDefault (w => w.Under (touches[0]));
			if (!fingerDown)
				pressed = under;
			fingerDown = true;
			return;
		}
		bool tapped = fingerDown && pressed == under;
		fingerDown = false;
		if (!tapped)
			return;
		if (pressed is Button button)
			button.Press ();
		else if (pressed is EditableText field)
			SystemEvents.Keyboard = text => field.Text = text;
	}

	public static void Render ()
	{
		string line = "screen:" + string.Concat (scene.RootWidget.Children.Where (w => w.Visible)
			.Select (w => " " + w.Name + (w.Content == null ? "" : "[" + w.Content + "]")));
		if (line != screen)
			Console.WriteLine (screen = line);
	}
}
