/*
 * COM interface for a barcode scanner that exposes only an Initialize call.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("A170255C-3001-48C6-B292-28674DD4E07C")]
    [ComVisible(true)]
    public interface IDPMBarcodeScan
    {
        void Initialize();
    }
}
