/*
 * Java comparator that orders camera Size objects by pixel area, for use with Java collection
 * helpers.
 */
using System;
using Android.Util;
using Java.Lang;
using Java.Util;

namespace Ixnezo.Droid.logic
{
    class CompareSizesByArea : Java.Lang.Object, IComparator
    {
        public int Compare(Java.Lang.Object lhs, Java.Lang.Object rhs)
        {
            var lhsSize = (Size)lhs;
            var rhsSize = (Size)rhs;
        
            // Areas are computed in long to avoid int overflow. For example, 1920×1080 = 2073600
            // against 1280×720 = 921600 gives a signum of 1.
            return Long.Signum((long)lhsSize.Width * lhsSize.Height -
                               (long)rhsSize.Width * rhsSize.Height);
        }
    }
}
