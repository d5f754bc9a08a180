/*
 * A view cell that shows the first ItemsToShow images of a bindable collection in PhotosLayout,
 * plus an add button and a "more" button. When ItemsSource is replaced, the PropertyChanging
 * handler unhooks the old collection. The PropertyChanged handler then rebuilds the layout and
 * hooks the new collection. Later collection notifications then add or remove thumbnails one at a
 * time instead of rebuilding. Taps on thumbnails and buttons are forwarded as the three public
 * events, and Dispose reverses the subscriptions.
 */
using Xamarin.Forms;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace OrbiterApp.Controls
{
    public partial class PhotoSliderCell : ViewCell, IDisposable
    {
        /// <summary>
        /// Typed as ICollection because Count is needed to decide whether the more button shows.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create("ItemsSource", typeof(ICollection), typeof(PhotoSliderCell), null);
        /// <summary>
        /// Read only when ItemsSource changes or its collection notifies, so changing this value
        /// alone does not rebuild the shown thumbnails.
        /// </summary>
        public static readonly BindableProperty ItemsToShowProperty = BindableProperty.Create("ItemsToShow", typeof(int), typeof(PhotoSliderCell), 10);
        public static readonly BindableProperty IsAddButtonVisibleProperty = BindableProperty.Create("IsAddButtonVisible", typeof(bool), typeof(PhotoSliderCell), true);
        public static readonly BindableProperty IsUploadingProperty = BindableProperty.Create("IsUploading", typeof(bool), typeof(PhotoSliderCell), false);

        /// <summary>
        /// Raised with an ItemTappedEventArgs whose item is the tapped image.
        /// </summary>
        public event EventHandler<EventArgs> PhotoTapped;
        public event EventHandler<EventArgs> AddPhotoTapped;
        public event EventHandler<EventArgs> MorePhotosTapped;

        public ICollection ItemsSource
        {
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
            get
            {
                return (ICollection)GetValue(ItemsSourceProperty);
            }
        }

        public int ItemsToShow
        {
            set
            {
                SetValue(ItemsToShowProperty, value);
            }
            get
            {
                return (int)GetValue(ItemsToShowProperty);
            }
        }

        public bool IsAddButtonVisible
        {
            set
            {
                SetValue(IsAddButtonVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(IsAddButtonVisibleProperty);
            }
        }

        public bool IsUploading
        {
            set
            {
                SetValue(IsUploadingProperty, value);
            }
            get
            {
                return (bool)GetValue(IsUploadingProperty);
            }
        }

        /// <summary>
        /// A single instance for the whole cell, so Dispose can remove it from each thumbnail by
        /// reference.
        /// </summary>
        TapGestureRecognizer _photoTapGestureRecognizer = new TapGestureRecognizer();

        public PhotoSliderCell()
        {
            _photoTapGestureRecognizer.Tapped += OnPhotoTap;

            // PropertyChanging runs while ItemsSource still holds the old collection, which is the
            // only point where the handler can reach it to unsubscribe.
            PropertyChanging += PhotoSliderCellPropertyChanging;
            PropertyChanged += PhotoSliderCellPropertyChanged;

            InitializeComponent();
        }

        void PhotoSliderCellPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "ItemsSource")
            {
                if (ItemsSource is INotifyCollectionChanged collectionChangingSource)
                {
                    collectionChangingSource.CollectionChanged -= ItemsSourceCollectionChanged;
                }
            }
        }

        void PhotoSliderCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ItemsSource")
            {
                // Cleared before the null check so that setting ItemsSource to null empties the
                // cell.
                PhotosLayout.Children.Clear();

                if (ItemsSource == null)
                {
                    return;
                }

                if (ItemsSource is INotifyCollectionChanged collectionChangedSource)
                {
                    collectionChangedSource.CollectionChanged += ItemsSourceCollectionChanged;
                }

                // Every item must be a CachedImage or the cast throws. Example: 14 images with
                // ItemsToShow 10 add the first 10 thumbnails, and 14 > 10 makes the more button
                // visible.
                foreach (var item in ItemsSource.Cast<FFImageLoading.Forms.CachedImage>().Take(ItemsToShow))
                {
                    AddImageToPhotosLayout(item);
                }

                MorePhotosBtn.IsVisible = ItemsSource.Count > ItemsToShow;
            }

            if (e.PropertyName == "IsAddButtonVisible")
            {
                AddPhotosBtn.IsVisible = IsAddButtonVisible;
            }
        }

        void ItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace or Move carries both OldItems and NewItems: the old images are removed and
            // the new ones added.
            if (e.OldItems != null)
            {
                foreach (FFImageLoading.Forms.CachedImage image in e.OldItems)
                {
                    PhotosLayout.Children.Remove(image);
                }
            }
            if (e.NewItems != null)
            {
                foreach (FFImageLoading.Forms.CachedImage image in e.NewItems)
                {
                    // Example: with 10 of 10 slots filled, an added image is not shown and only
                    // turns the more button on.
                    if (PhotosLayout.Children.Count < ItemsToShow)
                    {
                        AddImageToPhotosLayout(image);
                    }
                    else
                    {
                        MorePhotosBtn.IsVisible = true;
                    }
                }
            }
            else if (e.OldItems != null)
            {
                // A removal shows the next hidden images in its place and updates the more button.
                foreach (var image in ItemsSource.Cast<FFImageLoading.Forms.CachedImage>().Where(i => !PhotosLayout.Children.Contains(i)).Take(ItemsToShow - PhotosLayout.Children.Count).ToList())
                {
                    AddImageToPhotosLayout(image);
                }
                MorePhotosBtn.IsVisible = ItemsSource.Count > ItemsToShow;
            }
            else
            {
                // Reached when a notification has neither old nor new items, such as a Reset after
                // clearing the collection. Every thumbnail is dropped and none is re-added.
                if (PhotosLayout.Children.Count > 0)
                {
                    PhotosLayout.Children.Clear();
                }
                MorePhotosBtn.IsVisible = ItemsSource.Count > ItemsToShow;
            }
        }

        void OnPhotoTap(object sender, EventArgs args)
        {
            // The sender is the image whose shared recognizer fired, passed on as the tapped item.
            PhotoTapped?.Invoke(this, new ItemTappedEventArgs(null, sender));
        }

        void OnAddPhotoTap(object sender, EventArgs args)
        {
            AddPhotoTapped?.Invoke(this, new EventArgs());
        }

        void OnMorePhotosTap(object sender, EventArgs args)
        {
            MorePhotosTapped?.Invoke(this, new EventArgs());
        }

        void AddImageToPhotosLayout(FFImageLoading.Forms.CachedImage image)
        {
            // One recognizer instance is shared by every thumbnail; the sender of Tapped tells
            // which one was hit. An image shown again keeps the one it has.
            if (!image.GestureRecognizers.Contains(_photoTapGestureRecognizer))
                image.GestureRecognizers.Add(_photoTapGestureRecognizer);
            PhotosLayout.Children.Add(image);
        }

        /// <summary>
        /// Dispose detaches this cell's own handlers, the collection subscription and the shown
        /// images' recognizer, so a disposed cell stops reacting and is not kept by the images.
        /// </summary>
        public void Dispose()
        {
            // Detaching these first keeps a later ItemsSource change on a disposed cell from
            // rebuilding the layout or subscribing again.
            PropertyChanged -= PhotoSliderCellPropertyChanged;
            PropertyChanging -= PhotoSliderCellPropertyChanging;

            foreach (var image in PhotosLayout.Children)
            {
                // Images belong to the bound collection and may outlive the cell, so the
                // recognizer is removed to stop them referencing this cell's tap handler.
                image.GestureRecognizers.Remove(_photoTapGestureRecognizer);
            }

            if (ItemsSource is INotifyCollectionChanged collectionChangingSource)
            {
                collectionChangingSource.CollectionChanged -= ItemsSourceCollectionChanged;
            }
        }
    }
}
