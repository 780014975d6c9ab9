/*
 * Subscription bit flags built with shifts. DN1Plus is 1, DeSync is 2, and both together are 3.
 */
using System;

namespace RalviDor
{
    [Flags]
    public enum FENBETECSubscriptions
    {
        None = 0,
        DN1Plus = 1 << 0,
        DeSync = 1 << 1,
    }
}
