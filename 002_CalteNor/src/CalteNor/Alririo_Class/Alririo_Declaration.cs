/*
 * Shared integer codes and link constants: display modes mirror (0) and extended (1), and codes
 * telling a page whether it was reached from the main page or the display page.
 */
namespace CalteNor.Alririo_Class
{
    public class Alririo_Declaration
    {
        public const int DISPLAY_MIRROR = 0;
        public const int DISPLAY_EXTENDED = 1;
        public const string ALRIRIO_PRIVACY_LINK = "https://www.vendor.example/privacy";
        public const string SCREEN_CASTING_FAQ_LINK = @"https://downloads.vendor.example/supportfiles/files/support/AlveRa/prod/AlveRa_QA.html";
        public const int PAGE_NAVI_FROM_MAIN_PAGE = 0;
        public const int PAGE_NAVI_FROM_DISPLAY_PAGE = 1;
    }
}
