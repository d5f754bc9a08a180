// Stand-in for the FFImageLoading.Transformations package: each transformation holds its settings; nothing is drawn.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
	public class BlurredTransformation : ITransformation
	{
		public BlurredTransformation(double radius)
		{
			Radius = radius;
		}

		public double Radius { get; set; }
	}

	public class CropTransformation : ITransformation
	{
		public CropTransformation(double zoomFactor, double xOffset, double yOffset)
		{
			ZoomFactor = zoomFactor;
			XOffset = xOffset;
			YOffset = yOffset;
		}

		public double ZoomFactor { get; set; }
		public double XOffset { get; set; }
		public double YOffset { get; set; }
	}

	public class TintTransformation : ITransformation
	{
		public string HexColor { get; set; }
		public bool EnableSolidColor { get; set; }
	}

	/// <summary>
	/// The package's version also carries a border size and colour; this stub keeps only the bare
	/// type.
	/// </summary>
	public class CircleTransformation : ITransformation
	{
	}

	public class RoundedTransformation : ITransformation
	{
		public double Radius { get; set; }
		public double CropWidthRatio { get; set; } = 1d;
		public double CropHeightRatio { get; set; } = 1d;
	}
}
