/*
 * Shows Windows toast notifications that let the user choose a mirroring or extended display mode
 * and, when several receivers are listed, which receiver to use. ShowNotification builds a toast
 * whose layout depends on how many receiver names it gets, and stores that count in mDevice_count.
 * The handler installed by Register_Notification later reads this count to decide whether a
 * receiver choice is present. It then raises Notification_event with a NotificationArgs carrying
 * the mode and a zero-based receiver index. Register_Notification must run before the user presses
 * a toast button, or the press raises nothing.
 */
using AlveRa.Alririo_Class;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Windows.Data.Xml.Dom;
using Windows.Foundation.Collections;
using Windows.UI.Notifications;

namespace CalteNor
{
    /// <summary>
    /// Payload raised through Notification_event. The event is typed as plain EventHandler, so
    /// subscribers must cast the EventArgs back to NotificationArgs to read it.
    /// </summary>
    class NotificationArgs : EventArgs
    {
        /// <summary>
        /// Holds MIRRORING_MODE or EXTENDED_MODE when raised from the activation handler.
        /// </summary>
        public short Display_Mode;
        /// <summary>
        /// Zero-based position in the receiver list given to ShowNotification; selection box item
        /// "1" maps to 0.
        /// </summary>
        public uint Device_Index;
    }

    public class Alririo_Notification
    {
        /// <summary>
        /// Mode codes stored in NotificationArgs.Display_Mode; NO_SELECT is declared but the
        /// activation handler only ever assigns the other two.
        /// </summary>
        public const short NO_SELECT = 0;
        public const short MIRRORING_MODE = 1;
        public const short EXTENDED_MODE = 2;
        public event EventHandler Notification_event;
        /// <summary>
        /// Shared between the toast builders and the activation handler: a value above 1 tells the
        /// handler that the toast had an "Rx_Device" selection box to read.
        /// </summary>
        private int mDevice_count;

        /// <summary>
        /// Seconds added to the current time to set each toast's ExpirationTime, after which the
        /// system removes it from the notification center.
        /// </summary>
        const int TOAST_EXPIRATIONTIME = 3;
        /// <summary>
        /// Always returns true, even when no toast was shown. The receiver count picks the layout,
        /// and the two mode buttons carry the literal arguments "Mirroring" and "Extended" that the
        /// activation handler compares against.
        /// </summary>
        public bool ShowNotification(List<String> Rx_device_list, String multi_language_single_info, String multi_language_multi_info, String multi_language_mirror, String multi_language_extend)
        {
            // Recorded before the switch, so a count outside 1..5 is still stored even though no
            // toast is shown for it.
            mDevice_count = Rx_device_list.Count;
            // Counts 0 and above 5 match no case, so nothing is displayed.
            switch (Rx_device_list.Count)
            {
                // A single receiver gets no selection box; the handler then reports index 0.
                case 1:
                    new ToastContentBuilder()
                    .AddText(multi_language_single_info)
                    .AddButton(multi_language_mirror, ToastActivationType.Background, "Mirroring")
                    .AddButton(multi_language_extend, ToastActivationType.Background, "Extended")
                    .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });

                    break;
                // With two to five receivers a selection box named "Rx_Device" is added, its items
                // keyed "1".."n" in list order and "1" preselected. For example, the third name
                // gets key "3", which the handler turns into index 2.
                case 2:
                    new ToastContentBuilder()
                    .AddText(multi_language_multi_info)
                    .AddToastInput(new ToastSelectionBox("Rx_Device")
                    {
                        DefaultSelectionBoxItemId = "1",
                        Items =
                        {
                            new ToastSelectionBoxItem("1",Rx_device_list[0]),
                            new ToastSelectionBoxItem("2",Rx_device_list[1])

                        }
                    })
                    .AddButton(multi_language_mirror, ToastActivationType.Background, "Mirroring")
                    .AddButton(multi_language_extend, ToastActivationType.Background, "Extended")
                    .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });
                    break;

                case 3:
                    new ToastContentBuilder()
                    .AddText(multi_language_multi_info)
                    .AddToastInput(new ToastSelectionBox("Rx_Device")
                    {
                        DefaultSelectionBoxItemId = "1",
                        Items =
                        {
                            new ToastSelectionBoxItem("1",Rx_device_list[0]),
                            new ToastSelectionBoxItem("2",Rx_device_list[1]),
                            new ToastSelectionBoxItem("3",Rx_device_list[2])
                           

                        }
                    })
                    .AddButton(multi_language_mirror, ToastActivationType.Background, "Mirroring")
                    .AddButton(multi_language_extend, ToastActivationType.Background, "Extended")
                    .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });
                    break;

                case 4:
                    new ToastContentBuilder()
                    .AddText(multi_language_multi_info)
                    .AddToastInput(new ToastSelectionBox("Rx_Device")
                    {
                        DefaultSelectionBoxItemId = "1",
                        Items =
                        {
                            new ToastSelectionBoxItem("1",Rx_device_list[0]),
                            new ToastSelectionBoxItem("2",Rx_device_list[1]),
                            new ToastSelectionBoxItem("3",Rx_device_list[2]),
                            new ToastSelectionBoxItem("4",Rx_device_list[3])

                        }
                    })
                    .AddButton(multi_language_mirror, ToastActivationType.Background, "Mirroring")
                    .AddButton(multi_language_extend, ToastActivationType.Background, "Extended")
                    .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });
                    break;
                // Five is the largest list this switch lays out; longer lists fall through without
                // a toast.
                case 5:
                    new ToastContentBuilder()
                    .AddText(multi_language_multi_info)
                    .AddToastInput(new ToastSelectionBox("Rx_Device")
                    {
                        DefaultSelectionBoxItemId = "1",
                        Items =
                        {
                            new ToastSelectionBoxItem("1",Rx_device_list[0]),
                            new ToastSelectionBoxItem("2",Rx_device_list[1]),
                            new ToastSelectionBoxItem("3",Rx_device_list[2]),
                            new ToastSelectionBoxItem("4",Rx_device_list[3]),
                            new ToastSelectionBoxItem("5",Rx_device_list[4])

                        }
                    })
                    .AddButton(multi_language_mirror, ToastActivationType.Background, "Mirroring")
                    .AddButton(multi_language_extend, ToastActivationType.Background, "Extended")
                    .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });
                    break;
            }
            // The result carries no information about whether a case matched.
            return true;
        }


        /// <summary>
        /// Shows only the first name as plain text with no buttons, so this toast never produces a
        /// "Mirroring" or "Extended" activation. The list must hold at least one element, because
        /// index 0 is read unconditionally.
        /// </summary>
        public bool ShowNotification_Quick(List<String> Rx_device_list)
        {
            // Overwrites the count a previous ShowNotification stored, which changes how a later
            // button press on an older toast is handled.
            mDevice_count = Rx_device_list.Count;
            new ToastContentBuilder()
            .AddText(Rx_device_list[0])
            .Show(toast => { toast.ExpirationTime = System.DateTime.Now.AddSeconds(TOAST_EXPIRATIONTIME); });
            return true;
        }
        /// <summary>
        /// Builds the toast from ToastContent objects instead of the builder and shows it through a
        /// notifier created for an explicit application ID. Its selection box lists fixed labels
        /// rather than received names.
        /// </summary>
        public void SendNotification(String RX_device_name)
        {
            ToastContent toastContent = new ToastContent()
            {
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        AppLogoOverride = new ToastGenericAppLogo()
                        {
                            Source = @"d:\images.png",
                            HintCrop = ToastGenericAppLogoCrop.Circle
                        },
                        Children =
                        {
                            new AdaptiveText()
                            {
                                // The received name appears only in this text line, not in the
                                // selection box below.
                                Text = "Found " + RX_device_name
                            }
                        }
                    }
                },
                Actions = new ToastActionsCustom()
                {
                    Inputs =
                    {
                        new ToastSelectionBox("Rx_Device")
                        {
                            // Keys "1".."3" follow the same numbering the activation handler
                            // subtracts 1 from.
                            DefaultSelectionBoxItemId = "1",
                            Items =
                            {
                                new ToastSelectionBoxItem("1","Tablet 1"),
                                new ToastSelectionBoxItem("2","Tablet 2"),
                                new ToastSelectionBoxItem("3","Tablet 3")
                            }
                        }
                    },
                    Buttons =
                    {
                        new ToastButton("Mirroring Mode", "Mirroring")
                        {
                            // Background activation delivers the button argument to OnActivated
                            // without bringing an app window forward.
                            ActivationType = ToastActivationType.Background
                        },
                         new ToastButton("Extended Mode", "Extended")
                        {
                            ActivationType = ToastActivationType.Background
                        }
                    }
                },
                Launch="action=viewEvent&eventId=63851"
            };

            // GetXml turns the object model into the XML document that ToastNotification takes.
            var toast = new ToastNotification(toastContent.GetXml());

            // The notifier is bound to the application ID string passed here, not the one the
            // compat layer uses for the builder-based toasts.
            var notifier = ToastNotificationManager.CreateToastNotifier("{7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E}\\Alririo\\Alririo Display Widget\\Alririo Display Widget.exe");
            notifier.Show(toast);

        }

        /// <summary>
        /// Shows a fixed two-line text toast from a hand-written XML string, with no buttons or
        /// inputs.
        /// </summary>
        public void showTheToast()
        {
            String toastXml = "<toast><visual><binding template=\"ToastGeneric\"><text>電池電量不足 </text><text>請儘快接通⾬電源。</text></binding></visual></toast>";

            // load the XML into a dom
            var xmlDoc = new XmlDocument();
            // LoadXml parses the string into a DOM; malformed markup would throw here before
            // anything is shown.
            xmlDoc.LoadXml(toastXml);

            // create the notification
            var toast = new ToastNotification(xmlDoc);

            var notifier = ToastNotificationManager.CreateToastNotifier("{7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E}\\Alririo\\Alririo Display Widget\\Alririo Display Widget.exe");
            notifier.Show(toast);
        }
        /// <summary>
        /// Each call adds another anonymous handler that cannot be removed later, so calling it
        /// twice raises Notification_event twice per button press.
        /// </summary>
        public void Register_Notification()
        {
            // Runs when the user activates a toast. Argument holds the pressed button's argument
            // string, and UserInput holds the selection box values keyed by input id.
            ToastNotificationManagerCompat.OnActivated += toastArgs =>
            {
                string arguments = toastArgs.Argument;
                // The parsed form is only logged; the branching below compares the raw argument
                // string.
                ToastArguments args = ToastArguments.Parse(toastArgs.Argument);
                ValueSet userInput = toastArgs.UserInput;
                Debug.WriteLine("Alririo: Alririo_Notification: Register_Notification = " + arguments);
                Debug.WriteLine("Alririo: Alririo_Notification: notfi_args = " + args);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: Register_Notification = " + arguments, true);
                Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: notfi_args = " + args, true);

                // With no subscriber, activations are only logged and no NotificationArgs is
                // built.
                if (Notification_event != null)
                {
                    NotificationArgs notf = new NotificationArgs();
                    // Compare is case-sensitive, so only the exact button arguments match. A click
                    // on the toast body or any other argument reaches neither branch and raises
                    // nothing.
                    if (string.Compare(toastArgs.Argument, "Mirroring") == 0)
                    {
                        notf.Display_Mode = MIRRORING_MODE;

                        // Uses the count from the most recent Show call, not from the toast that
                        // was pressed. A count of 1 means there was no "Rx_Device" input to read.
                        if (mDevice_count > 1)
                        {
                            // Converts the chosen item key to a number and shifts it to
                            // zero-based: key "2" gives index 1.
                            notf.Device_Index = System.Convert.ToUInt32(userInput["Rx_Device"].ToString()) - 1;
                            Debug.WriteLine("Alririo: Alririo_Notification select device index: " + notf.Device_Index.ToString());
                            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: select device index: " + notf.Device_Index.ToString(), true);

                        }
                        else
                        {
                            // A single receiver is always index 0.
                            notf.Device_Index = 0;
                        }

                        // Raised before the log lines below, so those lines are written after all
                        // subscribers have returned.
                        Notification_event(this, notf);

                        Debug.WriteLine("Alririo: Alririo_Notification: Press Mirroring");
                        Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: Press Mirroring", true);

                    }
                    else if (string.Compare(toastArgs.Argument, "Extended" ) == 0)
                    {// "Extended"
                        // Mirrors the mirroring branch step for step, except for the mode code and
                        // the log text.
                        notf.Display_Mode = EXTENDED_MODE;
                        
                        // Same count check as the mirroring branch.
                        if (mDevice_count > 1)
                        {
                            // Key "1" gives index 0, key "5" gives index 4.
                            notf.Device_Index = System.Convert.ToUInt32(userInput["Rx_Device"].ToString()) - 1;
                            Debug.WriteLine("Alririo: Alririo_Notification select device index: " + notf.Device_Index.ToString());
                            Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: select device index: " + notf.Device_Index.ToString(), true);
                        }
                        else
                        {
                            notf.Device_Index = 0;
                        }
                        // Raised synchronously from inside the toast activation callback.
                        Notification_event(this, notf);
                        
                        Debug.WriteLine("Alririo: Alririo_Notification: Press Extended");
                        Alririo_Write_Log.Log_Result_to_File(DateTime.Now.ToString() + "  Alririo_Notification: Press Extended", true);
                    }
                }
            };

        }

        /// <summary>
        /// Delegates teardown to the toolkit's compat manager.
        /// </summary>
        public void Unregister_Notification()
        {
            ToastNotificationManagerCompat.Uninstall();
        }
    }



}
