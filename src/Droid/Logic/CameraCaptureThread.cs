/*
 * Java thread that repeatedly asks VisionFragment to detect a barcode, once per second, until
 * disposed.
 */
using System.Threading;
using Ixnezo.Droid.Fragments;
using Java.Lang;

namespace Ixnezo.Droid.logic
{
    class CameraCaptureThread : Java.Lang.Thread
    {
        bool loop;
        readonly VisionFragment owner;
        public CameraCaptureThread(VisionFragment owner)
        {
            this.owner = owner;
            loop = true;
        }

        /// <summary>
        /// Clearing loop makes Run exit after its current detection and sleep.
        /// </summary>
        public void Dispose()
        {
            loop = false;
            base.Dispose();
        }

        public override void Run()
        {
            while (loop)
            {
                owner.DetectBarcode();
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
