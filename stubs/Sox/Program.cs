// Small replacement of SoX (Sound eXchange, http://sox.sourceforge.net/), written here from its one caller,
// SoundsPage.ConvertSound (not SoX's code). It does only the conversion the program asks for:
//     -V4 "<in>" -t u1 "<out>" remix 1 gain -6 rate -v -I -a 14000 lowpass 6000 norm dither
// the first channel of a WAV file, at 14 kHz, low-passed at 6 kHz, normalised, dithered, as unsigned 8-bit mono raw data.
// NAudio reads and resamples. The build puts it beside GALMEZO.exe as Resources\dsp.dll; the real SoX can take its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

static class Program
{
    static void Main(string[] args)
    {
        var samples = new List<float>();
        using (var reader = new WaveFileReader(args[1]))
        {
            var firstChannel = new MultiplexingSampleProvider(new[] { reader.ToSampleProvider() }, 1); // remix 1
            var resampled = new WdlResamplingSampleProvider(firstChannel, 14000);                       // rate 14000
            var lowpass = BiQuadFilter.LowPassFilter(14000, 6000, 0.7071f);                              // lowpass 6000 (two poles, Butterworth)
            var buffer = new float[14000];
            int read;
            while ((read = resampled.Read(buffer, 0, buffer.Length)) > 0)
                samples.AddRange(buffer.Take(read).Select(lowpass.Transform));
        }
        // gain -6 only gives SoX headroom before norm; in floats norm alone gives the same: the peak at full scale
        var peak = samples.Select(Math.Abs).DefaultIfEmpty().Max();
        var scale = peak > 0 ? 128 / peak : 0;
        var random = new Random();
        // dither (triangular, one 8-bit step) and -t u1 (unsigned 8-bit, silence 128)
        File.WriteAllBytes(args[4], samples.Select(s => (byte)Math.Max(0, Math.Min(255, Math.Round(128 + s * scale + random.NextDouble() - random.NextDouble())))).ToArray());
    }
}
