using Android.Hardware.Camera2;
using Ixnezo.Droid.Fragments;

namespace Ixnezo.Droid.Listeners
{
    /// <summary>
    /// Session callback that starts the repeating preview request once the session is configured.
    /// </summary>
    public class CameraCaptureSessionCallback : CameraCaptureSession.StateCallback
    {
        readonly VisionFragment owner;

        public CameraCaptureSessionCallback(VisionFragment owner)
        {
            this.owner = owner;
        }

        public override void OnConfigured(CameraCaptureSession session)
        {
            // The camera was closed while the session was being configured.
            if (owner.mCameraDevice == null)
                return;

            owner.mCaptureSession = session;
            try
            {
                owner.mPreviewRequest = owner.mPreviewRequestBuilder.Build();
                owner.mCaptureSession.SetRepeatingRequest(owner.mPreviewRequest, owner.mCaptureCallback, owner.mBackgroundHandler);
            }
            catch (CameraAccessException e)
            {
                e.PrintStackTrace();
            }
        }

        public override void OnConfigureFailed(CameraCaptureSession session)
        {
        }
    }
}
