// Stand-in for the FFImageLoading.Svg.Forms package: SvgCachedImage is a CachedImage for SVG sources; nothing is drawn.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
	public class SvgCachedImage : CachedImage
	{
	}
}
