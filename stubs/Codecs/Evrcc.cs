// Stand-in for the EVRC voice codec (Evrcc.evrcc), which is not served. It holds only the members
// AudioManager (RalvaRo) calls. A "packet" here is the 16-bit PCM samples themselves, little-endian,
// so decoding a packet gives back exactly the samples that were encoded.
using System;
using System.Threading;

namespace Evrcc
{
    public static class evrcc
    {
        private static int handles;

        /// <summary>Opens an encoder; the rate and mode arguments have no effect here.</summary>
        public static IntPtr evrc_encoder_init(int maxRate, int minRate, int noiseSuppression)
        {
            return new IntPtr(Interlocked.Increment(ref handles));
        }

        public static IntPtr evrc_decoder_init()
        {
            return new IntPtr(Interlocked.Increment(ref handles));
        }

        /// <summary>Encodes pcmCount samples into packet; returns the packet's length, or -1 when packet is too small.</summary>
        public static int evrc_encoder_encode_to_packet(IntPtr encoder, short[] pcm, uint pcmCount, byte[] packet, uint packetSize)
        {
            int bytes = (int)pcmCount * 2;
            if (encoder == IntPtr.Zero || bytes > packetSize || bytes > packet.Length) return -1;
            Buffer.BlockCopy(pcm, 0, packet, 0, bytes);
            return bytes;
        }

        /// <summary>Decodes a packet into pcm; returns the number of samples, at most pcmSize.</summary>
        public static int evrc_decoder_decode_from_packet(IntPtr decoder, byte[] packet, uint packetSize, short[] pcm, uint pcmSize)
        {
            if (decoder == IntPtr.Zero) return -1;
            int samples = (int)Math.Min(Math.Min(packetSize, (uint)packet.Length) / 2, Math.Min(pcmSize, (uint)pcm.Length));
            Buffer.BlockCopy(packet, 0, pcm, 0, samples * 2);
            return samples;
        }
    }
}
