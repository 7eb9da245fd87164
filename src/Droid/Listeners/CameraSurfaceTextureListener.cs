/*
 * Bridges TextureView surface events to VisionFragment. The camera is opened once the preview
 * surface exists, and only the transform is recomputed when the surface is resized.
 */
using System;
using Android.Graphics;
using Android.Views;
using Ixnezo.Droid.Fragments;

namespace Ixnezo.Droid.Listeners
{
    class CameraSurfaceTextureListener : Java.Lang.Object, TextureView.ISurfaceTextureListener
    {
        readonly VisionFragment owner;

        public CameraSurfaceTextureListener(VisionFragment owner)
        {
            this.owner = owner ?? throw new ArgumentNullException("owner");
        }

        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
            owner.OpenCamera(width, height);           
        }

        /// <summary>
        /// Returning true tells TextureView that the listener does no more work on the surface, so
        /// the view releases the SurfaceTexture itself.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
            // A resize leaves the camera open and only reapplies the preview transform for the new
            // width and height.
            owner.ConfigureTransform(width, height);
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {            
        }
    }
}
