/*
 * Runs a three-step tutorial page inside a WPF navigation host. The constructor merges one
 * language resource dictionary into the page and shows the first step. The Previous and Next
 * handlers move TabControl_Tutorial.SelectedIndex within 0 to MAX_PAGE_COUNT_INDEX. After each
 * move they redraw the three step ellipses and the Next, Previous and Finish buttons from the
 * resulting index. The close and Finish handlers go back through the page's NavigationService when
 * it has history. They then set the visibility of the main window's Frame_mainPage from the static
 * MainWindow.mIsPressFromMain_UsingGuide flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using CalteNor;
using CalteNor.Alririo_Class;
using System.Globalization;
using AlveRa.Alririo_Class;
using System.Diagnostics;

namespace AlveRa.Page
{
    /// <summary>
    /// Page_UsingGuide.xaml 的互動邏輯
    /// </summary>
    public partial class Page_UsingGuide : System.Windows.Controls.Page
    {
        /// <summary>
        /// Highest tab index the Next button may reach; with indices 0, 1 and 2 the tutorial has
        /// three steps, so adding a tab in markup also means raising this value.
        /// </summary>
        private const int MAX_PAGE_COUNT_INDEX = 2;
        /// <summary>
        /// Field initializers run before the constructor body, so this takes whatever window is
        /// first in Application.Current.Windows at the moment the page is created, cast with as.
        /// </summary>
        MainWindow Form = System.Windows.Application.Current.Windows[0] as MainWindow;
        /// <summary>
        /// Builds the page, applies the language dictionary once, and puts the buttons into the
        /// first-step state.
        /// </summary>
        public Page_UsingGuide()
        {
            InitializeComponent();
            // The language is chosen only here, so a change of registry value or culture takes
            // effect only for a newly constructed page.
            SetAppLanguage();
            //Page1
            Button_Next.Visibility = System.Windows.Visibility.Visible;
            Button_Finish.Visibility = System.Windows.Visibility.Hidden;
            Button_Previous.Visibility = System.Windows.Visibility.Hidden;
            TabControl_Tutorial.SelectedIndex = 0;
            System.Diagnostics.Debug.WriteLine(@"Alririo: Page_UsingGuide Init!!!");
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: Page_UsingGuide Init!!!", true);
        }

        /// <summary>
        /// Picks a language code and merges the matching dictionary from the Language folder. The
        /// code starts as the current culture's two-letter name and is replaced by the registry
        /// value when Get_Language returns true. cultureName always keeps the full current culture
        /// name, so the Portuguese and Chinese regional choice follows the OS culture even when the
        /// code comes from the registry. For example, registry "zh" with culture "en-US" loads
        /// zh-cN.xaml.
        /// </summary>
        private void SetAppLanguage()
        {
            string language = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            string cultureName = CultureInfo.CurrentCulture.Name;
            System.Diagnostics.Debug.WriteLine(@"Alririo: The current culture is " + CultureInfo.CurrentCulture.Name);
            System.Diagnostics.Debug.WriteLine(@"Alririo: The current culture DisplayName is " + CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: current culture = " + CultureInfo.CurrentCulture.Name, true);
            ResourceDictionary rd = new ResourceDictionary();
            string registryLanguage = null;

            // Get_Language fills registryLanguage through the ref argument; when it returns false
            // the culture's two-letter name stays in use.
            if (Alririo_ReadWriteRegistry.Get_Language(ref registryLanguage))
            {
                language = registryLanguage;
            }

            Console.WriteLine(@"Alririo: langugae = " + language);
            // String switch matching is exact and case-sensitive, so "DE" or "en-US" would not
            // match any case and would fall to the default English dictionary; a null code also
            // reaches default.
            switch (language)
            {
                case "de":
                    // Every path is a relative URI one level up into the Language folder, so the
                    // XAML files must be present there under exactly these names.
                    rd.Source = new Uri("..\\Language\\de.xaml", UriKind.Relative);
                    break;
                case "en":
                    rd.Source = new Uri("..\\Language\\en.xaml", UriKind.Relative);
                    break;
                case "es":
                    rd.Source = new Uri("..\\Language\\es.xaml", UriKind.Relative);
                    break;
                case "fi":
                    rd.Source = new Uri("..\\Language\\fi.xaml", UriKind.Relative);
                    break;
                case "fr":
                    rd.Source = new Uri("..\\Language\\fr.xaml", UriKind.Relative);
                    break;
                case "it":
                    rd.Source = new Uri("..\\Language\\it.xaml", UriKind.Relative);
                    break;
                case "ja":
                    rd.Source = new Uri("..\\Language\\ja.xaml", UriKind.Relative);
                    break;
                case "nl":
                    rd.Source = new Uri("..\\Language\\nl.xaml", UriKind.Relative);
                    break;
                case "pl":
                    rd.Source = new Uri("..\\Language\\pl.xaml", UriKind.Relative);
                    break;
                case "pt":
                    // Case-sensitive comparison against the full culture name: only "pt-BR" gets
                    // the Brazilian file, and every other Portuguese culture such as "pt-AO" gets
                    // pt-PT.xaml.
                    if (string.Compare(cultureName, "pt-BR", false) == 0)
                    {
                        rd.Source = new Uri("..\\Language\\pt-BR.xaml", UriKind.Relative);
                    }
                    else
                    {
                        rd.Source = new Uri("..\\Language\\pt-PT.xaml", UriKind.Relative);
                    }
                    break;
                case "ru":
                    rd.Source = new Uri("..\\Language\\ru.xaml", UriKind.Relative);
                    break;
                case "tr":
                    rd.Source = new Uri("..\\Language\\tr.xaml", UriKind.Relative);
                    break;
                case "zh":
                    // Only the exact culture name "zh-TW" selects zh-TW.xaml; "zh-HK", "zh-CN" and
                    // any other Chinese culture take the other file.
                    if (string.Compare(cultureName, "zh-TW", false) == 0)
                    {
                        rd.Source = new Uri("..\\Language\\zh-TW.xaml", UriKind.Relative);
                    }
                    else
                    {
                        rd.Source = new Uri("..\\Language\\zh-cN.xaml", UriKind.Relative);
                    }
                    break;
                case "bg":
                    rd.Source = new Uri("..\\Language\\bg.xaml", UriKind.Relative);
                    break;
                case "hr":
                    rd.Source = new Uri("..\\Language\\hr.xaml", UriKind.Relative);
                    break;
                case "cs":
                    rd.Source = new Uri("..\\Language\\cs.xaml", UriKind.Relative);
                    break;
                case "da":
                    rd.Source = new Uri("..\\Language\\da.xaml", UriKind.Relative);
                    break;
                case "el":
                    rd.Source = new Uri("..\\Language\\el.xaml", UriKind.Relative);
                    break;
                case "hu":
                    rd.Source = new Uri("..\\Language\\hu.xaml", UriKind.Relative);
                    break;
                case "ko":
                    rd.Source = new Uri("..\\Language\\ko.xaml", UriKind.Relative);
                    break;
                // Both Norwegian codes, "nn" and "nb", share the single no.xaml dictionary.
                case "nn":
                    rd.Source = new Uri("..\\Language\\no.xaml", UriKind.Relative);
                    break;
                case "nb":
                    rd.Source = new Uri("..\\Language\\no.xaml", UriKind.Relative);
                    break;
                case "ro":
                    rd.Source = new Uri("..\\Language\\ro.xaml", UriKind.Relative);
                    break;
                case "sk":
                    rd.Source = new Uri("..\\Language\\sk.xaml", UriKind.Relative);
                    break;
                case "sl":
                    rd.Source = new Uri("..\\Language\\sl.xaml", UriKind.Relative);
                    break;
                case "sv":
                    rd.Source = new Uri("..\\Language\\sv.xaml", UriKind.Relative);
                     break;
                // Any code without a case above, including an empty one, shows the English
                // dictionary.
                default:
                    rd.Source = new Uri("..\\Language\\en.xaml", UriKind.Relative);
                    break;
            }
            // Later entries in MergedDictionaries win on duplicate keys, and only this one
            // dictionary is added here, so its keys apply to the page.
            this.Resources.MergedDictionaries.Add(rd);
        }
        /// <summary>
        /// Steps back one tab, then redraws the step indicators and buttons for the resulting
        /// index.
        /// </summary>
        private void Button_Previous_Click(object sender, RoutedEventArgs e)
        {
            // The guard stops at index 0, so a click on the first step leaves the index alone and
            // the switch only reapplies the first-step state.
            if (TabControl_Tutorial.SelectedIndex > 0)
            {
                TabControl_Tutorial.SelectedIndex = (TabControl_Tutorial.SelectedIndex - 1);
            }
            // The active step's ellipse gets the fill brush and no stroke, and the other two get
            // no fill and the outline brush. Previous is hidden on index 0, and on index 2 Next is
            // hidden and Finish is shown. This switch is a copy of the one in Button_Next_Click,
            // so a change to colors or visibility must be made in both.
            switch (TabControl_Tutorial.SelectedIndex)
            {
                case 0:
                    Ellipse_Page1.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page1.Stroke = null;

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 1:
                    Ellipse_Page1.Fill = null;
                    Ellipse_Page1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page2.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page2.Stroke = null;

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    Ellipse_Page1.Fill = null;
                    Ellipse_Page1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page3.Stroke = null;

                    Button_Next.Visibility = System.Windows.Visibility.Hidden;
                    Button_Finish.Visibility = System.Windows.Visibility.Visible;
                    Button_Previous.Visibility = System.Windows.Visibility.Visible;
                    break;
                // An index outside 0 to 2, such as -1 when no tab is selected, gets the first-step
                // look; the tab selection itself is not changed.
                default:
                    Ellipse_Page1.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page1.Stroke = null;

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Steps forward one tab, capped at MAX_PAGE_COUNT_INDEX, then redraws the indicators and
        /// buttons. For example, index 1 becomes 2, and case 2 then hides Next and shows Finish. A
        /// further click at 2 keeps the index at 2.
        /// </summary>
        private void Button_Next_Click(object sender, RoutedEventArgs e)
        {
            if (TabControl_Tutorial.SelectedIndex < MAX_PAGE_COUNT_INDEX)
            {
                TabControl_Tutorial.SelectedIndex = (TabControl_Tutorial.SelectedIndex + 1);
            }

            // Same mapping from index to indicator and button state as in Button_Previous_Click.
            switch (TabControl_Tutorial.SelectedIndex)
            {
                case 0:
                    Ellipse_Page1.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page1.Stroke = null;

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 1:
                    Ellipse_Page1.Fill = null;
                    Ellipse_Page1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page2.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page2.Stroke = null;

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    Ellipse_Page1.Fill = null;
                    Ellipse_Page1.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page3.Stroke = null;

                    Button_Next.Visibility = System.Windows.Visibility.Hidden;
                    Button_Finish.Visibility = System.Windows.Visibility.Visible;
                    Button_Previous.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    Ellipse_Page1.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 94, 187, 142));
                    Ellipse_Page1.Stroke = null;

                    Ellipse_Page2.Fill = null;
                    Ellipse_Page2.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Ellipse_Page3.Fill = null;
                    Ellipse_Page3.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 211, 211, 211));

                    Button_Next.Visibility = System.Windows.Visibility.Visible;
                    Button_Finish.Visibility = System.Windows.Visibility.Hidden;
                    Button_Previous.Visibility = System.Windows.Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Leaves the tutorial. With back history it navigates back and sets Frame_mainPage from
        /// the static flag; without history it hides that frame and its navigation bar instead.
        /// </summary>
        private void button_close_app_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                Debug.WriteLine("NavigationService.CanGoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: NavigationService.CanGoBack", true);
                NavigationService.GoBack();
                // The flag is read from MainWindow at click time: true hides Frame_mainPage after
                // going back, and false shows it.
                if (MainWindow.mIsPressFromMain_UsingGuide)
                {
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                // With nothing to go back to, the frame hosting the tutorial is hidden along with
                // its navigation UI, which leaves the main window behind it visible.
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                Debug.WriteLine("NavigationService.Can not GoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: NavigationService.Can not GoBack", true);
            }
        }

        /// <summary>
        /// Finishing closes the tutorial with exactly the same steps as button_close_app_Click, so
        /// a change to one handler should be mirrored in the other to keep both exits alike.
        /// </summary>
        private void Button_Finish_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                Debug.WriteLine("NavigationService.CanGoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: NavigationService.CanGoBack", true);
                NavigationService.GoBack();
                // Same flag check as in the close handler: true hides Frame_mainPage after going
                // back, and false keeps it visible.
                if (MainWindow.mIsPressFromMain_UsingGuide)
                {
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    Form.Frame_mainPage.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                Form.Frame_mainPage.Visibility = Visibility.Hidden;
                Form.Frame_mainPage.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                Debug.WriteLine("NavigationService.Can not GoBack");
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + " Page_UsingGuide: NavigationService.Can not GoBack", true);
            }
        }
    }
}
