// Stand-in for the FFImageLoading.Forms package: CachedImage is a View holding the image settings; setting a source caches it in ImageService. Nothing is drawn.
using System;
using System.Collections.Generic;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
	public class CachedImage : View
	{
		public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage), null, coerceValue: Coerce, propertyChanged: (b, o, n) => ((CachedImage)b).Cache((ImageSource)n));
		public static readonly BindableProperty AspectProperty = BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);
		/// <summary>
		/// In this stub the placeholders are only stored; the package loads them through the image
		/// service as well.
		/// </summary>
		public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), null, coerceValue: Coerce);
		public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null, coerceValue: Coerce);
		public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);
		public static readonly BindableProperty LoadingPriorityProperty = BindableProperty.Create(nameof(LoadingPriority), typeof(LoadingPriority), typeof(CachedImage), LoadingPriority.Normal);
		public static readonly BindableProperty FadeAnimationEnabledProperty = BindableProperty.Create(nameof(FadeAnimationEnabled), typeof(bool?), typeof(CachedImage), null);
		public static readonly BindableProperty FadeAnimationForCachedImagesProperty = BindableProperty.Create(nameof(FadeAnimationForCachedImages), typeof(bool?), typeof(CachedImage), null);
		public static readonly BindableProperty IsOpaqueProperty = BindableProperty.Create(nameof(IsOpaque), typeof(bool), typeof(CachedImage), false);
		public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), defaultValueCreator: b => new List<ITransformation>());
		public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage), null);

		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
		public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }
		[TypeConverter(typeof(ImageSourceConverter))]
		public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }
		public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }
		public LoadingPriority LoadingPriority { get => (LoadingPriority)GetValue(LoadingPriorityProperty); set => SetValue(LoadingPriorityProperty, value); }
		public bool? FadeAnimationEnabled { get => (bool?)GetValue(FadeAnimationEnabledProperty); set => SetValue(FadeAnimationEnabledProperty, value); }
		public bool? FadeAnimationForCachedImages { get => (bool?)GetValue(FadeAnimationForCachedImagesProperty); set => SetValue(FadeAnimationForCachedImagesProperty, value); }
		public bool IsOpaque { get => (bool)GetValue(IsOpaqueProperty); set => SetValue(IsOpaqueProperty, value); }
		public List<ITransformation> Transformations { get => (List<ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
		public CacheType? CacheType { get => (CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }

		// A bound "resource://" string arrives as a UriImageSource: it names an embedded resource.
		static object Coerce(BindableObject bindable, object value) => value is UriImageSource u && u.Uri?.Scheme == "resource" ? new EmbeddedResourceImageSource(u.Uri) : value;

		// A source is keyed by what it names: a URI (http or resource://) or a file.
		void Cache(ImageSource source)
		{
			var key = source switch
			{
				UriImageSource u => u.Uri?.OriginalString,
				FileImageSource f => f.File,
				EmbeddedResourceImageSource e => e.Uri.OriginalString,
				_ => null,
			};
			// This stub records the key as soon as a source is set, with nothing fetched; the
			// package caches an image only once it has loaded.
			if (key != null) ((ImageService)ImageService.Instance).Add(key, CacheType);
		}
	}

	// A string in XAML: "resource://" names an embedded resource, another absolute URI is fetched, the rest is a file.
	public class ImageSourceConverter : TypeConverter
	{
		public override object ConvertFromInvariantString(string value)
		{
			if (!Uri.TryCreate(value, UriKind.Absolute, out var uri) || uri.Scheme == "file")
				return ImageSource.FromFile(value);
			return uri.Scheme == "resource" ? new EmbeddedResourceImageSource(uri) : ImageSource.FromUri(uri);
		}
	}

	public class EmbeddedResourceImageSource : ImageSource
	{
		public EmbeddedResourceImageSource(Uri uri)
		{
			Uri = uri;
		}

		public Uri Uri { get; }
	}
}
