/*
 * Code-behind for the page shown while a receiver is connected. It copies the device name and
 * Wi-Fi status from the main window and switches the cast between mirror and extend mode. It also
 * handles disconnecting and opening the guide, app info or Windows display settings. Mode switches
 * run on thread-pool tasks under one static lock, so their Thread.Sleep retries never block the UI
 * and two switches never interleave. UI strings come from a language dictionary picked from a
 * registry setting or the current culture.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Diagnostics;
using Windows.UI.Notifications;
using Microsoft.Toolkit.Uwp.Notifications;
using AlveRa;
using CalteNor.DisplayPass_SDK;
using CalteNor;
using AlveRa.Page;

namespace CalteNor.Page
{
    /// <summary>
    /// Page_DisplaMode.xaml 的互動邏輯
    /// </summary>


    public partial class Page_DisplaMode : System.Windows.Controls.Page
    {
        /// <summary>
        /// The first open application window, cast to MainWindow. The page reads connection state
        /// and the selected receiver index from it and navigates through its Frame_mainPage.
        /// </summary>
        MainWindow Form = System.Windows.Application.Current.Windows[0] as MainWindow;
        /// <summary>
        /// Holds the last DisplayPass mode result, written by the cast methods on background
        /// threads. It starts as a connect failure until a mode call runs.
        /// </summary>
        DisplayPass_API.DPS_ERROR mResult = DisplayPass_API.DPS_ERROR.DPS_ERROR_CONNECT_DEVICE_FAIL;
        /// <summary>
        /// Static, so every instance of this page shares the lock, and mirror and extend requests
        /// run one after another even across page instances.
        /// </summary>
        static readonly object mCast_Lock = new object();




        public Page_DisplaMode()
        {

            InitializeComponent();
            SetAppLanguage();
            Lable_DeviceName.Text = Form.mCurrent_Connected_Device;
            Lable_SSID_Name.Content = Form.Lable_SSID_Name.Content;
            Image_WiFi_Status.Source = Form.Image_WiFi_Status.Source;

            // The handlers are attached before IsChecked is set below. Setting it raises Checked,
            // which starts a cast into the main window's current mode unless that button was
            // already checked.
            radioButton_Mirroring.Checked += radioButton_Mirroring_Click;
            radioButton_Extend.Checked += radioButton_Extend_Click;

            // Any value other than DISPLAY_MIRROR selects Extend.
            if (Form.mCurrent_DisplayMode == CalteNor.Alririo_Class.Alririo_Declaration.DISPLAY_MIRROR)
            {
                radioButton_Mirroring.IsChecked = true;
            }
            else
            {
                radioButton_Extend.IsChecked = true;
            }
            Debug.WriteLine("Alririo: Page_DisplaMode Init");
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: Page_DisplayMode Init", true);

        }
        /// <summary>
        /// The current culture's two-letter code is the default, and a value read from the registry
        /// replaces it. The full current culture name then chooses the regional file for pt and zh.
        /// </summary>
        private void SetAppLanguage()
        {
            string language_langname = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            string language_langname_langcountryname = System.Globalization.CultureInfo.CurrentCulture.Name;

            Debug.WriteLine("Alririo: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name);
            Debug.WriteLine("Alririo: The current culture DisplayName is " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: current culture = " + System.Globalization.CultureInfo.CurrentCulture.Name, true);

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            string language_name = null;

            // If the registry lookup fails, the culture code is kept. If it succeeds, its value
            // must match a case exactly, or English is loaded.
            if (CalteNor.Alririo_Class.Alririo_ReadWriteRegistry.Get_Language(ref language_name) == true)
            {
                language_langname = language_name;
            }
            Console.WriteLine("Alririo: langugae = " + language_langname);

            switch (language_langname)
            {
                case "de":
                    resourceDictionary.Source = new Uri(@"..\Language\de.xaml", UriKind.Relative);
                    break;

                case "en":
                    resourceDictionary.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;

                case "es":
                    resourceDictionary.Source = new Uri(@"..\Language\es.xaml", UriKind.Relative);
                    break;

                case "fi":
                    resourceDictionary.Source = new Uri(@"..\Language\fi.xaml", UriKind.Relative);
                    break;

                case "fr":
                    resourceDictionary.Source = new Uri(@"..\Language\fr.xaml", UriKind.Relative);
                    break;

                case "it":
                    resourceDictionary.Source = new Uri(@"..\Language\it.xaml", UriKind.Relative);
                    break;

                case "ja":
                    resourceDictionary.Source = new Uri(@"..\Language\ja.xaml", UriKind.Relative);
                    break;
                case "nl":
                    resourceDictionary.Source = new Uri(@"..\Language\nl.xaml", UriKind.Relative);
                    break;

                case "pl":
                    resourceDictionary.Source = new Uri(@"..\Language\pl.xaml", UriKind.Relative);
                    break;

                case "pt":
                    // This is a case-sensitive comparison against the current culture name, not
                    // the registry value. For example, registry "pt" with culture "en-US" loads
                    // pt-PT.
                    if (String.Compare(language_langname_langcountryname, "pt-BR", false) == 0)
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\pt-BR.xaml", UriKind.Relative);
                    }
                    else
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\pt-PT.xaml", UriKind.Relative);
                    }
                    break;

                case "ru":
                    resourceDictionary.Source = new Uri(@"..\Language\ru.xaml", UriKind.Relative);
                    break;

                case "tr":
                    resourceDictionary.Source = new Uri(@"..\Language\tr.xaml", UriKind.Relative);
                    break;

                case "zh":
                    // Only the exact culture name zh-TW gets the zh-TW file; any other culture
                    // name under the zh case loads the zh-cN file.
                    if (String.Compare(language_langname_langcountryname, "zh-TW", false) == 0)
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\zh-TW.xaml", UriKind.Relative);
                    }
                    else
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\zh-cN.xaml", UriKind.Relative); ;
                    }
                    break;

                case "bg":
                    resourceDictionary.Source = new Uri(@"..\Language\bg.xaml", UriKind.Relative);
                    break;

                case "hr":
                    resourceDictionary.Source = new Uri(@"..\Language\hr.xaml", UriKind.Relative);
                    break;

                case "cs":
                    resourceDictionary.Source = new Uri(@"..\Language\cs.xaml", UriKind.Relative);
                    break;

                case "da":
                    resourceDictionary.Source = new Uri(@"..\Language\da.xaml", UriKind.Relative);
                    break;

                case "el":
                    resourceDictionary.Source = new Uri(@"..\Language\el.xaml", UriKind.Relative);
                    break;

                case "hu":
                    resourceDictionary.Source = new Uri(@"..\Language\hu.xaml", UriKind.Relative);
                    break;

                case "ko":
                    resourceDictionary.Source = new Uri(@"..\Language\ko.xaml", UriKind.Relative);
                    break;

                // Both Norwegian codes, nn and nb, share no.xaml.
                case "nn":
                    resourceDictionary.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;

                case "nb":
                    resourceDictionary.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;

                case "ro":
                    resourceDictionary.Source = new Uri(@"..\Language\ro.xaml", UriKind.Relative);
                    break;

                case "sk":
                    resourceDictionary.Source = new Uri(@"..\Language\sk.xaml", UriKind.Relative);
                    break;

                case "sl":
                    resourceDictionary.Source = new Uri(@"..\Language\sl.xaml", UriKind.Relative);
                    break;

                case "sv":
                    resourceDictionary.Source = new Uri(@"..\Language\sv.xaml", UriKind.Relative);
                    break;

                default:
                    resourceDictionary.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
            }
            // The dictionary is merged into this page's Resources only, so it affects just this
            // page.
            this.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        private void radioButton_Mirroring_Click(object sender, RoutedEventArgs e)
        {
            // Runs on the thread pool because Cast_To_MirrorMode sleeps between retries. The lock
            // makes a later Extend request wait until this one ends. The device index is read from
            // Form when the task runs.
            Task.Run(() =>
            {
                lock (mCast_Lock)
                {
                    Cast_To_MirrorMode(Form.mSelectRxDevice_index);
                }
            });
        }
        private void radioButton_Extend_Click(object sender, RoutedEventArgs e)
        {
             Task.Run(() =>
             {
                 lock (mCast_Lock)
                 {
                     Cast_To_ExtendMode(Form.mSelectRxDevice_index);
                 }
             });
        }
        private void Button_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            // The static flag is raised before Disconnect_Device is called, so it is already set
            // while the disconnect happens.
            MainWindow.mIsManualDisconnect = true;


            DisplayPass_API.Disconnect_Device();

            // Going back is only tried when the page has a back entry; either way the main
            // window's frame ends up hidden.
            if (this.NavigationService.CanGoBack)
            {
                Debug.WriteLine("NavigationService.CanGoBack");
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: NavigationService.CanGoBack", true);
                NavigationService.GoBack();
                Form.Frame_mainPage.Visibility = Visibility.Hidden;

            }

            else
            {
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                Debug.WriteLine("NavigationService.Can not GoBack");
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: NavigationService.Can not GoBack", true);
            }
        }

        private async void Button_displaysetting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Windows display settings through the ms-settings URI; the launch result is
            // not checked.
            await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:display"));
        }
        private void Button_guide_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mIsPressFromMain_UsingGuide = false;
            Page_UsingGuide usingGuide = new Page_UsingGuide(); 
            Form.Frame_mainPage.NavigationService.Navigate(usingGuide);
            Form.Frame_mainPage.Visibility = Visibility.Visible;
            Form.Frame_mainPage.NavigationUIVisibility = NavigationUIVisibility.Hidden;
        }

        private void button_SystemSetting_Click(object sender, RoutedEventArgs e)
        {
            // Both static values are set before Page_AppInfo is constructed, so the new page
            // already sees them when it is created.
            MainWindow.mPageNavigate = CalteNor.Alririo_Class.Alririo_Declaration.PAGE_NAVI_FROM_DISPLAY_PAGE;
            MainWindow.mIsPressFromMain_AppInfo = false;
            Page_AppInfo Page_app = new Page_AppInfo();
            Form.Frame_mainPage.NavigationService.Navigate(Page_app);
            Form.Frame_mainPage.Visibility = Visibility.Visible;
            Form.Frame_mainPage.NavigationUIVisibility = NavigationUIVisibility.Hidden;
        }

        /// <summary>
        /// Makes up to five attempts to select the receiver, each followed by a DELAY_TIME pause
        /// even on success. If all five fail, the method returns without changing mode and mResult
        /// keeps its old value. After selection it requests mirror mode. While the device answers
        /// DPS_ERROR_ALREADY_IN_DISPLAY_MODE, it turns the display off and requests mirror again,
        /// at most five more times.
        /// </summary>
        private void Cast_To_MirrorMode(uint select_device_index)
        {
            int counter = 0;
            bool select_rx_conn = false;

            while (counter < 5 && !select_rx_conn)
            {
                select_rx_conn = DisplayPass_API.Select_Rx_Connection(select_device_index);
                System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                Debug.WriteLine("Alririo: radioButton_Mirroring_Click , Select_Rx_Connection = " + counter);
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: radioButton_Mirroring_Click , Select_Rx_Connection = " + counter, true);
                counter++;
            }

            if (select_rx_conn)
            {
                // The same counter is reused for the mode-retry loop, so it restarts at zero here.
                counter = 0;
                System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Mirror_Mode();
                System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                // Only the already-in-mode result triggers another round; any other result ends
                // the loop. The Display_Off_Mode result is replaced by the next mode request.
                while (counter < 5 && mResult == DisplayPass_API.DPS_ERROR.DPS_ERROR_ALREADY_IN_DISPLAY_MODE)
                {
                    mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Off_Mode();
                    System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                    mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Mirror_Mode();
                    Debug.WriteLine("Alririo: radioButton_Mirroring_Click , Display_Mirror_Mode = " + counter);
                    AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: radioButton_Mirroring_Click , Display_Mirror_Mode = " + counter, true);
                    counter++;
                }
            }
        }
        
        /// <summary>
        /// Same sequence as Cast_To_MirrorMode, but it requests Display_Extended_Mode: up to five
        /// selection attempts, then up to five off-and-retry rounds while the device reports it is
        /// already in a display mode.
        /// </summary>
        private void Cast_To_ExtendMode(uint select_device_index)
        {
            int counter = 0;
            bool select_rx_conn = false;
            while (counter < 5 && !select_rx_conn)
            {
                select_rx_conn = DisplayPass_API.Select_Rx_Connection(select_device_index);
                System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                Debug.WriteLine("Alririo: radioButton_Extend_Click , Select_Rx_Connection = " + counter);
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: radioButton_Extend_Click , Select_Rx_Connection = " + counter, true);
                counter++;
            }
            if (select_rx_conn)
            {
                counter = 0;
                System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Extended_Mode();
                while (counter < 5 && mResult == DisplayPass_API.DPS_ERROR.DPS_ERROR_ALREADY_IN_DISPLAY_MODE)
                {
                    mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Off_Mode();
                    System.Threading.Thread.Sleep(MainWindow.DELAY_TIME);
                    mResult = (DisplayPass_API.DPS_ERROR)DisplayPass_API.Display_Extended_Mode();
                    Debug.WriteLine("Alririo: radioButton_Extend_Click , Display_Extend_Mode = " + counter);
                    AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DisplayMode: radioButton_Extend_Click , Display_Extend_Mode = " + counter, true);
                    counter++;
                }
            }
        }
    }
}
