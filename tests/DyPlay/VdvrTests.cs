using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using Melvilix.weldeTo.DyPlayControl.Vdvr;
using weldeTo.weldeTo.MySocket;
using Xunit;

namespace Tests.DyPlay
{
    public class VdvrTests
    {
        // The renderer stand-in (bin/libDyVdvr.so) counts the frames play() was handed per camera.
        [DllImport("DyVdvr.dll")]
        private static extern int DyVdvr_frames(int iNo);

        private static byte[] VideoFrame(byte channel)
        {
            return ByteBase.SnedByte(0x73, "13800000001", new byte[] { channel, 0x10, 0x20, 0x30 });
        }

        [Fact]
        public void QueuedFramesReachTheRendererAtTheFrameRate()
        {
            using (DYVdvr pane = new DYVdvr())
            {
                pane.iPanelNo = 8;   // renderer camera 9, apart from the DyPlay panes (1-4) and its audio (32)
                pane.iFrame = 10;
                pane.DYVdvrInit();
                Stopwatch watch = Stopwatch.StartNew();
                for (int i = 0; i < 5; i++)
                {
                    pane.addQueue(VideoFrame(0));
                }
                while (DyVdvr_frames(9) < 5 && watch.ElapsedMilliseconds < 5000)
                {
                    Thread.Sleep(10);
                }
                pane.DYVdvrUnInit();
                Assert.Equal(5, DyVdvr_frames(9));
                // 10 frames a second: the fifth is handed over no sooner than 0.4 s after the first.
                Assert.True(watch.ElapsedMilliseconds >= 400, watch.ElapsedMilliseconds + " ms");
            }
        }
    }
}
