// Stand-in for the AMR voice codec (Amrcc.amrcc), which is not served. AudioManager (RalvaRo) only
// opens an encoder with it and never encodes, so that is all it holds.
using System;

namespace Amrcc
{
    public static class amrcc
    {
        /// <summary>Opens an encoder; dtx has no effect here.</summary>
        public static IntPtr EncoderAmrInit(int dtx)
        {
            return new IntPtr(1);
        }
    }
}
