/*
 * Stores the app's per-user settings as named values under one HKEY_CURRENT_USER subkey and reads
 * them back. Each setter opens or creates the subkey with write access and writes one value. It
 * returns false only if the key can't be obtained, and any write error passes up to the caller.
 * Each getter opens the subkey read-only and catches every failure, so a missing key, a missing
 * value or text that won't parse all yield a default instead of an exception. The bool result (or,
 * for the first-launch flag, the value itself) tells the caller whether a stored value was
 * actually read.
 */
using Microsoft.Win32;
using System;

namespace CalteNor.Alririo_Class
{
    public class Alririo_ReadWriteRegistry
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER, so every setting is per Windows user; all getters and
        /// setters share this key, and since the field is public and not readonly, changing it
        /// redirects all of them.
        /// </summary>
        public static string APP_SETTING_LOCATION = "SOFTWARE\\Alririo\\AlveRa\\AppSetting";

        /// <summary>
        /// SetValue with a bool stores it as a string value, "True" or "False", which is why the
        /// getters read it back through ToString and Convert.ToBoolean.
        /// </summary>
        public static bool Set_Is1stLaunch(bool IsEnabled)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(APP_SETTING_LOCATION);
            if (rk != null)
            {
                try
                {
                    rk.SetValue("AppLaunch", IsEnabled);
                    rk.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// Defaults to true, meaning first launch, whenever nothing usable is stored. That covers
        /// no key, no AppLaunch value (GetValue returns null, ToString throws and the catch answers
        /// true) and text Convert.ToBoolean can't parse; a stored "False" yields false.
        /// </summary>
        public static bool Get_Is1stLaunch()
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk == null)
                    {
                        return true;
                    }
                    bool retval = Convert.ToBoolean(rk.GetValue("AppLaunch").ToString());
                    rk.Close();
                    return retval;
                }
            }
            catch
            {
                return true;
            }
        }

        public static bool Set_RunAsStartUp(bool IsEnabled)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(APP_SETTING_LOCATION);
            if (rk != null)
            {
                try
                {
                    rk.SetValue("RunAsStartUp", IsEnabled);
                    rk.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// IsEnabled is assigned on every path. The result is true only when the key exists and
        /// RunAsStartUp parses; a missing value throws inside the try and ends as false and false.
        /// </summary>
        public static bool Get_RunAsStartUp(ref bool IsEnabled)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        IsEnabled = Convert.ToBoolean(rk.GetValue("RunAsStartUp").ToString());
                        rk.Close();
                        return true;
                    }
                    IsEnabled = false;
                    return false;
                }
            }
            catch
            {
                IsEnabled = false;
                return false;
            }

        }
        public static bool Set_PinnedDeviceName(string DeviceName)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(APP_SETTING_LOCATION);
            if (rk != null)
            {
                try
                {
                    rk.SetValue("PinnedDevice", DeviceName);
                    rk.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// On any failure DeviceName becomes the empty string, so callers can check either the
        /// return value or the length.
        /// </summary>
        public static bool Get_PinnedDeviceName(ref string DeviceName)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        DeviceName = rk.GetValue("PinnedDevice").ToString();
                        rk.Close();
                        return true;
                    }
                    DeviceName = "";
                    return false;
                }
            }
            catch
            {
                DeviceName = "";
                return false;
            }
        }

        /// <summary>
        /// Only reads; returns true only if a Language value already exists in the key, otherwise
        /// language_code is the empty string.
        /// </summary>
        public static bool Get_Language(ref string language_code)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        language_code = rk.GetValue("Language").ToString();
                        rk.Close();
                        return true;
                    }
                    language_code = "";
                    return false;
                }
            }
            catch
            {
                language_code = "";
                return false;
            }
        }

        /// <summary>
        /// Unlike the other getters, the fallback is not empty. When the key or the UpdatePath
        /// value is missing, UpdatePath gets the built-in default update manifest address and the
        /// result is false, so callers get a usable path either way.
        /// </summary>
        public static bool Get_OTA_Link(ref string UpdatePath)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        UpdatePath = rk.GetValue("UpdatePath").ToString();
                        rk.Close();
                        return true;
                    }
                    UpdatePath = @"https://downloads.vendor.example/supportfiles/files/support/AlveRa/prod/AlveRa_version.xml";
                    return false;
                }
            }
            catch
            {
                UpdatePath = @"https://downloads.vendor.example/supportfiles/files/support/AlveRa/prod/AlveRa_version.xml";
                return false;
            }
        }

        public static bool Set_SwitchHWEncoder(bool IsEnabled)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(APP_SETTING_LOCATION);
            if (rk != null)
            {
                try
                {
                    rk.SetValue("HWEncoder", IsEnabled);
                    rk.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        public static bool Get_SwitchHWEncoder(ref bool IsEnabled)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        IsEnabled = Convert.ToBoolean(rk.GetValue("HWEncoder").ToString());
                        rk.Close();
                        return true;
                    }
                    IsEnabled = false;
                    return false;
                }
            }
            catch
            {
                IsEnabled = false;
                return false;
            }
        }

        /// <summary>
        /// Stored as an int, so it becomes a DWORD value rather than text.
        /// </summary>
        public static bool Set_FPS(int fps)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(APP_SETTING_LOCATION);
            if (rk != null)
            {
                try
                {
                    rk.SetValue("FPS", fps);
                    rk.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the DWORD back through its text form and Convert.ToUInt16, so anything non-numeric
        /// or outside 0..65535 throws into the catch. Every failure, including a missing key or
        /// value, sets fps to 30 and returns false. For example, stored 60 gives 60 and true, and
        /// stored -1 gives 30 and false.
        /// </summary>
        public static bool Get_FPS(ref uint fps)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(APP_SETTING_LOCATION))
                {
                    if (rk != null)
                    {
                        fps = Convert.ToUInt16(rk.GetValue("FPS").ToString());
                        rk.Close();
                        return true;
                    }
                    fps = 30;
                    return false;
                }
            }
            catch
            {
                fps = 30;
                return false;
            }
        }
    }
}
