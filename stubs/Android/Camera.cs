// Stand-in for Android's Camera2 API (one back camera that draws what the phone holds in front of
// it into its preview surfaces), ImageReader, and Play Services (Common, Vision barcode detection
// decoding QR codes with ZXing.Net).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Graphics;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.Hardware.Camera2.Params
{
    public class StreamConfigurationMap : Java.Lang.Object
    {
        /// <summary>
        /// This always returns the same three sizes for any class or format, unlike Android, where
        /// the sizes depend on the camera hardware.
        /// </summary>
        public Android.Util.Size[] GetOutputSizes(Java.Lang.Class pClass) =>
            new[] { new Android.Util.Size(1920, 1080), new Android.Util.Size(1280, 720), new Android.Util.Size(640, 480) };
        public Android.Util.Size[] GetOutputSizes(int pFormat) => GetOutputSizes((Java.Lang.Class)null);
    }
}

namespace Android.Hardware.Camera2
{
    public enum LensFacing { Front = 0, Back = 1, External = 2 }
    public enum CameraTemplate { Preview = 1 }
    public enum CameraError { CameraInUse = 1 }
    public enum ControlAEState { Inactive = 0, Searching = 1, Converged = 2, Locked = 3, FlashRequired = 4, Precapture = 5 }

    public class CameraAccessException : Java.Lang.Exception
    {
        public CameraAccessException(string pMessage) : base(pMessage) { }
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        public sealed class Key : Java.Lang.Object { }
        public static readonly Key LensFacing = new Key();
        public static readonly Key SensorOrientation = new Key();
        public static readonly Key ScalerStreamConfigurationMap = new Key();

        /// <summary>
        /// The values are fixed: a back-facing camera with a sensor orientation of 90, and any
        /// other key gives null.
        /// </summary>
        public Java.Lang.Object Get(Key pKey) =>
            pKey == LensFacing ? new Java.Lang.Integer((int)Camera2.LensFacing.Back)
            : pKey == SensorOrientation ? new Java.Lang.Integer(90)
            : pKey == ScalerStreamConfigurationMap ? new Params.StreamConfigurationMap()
            : null;
    }

    public class CaptureResult : Java.Lang.Object
    {
        public sealed class Key : Java.Lang.Object { }
        public static readonly Key ControlAeState = new Key();
        /// <summary>
        /// Auto-exposure always reports Converged in this stub, whatever the request.
        /// </summary>
        public Java.Lang.Object Get(Key pKey) => pKey == ControlAeState ? new Java.Lang.Integer((int)ControlAEState.Converged) : null;
    }

    public class TotalCaptureResult : CaptureResult { }

    public class CaptureRequest : Java.Lang.Object
    {
        public sealed class Key : Java.Lang.Object { }
        public static readonly Key ControlAfTrigger = new Key();

        internal readonly List<Surface> mTargets;
        internal readonly Dictionary<Key, Java.Lang.Object> mValues;
        CaptureRequest(List<Surface> pTargets, Dictionary<Key, Java.Lang.Object> pValues) { mTargets = pTargets; mValues = pValues; }

        public class Builder : Java.Lang.Object
        {
            readonly List<Surface> mTargets = new List<Surface>();
            readonly Dictionary<Key, Java.Lang.Object> mValues = new Dictionary<Key, Java.Lang.Object>();
            public void AddTarget(Surface pSurface) => mTargets.Add(pSurface);
            public void Set(Key pKey, Java.Lang.Object pValue) => mValues[pKey] = pValue;
            public CaptureRequest Build() => new CaptureRequest(mTargets.ToList(), new Dictionary<Key, Java.Lang.Object>(mValues));
        }
    }

    public class CameraManager : Java.Lang.Object
    {
        public string[] GetCameraIdList() => new[] { "0" };

        public CameraCharacteristics GetCameraCharacteristics(string pCameraId) =>
            pCameraId == "0" ? new CameraCharacteristics() : throw new ArgumentException("unknown camera " + pCameraId);

        public void OpenCamera(string pCameraId, CameraDevice.StateCallback pCallback, Handler pHandler)
        {
            if (!Device.Current.IsGranted(Android.Manifest.Permission.Camera))
            {
                throw new Java.Lang.Exception("SecurityException: camera permission not granted");
            }
            var lDevice = new CameraDevice(pCameraId);
            Device.Current.Post(() => pCallback.OnOpened(lDevice));
        }
    }

    public class CameraDevice : Java.Lang.Object
    {
        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnOpened(CameraDevice camera);
            public abstract void OnDisconnected(CameraDevice camera);
            public abstract void OnError(CameraDevice camera, CameraError error);
        }

        internal bool mClosed;
        CameraCaptureSession mSession;
        public string Id { get; }
        internal CameraDevice(string pId) { Id = pId; }

        public CaptureRequest.Builder CreateCaptureRequest(CameraTemplate pTemplate) =>
            mClosed ? throw new CameraAccessException("camera closed") : new CaptureRequest.Builder();

        public void CreateCaptureSession(IList<Surface> pOutputs, CameraCaptureSession.StateCallback pCallback, Handler pHandler)
        {
            if (mClosed)
            {
                throw new CameraAccessException("camera closed");
            }
            mSession?.Close();
            mSession = new CameraCaptureSession(this, pOutputs.ToList());
            var lSession = mSession;
            Device.Current.Post(() => pCallback.OnConfigured(lSession));
        }

        public void Close()
        {
            mClosed = true;
            mSession?.Close();
        }
    }

    public class CameraCaptureSession : Java.Lang.Object
    {
        public abstract class StateCallback : Java.Lang.Object
        {
            public abstract void OnConfigured(CameraCaptureSession session);
            public abstract void OnConfigureFailed(CameraCaptureSession session);
        }

        public abstract class CaptureCallback : Java.Lang.Object
        {
            public virtual void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result) { }
            public virtual void OnCaptureProgressed(CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult) { }
        }

        readonly CameraDevice mDevice;
        readonly List<Surface> mOutputs;
        Timer mRepeating;
        bool mClosed;

        internal CameraCaptureSession(CameraDevice pDevice, List<Surface> pOutputs) { mDevice = pDevice; mOutputs = pOutputs; }

        void Check(CaptureRequest pRequest)
        {
            if (mClosed || mDevice.mClosed)
            {
                throw new CameraAccessException("session closed");
            }
            if (pRequest.mTargets.Any(t => !mOutputs.Contains(t)))
            {
                throw new ArgumentException("request target is not a session output");
            }
        }

        /// <summary>Draws what the camera sees into the request's targets, ten times a second, until stopped.</summary>
        public int SetRepeatingRequest(CaptureRequest pRequest, CaptureCallback pCallback, Handler pHandler)
        {
            Check(pRequest);
            mRepeating?.Dispose();
            // The capture callback is never called for these frames, and the returned id is always
            // 1, unlike Android, which reports each capture and returns a new sequence id per
            // request.
            mRepeating = new Timer(_ =>
            {
                var lFrame = Device.Current.CameraFrame();
                foreach (var lTarget in pRequest.mTargets.Where(t => t.mTexture != null))
                {
                    lTarget.mTexture.mFrame = lFrame;
                }
            }, null, 0, 100);
            return 1;
        }

        public int Capture(CaptureRequest pRequest, CaptureCallback pCallback, Handler pHandler)
        {
            Check(pRequest);
            Device.Current.Post(() => pCallback?.OnCaptureCompleted(this, pRequest, new TotalCaptureResult()));
            return 2;
        }

        public void Close()
        {
            mClosed = true;
            mRepeating?.Dispose();
            mRepeating = null;
        }
    }
}

namespace Android.Media
{
    public class ImageReader : Java.Lang.Object
    {
        public Surface Surface { get; } = new Surface();
        /// <summary>
        /// The size, format and image count are ignored in this stub.
        /// </summary>
        public static ImageReader NewInstance(int pWidth, int pHeight, ImageFormatType pFormat, int pMaxImages) => new ImageReader();
        public void Close() { }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Play Services always reports as available here, unlike the real library, which checks
        /// the device.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Android.Content.Context pContext) => ConnectionResult.Success;
        public bool IsUserResolvableError(int pCode) => false;
    }
}

namespace Android.Gms.Vision
{
    public class Frame : Java.Lang.Object
    {
        internal Bitmap mBitmap;
        public class Builder : Java.Lang.Object
        {
            readonly Frame mFrame = new Frame();
            public Builder SetBitmap(Bitmap pBitmap) { mFrame.mBitmap = pBitmap; return this; }
            public Frame Build() => mFrame;
        }
    }
}

namespace Android.Gms.Vision.Barcodes
{
    public enum BarcodeFormat { QrCode = 256 }

    public class Barcode : Java.Lang.Object
    {
        public string RawValue { get; internal set; }
    }

    public class BarcodeDetector : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder(Android.Content.Context pContext) { }
            /// <summary>
            /// The requested formats are ignored; Detect looks for QR codes only.
            /// </summary>
            public Builder SetBarcodeFormats(BarcodeFormat pFormats) => this;
            public BarcodeDetector Build() => new BarcodeDetector();
        }

        /// <summary>Decodes the QR codes in the frame's bitmap.</summary>
        public Android.Util.SparseArray Detect(Frame pFrame)
        {
            var lResult = new Android.Util.SparseArray();
            var lBitmap = pFrame.mBitmap;
            var lReader = new ZXing.BarcodeReaderGeneric();
            lReader.Options.PossibleFormats = new[] { ZXing.BarcodeFormat.QR_CODE };
            var lDecoded = lReader.Decode(new ZXing.RGBLuminanceSource(lBitmap.Pixels, lBitmap.Width, lBitmap.Height, ZXing.RGBLuminanceSource.BitmapFormat.Gray8));
            if (lDecoded != null)
            {
                lResult.Put(0, new Barcode { RawValue = lDecoded.Text });
            }
            return lResult;
        }
    }
}
