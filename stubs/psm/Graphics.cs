// Stand-in for the handheld SDK's graphics context: a 960x544 screen whose drawing calls draw
// nothing; SwapBuffers waits about one 60 Hz frame so the frame loop does not spin.
#if PSS
namespace Sce.Pss.Core.Graphics;
#else
namespace Sce.PlayStation.Core.Graphics;
#endif

public class GraphicsContext
{
	public (int Width, int Height) Screen => (960, 544);

	public void SetViewport (int x, int y, int width, int height)
	{
	}

	public void SetClearColor (float r, float g, float b, float a)
	{
	}

	public void Clear ()
	{
	}

	public void SwapBuffers ()
	{
		System.Threading.Thread.Sleep (1000 / 60);
	}
}
