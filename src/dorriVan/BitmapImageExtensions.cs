/*
 * Loads a BitmapImage from a stream through an in-memory copy, so the caller's stream isn't needed
 * after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO;

namespace dorriVan
{
    public static class BitmapImageExtensions
    {
        public static void SetSource(this BitmapImage bitmap, Stream streamSource)
        {
            bitmap.BeginInit();
            MemoryStream m = new MemoryStream();
            streamSource.CopyTo(m);
            // CopyTo leaves the copy at its end; it must be rewound before decoding.
            m.Position = 0;
            bitmap.StreamSource = m;
            bitmap.EndInit();
        }
    }
}
