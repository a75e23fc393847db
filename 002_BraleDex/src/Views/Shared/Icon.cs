/*
 * Lets views name a glyph instead of writing its escape sequence. Each constant is a single UTF-16
 * character, so it shows as an icon only when drawn in the FontAwesome font, as RoundedButton
 * arranges by setting FontFamily on its FontImageSource; in any other font it shows as whatever
 * that font maps the character to.
 */
namespace BraleDex.Views.Shared
{
    /// <summary>
    /// FontAwesome 4.7 glyphs shown through FontAwesomeIcon; each constant is the glyph's code
    /// point in the FontAwesome font.
    /// </summary>
    public static class Icon
    {
        public const string FABell = "\uf0f3";
        public const string FABellO = "\uf0a2";
        public const string FABuildingO = "\uf0f7";
        public const string FACamera = "\uf030";
        public const string FACheck = "\uf00c";
        public const string FAChevronRight = "\uf054";
        public const string FACircle = "\uf111";
        public const string FAClockO = "\uf017";
        public const string FAEllipsisV = "\uf142";
        public const string FAInfoCircle = "\uf05a";
        public const string FAGavel = "\uf0e3";
        public const string FALevelDown = "\uf149";
        public const string FALevelUp = "\uf148";
        public const string FALock = "\uf023";
        public const string FAMoney = "\uf0d6";
        public const string FAPayPal = "\uf1ed";
        public const string FAQrcode = "\uf029";
        public const string FARoad = "\uf018";
        public const string FAStar = "\uf005";
        public const string FAStarHalfO = "\uf123";
        public const string FAStarO = "\uf006";
        public const string FAUser = "\uf007";
    }
}
