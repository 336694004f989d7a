// Stand-in for the handheld SDK's core math types: only what the PSVPAD parts call.
// Built with PSS (001_PSVPAD) it takes the older Sce.Pss names, otherwise the Sce.PlayStation ones.
#if PSS
namespace Sce.Pss.Core;
#else
namespace Sce.PlayStation.Core;
#endif

public struct Vector2
{
	public float X;
	public float Y;

	public Vector2 (float x, float y)
	{
		X = x;
		Y = y;
	}
}
