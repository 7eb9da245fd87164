/*
 * Camera2 capture callback that feeds both completed and partial capture results into one step of
 * the owning VisionFragment's capture state machine. It reads and advances the fragment's shared
 * mState field. A result changes something only while mState equals STATE_WAITING_PRECAPTURE; in
 * every other state results are ignored.
 */
using System;
using Android.Hardware.Camera2;
using Ixnezo.Droid.Fragments;
using static Android.Hardware.Camera2.CameraCaptureSession;

namespace Ixnezo.Droid.Listeners
{
    public class CameraCaptureListener : CaptureCallback
    {
        readonly VisionFragment owner;

        /// <summary>
        /// Null is rejected here because every callback dereferences the owner without checking it
        /// again.
        /// </summary>
        public CameraCaptureListener(VisionFragment owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            this.owner = owner;
        }

        public override void OnCaptureCompleted(CameraCaptureSession session, CaptureRequest request, TotalCaptureResult result)
        {        
            Process(result);
        }

        /// <summary>
        /// Partial results take the same path, so an auto-exposure state that arrives before the
        /// capture completes can advance the state early.
        /// </summary>
        public override void OnCaptureProgressed(CameraCaptureSession session, CaptureRequest request, CaptureResult partialResult)
        {
            Process(partialResult);
        }

        void Process(CaptureResult result)
        {
            switch (owner.mState)
            {
                // Waiting for precapture moves on to waiting for non-precapture when auto-exposure
                // reports Precapture or FlashRequired, or when the result carries no AE state at
                // all. Other states are left unchanged.
                case VisionFragment.STATE_WAITING_PRECAPTURE: {

                    // The AE state comes back boxed as a Java Integer, so a result without that
                    // key yields null rather than a number.
                    var aeState = (Java.Lang.Integer)result.Get(CaptureResult.ControlAeState);
                    if (aeState == null ||
                        aeState.IntValue() == (int)ControlAEState.Precapture ||
                        aeState.IntValue() == (int)ControlAEState.FlashRequired)
                    {
                        owner.mState = VisionFragment.STATE_WAITING_NON_PRECAPTURE;
                    }

                    break;
                }
            }
        }
    }
}
