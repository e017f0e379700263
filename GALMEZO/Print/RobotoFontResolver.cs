using PdfSharpCore.Fonts;
using System.IO;

namespace GALMEZO.Print
{
    /// <summary>
    /// The Roboto font the program ships (Resources/Roboto-*.ttf) for PdfSharpCore, which takes its fonts from a resolver.
    /// </summary>
    public class RobotoFontResolver : IFontResolver
    {
        public string DefaultFontName => "Roboto";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Every family maps to Roboto. Only regular and bold faces exist, so italic is
            // simulated.
            return new FontResolverInfo(isBold ? "Roboto-Bold" : "Roboto-Regular", false, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            // Face names from ResolveTypeface must match embedded resource names, e.g.
            // GALMEZO.Resources.Roboto-Bold.ttf.
            using (Stream resource = typeof(RobotoFontResolver).Assembly.GetManifestResourceStream("GALMEZO.Resources." + faceName + ".ttf"))
            using (MemoryStream ms = new MemoryStream())
            {
                resource.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
