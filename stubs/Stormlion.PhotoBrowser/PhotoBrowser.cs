// Stand-in for the Stormlion.PhotoBrowser package (PhotoBrowser.Forms): a full-screen photo viewer that records the viewer shown until Close().
using System;
using System.Collections.Generic;

namespace Stormlion.PhotoBrowser
{
	public class Photo
	{
		public string URL { get; set; }
		public string Title { get; set; }
	}

	public class PhotoBrowser
	{
		// Driver: the viewer currently on screen, null once closed.
		public static PhotoBrowser Shown { get; private set; }

		public List<Photo> Photos { get; set; }
		public int StartIndex { get; set; }
		public bool EnableGrid { get; set; }
		public Action<int> ActionButtonPressed { get; set; }
		public Action<int> DidDisplayPhoto { get; set; }

		// Like the phone's viewer, opening it displays the start photo and reports it.
		public void Show()
		{
			Shown = this;
			DidDisplayPhoto?.Invoke(StartIndex);
		}

		public static void Close() => Shown = null;

		// Driver: the user swipes to the photo at index.
		public void ShowPhoto(int index) => DidDisplayPhoto?.Invoke(index);
	}
}
