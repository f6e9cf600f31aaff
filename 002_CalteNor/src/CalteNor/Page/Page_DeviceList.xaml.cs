/*
 * Shows the main window's list of available receiver devices in a list box, marks the one whose
 * name matches the pinned name stored in the registry, and starts casting when the user selects a
 * row. The constructor loads a language resource dictionary, builds the rows from
 * `Form.mAvailable_Rx_Devices`, and then hides the pin controls if the display mode is extended.
 * The radio-button handlers share four fields (`mIsPinned`, the previous and current pinned
 * indices, and `mChecked_Counter`) and write the pinned name back to the registry.
 * `PreviewMouseDown` fires before the radio button's own click, so it can toggle a row that is
 * already pinned; the `Checked` and `Unchecked` handlers then run on the resulting state change.
 * Every handler finds a device by its list box index in `mAvailable_Rx_Devices`, which works
 * because the rows are built from that list in the same order.
 */
using AlveRa.Alririo_Class;
using CalteNor;
using CalteNor.Alririo_Class;
using CalteNor.DisplayPass_SDK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace CalteNor.Page
{
    /// <summary>
    /// Page_DeviceList.xaml 的互動邏輯
    /// </summary>
    public partial class Page_DeviceList : System.Windows.Controls.Page
    {
        /// <summary>
        /// Taken from the first entry in the application's window collection; it is null if that
        /// window is not a `MainWindow`. Every handler reads the device list and the display mode
        /// through it.
        /// </summary>
        private MainWindow Form = System.Windows.Application.Current.Windows[0] as MainWindow;
        private DisplayPass_API.DPS_ERROR mResult = DisplayPass_API.DPS_ERROR.DPS_ERROR_CONNECT_DEVICE_FAIL;
        /// <summary>
        /// True while some row is pinned; it is set on load when a stored name matches, set by
        /// `Checked` and cleared by `Unchecked`.
        /// </summary>
        private bool mIsPinned;
        /// <summary>
        /// Index of the row that was last pinned, set on load and in `RadioButton_Checked`; it
        /// stays 0 if nothing matched on load.
        /// </summary>
        private int mPrePinned_index;
        /// <summary>
        /// Index of the row last pressed, compared with `mPrePinned_index` in `PreviewMouseDown` to
        /// detect a second press on the pinned row.
        /// </summary>
        private int mCurPinned_index;
        /// <summary>
        /// Net count of `Checked` minus `Unchecked` events since the page was created; it starts at
        /// 0 even if a row was marked pinned on load.
        /// </summary>
        private int mChecked_Counter;
        /// <summary>
        /// One row of the list: a device name and whether it equalled the pinned name read from the
        /// registry when the list was built.
        /// </summary>
        public class DeviceInfo
        {
            public DeviceInfo(bool isPinned, string deviceName)
            {
                this.IsPinned = isPinned;
                this.DeviceName = deviceName;
            }
            public bool IsPinned { get; set; }
            public string DeviceName { get; set; }
        }
        public Page_DeviceList()
        {
            this.InitializeComponent();
            SetAppLanguage();

            System.Diagnostics.Debug.WriteLine("Alririo: Page_DeviceList: Init");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: Init", true);
            // Must run before `SetPinDeviceGUI`, which checks whether the list box already has
            // items before it hooks container generation.
            Add_Device_List(Form.mAvailable_Rx_Devices);
            SetPinDeviceGUI();
        }
        /// <summary>
        /// Chooses a language code and merges the matching XAML dictionary into this page's own
        /// resources, so it affects only this page.
        /// </summary>
        void SetAppLanguage()
        {
            // Default is the current culture's two-letter code; a value read from the registry
            // replaces it below.
            var languageTwoLetter = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            var currentCulture = CultureInfo.CurrentCulture.Name;
            System.Diagnostics.Debug.WriteLine("Alririo: The current culture is " + System.Globalization.CultureInfo.CurrentCulture.Name);
            System.Diagnostics.Debug.WriteLine("Alririo: The current culture DisplayName is " + CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: Rcurrent culture = " + CultureInfo.CurrentCulture.Name, true);
            ResourceDictionary resourceDictionary = new ResourceDictionary();

            string registryLanguage = null;

            // The registry value wins only when `Get_Language` reports success; otherwise the
            // culture code is kept.
            if (Alririo_ReadWriteRegistry.Get_Language(ref registryLanguage))
            {
                languageTwoLetter = registryLanguage;
            }
            Console.WriteLine("Alririo: langugae = " + languageTwoLetter);
            switch (languageTwoLetter)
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
                    // Portuguese and Chinese variants are chosen from the full culture name, even
                    // when the two-letter code came from the registry. For example, registry "zh"
                    // on a "zh-TW" system gives zh-TW.xaml, while on "en-US" it gives zh-cN.xaml.
                    if (string.Compare(currentCulture, "pt-BR") == 0)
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
                    if (string.Compare(currentCulture, "zh-TW") == 0)
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\zh-TW.xaml", UriKind.Relative);
                    }
                    else
                    {
                        resourceDictionary.Source = new Uri(@"..\Language\zh-cN.xaml", UriKind.Relative);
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
                // Both Norwegian codes, "nn" and "nb", load the same no.xaml.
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
                // Any code not listed, including an empty one, falls back to English.
                default:
                    resourceDictionary.Source = new Uri(@"..\Language\en.xaml", UriKind.Relative);
                    break;
            }
            this.Resources.MergedDictionaries.Add(resourceDictionary);

        }

        //close this page
        private void button_close_app_Click(object sender, RoutedEventArgs e)
        {
            // With back history, navigates back and then hides the hosting frame; without history,
            // it only hides the frame and its navigation UI.
            if (this.NavigationService.CanGoBack)
            {
                System.Diagnostics.Debug.WriteLine("NavigationService.CanGoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() +" Page_DeviceList: NavigationService.CanGoBack", true);
                this.NavigationService.GoBack();
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
            }
            else
            {
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                System.Diagnostics.Debug.WriteLine("NavigationService.Can not GoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: NavigationService.Can not GoBack", true);
            }
        }
        /// <summary>
        /// In extended mode, hides the pin image, the pin description and each row's radio button;
        /// in any other mode it changes nothing.
        /// </summary>
        void SetPinDeviceGUI()
        {
            if (Form.mCurrent_DisplayMode == Alririo_Declaration.DISPLAY_EXTENDED) //Extend mode
            {
                // The hook is added only if rows already exist, which `Add_Device_List` guarantees
                // when the device list is non-empty.
                if (ListBox_DeviceList.Items.Count > 0)
                {
                    // Item containers may not exist yet when the page is built, so the template
                    // parts are edited when the generator reports a status change. This handler
                    // runs on every status change and is never removed.
                    ListBox_DeviceList.ItemContainerGenerator.StatusChanged += (sender, e) =>
                    {
                        ListBox_DeviceList.Dispatcher.Invoke(() =>
                        {
                            for (int i = 0; i < ListBox_DeviceList.Items.Count; i++)
                            {
                                var container = ListBox_DeviceList.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

                                // A row without a generated container yields null here and is
                                // skipped.
                                if (container != null)
                                {
                                    var button_circle = container.Template.FindName("RadioButton_Device", container) as System.Windows.Controls.RadioButton;
                                    var Text_devicename = container.Template.FindName("TextBlock_DeviceName", container) as System.Windows.Controls.TextBlock;
                                    Debug.WriteLine("Alririo Page_DeviceList: device count = " + i.ToString());
                                    
                                    if (button_circle != null)
                                    {
                                        button_circle.Visibility = Visibility.Hidden;
                                    }

                                    if (Text_devicename != null)
                                    {
                                        // The negative left margin moves the name 20 units left
                                        // into the space of the hidden radio button.
                                        Text_devicename.Margin = new Thickness(-20, 2, 2, 2);
                                    }
                                }
                            }
                        });
                    };
                }

                Checked_Image.Visibility = Visibility.Hidden;
                TextBlock_PinDesciption.Visibility = Visibility.Hidden;

            }
        }
        /// <summary>
        /// Builds one `DeviceInfo` per device name, in list order, and binds them as the list box
        /// items. It sets the pin fields from the stored pinned name.
        /// </summary>
        private void Add_Device_List(List<string> Search_device_list)
        {
            var deviceList = new List<DeviceInfo>();
            string PinnedDeviceName = null;

            // If no name is stored, `PinnedDeviceName` stays null, and `string.Compare` with null
            // never returns 0 for a non-null name, so no row is pinned.
            Alririo_ReadWriteRegistry.Get_PinnedDeviceName(ref PinnedDeviceName);

            Debug.WriteLine("Alririo: Page_DeviceList: deviceList count = " + Search_device_list.Count.ToString());
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: deviceList count = " + Search_device_list.Count.ToString(), true);
            for (int j = 0; j < Search_device_list.Count; j++)
            {
                // The match is exact and case-sensitive. If the same name appears twice, both rows
                // are marked pinned and the indices keep the last one.
                if (string.Compare(PinnedDeviceName, Search_device_list[j]) == 0)
                {
                    deviceList.Add(new DeviceInfo(true, Search_device_list[j]));
                    mPrePinned_index = j;
                    mCurPinned_index = j;
                    mIsPinned = true;
                }
                else
                {
                    deviceList.Add(new DeviceInfo(false, Search_device_list[j]));
                }

            }

            // Rows keep the order of `Search_device_list`, which lets the handlers below use a row
            // index directly as an index into `mAvailable_Rx_Devices`.
            ListBox_DeviceList.ItemsSource = deviceList;

            Debug.WriteLine("Alririo: Page_DeviceList: Add_Device_List = " + mPrePinned_index.ToString() + ", " + mCurPinned_index.ToString() + ", " + mChecked_Counter.ToString());
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: Add_Device_List = " + mPrePinned_index.ToString() + ", " + mCurPinned_index.ToString() + ", " + mChecked_Counter.ToString(), true);
        }

        /// <summary>
        /// Finds the row index through the radio button's templated `ListBoxItem`, records that row
        /// as pinned, and stores its device name in the registry.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var listBoxItem = (e.Source as System.Windows.Controls.RadioButton).TemplatedParent as ListBoxItem;
            var index = ListBox_DeviceList.ItemContainerGenerator.IndexFromContainer(listBoxItem);

            mIsPinned = true;
            mPrePinned_index = index;
            mChecked_Counter++;

            Alririo_ReadWriteRegistry.Set_PinnedDeviceName(Form.mAvailable_Rx_Devices[index]);
            Debug.WriteLine("Alririo: Page_DeviceList: RadioButton_Checked = " + index.ToString() + ", " + mChecked_Counter.ToString());
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: RadioButton_Checked = " + index.ToString() + ", " + mChecked_Counter.ToString(), true);
        }

        /// <summary>
        /// Clears the pin and writes an empty name to the registry; the row index is only logged.
        /// </summary>
        private void RadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            var listBoxItem = (e.Source as System.Windows.Controls.RadioButton).TemplatedParent as ListBoxItem;
            var index = ListBox_DeviceList.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            mIsPinned = false;
            mChecked_Counter--;

            Alririo_ReadWriteRegistry.Set_PinnedDeviceName("");
            Debug.WriteLine("Alririo: Page_DeviceList: RadioButton_Unchecked = " + index.ToString() + ", " + mChecked_Counter.ToString());
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: RadioButton_Unchecked = " + index.ToString() + ", " + mChecked_Counter.ToString(), true);
        }

        /// <summary>
        /// Runs before the radio button handles the press. Pressing the row that is already
        /// recorded as pinned flips `IsChecked` directly, which fires `Checked` or `Unchecked`.
        /// </summary>
        private void RadioButton_Device_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var listBoxItem = (e.Source as System.Windows.Controls.RadioButton).TemplatedParent as ListBoxItem;
            var index = ListBox_DeviceList.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            RadioButton Rx_button = sender as RadioButton;
            mCurPinned_index = index;

            // Example: row 2 is pinned (`mPrePinned_index` 2, `mIsPinned` true). Pressing row 2
            // sets `IsChecked` false, so `Unchecked` clears the registry. Pressing it again sets
            // it true, so `Checked` stores the name again.
            if (mPrePinned_index == mCurPinned_index)
            {
                if (mIsPinned)
                {
                    Rx_button.IsChecked = false;
                }
                else
                {
                    Rx_button.IsChecked = true;
                }
                // Marking the press handled keeps the radio button's own click processing from
                // running. Without it, a checked radio button could not be unchecked by clicking
                // it.
                e.Handled = true;
            }

            // When exactly one net check is counted, the pressed row's name is written at once,
            // before any `Checked` event for this press.
            if (mChecked_Counter == 1)
            {
                Alririo_ReadWriteRegistry.Set_PinnedDeviceName(Form.mAvailable_Rx_Devices[mCurPinned_index]);
            }
            Debug.WriteLine("Alririo: Page_DeviceList: RadioButton_Device_PreviewMouseDown = " + mPrePinned_index.ToString() + ", " + mCurPinned_index.ToString() + ", " + mChecked_Counter.ToString());
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: RadioButton_Device_PreviewMouseDown = " + mPrePinned_index.ToString() + ", " + mCurPinned_index.ToString() + ", " + mChecked_Counter.ToString(), true);
        }

        private void RadioButton_Device_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Selecting a row makes it the current device and casts to it in the current display mode.
        /// Display modes other than mirror and extended only record the selection.
        /// </summary>
        private void list_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // `SelectedIndex` is -1 when the selection is cleared; nothing is recorded or cast
            // then.
            if (ListBox_DeviceList.SelectedIndex < 0)
            {
                return;
            }
            // The row index is stored as an unsigned value and passed to the cast method. This is
            // valid because rows follow the order of `mAvailable_Rx_Devices`.
            Form.mSelectRxDevice_index = (uint)ListBox_DeviceList.SelectedIndex;

            Form.UIData.Current_device = Form.mAvailable_Rx_Devices[ListBox_DeviceList.SelectedIndex];
            Form.mCurrent_Connected_Device = Form.mAvailable_Rx_Devices[ListBox_DeviceList.SelectedIndex];
            if (Form.mCurrent_DisplayMode == Alririo_Declaration.DISPLAY_MIRROR)
            {
                Form.Cast_To_MirrorMode(Form.mSelectRxDevice_index);
            }
            else if (Form.mCurrent_DisplayMode == Alririo_Declaration.DISPLAY_EXTENDED)
            {
                Form.Cast_To_ExtendMode(Form.mSelectRxDevice_index);
            }

            Debug.WriteLine(ListBox_DeviceList.SelectedIndex);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_DeviceList: ListBox_DeviceList.SelectedIndex = " + ListBox_DeviceList.SelectedIndex.ToString(), true);
        }

        /// <summary>
        /// Walks the visual tree depth first and lazily yields every descendant of type `T`,
        /// including ones nested inside other matches, parent before children. A null root yields
        /// nothing.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                int NbChild = VisualTreeHelper.GetChildrenCount(depObj);
                for (int i = 0; i < NbChild; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
