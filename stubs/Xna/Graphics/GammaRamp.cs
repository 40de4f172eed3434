// Stand-in for XNA 3.1: GammaRamp, the device's 256-entry color correction curves.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Red, green and blue ramps of 256 entries each; linear by default.</summary>
    public sealed class GammaRamp
    {
        private short[] red = new short[256], green = new short[256], blue = new short[256];

        internal GammaRamp()
        {
            for (int i = 0; i < 256; i++)
                red[i] = green[i] = blue[i] = unchecked((short)(i * 257));
        }

        public short[] GetRed() { return (short[])red.Clone(); }
        public short[] GetGreen() { return (short[])green.Clone(); }
        public short[] GetBlue() { return (short[])blue.Clone(); }
        public void SetRed(short[] value) { red = (short[])value.Clone(); }
        public void SetGreen(short[] value) { green = (short[])value.Clone(); }
        public void SetBlue(short[] value) { blue = (short[])value.Clone(); }

        internal GammaRamp Clone()
        {
            GammaRamp copy = new GammaRamp();
            copy.SetRed(red);
            copy.SetGreen(green);
            copy.SetBlue(blue);
            return copy;
        }
    }
}
