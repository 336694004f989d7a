// Stand-in for the handheld SDK's fonts: the UI stand-in draws nothing, so a font only names itself.
#if PSS
namespace Sce.Pss.Core.Imaging;
#else
namespace Sce.PlayStation.Core.Imaging;
#endif

public enum FontAlias { System }

public enum FontStyle { Regular }

public class Font
{
	public Font (FontAlias alias, int size, FontStyle style)
	{
	}
}
