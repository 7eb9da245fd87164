/*
 * Camera2 device state callback that hands the opened, disconnected or failed CameraDevice back to
 * VisionFragment. It writes the fragment's mCameraDevice field and releases its
 * mCameraOpenCloseLock in each of the three outcomes.
 */
using System;
using Android.Hardware.Camera2;
using Ixnezo.Droid.Fragments;

namespace Ixnezo.Droid.Listeners
{
    public class CameraStateListener : CameraDevice.StateCallback
    {
        readonly VisionFragment owner;

        public CameraStateListener(VisionFragment owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            this.owner = owner;
        }

        public override void OnOpened(CameraDevice cameraDevice)
        {
            // This method is called when the camera is opened.  We start camera preview here.
            owner.mCameraOpenCloseLock.Release();
            // The device is stored before CreateCameraPreviewSession runs, so the fragment already
            // holds it while the session is built.
            owner.mCameraDevice = cameraDevice;
            owner.CreateCameraPreviewSession();
        }

        public override void OnDisconnected(CameraDevice cameraDevice)
        {
            // Releasing the lock first means whoever acquired it for the open is not left blocked,
            // whatever the outcome.
            owner.mCameraOpenCloseLock.Release();
            cameraDevice.Close();
            owner.mCameraDevice = null;
        }

        public override void OnError(CameraDevice cameraDevice, CameraError error)
        {
            owner.mCameraOpenCloseLock.Release();
            cameraDevice.Close();
            owner.mCameraDevice = null;

            if (owner == null)
                return;

            // On error the hosting activity is finished; the null-conditional call covers a
            // fragment that has no activity.
            var activity = owner.Activity;
            activity?.Finish();
        }
    }
}
