/*
 * Holds the update-check cast addresses and picks the one to use, which is production unless the
 * registry reader replaces it.
 */
namespace AlveRa.Alririo_Class
{
    public class Alririo_OTA_Declare
    {
        public const string UPDATE_CHECK_LINK_UAT = "https://downloads.example/supportfiles/files/support/AlveRa/uat/AlveRa_version.xml";
        public const string UPDATE_CHECK_LINK_PROD = "https://downloads.example/supportfiles/files/support/AlveRa/prod/AlveRa_version.xml";
        public const string UPDATE_CHECK_LINK_CURRENT = "https://downloads.example/supportfiles/files/support/AlveRa/prod/AlveRa_version.xml";

        public static string UPDATE_CHECK_LINK = "https://downloads.example/supportfiles/files/support/AlveRa/prod/AlveRa_version.xml";

        /// <summary>
        /// get primary link and update link types;
        /// </summary>
        /// <returns></returns>
        public static string Get_Update_Check_Link()
        {
            // Passed by ref, so Get_OTA_Link can overwrite the production default; whatever value
            // it leaves is returned.
            string update_check_link = UPDATE_CHECK_LINK_PROD;
            CalteNor.Alririo_Class.Alririo_ReadWriteRegistry.Get_OTA_Link(ref update_check_link);
            return update_check_link;
        }
    }
}
