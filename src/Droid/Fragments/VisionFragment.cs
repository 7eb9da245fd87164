/*
 * Shows a Camera2 preview from the first camera that is not front-facing on an AutoFitTextureView
 * and reads QR codes from that preview. OnResume opens the camera, either at once or through the
 * surface texture listener, and OnPause closes it. Opening chooses the camera and its sizes, sets
 * the preview transform, takes the one-permit open/close semaphore, requests the device and starts
 * a CameraCaptureThread. The state, surface and capture listeners are all built with this
 * fragment. DetectBarcode reads the current preview bitmap and hands the first QR found to
 * ReceiveDetections. ReceiveDetections drops repeats of the last code within 5 seconds and passes
 * the rest to AndroidSystemManager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Hardware.Camera2;
using Android.Hardware.Camera2.Params;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ixnezo.Droid.Listeners;
using Ixnezo.Droid.logic;
using Ixnezo.Droid.Views;
using Java.Lang;
using Java.Util;
using Java.Util.Concurrent;
namespace Ixnezo.Droid.Fragments
{
	[Activity(Label = "Ixnezo", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class VisionFragment : Android.Support.V4.App.Fragment
	{
		private readonly string TAG = "QR Reader";

		/// <summary>
		/// Read from the InfoButtonURL argument; in event scanner mode a non-empty value shows the
		/// info image, and tapping the image opens this URL in a browser.
		/// </summary>
		private string mEventInfoButtonURL;
		private TextView topTextView;
		private TextView bottomTextView;
		private ImageView eventInfoImage;
		private View mMainView;
		private string mBottomText = "";
		private string mTopText = "";
		/// <summary>
		/// Time of the last accepted scan; starting at creation time means a code equal to the
		/// manager's stored last QR is ignored for the first 5 seconds.
		/// </summary>
		private DateTime mLastScannedQRDateTime = DateTime.UtcNow;

		/// <summary>
		/// One permit guards opening and closing the device: OpenCamera waits up to 2.5 s for it,
		/// and CloseCamera blocks until it is free.
		/// </summary>
		public Java.Util.Concurrent.Semaphore mCameraOpenCloseLock = new Java.Util.Concurrent.Semaphore(1);
		/// <summary>
		/// Display rotation to degrees, filled in OnCreate; for example Rotation0 maps to 90 and
		/// Rotation90 to 0.
		/// </summary>
		private static readonly SparseIntArray ORIENTATIONS = new SparseIntArray();

		private static readonly int MAX_PREVIEW_WIDTH = 1920;
		private static readonly int MAX_PREVIEW_HEIGHT = 1080;
		/// <summary>
		/// Values held in mState.
		/// </summary>
		public const int STATE_PREVIEW = 0;
		public const int STATE_WAITING_PRECAPTURE = 1;
		public const int STATE_WAITING_NON_PRECAPTURE = 2;

		private Listeners.CameraSurfaceTextureListener mSurfaceTextureListener;
		private string mCameraId;
		private AutoFitTextureView mTextureView;
		public CameraCaptureSession mCaptureSession;
		public CameraDevice mCameraDevice;
		private Size mPreviewSize;
		private CameraStateListener mStateCallback;
		public Handler mBackgroundHandler;
		private ImageReader mImageReader;
		public CaptureRequest.Builder mPreviewRequestBuilder;
		public CaptureRequest mPreviewRequest;
		public int mState;
		/// <summary>
		/// Sensor rotation in degrees (0, 90, 180 or 270), set by SetUpCameraOutputs and compared
		/// with the display rotation there.
		/// </summary>
		private int mSensorOrientation;
		public Listeners.CameraCaptureListener mCaptureCallback;

		private logic.CameraCaptureThread captureThread;

		/// <summary>
		/// TickCount of the last autofocus trigger; Focus uses it to allow at most one trigger per
		/// second.
		/// </summary>
		int focusTimer;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The listeners are created before any view exists so that OnResume can attach the
			// surface listener.
			mStateCallback = new CameraStateListener(this);
			mSurfaceTextureListener = new CameraSurfaceTextureListener(this);
			ORIENTATIONS.Append((int)SurfaceOrientation.Rotation0, 90);
			ORIENTATIONS.Append((int)SurfaceOrientation.Rotation90, 0);
			ORIENTATIONS.Append((int)SurfaceOrientation.Rotation180, 270);
			ORIENTATIONS.Append((int)SurfaceOrientation.Rotation270, 180);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			mMainView = inflater.Inflate(Resource.Layout.fragment_camera2_basic, container, false);
			topTextView = mMainView.FindViewById<TextView>(Resource.Id.topTextView);
			bottomTextView = mMainView.FindViewById<TextView>(Resource.Id.bottomTextView);
			eventInfoImage = mMainView.FindViewById<ImageView>(Resource.Id.infoImage);

			// In intent mode the URL from the arguments is handled and the activity finished;
			// HandleScanResult is async and not awaited, so Finish runs as soon as it returns its
			// task.
			if(Arguments.GetString("IntentMode") == "true")
            {
                HandleScanResult(Arguments.GetString("IntentUrl"));
                Activity.Finish();
            }

            // Both texts start as "", so the first creation always reads them from the arguments;
            // later they are re-read only if either became empty or null.
            if (string.IsNullOrEmpty(mBottomText) || string.IsNullOrEmpty(mTopText))
			{
				if (Arguments != null)
				{
					SetTopText(Arguments.GetString("TopText"));
					SetBottomText(Arguments.GetString("BottomText"));
					mEventInfoButtonURL = Arguments.GetString("InfoButtonURL");
				}
			}

            // Invisible rather than Gone, so the image keeps its space in the layout when hidden.
            if (logic.AndroidSystemManager.Instance.AppMode == AppModeEnum.EventScanner)
            {
                if (!string.IsNullOrEmpty(mEventInfoButtonURL))
                {
                    eventInfoImage.Visibility = ViewStates.Visible;
                    eventInfoImage.Click += EventInfoImage_Click;
                }
                else
                    eventInfoImage.Visibility = ViewStates.Invisible;
            }
            else
                eventInfoImage.Visibility = ViewStates.Invisible;

			return mMainView;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			mCaptureCallback = new Listeners.CameraCaptureListener(this);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			// The texture view is looked up here, after OnCreateView, and OnResume needs it to be
			// set.
			mTextureView = (AutoFitTextureView)view.FindViewById(Resource.Id.texture);

			// Touch the camera to focus the phone on the area.
			mTextureView.Click += (sender, args) =>
			{
				Log.Info(TAG, "Focusing");
				Focus();
			};
		}

		public override void OnResume()
		{
			base.OnResume();

			// When the screen is turned off and turned back on, the SurfaceTexture is already available and therefore
			// "OnSurfaceTextureAvailable" will not be called. In that case we can open a camera and start the preview.
			if (mTextureView.IsAvailable)
			{
				OpenCamera(mTextureView.Width, mTextureView.Height);
			}
			else
			{
				mTextureView.SurfaceTextureListener = mSurfaceTextureListener;
			}
		}

		public override void OnPause()
		{
			// The camera is released before the base pause so the device is free while the
			// fragment is not in the foreground.
			CloseCamera();
			base.OnPause();
		}

		void EventInfoImage_Click(object sender, EventArgs e)
        {
			if (!string.IsNullOrEmpty(mEventInfoButtonURL))
			{
				logic.AndroidSystemManager.Instance.OpenBrowser(Activity, mEventInfoButtonURL);
			}
		}

		private void CloseCamera()
		{
			try
			{
				// Blocks until any open in progress has given the permit back.
				mCameraOpenCloseLock.Acquire();

				// The session is closed before its device, and both fields are cleared so a later
				// OpenCamera starts from nothing.
				if (null != mCaptureSession)
				{
					mCaptureSession.Close();
					mCaptureSession = null;
				}
				if (null != mCameraDevice)
				{
					mCameraDevice.Close();
					mCameraDevice = null;
				}
				if (null != mImageReader)
				{
					mImageReader.Close();
					mImageReader = null;
				}

				// The capture thread is disposed only while it is still running.
				if (captureThread != null && captureThread.IsAlive)
				{
					captureThread.Dispose();
				}
			}
			catch (InterruptedException e)
			{
				throw new RuntimeException("Interrupted while trying to lock camera closing.", e);
			}
			finally
			{
				mCameraOpenCloseLock.Release();
			}
		}

		private void Focus()
		{
			// Example: a trigger at tick 5000 and a tap at 5800 gives 800, so the tap is ignored;
			// a tap at 6100 is accepted.
			int timer = System.Environment.TickCount - focusTimer;

			if (timer > 1000)
			{
				if (null != mCaptureSession)
				{
					try
					{
						// A value of 1 on ControlAfTrigger starts an autofocus scan; it is sent as
						// one capture on the running session.
						mPreviewRequestBuilder.Set(CaptureRequest.ControlAfTrigger, 1);
						mCaptureSession.Capture(mPreviewRequestBuilder.Build(), mCaptureCallback, mBackgroundHandler);
					}
					catch (Android.Hardware.Camera2.CameraAccessException e)
					{
						e.PrintStackTrace();
					}
					// The timer is updated even when the capture threw, so a failed trigger still
					// blocks retries for one second.
					focusTimer = System.Environment.TickCount;
				}
			}
		}

		public void SetTopText(string pText)
		{
			// A null text is still stored, leaving the view unchanged, and makes OnCreateView read
			// the arguments again.
			mTopText = pText;
			if (mTopText != null)
				Activity.RunOnUiThread(() =>
				{
					// Alpha 122 of 255 gives a half-transparent white band behind black text.
					topTextView.SetBackgroundColor(Android.Graphics.Color.Argb(122, 255, 255, 255));
					topTextView.SetTextColor(Android.Graphics.Color.Black);
					topTextView.Text = mTopText;
					topTextView.BringToFront();
				});
		}

		public void SetBottomText(string pText)
		{
			mBottomText = pText;
			if (mBottomText != null)
				Activity.RunOnUiThread(() =>
				{
					bottomTextView.SetTextColor(Android.Graphics.Color.White);
					bottomTextView.Text = mBottomText;
					bottomTextView.BringToFront();
				});
		}

		/// <summary>
		/// Hold the bitmap and results of the most recent DetectBarcode call.
		/// </summary>
		Bitmap scannedImage;
		SparseArray barcodes;

		public void DetectBarcode()
		{
			try
			{
				// Bitmap returns a copy of the current preview frame, which is recycled below once
				// it has been read.
				scannedImage = mTextureView.Bitmap;
				// A new detector limited to QR codes is built and disposed on every call.
				BarcodeDetector barecodeDetector = new BarcodeDetector.Builder(this.Activity).SetBarcodeFormats(BarcodeFormat.QrCode).Build();
				Frame frame = new Frame.Builder().SetBitmap(scannedImage).Build();

				barcodes = barecodeDetector.Detect(frame);

				if (barcodes.Size() > 0)
				{
					// Only the first detected code is used when a frame holds several.
					Android.Gms.Vision.Barcodes.Barcode barcode = (Android.Gms.Vision.Barcodes.Barcode)barcodes.ValueAt(0);
					ReceiveDetections(barcode);
				}

				frame.Dispose();
				barecodeDetector.Dispose();
				scannedImage.Recycle();
			}
			catch (Java.Lang.Exception e)
			{
				e.PrintStackTrace();
			}
		}

		private void SetUpCameraOutputs(int width, int height)
		{
			Activity activity = this.Activity;
			CameraManager manager = (CameraManager)activity.GetSystemService(Context.CameraService);

			try
			{
				// Cameras are checked in list order, and the first one that is not front-facing
				// and has a stream configuration map is taken.
				for (int i = 0; i < manager.GetCameraIdList().Length; i++)
				{
					string cameraId = manager.GetCameraIdList()[i];

					CameraCharacteristics characteristics
							= manager.GetCameraCharacteristics(cameraId);

					Integer facing = (Integer)characteristics.Get(CameraCharacteristics.LensFacing);
					if (facing != null && facing == Integer.ValueOf((int)LensFacing.Front))
					{

						continue;
					}

					StreamConfigurationMap map = (StreamConfigurationMap)
							characteristics.Get(CameraCharacteristics.ScalerStreamConfigurationMap);
					if (map == null)
					{
						continue;
					}

					// Find out if we need to swap dimension to get the preview size relative to sensor
					// coordinate.
					SurfaceOrientation displayRotation = activity.WindowManager.DefaultDisplay.Rotation;
					mSensorOrientation = (int)characteristics.Get(CameraCharacteristics.SensorOrientation);
					bool swappedDimensions = false;
					// Sizes are swapped when sensor and display axes differ; for example, with the
					// display at Rotation0 and the sensor at 90, a 1080x1920 view is matched as
					// 1920x1080.
					switch (displayRotation)
					{
						case SurfaceOrientation.Rotation0:
						case SurfaceOrientation.Rotation180:
							if (mSensorOrientation == 90 || mSensorOrientation == 270)
							{
								swappedDimensions = true;
							}
							break;
						case SurfaceOrientation.Rotation90:
						case SurfaceOrientation.Rotation270:
							if (mSensorOrientation == 0 || mSensorOrientation == 180)
							{
								swappedDimensions = true;
							}
							break;
						// An unknown rotation is logged and the sizes are left unswapped.
						default:
							Log.Error(TAG, "Display rotation is invalid: " + displayRotation);
							break;
					}

					int rotatedPreviewWidth = width;
					int rotatedPreviewHeight = height;

					if (swappedDimensions)
					{
						rotatedPreviewWidth = height;
						rotatedPreviewHeight = width;
					}

					mPreviewSize = ChooseOptimalSize(
							map.GetOutputSizes(Java.Lang.Class.FromType(typeof(SurfaceTexture))),
							rotatedPreviewWidth, rotatedPreviewHeight);

					// The reader takes the supported JPEG size closest to the rotated view size; two
					// images can be held at once.
					Size readerSize = ChooseOptimalSize(map.GetOutputSizes((int)ImageFormatType.Jpeg), rotatedPreviewWidth, rotatedPreviewHeight);
					mImageReader = ImageReader.NewInstance(readerSize.Width, readerSize.Height, ImageFormatType.Jpeg, 2);

					// We fit the aspect ratio of TextureView to the size of preview we picked.
					Android.Content.Res.Orientation orientation = Resources.Configuration.Orientation;
					// The ratio is given as width:height in landscape and swapped in portrait, so
					// the view's long side follows the preview's long side.
					if (orientation == Android.Content.Res.Orientation.Landscape)
					{
						mTextureView.SetAspectRatio(mPreviewSize.Width, mPreviewSize.Height);
					}
					else
					{
						mTextureView.SetAspectRatio(mPreviewSize.Height, mPreviewSize.Width);
					}

					// The chosen id is stored and the loop ends; if no camera qualifies, mCameraId
					// keeps its earlier value.
					mCameraId = cameraId;
					return;

				}
			}
			catch (CameraAccessException e)
			{
				e.PrintStackTrace();
			}
			catch (NullPointerException e)
			{
				e.PrintStackTrace();
			}
		}

		private Size ChooseOptimalSize(Size[] choices, int textureViewWidth, int textureViewHeight)
		{
			// Aspect ratio is not compared; each option only counts as covering the requested size
			// or not.
			List<Size> bigEnough = new List<Size>();
			List<Size> smallEnough = new List<Size>();
			for (int i = 0; i < choices.Length; i++)
			{
				Size option = choices[i];
				if (option.Width >= textureViewWidth && option.Height >= textureViewHeight)
				{
					bigEnough.Add(option);
				}
				else
				{
					smallEnough.Add(option);
				}
			}

			// Example: for 1920x1080 with options 1280x720, 1920x1080 and 3840x2160, the two
			// larger ones qualify and the smaller area, 1920x1080, wins; if none qualify, the
			// largest by area is taken.
			if (bigEnough.Count > 0)
			{
				return (Size)Collections.Min(bigEnough, new logic.CompareSizesByArea());
			}
			else if (smallEnough.Count > 0)
			{
				return (Size)Collections.Max(smallEnough, new logic.CompareSizesByArea());
			}
			else
			{
				Log.Error(TAG, "Couldn't find any suitable preview size");
				return choices[0];
			}
		}

		public void OpenCamera(int width, int height)
		{
			// Sizes must be chosen before the transform, since ConfigureTransform returns early
			// while mPreviewSize is null.
			SetUpCameraOutputs(width, height);
			ConfigureTransform(width, height);
			Activity activity = this.Activity;
			CameraManager manager = (CameraManager)activity.GetSystemService(Context.CameraService);
			try
			{
				if (!mCameraOpenCloseLock.TryAcquire(2500, TimeUnit.Milliseconds))
				{
					throw new RuntimeException("Time out waiting to lock camera opening");
				}

				// The permit is released by the state callback once the device opens or fails, or
				// below when the open call itself throws.
				manager.OpenCamera(mCameraId, mStateCallback, mBackgroundHandler);

				// The thread starts as soon as the open is requested, before the state callback
				// reports the device as opened.
				captureThread = new logic.CameraCaptureThread(this);
				captureThread.Start();
			}
			catch (CameraAccessException e)
			{
				mCameraOpenCloseLock.Release();
				e.PrintStackTrace();
			}
			catch (InterruptedException e)
			{
				e.PrintStackTrace();
			}


		}

		public void CreateCameraPreviewSession()
		{
			try
			{
				// This needs both the texture's surface and mCameraDevice, so it can only run
				// after the device has opened.
				SurfaceTexture texture = mTextureView.SurfaceTexture;
				if (texture == null)
				{
					throw new IllegalStateException("texture is null");
				}


				// We configure the size of default buffer to be the size of camera preview we want.
				texture.SetDefaultBufferSize(mPreviewSize.Width, mPreviewSize.Height);

				// This is the output Surface we need to start preview.
				Surface surface = new Surface(texture);

				// We set up a CaptureRequest.Builder with the output Surface.
				mPreviewRequestBuilder = mCameraDevice
						.CreateCaptureRequest(CameraTemplate.Preview);
				mPreviewRequestBuilder.AddTarget(surface);

				// Here, we create a CameraCaptureSession for camera preview.
				List<Surface> jlist = new List<Surface>();
				jlist.Add(surface);
				// The reader's surface joins the session, so requests other than the preview,
				// which targets only the texture, can send frames to it.
				jlist.Add(mImageReader.Surface);

				// A null handler delivers the session callbacks on the calling thread's looper.
				mCameraDevice.CreateCaptureSession(jlist,
						 new CameraCaptureSessionCallback(this), null
				);
			}
			catch (CameraAccessException e)
			{
				e.PrintStackTrace();
			}
		}

		public void ConfigureTransform(int viewWidth, int viewHeight)
		{
			Activity activity = this.Activity;
			// Returns with no transform set when called before a preview size exists.
			if (null == mTextureView || null == mPreviewSize || null == activity)
			{
				return;
			}

			// SurfaceOrientation values run 0 to 3 for 0, 90, 180 and 270 degrees.
			int rotation = (int)activity.WindowManager.DefaultDisplay.Rotation;

			Matrix matrix = new Matrix();

			RectF viewRect = new RectF(0, 0, viewWidth, viewHeight);
			RectF bufferRect = new RectF(0, 0, mPreviewSize.Width, mPreviewSize.Height);
			float centerX = viewRect.CenterX();
			float centerY = viewRect.CenterY();
			// At 90 and 270 degrees the buffer is fitted to the view and turned back by -90 or +90
			// degrees.
			if ((int)SurfaceOrientation.Rotation90 == rotation || (int)SurfaceOrientation.Rotation270 == rotation)
			{
				bufferRect.Offset(centerX - bufferRect.CenterX(), centerY - bufferRect.CenterY());
				matrix.SetRectToRect(viewRect, bufferRect, Matrix.ScaleToFit.Fill);
				// The larger ratio makes the preview fill the view; for a 1920x1080 view and a
				// 1920x1080 preview the scale is max(1, 1) = 1.
				float scale = Java.Lang.Math.Max(
						(float)viewHeight / mPreviewSize.Height,
						(float)viewWidth / mPreviewSize.Width);
				matrix.PostScale(scale, scale, centerX, centerY);
				// 90 * (rotation - 2) gives -90 for Rotation90 (1) and +90 for Rotation270 (3).
				matrix.PostRotate(90 * (rotation - 2), centerX, centerY);
			}
			else if ((int)SurfaceOrientation.Rotation180 == rotation)
			{
				// At 180 degrees the image is only turned; no scaling is needed because width and
				// height keep their axes.
				matrix.PostRotate(180, centerX, centerY);
			}
			mTextureView.SetTransform(matrix);
		}

		// Handling of QR detection.

		public void ReceiveDetections(Barcode barcode)
		{
			string QRData = barcode.RawValue;

			// Make sure that the same QR code isn't being scanned over and over again
			if (QRData != logic.AndroidSystemManager.Instance.GetLastScannedQR() || mLastScannedQRDateTime < DateTime.UtcNow.AddSeconds(-5))
			{
				logic.AndroidSystemManager.Instance.SetLastScannedQR(QRData);
				mLastScannedQRDateTime = DateTime.UtcNow;

				// Handling runs on a pool thread, so the UI changes in the handler go through
				// RunOnUiThread.
				Task.Run(async () =>
				{
					await HandleScanResult(QRData);
				});
			}
		}

		private async Task HandleScanResult (string pScannedQRcode)
        {
			// The bottom text is set back to white before the result is handled.
			SetDescriptionTextColor(Android.Graphics.Color.White);
			await logic.AndroidSystemManager.Instance.HandleScanResult(pScannedQRcode, this.Activity);
		}

		void SetDescriptionTextColor(Android.Graphics.Color TextColor)
		{
			
			// Skipped when the fragment is no longer attached to an activity.
			if(Activity != null)
				Activity.RunOnUiThread(() => {
				bottomTextView.SetTextColor(TextColor);
			});
		}
	}
}
