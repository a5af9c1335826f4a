// Stand-in for the ArabicSupport plug-in: shaping Arabic glyphs is the renderer's part, so the text stays as it is.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string text) { return text; }
    }
}
