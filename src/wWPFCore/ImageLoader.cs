using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net;
using System.IO;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Resources;
using System.Threading;
using dorriVan;

namespace wWPFCore {
	/// <summary>
	/// Attached behavior to allow WPF binding to BitmapImage UriSource.
	
	/// <code>
	/// &lt;Image  local:ImageLoader.UriSource="{Binding ImageUri}" /&gt;
	/// </code>
	
	/// Note that this attached dependency property is of type <see cref="Uri"/>
	/// not type <see cref="ImageSource"/>. This attached dependency could easily be 
	/// extended to also create and attached an ImageSource dependency property.
	/// </summary>
	public static partial class ImageLoader
	{
		#region fields

		/// <summary>Thread in charge of sending request for Uris which are located in Web.</summary>
		private static readonly Thread downloadThread = new Thread(new ParameterizedThreadStart(DownloadJob));
		/// <summary>Queue of items that are waiting to request they images after receiving their location.</summary>
		private static readonly Queue<PendingImage> pendingImages = new Queue<PendingImage>();
		/// <summary>Queue of asynchronous responses from web.</summary>
		private static readonly Queue<IAsyncResult> receivedResponses = new Queue<IAsyncResult>();

		/// <summary>Lock used with Monitor class to lock code running on different threads.</summary>
		private static readonly Object syncLock = new Object();
		/// <summary>Indicates whether the application is being closed.</summary>
		/// <remarks>Initial value of this field is useful when running design time objects.</remarks>
		private static Boolean isExiting = false;

		#endregion
		#region ctor

		/// <summary>Static constructor to hook up listeners.</summary>
		static ImageLoader() {
			// Start thread in charge of sending request for Uris which are located in Web.
			downloadThread.Start();
			// The static constructor runs on first use of the class; hooking Exit lets the worker
			// loop end when the application closes.
			Application.Current.Exit += OnApplicationExit;

			// Set only after the worker thread has started, so queued requests always have a
			// consumer.
			IsEnabled = true;
		}

		#endregion
		#region attached

		/// <summary>
		/// Gets the Uri of an image.

		/// </summary>
		/// <param name="obj">The image object.</param>
		/// <returns>The uri of the image.</returns>
		public static Uri GetUriSource(Image obj) {
			if (obj == null)
				throw new ArgumentNullException("obj");

			return (Uri)obj.GetValue(UriSourceProperty);
		}



		/// <summary>
		/// Sets the Uri of an image.

		/// </summary>
		/// <param name="obj">The image object.</param>
		/// <param name="value">The uri of an image.</param>
		public static void SetUriSource(Image obj, Uri value) {
			if (obj == null)
				throw new ArgumentNullException("obj");

			obj.SetValue(UriSourceProperty, value);
		}



		/// <summary>
		/// Gets or sets a value indicating whether loading images is enabled.

		/// </summary>
		/// <value><c>True</c> if loading images is enabled; otherwise, <c>false</c>.</value>
		public static Boolean IsEnabled { get; set; }



		/// <summary>
		/// UriSource Attached Dependency Property

		/// </summary>
		public static readonly DependencyProperty UriSourceProperty =
				DependencyProperty.RegisterAttached("UriSource", typeof(Uri), typeof(ImageLoader),
				new PropertyMetadata(new PropertyChangedCallback(OnUriSourceChanged)));

		#endregion
		#region methods

		/// <summary>Operation that runs on background thread which requests icons.</summary>
		private static void DownloadJob(Object state) {
			// The list in which we'll decide the order
			// of requests for images which are located in web.
			Random random = new Random();
			// Holds web requests to give them icons.
			List<PendingImage> pending = new List<PendingImage>();
			// Holds responses of web requests which are async.
			Queue<IAsyncResult> responses = new Queue<IAsyncResult>();

			// OnApplicationExit sets isExiting and pulses; the check right after Monitor.Wait
			// catches that pulse and leaves the loop.
			while (!isExiting) {// Read from queue while client doesn't indicate to finish.
				// Freezes thread when no work is present.
				lock (syncLock) {
					// If there's nothing to do...
					if (pendingImages.Count == 0 && receivedResponses.Count == 0 && pending.Count == 0 && responses.Count == 0) {
						// Wait until we get more work to do...
						Monitor.Wait(syncLock);

						// This for the case where we requested a quit.
						if (isExiting)
							break;
					}

					// Add all recieved requests to the same list...
					while (0 < pendingImages.Count) {
						// Read incoming request.
						PendingImage request = pendingImages.Dequeue();

						// Maybe we already got an image at the same place,
						// hence new one is replacement so there's no need to load both.
						for (Int32 i = 0; i < pending.Count; i++) {
							// A newer request for the same Image replaces the waiting one, so an
							// Image bound twice before the worker runs loads only its latest Uri.
							if (pending[i].Image == request.Image) {
								pending[i] = request;
								request = null;
								break;
							}
						}

						// In case we did enqueue it.
						if (request != null)
							pending.Add(request);
					}

					// This is for mixing Uris which are located in Web.
					while (0 < receivedResponses.Count)
						responses.Enqueue(receivedResponses.Dequeue());
				}

				// Tells UI object to display them.
				var loadedImages = new Queue<LoadedImage>();

				// Take Web and Local Uris and start loading them.
				for (Int32 count = pending.Count, started = 0; 0 < count && started < 5; started++) {
					// Picks a random waiting item, at most 5 per pass; for example, 12 waiting
					// items take three passes (5, 5, 2). Swapping it with the last item and
					// removing the end avoids shifting the list.
					Int32 index = random.Next(count);
					var next = pending[index];

					// Swap last Uri with the one we're going to load.
					// Due to this swap it would be difficult to hold Queue.
					pending[index] = pending[count - 1];
					// Remove from our list.
					pending.RemoveAt(count - 1);
					// Shrinks the range so random.Next never returns a slot that was already
					// removed.
					count--;

					// Begin request.
					if (next.UriSource.IsAbsoluteUri) {
						WebRequest webRequest = WebRequest.Create(next.UriSource);
						// Bypassing the cache makes every web icon request go to the server.
						webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.BypassCache);

						// The callback receives only the IAsyncResult, so the state object carries
						// the request and the target Image along with it.
						webRequest.BeginGetResponse(OnResponseReceived, new ImageRequest(webRequest, next.Image, next.UriSource));
					} else {
						string path = next.UriSource.OriginalString;

						// A leading "/" is trimmed before the resource lookup; for example,
						// "/Images/a.png" becomes "Images/a.png". Other relative paths are used as
						// given.
						Uri resourceUri = !path.StartsWith(@"/", StringComparison.Ordinal) ?
								next.UriSource :
								new Uri(path.TrimStart(new Char[] { '/' }), UriKind.Relative);

						StreamResourceInfo resource = Application.GetResourceStream(resourceUri);

						// With no resource found, the Image keeps the null Source set when the
						// request was queued.
						if (resource != null) {
							loadedImages.Enqueue(new LoadedImage(next.Image, next.UriSource, resource.Stream));
						}
					}

					// Gives up the time slice between requests.
					Thread.Sleep(1);
				}

				// This is for the case where we got responses from server,
				// and need to create image from that response.
				for (Int32 handled = 0; 0 < responses.Count && handled < 5; handled++) {
					// At most 5 responses are handled per pass; the rest stay queued, and because
					// the wait test counts them the thread does not block while any remain.
					IAsyncResult result = responses.Dequeue();
					ImageRequest requestState = (ImageRequest)result.AsyncState;

					try {
						// A WebException here drops the request, and the Image keeps its null
						// Source.
						// The body is copied to memory so the response, and its connection, is closed here.
						using (WebResponse response = requestState.WebRequest.EndGetResponse(result)) {
							var body = new MemoryStream();
							response.GetResponseStream().CopyTo(body);
							body.Position = 0;
							loadedImages.Enqueue(new LoadedImage(requestState.Image, requestState.UriSource, body));
						}
					} catch (WebException) {
						// Application was either shut down or Internet connection was terminated.
					}

					Thread.Sleep(1);
				}

				// Display get stream and icons.
				if (0 < loadedImages.Count) {
					// Start UI thread to create icons.
					DispatcherHelper.Dispatcher.BeginInvoke(new Action(
						() => {
							// Runs on the UI thread. loadedImages is a new queue on each pass, so
							// this lambda is the only code that reads it.
							while (0 < loadedImages.Count) {
								// Read items
								LoadedImage item = loadedImages.Dequeue();

								BitmapImage bitmap = new BitmapImage();
								// Begin loading stream into bitmap icon.
								bitmap.BeginInit();
								bitmap.StreamSource = item.Stream;
								// Store the location we requested it from if we need to know it later;
								// as BaseUri, since a set UriSource would be loaded instead of the stream.
								bitmap.BaseUri = item.UriSource;
								bitmap.EndInit();

								// Set image's UriSource and avoid the need to call bitmap.Freeze();
								// Because Image's Parent thread will not be the same
								// as icons Parent thread.
								item.Image.Source = bitmap;
							}
						}
					), null);
				}
			}
		}



		/// <summary>
		/// Handles changes to UriSource Attached DependencyProperty for which
		/// client subscribed to.
		/// </summary>
		private static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// Ignore changes if new value is null or match status quo.
			if (e.NewValue == null || (e.NewValue as Uri).OriginalString == String.Empty)
				return;

			// Object on which the load is being done
			Image image = (Image)d;
			// New value of Uri
			Uri uri = (Uri)e.NewValue;

			// Load is disabled, hence no point delaying load...
			if (!IsEnabled || DesignerProperties.GetIsInDesignMode(d)) {
				// With loading disabled or in the designer, the image loads directly and the
				// worker is skipped.
				image.Source = new BitmapImage(uri);
				return;
			} else {
				// Until icon is loaded, button will remain empty.
				image.Source = null;
			}

			// Location in Web located icons are delayed.
			lock (syncLock) {
				pendingImages.Enqueue(new PendingImage(image, uri));
				// Enqueue and pulse under the same lock, so a worker in Monitor.Wait cannot miss
				// the new item.
				Monitor.Pulse(syncLock);
			}
		}



		/// <summary>Stores async. response from web.</summary>
		/// <remarks>It's used when calling request.BeginGetResponse</remarks>
		private static void OnResponseReceived(IAsyncResult result) {
			lock (syncLock) {
				// Runs on a thread-pool thread; it only queues the result, and all EndGetResponse
				// calls happen on the worker.
				receivedResponses.Enqueue(result);
				Monitor.Pulse(syncLock);
			}
		}



		/// <summary>
		/// Tells image cache to stop working after application is
		/// closed and thread stop delaying program exit.
		/// </summary>
		private static void OnApplicationExit(Object sender, ExitEventArgs e) {
			// Set before pulsing, so the woken worker sees the flag and breaks.
			isExiting = true;

			// Wake the worker thread.
			// In case we're stuck on lock statement inside work thread.
			if (Monitor.TryEnter(syncLock, 100)) {
				// TryEnter gives up after 100 ms rather than block shutdown while the worker holds
				// the lock.
				Monitor.Pulse(syncLock);
				Monitor.Exit(syncLock);
			}
		}
		#endregion
		#region Nested type: PendingImage

		/// <summary>Holds an image that waits for its source to be loaded.</summary>
		private sealed class PendingImage {
			#region fields

			private Image image;
			private Uri uriSource;
			#endregion
			#region ctor

			/// <param name="image">Item to whom there's delay in getting Uri to load icon.</param>
			/// <param name="uriSource">Location of the icon.</param>
			public PendingImage(Image image, Uri uriSource) {
				// Store the image and the location of its icon.
				this.image = image;
				this.uriSource = uriSource;
			}
			#endregion
			#region properties

			/// <summary>Image to who owns the image.</summary>
			public Image Image {
				// DownloadJob compares this reference to spot repeated requests for the same
				// Image.
				get { return image; }
			}

			/// <summary>Location of the icon.</summary>
			public Uri UriSource {
				get { return uriSource; }
			}
			#endregion
		}
		#endregion
		#region Nested type: ImageRequest

		/// <summary>Holds the states of web request.</summary>
		private sealed class ImageRequest {
			#region fields

			private WebRequest webRequest;
			private Image image;
			private Uri uriSource;
			#endregion
			#region ctor

			/// <param name="webRequest">Web request with which Http response is requested.</param>
			/// <param name="image">The image to be loaded.</param>
			/// <param name="uriSource">Location of the icon.</param>
			public ImageRequest(WebRequest webRequest, Image image, Uri uriSource) {
				// Store the request, the image and the location of its icon.
				this.webRequest = webRequest;
				this.image = image;
				this.uriSource = uriSource;
			}
			#endregion
			#region properties

			/// <summary>The image to be loaded.</summary>
			public Image Image {
				get { return image; }
			}

			/// <summary>Web request with which Http response is requested.</summary>
			public WebRequest WebRequest {
				get { return webRequest; }
			}

			/// <summary>Location of the icon.</summary>
			public Uri UriSource {
				get { return uriSource; }
			}
			#endregion
		}
		#endregion
		#region Nested type: LoadedImage

		/// <summary>Holds the loaded data of an icon.</summary>
		private sealed class LoadedImage {
			#region fields

			private Image image;
			private Uri uriSource;
			private Stream stream;
			#endregion
			#region ctor

			/// <param name="image">Item for whom stream data is loaded.</param>
			/// <param name="uriSource">Location of icons.</param>
			/// <param name="stream">Data of icon to who Uri links to.</param>
			public LoadedImage(Image image, Uri uriSource, Stream stream) {
				// Set all dependencies on this object.
				this.image = image;
				this.uriSource = uriSource;
				this.stream = stream;
			}
			#endregion
			#region properties

			/// <summary>Item for whom stream data is loaded.</summary>
			public Image Image {
				get { return image; }
			}

			/// <summary>Location of icons.</summary>
			public Uri UriSource {
				get { return uriSource; }
			}

			/// <summary>Data of icon to who Uri links to.</summary>
			public Stream Stream {
				get { return stream; }
			}
			#endregion
		}
		#endregion
	}

	/// <summary>
	/// One-way converter; ConvertBack throws.
	/// </summary>
	public class ImagePathConverter : System.Windows.Data.IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				if (value == null)
					return null;

				// A value that is not a string throws here; the catch turns it into a null result.
				String path = (String)value;

				return GetImageSource(path);
			} catch (Exception) {
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		public static ImageSource GetImageSource(string path) {
			
			ImageSource imageSource;
			// 嘗試在主執行程序編譯時載入
			if (path.IndexOf(@"/Images/") != -1) {
				// 在編譯時組合路徑
				imageSource = new ImageSourceConverter().ConvertFromString(path) as ImageSource;
				// Paths containing "/Images/" are tried as a resource first; otherwise the XAP
				// icon lookup follows.
				if (imageSource != null) return imageSource;
			}


			var iconStream = wWP7.XapManagement.GetXapIconStream(path);
			if (iconStream != null) {
				// 從 XAP 屬性參數中抓取圖示
				BitmapImage icon = new BitmapImage();
				icon.SetSource(iconStream);

				return icon;
			}
			
			// Null when neither source yields an image.
			return null;
		}



	}
}
