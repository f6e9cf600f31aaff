/*
 * Drives the main window of a wireless screen-casting client. It localizes the UI, watches Wi-Fi,
 * initializes the native DisplayPass SDK on a background thread, and runs a timer-driven search
 * for receiver devices. Checking Toggle_Background_Detect starts the timer, and each tick calls
 * Search_Rx_device. Once the SDK is initialized and Wi-Fi is up, that method asks the SDK for
 * receivers, selects one (a pinned name wins), shows a toast and unchecks the toggle, which stops
 * the timer. Toasts, the tray icon, a native disconnect callback and the Wi-Fi watcher feed back
 * through handlers that update buttons and swap pages in Frame_mainPage. Flags such as
 * mIsFoundDevice, mWiFiConnected and mInit_Result are shared between the UI thread, timer threads
 * and worker threads, and UI changes from other threads go through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Windows.System;
using AlveRa.Alririo_Class;
using AlveRa.Page;
using CalteNor.Alririo_Class;
using CalteNor.DisplayPass_SDK;
using CalteNor.Helper;
using CalteNor.Page;
using Microsoft.Toolkit.Uwp.Notifications;

namespace CalteNor {
    public partial class MainWindow : Window {
#pragma warning disable CA1416

        /// <summary>
        /// Milliseconds the search thread sleeps after reading the device list, and again before
        /// casting to a pinned single receiver.
        /// </summary>
        public const int DELAY_TIME = 100;
        /// <summary>
        /// Static switch for quick connection; when false, a found pinned receiver is still
        /// selected but never cast automatically.
        /// </summary>
        public static bool mIsSupportQuickConnection = true;
        /// <summary>
        /// Number of search ticks timer_Elapsed runs in normal mode; the tick that finds
        /// mSearch_count at this value unchecks the toggle and shows the no-device buttons instead
        /// of searching.
        /// </summary>
        public const int SEARCH_TIMES = 2;
        /// <summary>
        /// Static page-navigation marker; button_SystemSetting_Click sets it to
        /// PAGE_NAVI_FROM_MAIN_PAGE before opening the app-info page.
        /// </summary>
        public static int mPageNavigate = 0;
        /// <summary>
        /// While true, Search_Rx_device skips the automatic cast to a pinned receiver; each search
        /// that finds devices clears it again.
        /// </summary>
        public static bool mIsManualDisconnect = false;
        /// <summary>
        /// When true, timer_Elapsed searches on every tick with no give-up count; the device-mode
        /// buttons set it when no device is known, and button_BacktoMain_Click and
        /// Toggle_Search_Unchecked clear it.
        /// </summary>
        public bool mIsAlwaysSearch = false;

        /// <summary>
        /// Registers a managed delegate with the native library; AlririoSetCallback passes Handler
        /// through this and then calls SetRxStatusCallback.
        /// </summary>
        [DllImport("CalteNor_DLL.dll")]
        public static extern void SetCallback(Callback fn);

        [DllImport("CalteNor_DLL.dll")]
        public static extern void SetRxStatusCallback();

        /// <summary>
        /// Tray icon that stays visible while the window is hidden; clicking it restores the window
        /// and its context menu holds the Exit item. It is disposed in
        /// Window_WirelessCasting_Closed.
        /// </summary>
        private System.Windows.Forms.NotifyIcon AlririoNotifyIcon = new System.Windows.Forms.NotifyIcon();

        /// <summary>
        /// Drives repeated searches; its Elapsed handler runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        private System.Timers.Timer mTimer_check_RxDevice;
        /// <summary>
        /// Milliseconds between search ticks once the 1 ms interval set in InitTimer has been
        /// replaced.
        /// </summary>
        private int mTimer_Interval = 2500;
        /// <summary>
        /// Ticks spent in the current search session; reset by Toggle_Search_Checked,
        /// Toggle_Search_Unchecked and the give-up branch, and set to SEARCH_TIMES by
        /// button_BacktoMain_Click.
        /// </summary>
        private int mSearch_count;
        /// <summary>
        /// Passed as the interval argument to DisplayPass_API.Rx_DeviceSearch.
        /// </summary>
        private int mAM_Search_Interval = 1;
        /// <summary>
        /// Result of Init_DisplayPass; Search_Rx_device does nothing while it is false, so ticks
        /// before the SDK finishes initializing find nothing.
        /// </summary>
        private bool mInit_Result  = false;
        /// <summary>
        /// Start time of SDK initialization, used only to log how long it took.
        /// </summary>
        private DateTime time_start;
        /// <summary>
        /// Static flags set to true by the main window before it opens the guide page and the
        /// app-info page.
        /// </summary>
        public static bool mIsPressFromMain_UsingGuide = true;
        public static bool mIsPressFromMain_AppInfo = true;
        public static bool mIsPressFromMain_OTA = true;
        public static bool mUseHWEncode = false;   //by default, Use SWencode
        private Alririo_Notification      mNotification = new Alririo_Notification();
        private BackgroundWorker       background_Init_DisplayPass = new BackgroundWorker();
        /// <summary>
        /// Native window handle, read on the UI thread in Init_Background_DisplayPass and handed to
        /// Init_DisplayPass.
        /// </summary>
        private nint                   mWindowHandle;
        private int                    mResult = 3;
        /// <summary>
        /// Position of the chosen receiver in mAvailable_Rx_Devices, which is also its index in the
        /// SDK's device list; passed to Select_Rx_Connection.
        /// </summary>
        public uint                    mSelectRxDevice_index = 0;
        private Alririo_Get_WIFI_Info     mWiFiInfo = new Alririo_Get_WIFI_Info();
        /// <summary>
        /// mWiFiConnected gates searching. mIsFoundDevice, once true, stops Search_Rx_device from
        /// searching again until Toggle_Search_Checked clears it. mIsShowNotification limits each
        /// search session to one toast. mIsDeviceConnected holds the last Select_Rx_Connection
        /// result.
        /// </summary>
        private bool                   mWiFiConnected = false, mIsFoundDevice = false, mIsShowNotification = false, mIsDeviceConnected = false;
        /// <summary>
        /// Receiver names; mPrevious_Connected_Device is set to the current one at the end of each
        /// successful search and is only logged.
        /// </summary>
        public string                  mCurrent_Connected_Device = "", mPrevious_Connected_Device = "";
        /// <summary>
        /// Receiver custom names in the order the SDK reported them, so a list position is also the
        /// SDK device index. It is rebuilt on the search thread for each search and cleared when a
        /// new session starts.
        /// </summary>
        public List<string>            mAvailable_Rx_Devices = new List<string>();
        /// <summary>
        /// Display mode chosen from the device-mode buttons or a toast; Search_Rx_device auto-casts
        /// a pinned receiver only when this is mirror.
        /// </summary>
        public int                     mCurrent_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR,
                                       mPress_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR;
        /// <summary>
        /// Binding source set as DataContext; Current_device shows the selected receiver or the
        /// localized device-list text.
        /// </summary>
        public Alririo_DataBinding UIData = new Alririo_DataBinding();

        /// <summary>
        /// Static language dictionary chosen in SetAppLanguage and merged into the window's
        /// resources.
        /// </summary>
        public static ResourceDictionary ResourceDic;
        /// <summary>
        /// English defaults for the toast texts; SetAppLanguage replaces them with localized
        /// strings when the dictionary has the keys.
        /// </summary>
        private string mMulti_language_connected_info1 = "Device detected. Choose your display mode:";
        private string mMulti_language_connected_info2 = "Multiple devices detected. Select a device and choose your display mode:";
        private string mMulti_language_Mirror = "Mirror";
        private string mMulti_language_Extend = "Extend";
        /// <summary>
        /// Set once a disconnect has restarted the search automatically, so Handler does not
        /// restart it again; Toggle_Search_Unchecked clears it.
        /// </summary>
        private bool mIsEnterDisconnect_Handler = false;

        /// <summary>
        /// Builds the window only when App reports no other running instance; otherwise the window
        /// stays uninitialized, with no controls, tray icon, timer or SDK. SetAppLanguage must
        /// follow InitializeComponent because it merges into this.Resources, and DisableButton and
        /// the tray menu read those resources afterwards.
        /// </summary>
        public MainWindow() {
            if (!App.g_bTheSameAppIsRunning) {
                InitializeComponent();
                this.SetAppLanguage();
                // Resolves the update-check address before Background_Version_Detect uses it at
                // the end of the constructor.
                Alririo_OTA_Declare.UPDATE_CHECK_LINK = Alririo_OTA_Declare.Get_Update_Check_Link();
                this.DisableButton();                       // init button toggle
                DataContext = UIData;
                this.Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_3@2x.png"));
                this.mNotification.Register_Notification(); // init toast Notification
                // The timer is only created here; it starts when the search toggle is checked.
                this.InitTimer();                           // init Timer
                // SDK initialization runs on its own thread and finishes 2 s or more later; the
                // window does not wait for it.
                this.Init_Background_DisplayPass();
                this.mNotification.Notification_event += Notification_Callback;
                this.Alririo_TrayIcon_config("Alririo Screen Casting");
                // Cancels every close request so the window hides instead of closing.
                Closing += OnClosing;

                // Reads the SSID off the UI thread; when Wi-Fi is up it checks the search toggle,
                // which starts the first search.
                Task.Run(async () => {
                    await this.Get_Connected_SSID();
                }); //Detect WiFi and Display SSID Name
                // The handler is attached before the watcher is initialized, so it is in place for
                // the first status change.
                this.mWiFiInfo.WiFi_Status_event += this.WiFiStatus_Callback;
                this.mWiFiInfo.Init_WMI_WiFi_Watcher();
                this.mAvailable_Rx_Devices.Clear();
                ToastNotificationManagerCompat.History.Clear();
                // Starts the update check; a found version switches the frame to the update page.
                Background_Version_Detect();
                // Runs last so that, on a first launch, the guide page is navigated after the rest
                // of the window is set up.
                CheckFirstLaunch();
            }
        }

        /// <summary>
        /// Picks a language file from the current culture's two-letter code, or from the code
        /// stored in the registry when Get_Language returns true. It merges that file into the
        /// window's resources and caches four toast strings. For pt and zh the region still comes
        /// from the current culture name, even when the language came from the registry. With
        /// registry "zh" and culture "en-US", for example, the name is not "zh-TW", so zh-cN.xaml
        /// is loaded.
        /// </summary>
        private void SetAppLanguage() {
            string current_language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            string current_Culturename = System.Globalization.CultureInfo.CurrentCulture.Name;

            Debug.WriteLine("Alririo: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name);
            Debug.WriteLine("Alririo: The current culture DisplayName is " + System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name + ", " +
                                                                   System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            ResourceDic = new ResourceDictionary();
            string Registry_language = null;

            if (Alririo_ReadWriteRegistry.Get_Language(ref Registry_language) == true) {
                current_language = Registry_language;
            }

            Console.WriteLine("Alririo: langugae = " + current_language);

            // Both Norwegian codes nn and nb share no.xaml, and any code not listed falls back to
            // en.xaml.
            switch (current_language) {
                case "de":
                    ResourceDic.Source = new Uri(@"..\Language\de.xaml", UriKind.Relative);
                    break;
                case "en":
                    ResourceDic.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
                case "es":
                    ResourceDic.Source = new Uri(@"..\Language\es.xaml", UriKind.Relative);
                    break;
                case "fi":
                    ResourceDic.Source = new Uri(@"..\Language\fi.xaml", UriKind.Relative);
                    break;
                case "fr":
                    ResourceDic.Source = new Uri(@"..\Language\fr.xaml", UriKind.Relative);
                    break;
                case "it":
                    ResourceDic.Source = new Uri(@"..\Language\it.xaml", UriKind.Relative);
                    break;
                case "ja":
                    ResourceDic.Source = new Uri(@"..\Language\ja.xaml", UriKind.Relative);
                    break;
                case "nl":
                    ResourceDic.Source = new Uri(@"..\Language\nl.xaml", UriKind.Relative);
                    break;
                case "pl":
                    ResourceDic.Source = new Uri(@"..\Language\pl.xaml", UriKind.Relative);
                    break;
                case "pt":
                    // Only the exact name pt-BR selects pt-BR.xaml; every other pt culture gets
                    // pt-PT.xaml.
                    if (string.Compare(current_Culturename, "pt-BR") == 0) {
                        ResourceDic.Source = new Uri(@"..\Language\pt-BR.xaml", UriKind.Relative);
                    } else {
                        ResourceDic.Source = new Uri(@"..\Language\pt-PT.xaml", UriKind.Relative);
                    }
                    break;
                case "ru":
                    ResourceDic.Source = new Uri(@"..\Language\ru.xaml", UriKind.Relative);
                    break;
                case "tr":
                    ResourceDic.Source = new Uri(@"..\Language\tr.xaml", UriKind.Relative);
                    break;
                case "zh":
                    // Only the exact name zh-TW selects zh-TW.xaml; every other zh culture gets
                    // zh-cN.xaml.
                    if (string.Compare(current_Culturename, "zh-TW") == 0) {
                        ResourceDic.Source = new Uri(@"..\Language\zh-TW.xaml", UriKind.Relative);
                    } else {
                        ResourceDic.Source = new Uri(@"..\Language\zh-cN.xaml", UriKind.Relative);
                    }
                    break;
                case "bg":
                    ResourceDic.Source = new Uri(@"..\Language\bg.xaml", UriKind.Relative);
                    break;
                case "hr":
                    ResourceDic.Source = new Uri(@"..\Language\hr.xaml", UriKind.Relative);
                    break;
                case "cs":
                    ResourceDic.Source = new Uri(@"..\Language\cs.xaml", UriKind.Relative);
                    break;
                case "da":
                    ResourceDic.Source = new Uri(@"..\Language\da.xaml", UriKind.Relative);
                    break;
                case "el":
                    ResourceDic.Source = new Uri(@"..\Language\el.xaml", UriKind.Relative);
                    break;
                case "hu":
                    ResourceDic.Source = new Uri(@"..\Language\hu.xaml", UriKind.Relative);
                    break;
                case "ko":
                    ResourceDic.Source = new Uri(@"..\Language\ko.xaml", UriKind.Relative);
                    break;
                case "nn":
                    ResourceDic.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;
                case "nb":
                    ResourceDic.Source = new Uri(@"..\Language\no.xaml", UriKind.Relative);
                    break;
                case "ro":
                    ResourceDic.Source = new Uri(@"..\Language\ro.xaml", UriKind.Relative);
                    break;
                case "sk":
                    ResourceDic.Source = new Uri(@"..\Language\sk.xaml", UriKind.Relative);
                    break;
                case "sl":
                    ResourceDic.Source = new Uri(@"..\Language\sl.xaml", UriKind.Relative);
                    break;
                case "sv":
                    ResourceDic.Source = new Uri(@"..\Language\sv.xaml", UriKind.Relative);
                    break;
                default:
                    ResourceDic.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
            }

            // Merging puts the language keys into this.Resources, so the lookups below and those
            // in DisableButton, NoDeviceButton and the tray menu see them.
            this.Resources.MergedDictionaries.Add(ResourceDic);

            // Each lookup falls back to the English default when the key is missing from the
            // chosen dictionary.
            if (Resources["Connected_Info1"] != null) {
                mMulti_language_connected_info1 = Resources["Connected_Info1"].ToString();
            } else {
                mMulti_language_connected_info1 = "Device detected. Choose your display mode:";
            }

            if (Resources["Connected_Info2"] != null) {
                mMulti_language_connected_info2 = Resources["Connected_Info2"].ToString();
            } else {
                mMulti_language_connected_info2 = "Multiple devices detected. Select a device and choose your display mode:";
            }

            if (Resources["Mirror"] != null) {
                mMulti_language_Mirror = Resources["Mirror"].ToString();
            } else {
                mMulti_language_Mirror = "Mirror";
            }

            if (Resources["Extend"] != null) {
                mMulti_language_Extend = Resources["Extend"].ToString();
            } else {
                mMulti_language_Extend = "Extend";
            }
        }

        /// <summary>
        /// Shows the using guide on the first launch only. The registry flag is cleared in both
        /// branches, so later launches go straight to the main view.
        /// </summary>
        private void CheckFirstLaunch() {
            if (Alririo_ReadWriteRegistry.Get_Is1stLaunch() == true) {
                Alririo_ReadWriteRegistry.Set_Is1stLaunch(false);
                this.Dispatcher.Invoke(() =>
                {
                    Page_UsingGuide page = new Page_UsingGuide();
                    Frame_mainPage.NavigationService.Navigate(page);
                    Frame_mainPage.Visibility      = Visibility.Visible;
                    Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                });
            } else {
                Alririo_ReadWriteRegistry.Set_Is1stLaunch(false);
            }
        }

        /// <summary>
        /// The message hook is added here because the window's HwndSource exists only once the
        /// source is initialized; in the constructor PresentationSource.FromVisual would still
        /// return null.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            if (PresentationSource.FromVisual(this) is HwndSource source) {
                source.AddHook(Alririo_WndProc);
            }
        }

        /// <summary>
        /// Handles the custom message by reading the struct from lParam, logging its text and
        /// switching Topmost on and off. That brings the window in front without keeping it on top.
        /// It never sets handled, so every message, this one included, continues to WPF's own
        /// processing, and it returns zero.
        /// </summary>
        private nint Alririo_WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled) {
            if (msg == Alririo_Windows_API.WM_ALRIRIO_MESSAGE) {    // WM_COPYDATA
                // The struct's lpData is used as the message text, and a newline is appended for
                // the log.
                Alririo_Windows_API.ALRIRIO_MESSAGE_STRUCT sd = Marshal.PtrToStructure<Alririo_Windows_API.ALRIRIO_MESSAGE_STRUCT>(lParam);
                string strReceived = sd.lpData + "\n";
                this.Topmost   = true;
                this.Topmost   = false;
                Debug.WriteLine("Alririo: @@@@@I recieved: " + strReceived);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Alririo_WndProc recieved: " + strReceived);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Used when a search gives up. The direct Mirror/Extend buttons stay disabled, but the
        /// device-mode buttons are enabled so the user can start a new search from them. The device
        /// label and count return to their empty state.
        /// </summary>
        private void NoDeviceButton() {
            Button_Mirroring.IsEnabled          = false;
            Button_Extended.IsEnabled           = false;
            this.Button_Mirroring.Opacity       = 0.5;
            this.Button_Extended.Opacity        = 0.5;
            Button_device_mirroring.IsEnabled   = true;
            Button_device_Extend.IsEnabled      = true;
            Button_device_mirroring.Opacity     = 1;
            Button_device_Extend.Opacity        = 1;
            if (Resources["DeviceList"] != null) {
                UIData.Current_device = Resources["DeviceList"].ToString();
            } else {
                UIData.Current_device = "Device List";
            }
            Grid_Projection_Button.IsEnabled    = true;
            Grid_Projection_Button.Opacity      = 1;
            Lable_device_cont.Content           = 0;
        }
        /// <summary>
        /// Initial and disconnected state: both button pairs are disabled and dimmed to half
        /// opacity, the device label shows the localized list text and the count is 0. Only the
        /// projection grid stays usable.
        /// </summary>
        private void DisableButton() {
            Button_Mirroring.IsEnabled          = false;
            Button_Extended.IsEnabled           = false;
            this.Button_Mirroring.Opacity       = 0.5;
            this.Button_Extended.Opacity        = 0.5;
            Button_device_mirroring.IsEnabled   = false;
            Button_device_Extend.IsEnabled      = false;
            Button_device_mirroring.Opacity     = 0.5;
            Button_device_Extend.Opacity        = 0.5;
            if (Resources["DeviceList"] != null) {
                UIData.Current_device = Resources["DeviceList"].ToString();
            } else {
                UIData.Current_device = "Device List";
            }
            Grid_Projection_Button.IsEnabled    = true;
            Grid_Projection_Button.Opacity      = 1;
            Lable_device_cont.Content           = 0;
        }

        /// <summary>
        /// Enables both button pairs after a search finds devices. Unlike the other two methods, it
        /// leaves the device label and count alone, because Search_Rx_device fills them in.
        /// </summary>
        private void EnableButton() {
            Button_Mirroring.IsEnabled          = true;
            Button_Extended.IsEnabled           = true;
            this.Button_Mirroring.Opacity       = 1;
            this.Button_Extended.Opacity        = 1;
            Button_device_mirroring.IsEnabled   = true;
            Button_device_Extend.IsEnabled      = true;
            Button_device_mirroring.Opacity     = 1;
            Button_device_Extend.Opacity        = 1;
            Grid_Projection_Button.IsEnabled    = true;
            Grid_Projection_Button.Opacity      = 1;
        }

        // Overriding event
        private void OnClosing(object sender, CancelEventArgs cancelEventArgs) {
            // Cancelling turns every close of this window into minimize-and-hide, so the app keeps
            // running with its tray icon. The close button and the tray Exit item end it through
            // Application.Shutdown instead.
            Debug.WriteLine("Alririo: OnClosing = " + cancelEventArgs.Cancel);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: OnClosing = " + cancelEventArgs.Cancel);
            cancelEventArgs.Cancel = true;
            this.WindowState = WindowState.Minimized;
            this.Hide();
        }

        /// <summary>
        /// Runs once the window has really closed. It clears toasts, tears down the SDK, stops the
        /// Wi-Fi watcher and disposes the tray icon so it does not stay in the notification area.
        /// </summary>
        private void Window_WirelessCasting_Closed(object sender, System.EventArgs e) {
            ToastNotificationManagerCompat.History.Clear();
            DisplayPass_API.Destroy_DisplayPass();
            mWiFiInfo.Stop_WMI_WiFi_Watcher();
            this.AlririoNotifyIcon.Dispose();
            Debug.WriteLine("Alririo: Window_WirelessCasting_Closed = " + e);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Window_WirelessCasting_Closed = " + e);
        }

        /// <summary>
        /// Builds the tray icon from the packed logo resource and a one-item context menu. The Exit
        /// text comes from the merged language dictionary, so this must run after SetAppLanguage.
        /// </summary>
        private void Alririo_TrayIcon_config(string app_name) {
            this.AlririoNotifyIcon.Text = app_name;
            this.AlririoNotifyIcon.Icon = new Icon(System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/UI/Logo-NoMargins_256.ico")).Stream);
            this.AlririoNotifyIcon.Click += this.AlririoNotifyIcon_Click;
            System.Windows.Forms.ContextMenuStrip trayMenu = new System.Windows.Forms.ContextMenuStrip();
            System.Windows.Forms.ToolStripMenuItem menuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
            if (Resources["Exit"] != null) {
                menuItem_Exit.Text = Resources["Exit"].ToString();
            } else {
                menuItem_Exit.Text = "Exit";
            }
            menuItem_Exit.Click += this.App_Exit_by_TrayICON;
            trayMenu.Items.Add(menuItem_Exit);
            this.AlririoNotifyIcon.ContextMenuStrip = trayMenu;
            this.AlririoNotifyIcon.Visible = true;
        }

        /// <summary>
        /// Restores the hidden window from the tray.
        /// </summary>
        private void AlririoNotifyIcon_Click(object sender, System.EventArgs e) {
            Show();
            WindowState = WindowState.Normal;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void App_Exit_by_TrayICON(object sender, System.EventArgs e) {
            System.Windows.Application.Current.Shutdown();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {

        }

        private void button_close_app_Click(object sender, RoutedEventArgs e) {
            System.Windows.Application.Current.Shutdown();
        }

        private void button_min_app_Click(object sender, RoutedEventArgs e) {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Casts to the receiver last stored in mSelectRxDevice_index.
        /// </summary>
        private void Button_Mirroring_Click(object sender, RoutedEventArgs e) {
            Cast_To_MirrorMode(mSelectRxDevice_index);
        }

        private void Button_Extended_Click(object sender, RoutedEventArgs e) {
            Cast_To_ExtendMode(mSelectRxDevice_index);
        }

        /// <summary>
        /// Starts a new search session. It clears the found, connected and notification flags,
        /// disconnects the current receiver, empties the device list and count, and starts the
        /// timer. Fires whenever the toggle becomes checked, whether by the user or from code such
        /// as Get_Connected_SSID, Handler and the device-mode buttons.
        /// </summary>
        private void Toggle_Search_Checked(object sender, RoutedEventArgs e) {
            Debug.WriteLine("Alririo: Current Time Start Search: ");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Current Time Start Search: ");
            mIsFoundDevice = false;
            mIsDeviceConnected = false;
            mIsShowNotification = false;
            this.DisableButton();
            ToastNotificationManagerCompat.History.Clear();
            DisplayPass_API.Disconnect_Device();
            Lable_device_cont.Content      = 0;
            ListBox_Rx_Device_List.Items.Clear();
            this.mSearch_count             = 0;
            mTimer_check_RxDevice.Start();
            mAvailable_Rx_Devices.Clear();
            mCurrent_Connected_Device = "";
        }

        /// <summary>
        /// Ends the session and stops the timer. Setting mIsFoundDevice to true makes any search
        /// thread that checks its guard afterwards skip the search. Search_Rx_device unchecks the
        /// toggle after a find, as do timer_Elapsed after giving up and WiFiStatus_Callback on
        /// disconnect.
        /// </summary>
        private void Toggle_Search_Unchecked(object sender, RoutedEventArgs e) {
            this.mIsEnterDisconnect_Handler = false;
            Debug.WriteLine("Alririo: Toggle_Search_Unchecked");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Toggle_Search_Unchecked");
            mIsFoundDevice = true;
            mIsDeviceConnected = true;
            mTimer_check_RxDevice.Stop();
            mSearch_count = 0;
            mIsAlwaysSearch = false;
        }

        private void Window_WirelessCasting_MouseMove(object sender, MouseEventArgs e) {
        }

        private void Frame_mainPage_Navigated(object sender, NavigationEventArgs e) {
        }

        /// <summary>
        /// Sets the display mode to mirror and shows Page_DisplaMode in the frame. It runs through
        /// Dispatcher.Invoke, so toast, timer and search threads can call it.
        /// </summary>
        public void Cast_To_MirrorMode(uint select_device_index) {
            this.Dispatcher.Invoke(delegate {
                ToastNotificationManagerCompat.History.Clear();
                mCurrent_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR;
                Page_DisplaMode page  = new Page_DisplaMode();
                this.Frame_mainPage.NavigationService.Navigate(page);
                Frame_mainPage.Visibility       = Visibility.Visible;
                Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            });
        }

        /// <summary>
        /// Extend counterpart of Cast_To_MirrorMode; it sets the extend mode before showing
        /// Page_DisplaMode.
        /// </summary>
        public void Cast_To_ExtendMode(uint select_device_index) {
            this.Dispatcher.Invoke(delegate {
                ToastNotificationManagerCompat.History.Clear();
                mCurrent_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_EXTEND;
                Page_DisplaMode page  = new Page_DisplaMode();
                this.Frame_mainPage.NavigationService.Navigate(page);
                Frame_mainPage.Visibility       = Visibility.Visible;
                Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            });
        }

        /// <summary>
        /// Handles a choice made on a toast. The toast's device index picks the receiver name from
        /// mAvailable_Rx_Devices, and its mode picks mirror or extend casting. The index must still
        /// fit the current list, which each search rebuilds, and a mode matching neither constant
        /// is ignored.
        /// </summary>
        private void Notification_Callback(object sender, EventArgs e) {
            bool display_mode = false;
            if ((e as NotificationArgs).Display_Mode == Alririo_Notification.MIRRORING_MODE)  {
                mSelectRxDevice_index = ((NotificationArgs)e).Device_Index;
                mCurrent_Connected_Device = this.mAvailable_Rx_Devices[(int)mSelectRxDevice_index];
                UIData.Current_device = mCurrent_Connected_Device;
                Cast_To_MirrorMode(mSelectRxDevice_index);
                Debug.WriteLine("Alririo: @@@@ Notification_Callback Connect Device = " + mCurrent_Connected_Device + ", index = " + mSelectRxDevice_index);
                Debug.WriteLine("Alririo: Notification_Callback Mirroring = " + display_mode);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Notification_Callback Connect Device = " + mCurrent_Connected_Device + ", index = " + mSelectRxDevice_index);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Notification_Callback Mirroring = " + display_mode);
            } else if ((e as NotificationArgs).Display_Mode == Alririo_Notification.EXTENDED_MODE)  {
                mSelectRxDevice_index = ((NotificationArgs)e).Device_Index;
                mCurrent_Connected_Device = this.mAvailable_Rx_Devices[(int)mSelectRxDevice_index];
                UIData.Current_device = mCurrent_Connected_Device;
                Cast_To_ExtendMode(mSelectRxDevice_index);
                Debug.WriteLine("Alririo: Notification_Callback Connect Device = " + mCurrent_Connected_Device + ", index = " + mSelectRxDevice_index);
                Debug.WriteLine("Alririo: Notification_Callback Mirroring = " + display_mode);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Notification_Callback Connect Device = " + mCurrent_Connected_Device + ", index = " + mSelectRxDevice_index);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Notification_Callback Mirroring = " + display_mode);
            }
        }

        /// <summary>
        /// Reads signal strength and SSID on a worker thread; a strength of -1 or a false result
        /// counts as no Wi-Fi. ConfigureAwait(false) lets the rest run off the UI thread, so the
        /// controls are updated through Dispatcher.Invoke.
        /// </summary>
        private async Task Get_Connected_SSID() {
            int wifi_strength = -1;
            string SSID_name = "";
            bool success = await Task.Run(() => WifiSignal.GetSignalAndSSID(ref wifi_strength, ref SSID_name)).ConfigureAwait(false);
            if ((wifi_strength != -1) & success) {
                mWiFiConnected = true;
            } else {
                mWiFiConnected = false;
            }
            Debug.WriteLine("Alririo: Get_Connected_SSID mWiFiConnected = " + this.mWiFiConnected);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Get_Connected_SSID mWiFiConnected = " + mWiFiConnected);
            this.Dispatcher.Invoke(delegate {
                Lable_SSID_Name.Content = SSID_name;
                if (mWiFiConnected) {
                    // The strength is bucketed by integer division by 25: 0–24 gives 0, 25–49
                    // gives 1, 50–74 gives 2 and 75–99 gives 3. For example, 60 / 25 = 2 shows
                    // WiFi_2, and 100 or more falls to the last branch and shows full bars.
                    if (wifi_strength / 25 == 0) {
                        Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_0@2x.png"));
                    } else if (wifi_strength / 25 == 1) {
                        Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_1@2x.png"));
                    } else if (wifi_strength / 25 == 2) {
                        Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_2@2x.png"));
                    } else if (wifi_strength / 25 == 3) {
                        Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_3@2x.png"));
                    } else {
                        Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/WiFi_3@2x.png"));
                    }
                    // Checking the toggle starts a search session through Toggle_Search_Checked;
                    // the event fires only if the toggle was not already checked.
                    Toggle_Background_Detect.IsChecked = true;
                } else {
                    Image_WiFi_Status.Source = new BitmapImage(new Uri("pack://application:,,,/UI/WiFi/No_WiFi@2x.png"));
                    // Unchecking stops any running search session.
                    Toggle_Background_Detect.IsChecked = false;
                }
            });
        }

        /// <summary>
        /// Initializes the SDK on a dedicated thread after a 2 s wait, reading the window handle on
        /// the UI thread first. Until mInit_Result is set, timer-driven searches do nothing. The
        /// encoder choice and frame rate come from the registry, and _fps starts at 30 before the
        /// registry read.
        /// </summary>
        private void Init_Background_DisplayPass() {
            new Thread(() => {
                    Thread.Sleep(TimeSpan.FromSeconds(2.0));
                    time_start = DateTime.Now;
                    this.Dispatcher.Invoke(delegate {
                        // WindowInteropHelper is used on the UI thread, so the handle is read
                        // inside Dispatcher.Invoke.
                        this.mWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                    });
                    uint _fps = 30;
                    Alririo_ReadWriteRegistry.Get_SwitchHWEncoder(ref mUseHWEncode);
                    Alririo_ReadWriteRegistry.Get_FPS(ref _fps);
                    this.mInit_Result = DisplayPass_API.Init_DisplayPass(this.mWindowHandle, mUseHWEncode);
                    // The native status callback is registered right after initialization, before
                    // the log level and frame rate are set.
                    this.AlririoSetCallback();
                    string cost_time = (DateTime.Now - time_start).TotalMilliseconds.ToString();

                    DisplayPass_API.SetLogLevel(DisplayPass_API.DPS_LOG_LEVEL.DPS_LOG_Info);

                    DisplayPass_API.SetFPS(_fps);
                    Debug.WriteLine("Alririo: Current Time Init SDK: ");
                    Debug.WriteLine("Alririo: mInit_Result = " + mInit_Result);
                    Debug.WriteLine("Alririo: FPS = " + _fps);
                    Debug.WriteLine("Alririo: Cost Time = " + cost_time);
                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Current Time Init SDK = " + mInit_Result + ", " + cost_time);
                 }).Start();
        }

        /// <summary>
        /// DoWork handler that initializes the SDK with the stored window handle and encoder
        /// choice, timing from time_start.
        /// </summary>
        private void background_InitDisplayPass_Working(object sender, DoWorkEventArgs e) {
            time_start = DateTime.Now;
            this.mInit_Result = DisplayPass_API.Init_DisplayPass(this.mWindowHandle, mUseHWEncode);
            Debug.WriteLine("Alririo: mInit_Result = " + mInit_Result);
        }

        /// <summary>
        /// Logs the milliseconds since time_start once the worker has finished.
        /// </summary>
        private void background_InitDisplayPass_WorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            string cost_time = (DateTime.Now - time_start).TotalMilliseconds.ToString();
            Debug.WriteLine("Alririo: Cost Time = " + cost_time);
        }

        /// <summary>
        /// Runs one search on a new background thread, but only when the SDK is initialized, no
        /// device has been found this session and Wi-Fi is up. On a find it reads the SDK's device
        /// array. Then, on the UI thread, it selects a receiver and casts to a pinned receiver in
        /// mirror mode when quick connection allows. It also moves from the no-device overlay to
        /// the device list, shows one toast per session and finally unchecks the toggle, which
        /// stops the timer.
        /// </summary>
        private void Search_Rx_device() {
            Debug.WriteLine("Alririo: Search_Rx_device - mInit_Result & mIsFoundDevice: " + mInit_Result + ", " + mIsFoundDevice);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Search_Rx_device - mInit_Result & mIsFoundDevice: " + mInit_Result + ", " + mIsFoundDevice);
            // Reset on the calling thread before the search thread starts.
            mSelectRxDevice_index = 0;
            new Thread(() => {
                Thread.CurrentThread.IsBackground = true;
                if (mInit_Result && (mIsFoundDevice == false) && (mWiFiConnected == true)) {
                    bool ret = false;
                    uint rx_device_count = 0;
                    string device_name = "Alririo Tablet";
                    // The list is rebuilt on every search so its positions match the indexes the
                    // SDK uses for this search.
                    this.mAvailable_Rx_Devices.Clear();

                    ret = DisplayPass_API.Rx_DeviceSearch(ref rx_device_count, this.mAM_Search_Interval);

                    // A true result with zero devices counts as not found, and the next timer tick
                    // searches again.
                    if ((rx_device_count != 0) & (ret == true)) {
                        // Set before the UI work so that later search threads stop at the guard.
                        mIsFoundDevice = true;
                        Debug.WriteLine("Alririo: Search_Rx_device - Found RX !!!!");
                        Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: : Search_Rx_device - Found RX !!!!");
                        // The native list is an array of DEVICE_LIST structs, and item i starts i
                        // struct sizes past the base pointer. With a struct size of s bytes, the
                        // third device (i = 2) is read at base + 2s.
                        DisplayPass_API.DEVICE_LIST[] Rx_Device_List = new DisplayPass_API.DEVICE_LIST[rx_device_count];
                        IntPtr intptr_RX_List = DisplayPass_API.Get_Current_Device_List();

                        for (int i = 0; i < rx_device_count; i++) {
                            Rx_Device_List[i] = Marshal.PtrToStructure<DisplayPass_API.DEVICE_LIST>(intptr_RX_List + (Marshal.SizeOf<DisplayPass_API.DEVICE_LIST>() * i));
                            // The custom name is what the list, the toasts and the pinned-name
                            // comparison use; host name and IP address are only logged.
                            device_name = Marshal.PtrToStringAnsi(Rx_Device_List[i].customname);

                            this.mAvailable_Rx_Devices.Add(device_name);
                            Debug.WriteLine("Alririo: Search_Rx_device - rx_device_list = " + i + ", " + device_name + ", " + Marshal.PtrToStringAnsi(Rx_Device_List[i].hostname) + ", " +
                                            Marshal.PtrToStringAnsi(Rx_Device_List[i].ipaddress));
                            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Search_Rx_device - rx_device_list = " + i + ", " + device_name + ", " +
                                                           Marshal.PtrToStringAnsi(Rx_Device_List[i].hostname) + ", " + Marshal.PtrToStringAnsi(Rx_Device_List[i].ipaddress));
                        }

                        Thread.Sleep(DELAY_TIME);
                        Debug.WriteLine("Alririo: Search_Rx_device - Start Select_Rx_Connection");
                        Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Search_Rx_device - Start Select_Rx_Connection");

                        // The UI work runs synchronously on the UI thread, so the search thread
                        // finishes only after it.
                        this.Dispatcher.Invoke(delegate {
                            Lable_device_cont.Content = rx_device_count;

                            this.EnableButton();
                            string pinned_name = null;
                            // pinned_name stays null when the registry has no pinned device.
                            // string.Compare of a non-null name with null is never 0, so no
                            // receiver counts as pinned then.
                            Alririo_ReadWriteRegistry.Get_PinnedDeviceName(ref pinned_name);
                            // With a single receiver, it is selected whatever its name; the pinned
                            // name only decides whether to cast at once.
                            if (rx_device_count == 1) {
                                mCurrent_Connected_Device = this.mAvailable_Rx_Devices[0];
                                UIData.Current_device = mCurrent_Connected_Device;
                                mSelectRxDevice_index = 0;
                                // Unchecking here runs Toggle_Search_Unchecked, which stops the
                                // timer before the connection is made.
                                Toggle_Background_Detect.IsChecked = false;
                                mIsDeviceConnected = DisplayPass_API.Select_Rx_Connection(mSelectRxDevice_index);
                                // Quick connection applies when the feature is on, no manual
                                // disconnect is pending and the receiver matches the pinned name.
                                // In mirror mode it then casts immediately and shows the short
                                // toast instead of the mode-choice toast. In extend mode nothing
                                // is cast, and the normal toast follows.
                                if (mIsSupportQuickConnection && (!mIsManualDisconnect) && (string.Compare(mCurrent_Connected_Device, pinned_name) == 0)) {
                                    Debug.WriteLine("Alririo: Search_Rx_device - Search Device: Found pinned device !!");
                                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Search_Rx_device - Search Device: Found pinned device !!");
                                    Thread.Sleep(DELAY_TIME);
                                    Debug.WriteLine("Alririo: Search_Rx_device - mCurrent_DisplayMode =  " + mCurrent_DisplayMode);
                                    if (mCurrent_DisplayMode == (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR) {
                                        Cast_To_MirrorMode(mSelectRxDevice_index);
                                        mIsShowNotification = true;
                                        mNotification.ShowNotification_Quick(this.mAvailable_Rx_Devices);
                                        if (Grid_NoDevice.Visibility == Visibility.Visible) {
                                            Grid_Gray.Visibility     = Visibility.Hidden;
                                            Grid_NoDevice.Visibility = Visibility.Hidden;
                                        }
                                    }
                                }

                                // The overlay is visible only while a device-mode button waits for
                                // a search, so a receiver found then leads to the device list
                                // page. If the quick path above already hid the overlay, this step
                                // is skipped.
                                if (Grid_NoDevice.Visibility == Visibility.Visible) {
                                    Grid_Gray.Visibility     = Visibility.Hidden;
                                    Grid_NoDevice.Visibility = Visibility.Hidden;
                                    Debug.WriteLine("Alririo: Search_Rx_device - Go to Page_DeviceList");
                                    Page_DeviceList page     = new Page_DeviceList();
                                    Frame_mainPage.NavigationService.Navigate(page);
                                    Frame_mainPage.Visibility      = Visibility.Visible;
                                    Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                                }

                                // Shows the mode-choice toast with the localized strings, unless a
                                // toast was already shown this session.
                                if (!mIsShowNotification) {
                                    mNotification.ShowNotification(this.mAvailable_Rx_Devices, this.mMulti_language_connected_info1, this.mMulti_language_connected_info2,
                                        this.mMulti_language_Mirror, this.mMulti_language_Extend);
                                    mIsShowNotification = true;
                                }

                                Debug.WriteLine("Alririo: Search_Rx_device - mCurrent_Connected_Device, mPrevious_Connected_Device = " + mCurrent_Connected_Device + ", " + mPrevious_Connected_Device);
                                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: : Search_Rx_device - mCurrent_Connected_Device, mPrevious_Connected_Device = " + mCurrent_Connected_Device + ", " + mPrevious_Connected_Device);
                                mPrevious_Connected_Device = mCurrent_Connected_Device;
                            } else {
                                // With several receivers, the first one matching the pinned name
                                // is selected, otherwise the first in the list. For example, with
                                // devices A, B, C and pinned name B, index 1 is selected and
                                // connected.
                                int default_rx_index = 0;

                                for (int i = 0; i < this.mAvailable_Rx_Devices.Count; i++) {
                                    if (string.Compare(this.mAvailable_Rx_Devices[i], pinned_name) == 0) {
                                        default_rx_index = i;
                                        break;
                                    }
                                }

                                mCurrent_Connected_Device = this.mAvailable_Rx_Devices[default_rx_index];
                                mSelectRxDevice_index = (uint)default_rx_index;
                                UIData.Current_device = mCurrent_Connected_Device;
                                Toggle_Background_Detect.IsChecked = false;
                                mIsDeviceConnected = DisplayPass_API.Select_Rx_Connection((uint)default_rx_index);
                                // Same quick-connection test as for one receiver; here the mirror
                                // case also navigates straight to Page_DisplaMode.
                                if (mIsSupportQuickConnection && (!mIsManualDisconnect) && (string.Compare(mCurrent_Connected_Device, pinned_name) == 0)) {
                                    Debug.WriteLine("Alririo: Search_Rx_device - Found pinned device = " + default_rx_index);
                                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: : Search_Rx_device - Found pinned device = " + default_rx_index);

                                    if (mCurrent_DisplayMode == (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR) {
                                        mNotification.ShowNotification_Quick(this.mAvailable_Rx_Devices);
                                        Cast_To_MirrorMode(mSelectRxDevice_index);
                                        mIsShowNotification = true;
                                        if (Grid_NoDevice.Visibility == Visibility.Visible) {
                                            Grid_Gray.Visibility     = Visibility.Hidden;
                                            Grid_NoDevice.Visibility = Visibility.Hidden;
                                        }

                                        Page_DisplaMode page  = new Page_DisplaMode();
                                        Frame_mainPage.NavigationService.Navigate(page);
                                        Frame_mainPage.Visibility      = Visibility.Visible;
                                        Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                                    }
                                }

                                // Same overlay-to-device-list step as in the single-receiver
                                // branch.
                                if (Grid_NoDevice.Visibility == Visibility.Visible) {
                                    Grid_Gray.Visibility     = Visibility.Hidden;
                                    Grid_NoDevice.Visibility = Visibility.Hidden;
                                    Page_DeviceList page     = new Page_DeviceList();
                                    Frame_mainPage.NavigationService.Navigate(page);
                                    Frame_mainPage.Visibility      = Visibility.Visible;
                                    Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                                    Debug.WriteLine("Alririo: Search_Rx_device - Go to Page_DeviceList");
                                }

                                if (!mIsShowNotification) {
                                    mNotification.ShowNotification(this.mAvailable_Rx_Devices, this.mMulti_language_connected_info1, this.mMulti_language_connected_info2,
                                        this.mMulti_language_Mirror, this.mMulti_language_Extend);
                                    mIsShowNotification = true;
                                }

                                mPrevious_Connected_Device = mCurrent_Connected_Device;
                                Debug.WriteLine("Alririo: Search_Rx_device - mCurrent_Connected_Device, mPrevious_Connected_Device = " + mCurrent_Connected_Device + ", " + mPrevious_Connected_Device);
                                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: : Search_Rx_device - mCurrent_Connected_Device, mPrevious_Connected_Device = " + mCurrent_Connected_Device + ", " + mPrevious_Connected_Device);
                            }

                            // A manual disconnect suppresses quick casting for one successful
                            // search only.
                            mIsManualDisconnect = false;
                            Toggle_Background_Detect.IsChecked = false;
                        });
                    }

                    Debug.WriteLine("Alririo: Search_Rx_device - MainWindow Search Loop Finished!! ");
                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: : Search_Rx_device - MainWindow Search Loop Finished!!");
                }
            }).Start();
        }

        /// <summary>
        /// Creates the search timer without starting it. The 1 ms interval makes the first tick
        /// follow Start almost at once, after which timer_Elapsed switches to mTimer_Interval.
        /// </summary>
        private void InitTimer() {
            mTimer_check_RxDevice          = new System.Timers.Timer();
            mTimer_check_RxDevice.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            mTimer_check_RxDevice.Interval = 1;       // 1000 ms is one second
        }

        /// <summary>
        /// Each tick either searches or gives up. In normal mode, ticks with mSearch_count at 0 and
        /// 1 search, and the tick that finds it at SEARCH_TIMES (2) unchecks the toggle and enables
        /// the device-mode buttons; with 2500 ms ticks that is about 5 s after the first tick. In
        /// always-search mode the count is reset and every tick searches until a device is found or
        /// the mode is cleared.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e) {
            Debug.WriteLine("Alririo: timer_Elapsed - Search Count = " + mSearch_count);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: timer_Elapsed - Search Count = " + mSearch_count);
            // The 1 ms interval is replaced once and never restored, so later sessions wait the
            // full mTimer_Interval before their first tick.
            if (mTimer_check_RxDevice.Interval == 1) {
                mTimer_check_RxDevice.Interval = mTimer_Interval;
            }

            if (mIsAlwaysSearch == true) {
                mSearch_count = 0;
                Search_Rx_device();
            } else {
                if ((mSearch_count >= SEARCH_TIMES)) {
                    // Unchecking through the dispatcher runs Toggle_Search_Unchecked, which stops
                    // the timer and zeroes the count before this thread resets it too.
                    this.Dispatcher.Invoke(delegate {
                        this.Toggle_Background_Detect.IsChecked = false;
                        this.NoDeviceButton();
                    });
                    mSearch_count = 0;
                } else if (mSearch_count < SEARCH_TIMES) {
                    this.Search_Rx_device();
                }

                // Every normal-mode tick is counted, including the give-up tick, so after giving
                // up the count is 1 until the next session resets it.
                mSearch_count++;
            }
        }

        /// <summary>
        /// Reacts to watcher events, which may arrive on any thread. On connect it refreshes the
        /// SSID, which checks the toggle and starts a search. On disconnect it stops searching,
        /// disables the buttons, shows the no-Wi-Fi icon through Get_Connected_SSID and takes the
        /// frame back to the previous page, hiding it.
        /// </summary>
        private void WiFiStatus_Callback(object sender, EventArgs e) {
            Debug.WriteLine("Alririo: WiFiStatus_Callback: (e as WiFiStatusArgs).IsConnected = " + ((WiFiStatusArgs)e).IsConnected);
            if (((WiFiStatusArgs)e).IsConnected == true) {
                mWiFiConnected = true;
                Debug.WriteLine("Alririo: WiFiStatus_Callback: Connected");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: WiFiStatus_Callback: Connected");
                Task.Run(async () => {
                    await this.Get_Connected_SSID();
                });
            } else if (((WiFiStatusArgs)e).IsConnected == false) {
                this.Dispatcher.Invoke(delegate {
                    Toggle_Background_Detect.IsChecked = false;
                    mWiFiConnected = false;
                    DisableButton();
                    Debug.WriteLine("Alririo: WiFiStatus_Callback: Disconnected");
                    Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: WiFiStatus_Callback: Disconnected");
                    Task.Run(async () => {
                        await this.Get_Connected_SSID();
                    });
                    // Going back and hiding leaves the main view showing; with no history the
                    // frame is only hidden.
                    if (Frame_mainPage.NavigationService.CanGoBack == true) {
                        Frame_mainPage.NavigationService.GoBack();
                        Frame_mainPage.Visibility = Visibility.Hidden;
                    } else {
                        Frame_mainPage.Visibility  = Visibility.Hidden;
                        Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                    }
                });
            }
        }

        /// <summary>
        /// Wraps Handler in a Callback, hands it to the native library and then enables
        /// receiver-status callbacks. Storing the delegate in mInstance keeps it reachable for the
        /// life of the window. The native side holds only a function pointer, so a collected
        /// delegate would leave it calling freed code.
        /// </summary>
        public void AlririoSetCallback() {
            this.mInstance = new Callback(this.Handler);
            SetCallback(this.mInstance);
            SetRxStatusCallback();
        }

        /// <summary>
        /// Native callback signature: it receives the connection state and returns an int, which
        /// Handler always sets to 0.
        /// </summary>
        public delegate int Callback(bool IsConnected);
        public Callback mInstance;
        /// <summary>
        /// Counts disconnect callbacks for the debug log.
        /// </summary>
        private int Handler_count;
        
        /// <summary>
        /// Called by the native library when receiver status changes, and a connect is only logged.
        /// A disconnect disables the buttons and leaves the current page. Then, unless a restart is
        /// already recorded, it waits 5 s and re-checks the search toggle to look for the receiver
        /// again. The work runs on a pool thread, so the native caller gets 0 back at once instead
        /// of waiting the 5 s.
        /// </summary>
        private int Handler(bool IsConnected) {
            Debug.WriteLine("Alririo: ===================== Handler Is Connected = " + IsConnected);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Disconnect Callback = " + IsConnected);
            if (IsConnected == false) {
                Handler_count++;
                Debug.WriteLine("Alririo: ===================== Handler Handler_count = " + Handler_count);
                
                Task.Run(() => {
                    this.Dispatcher.Invoke(delegate {
                        DisableButton();
                        Debug.WriteLine("Alririo: ===================== Handler Is Connected = " + IsConnected);
                        if (Frame_mainPage.NavigationService.CanGoBack == true) {
                            Debug.WriteLine("Alririo: Handler - NavigationService.CanGoBack");
                            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Handler - NavigationService.CanGoBack");
                            Frame_mainPage.NavigationService.GoBack();
                            Frame_mainPage.Visibility = Visibility.Hidden;
                        } else {
                            Debug.WriteLine("Alririo: Handler - NavigationService.Can not GoBack");
                            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: Handler - NavigationService.Can not GoBack");
                            Frame_mainPage.Visibility      = Visibility.Hidden;
                            Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                        }
                    });

                    Debug.WriteLine("Alririo: Handler - Toggle_Background_Detect.IsChecked = true Thread.Sleep(5000);");
                    // Toggle_Search_Unchecked clears this flag, so one automatic restart is
                    // allowed until the toggle is next unchecked. The flag is tested before the
                    // sleep, so two disconnects within 5 s both lead to a restart.
                    if (this.mIsEnterDisconnect_Handler == false) {
                        Thread.Sleep(5000);
                        this.Dispatcher.Invoke(delegate {
                            Debug.WriteLine("Alririo: Handler - Toggle_Background_Detect.IsChecked = true");
                            this.mIsEnterDisconnect_Handler = true;
                            Toggle_Background_Detect.IsChecked = true;
                        });
                    }
                });
            }
            return 0;
        }
        /// <summary>
        /// Clears all of this app's toasts from the notification history.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e) {
            ToastNotificationManagerCompat.History.Clear();
        }

        /// <summary>
        /// Disconnects the current receiver through the SDK.
        /// </summary>
        private void Button_manual_search_Click(object sender, RoutedEventArgs e) {
            DisplayPass_API.Disconnect_Device();
        }

        /// <summary>
        /// Marks the main page as the origin, through the static mPageNavigate and
        /// mIsPressFromMain_AppInfo, before showing the app-info page.
        /// </summary>
        private void button_SystemSetting_Click(object sender, RoutedEventArgs e) {
            mPageNavigate                = Alririo_Declaration.PAGE_NAVI_FROM_MAIN_PAGE;
            mIsPressFromMain_AppInfo     = true;
            Page_AppInfo page_AppInfo    = new Page_AppInfo();
            Frame_mainPage.NavigationService.Navigate(page_AppInfo);
            Frame_mainPage.Visibility          = Visibility.Visible;
            Frame_mainPage.NavigationUIVisibility     = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }

        /// <summary>
        /// Subscribes to the update-check event before starting the check, so a fast result still
        /// reaches OTA_CheckResult.
        /// </summary>
        private void Background_Version_Detect() {
            Alririo_OTA.ServerStateChanged += OTA_CheckResult;
            Alririo_OTA.Start_OTA(Alririo_OTA_Declare.UPDATE_CHECK_LINK);
        }

        /// <summary>
        /// Handles the update-check result, which may arrive off the UI thread. It shows the update
        /// page only when a newer version was found, and logs the result either way.
        /// </summary>
        private void OTA_CheckResult(object sender, System.EventArgs e) {
            this.Dispatcher.Invoke(delegate {
            if (Alririo_OTA.IsFindNewVersion) {
                Page_OTA page           = new Page_OTA();
                Frame_mainPage.NavigationService.Navigate(page);
                Frame_mainPage.Visibility     = Visibility.Visible;
                Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            }
            });
            Debug.WriteLine("Alririo: MainWindow: OTA_CheckResult!!! = " + Alririo_OTA.IsFindNewVersion.ToString() + ", " + Alririo_OTA.CurrentVersion + ", " + Alririo_OTA.DownloadURL);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " MainWindow: OTA_CheckResult = " + Alririo_OTA.IsFindNewVersion.ToString() + ", " + Alririo_OTA.CurrentVersion + ", " +
                                           Alririo_OTA.DownloadURL);
        }

        /// <summary>
        /// Sets mirror as the wanted mode. With devices from the last search it shows the device
        /// list. With none it shows the waiting overlay, switches to always-search mode and checks
        /// the toggle, which starts a session if the toggle was unchecked. A later successful
        /// search hides the overlay and opens the device list.
        /// </summary>
        private void Button_Mirror_device_Click(object sender, RoutedEventArgs e) {
            Debug.WriteLine("Alririo: MainWindow: Button_Mirror_device_Click!!!");
            mCurrent_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_MIRROR;
            if (mAvailable_Rx_Devices.Count > 0) {
                Page_DeviceList page = new Page_DeviceList();
                Frame_mainPage.NavigationService.Navigate(page);
                Frame_mainPage.Visibility = Visibility.Visible;
                Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            } else {
                Grid_Gray.Visibility     = Visibility.Visible;
                Grid_NoDevice.Visibility = Visibility.Visible;
                mIsAlwaysSearch              = true;
                Toggle_Background_Detect.IsChecked = true;
            }
        }

        /// <summary>
        /// Extend counterpart of Button_Mirror_device_Click.
        /// </summary>
        private void Button_Extend_device_Click(object sender, RoutedEventArgs e) {
            Debug.WriteLine("Alririo: MainWindow: Button_Extend_device_Click!!!");
            mCurrent_DisplayMode = (int)DISPLAY_MODE.DPS_DISPLAY_MODE_EXTEND;
            if (mAvailable_Rx_Devices.Count > 0) {
                Page_DeviceList page = new Page_DeviceList();
                Frame_mainPage.NavigationService.Navigate(page);
                Frame_mainPage.Visibility = Visibility.Visible;
                Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
            } else {
                Grid_Gray.Visibility     = Visibility.Visible;
                Grid_NoDevice.Visibility = Visibility.Visible;
                mIsAlwaysSearch              = true;
                Toggle_Background_Detect.IsChecked = true;
            }
        }

        /// <summary>
        /// Opens the using guide, marking the main window as the place it was opened from.
        /// </summary>
        private void Button_guide_Click(object sender, RoutedEventArgs e) {
            mIsPressFromMain_UsingGuide   = true;
            Page_UsingGuide page_UsingGuide     = new Page_UsingGuide();
            Frame_mainPage.NavigationService.Navigate(page_UsingGuide);
            Frame_mainPage.Visibility           = Visibility.Visible;
            Frame_mainPage.NavigationUIVisibility      = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }

        /// <summary>
        /// Closes the waiting overlay and leaves always-search mode. Setting the count to
        /// SEARCH_TIMES makes the next tick give up and uncheck the toggle instead of searching
        /// again.
        /// </summary>
        private void button_BacktoMain_Click(object sender, RoutedEventArgs e) {
            Grid_Gray.Visibility     = Visibility.Hidden;
            Grid_NoDevice.Visibility = Visibility.Hidden;
            mIsAlwaysSearch              = false;
            this.mSearch_count           = SEARCH_TIMES;
        }

        /// <summary>
        /// Opens the FAQ page in the default browser. UseShellExecute lets the shell choose the
        /// handler for a web address, which Process.Start needs on .NET Core and later.
        /// </summary>
        private void Button_FAQs_Click(object sender, RoutedEventArgs e) {
            Process.Start(new ProcessStartInfo("https://support.example/files/faq/qa.html") { UseShellExecute = true });
        }

        /// <summary>
        /// Opens the Windows Wi-Fi settings page through the Windows Runtime launcher. The handler
        /// is async void to fit the click event signature and awaits only the launch, not the
        /// user's return.
        /// </summary>
        private async void Button_CheckWiFi_Click(object sender, RoutedEventArgs e) {
            Uri uri = new Uri("ms-settings:network-wifi");

            // Launch the URI.
            await Launcher.LaunchUriAsync(uri);
        }
    }
}
