namespace AlveRa.Alririo_Class
{
    class Alririo_Write_Log
    {
        public static void Log_Result_to_File(string log, bool append = true)
        {
        }
    }
}
