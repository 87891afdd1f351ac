// Plain stand-in for ArabicSupport's ArabicFixer: right-to-left reshaping is not done; the text
// comes back as given.
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers) { return str; }
    }
}
