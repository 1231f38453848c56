/*
 * Settings page that mirrors the SettingService singleton: on Loaded it fills the combo boxes,
 * check boxes, folder text and three hotkey boxes from the singleton, and each handler writes its
 * change back to the singleton and saves the configuration at once. The three hotkey boxes share
 * one key-capture pattern: repeats are swallowed, Escape restores the stored shortcut, lone
 * modifiers show partial text such as "Ctrl + ...", and a full combination goes through
 * HotkeyEdited. HotkeyEdited updates the hotkey object and stores it as JSON in the matching
 * string setting. The close images reset a shortcut to no key and an empty string.
 */
using GoogleAnalysis.Shared;
using Newtonsoft.Json;
using ScreenRecorder.Classes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ScreenRecorder.Pages
{
    /// <summary>
    /// SettingPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPage : UserControl
    {
        private MainWindow ThisWindow { get; set; }

        public SettingPage()
        {
            InitializeComponent();
            ThisWindow = SettingService.Instance.Main;
            Loaded += SettingPage_Loaded;
        }

        private void SettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面");
            // ItemsSource is assigned before SelectedItem so the stored item can be matched among
            // the items; a stored item that is not in the list leaves the box without a selection.
            cbLanguageList.ItemsSource = SettingService.Instance.LanguageList;
            cbFormatList.ItemsSource = SettingService.Instance.VideoFormatList;
            cbLanguageList.SelectedItem = SettingService.Instance.CurrentItem;
            cbFormatList.SelectedItem = SettingService.Instance.CurrentVideoFormatItem;
            cbCountDown.IsChecked = SettingService.Instance.RecordCountDown;
            cbFloatingWindow.IsChecked = SettingService.Instance.ShowFloatingWindow;

            tbFolder.Text = SettingService.Instance.DefaultPath;
            // Each hotkey box shows its model's ToString text, so the display and what
            // HotkeyEdited later writes come from the same objects.
            tbHotKey.Text = SettingService.Instance.HotkeyModel.ToString();
            tbHotKey1.Text = SettingService.Instance.PauseResumeRecord.ToString();
            tbHotKey2.Text = SettingService.Instance.ScreenshotsHotkeyModel.ToString();

            // The language row is hidden when IsTorlavexService is set; the language list is still
            // bound.
            gdLang.Visibility = SettingService.Instance.IsTorlavexService ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Saves the chosen language, then refreshes the text of each hotkey box whose stored
        /// string is blank or whitespace to the "None" lookup, so a cleared shortcut follows the
        /// new language; boxes with a stored shortcut keep their current text.
        /// </summary>
        private void cbLanguageList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-语言设置");
            SettingService.Instance.CurrentItem = cbLanguageList.SelectedItem;
            SaveConfig();

            tbHotKey2.Text = string.IsNullOrWhiteSpace(SettingService.Instance.ScreenshotHotkey) ? LanguageHelper.GetValue("None") : tbHotKey2.Text;
            tbHotKey1.Text = string.IsNullOrWhiteSpace(SettingService.Instance.PauseResumeRecordHotkey) ? LanguageHelper.GetValue("None") : tbHotKey1.Text;
            tbHotKey.Text = string.IsNullOrWhiteSpace(SettingService.Instance.Hotkey) ? LanguageHelper.GetValue("None") : tbHotKey.Text;
        }

        /// <summary>
        /// The dialog's result is not checked; only an empty or whitespace SelectedPath ends
        /// without change, so closing the dialog with nothing chosen leaves the stored path as it
        /// was.
        /// </summary>
        private void tbChange_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-选择存储位置");
            using System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            f.ShowDialog();

            if (string.IsNullOrWhiteSpace(f.SelectedPath)) return;

            tbFolder.Text = f.SelectedPath;
            SettingService.Instance.DefaultPath = tbFolder.Text;
            SaveConfig();
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveConfig()
        {
            // Every handler on this page calls this after changing the singleton, so each edit is
            // persisted immediately rather than on leaving the page.
            SettingService.Instance.SaveConfig();
        }

        /// <summary>
        /// 快捷键1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="E"></param>
        private void HotKeyDown(object sender, KeyEventArgs E)
        {
            // Key capture for the tbHotKey box, which edits SettingService.Instance.HotkeyModel.
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-快捷键设置");
            // Auto-repeat events from a held key are swallowed, so holding a combination does not
            // re-run the edit and save on every repeat.
            if (E.IsRepeat)
            {
                E.Handled = true;
                return;
            }

            // Marking every key as handled keeps the TextBox from inserting the pressed key as
            // typed text; the box only ever shows what this handler writes.
            E.Handled = true;

            switch (E.Key)
            {
                case Key.Escape:
                    // Escape discards any partial "... + ..." text and shows the stored shortcut
                    // again without changing it.
                    CancelEditing(tbHotKey, SettingService.Instance.HotkeyModel);
                    break;
                // With Alt held WPF reports Key.System and the real key in SystemKey, so Alt
                // combinations arrive here with every held modifier passed on.
                case Key.System:
                    if (E.SystemKey == Key.LeftAlt || E.SystemKey == Key.RightAlt)
                        tbHotKey.Text = "Alt + ...";
                    else
                        HotkeyEdited(SettingService.Instance.HotkeyModel, tbHotKey, E.SystemKey, (Modifiers)E.KeyboardDevice.Modifiers);
                    break;

                default:

                    // Lone modifier presses or anything with the Windows key held fail IsValid and
                    // only update the display. For example, holding Shift and then pressing Ctrl
                    // shows "Ctrl + Shift + ...", because the text is built in the fixed order
                    // Ctrl, Alt, Shift, not in press order.
                    if (IsValid(E))
                    {
                        // The WPF ModifierKeys value is cast to Modifiers, which keeps its numeric
                        // flag bits unchanged.
                        HotkeyEdited(SettingService.Instance.HotkeyModel, tbHotKey, E.Key,
                            (Modifiers)E.KeyboardDevice.Modifiers);
                    }
                    else
                    {
                        ModifierKeys modifiers = E.KeyboardDevice.Modifiers;
                        tbHotKey.Text = "";
                        if (modifiers.HasFlag(ModifierKeys.Control)) tbHotKey.Text += "Ctrl + ";
                        if (modifiers.HasFlag(ModifierKeys.Alt)) tbHotKey.Text += "Alt + ";
                        if (modifiers.HasFlag(ModifierKeys.Shift)) tbHotKey.Text += "Shift + ";
                        tbHotKey.Text += "...";
                    }

                    break;
            }

            // The clear image is hidden only while the box shows the "None" text, so it appears
            // for any partial or complete shortcut.
            imgClose.Visibility = tbHotKey.Text == LanguageHelper.GetValue("None") ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 快捷键3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="E"></param>
        private void HotKeyDown2(object sender, KeyEventArgs E)
        {
            // Same capture logic as HotKeyDown, applied to tbHotKey2, imgClose2 and
            // ScreenshotsHotkeyModel.
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-快捷键设置");
            if (E.IsRepeat)
            {
                E.Handled = true;
                return;
            }

            E.Handled = true;

            switch (E.Key)
            {
                case Key.Escape:
                    CancelEditing(tbHotKey2, SettingService.Instance.ScreenshotsHotkeyModel);
                    break;
                case Key.System:
                    if (E.SystemKey == Key.LeftAlt || E.SystemKey == Key.RightAlt)
                        tbHotKey2.Text = "Alt + ...";
                    else
                        HotkeyEdited(SettingService.Instance.ScreenshotsHotkeyModel, tbHotKey2, E.SystemKey,
                            (Modifiers)E.KeyboardDevice.Modifiers);
                    break;

                default:

                    if (IsValid(E))
                    {
                        HotkeyEdited(SettingService.Instance.ScreenshotsHotkeyModel, tbHotKey2, E.Key,
                            (Modifiers)E.KeyboardDevice.Modifiers);
                    }
                    else
                    {
                        ModifierKeys modifiers = E.KeyboardDevice.Modifiers;
                        tbHotKey2.Text = "";
                        if (modifiers.HasFlag(ModifierKeys.Control)) tbHotKey2.Text += "Ctrl + ";
                        if (modifiers.HasFlag(ModifierKeys.Alt)) tbHotKey2.Text += "Alt + ";
                        if (modifiers.HasFlag(ModifierKeys.Shift)) tbHotKey2.Text += "Shift + ";
                        tbHotKey2.Text += "...";
                    }

                    break;
            }

            imgClose2.Visibility = tbHotKey2.Text == LanguageHelper.GetValue("None") ? Visibility.Collapsed : Visibility.Visible;
        }

        private void CancelEditing(TextBox textBox, Hotkey hotkey)
        {
            // Restores the box from the model object, not from the stored JSON string.
            textBox.Text = hotkey.ToString();
        }

        private bool IsValid(KeyEventArgs E)
        {
            // True only when a real key is present, the Windows modifier is not held, and the key
            // is not one of the left or right Ctrl, Alt or Shift keys. Escape and Key.System never
            // reach this check, because the switch handles them first.
            return (E.Key != Key.None) && !E.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Windows) &&
                   (E.Key != Key.LeftCtrl) && (E.Key != Key.RightCtrl) && (E.Key != Key.LeftAlt) &&
                   (E.Key != Key.RightAlt) && (E.Key != Key.LeftShift) && (E.Key != Key.RightShift);
        }

        private void HotkeyEdited(Hotkey HotKeyModel, TextBox textBox, Key NewKey, Modifiers NewModifiers)
        {
            // Converts a WPF Key to a WinForms Keys value through its Win32 virtual-key code,
            // which both enums share; for example, Key.A gives virtual key 0x41, which is Keys.A.
            HotkeyEdited(HotKeyModel, textBox, (System.Windows.Forms.Keys)KeyInterop.VirtualKeyFromKey(NewKey), NewModifiers);
        }

        private void HotkeyEdited(Hotkey HotKeyModel, TextBox textBox, System.Windows.Forms.Keys NewKey, Modifiers NewModifiers)
        {
            // The model object passed in is changed first; the JSON written below reads the
            // singleton's object for that slot, which is the same instance the three key handlers
            // pass.
            HotKeyModel.Change(NewKey, NewModifiers);
            // The target setting is chosen by the TextBox's Name: "tbHotKey" goes to Hotkey,
            // "tbHotKey1" goes to PauseResumeRecordHotkey, and any other name goes to
            // ScreenshotHotkey, so renaming a box in XAML would reroute its value.
            if (textBox.Name == "tbHotKey")
            {
                SettingService.Instance.Hotkey = JsonConvert.SerializeObject(new HotkeyModel(
                    SettingService.Instance.HotkeyModel.Key, SettingService.Instance.HotkeyModel.Modifiers, true));
            }
            else if (textBox.Name == "tbHotKey1")
            {
                SettingService.Instance.PauseResumeRecordHotkey = JsonConvert.SerializeObject(new HotkeyModel(
                    SettingService.Instance.PauseResumeRecord.Key,
                    SettingService.Instance.PauseResumeRecord.Modifiers, true));
            }
            else
            {
                SettingService.Instance.ScreenshotHotkey = JsonConvert.SerializeObject(new HotkeyModel(
                    SettingService.Instance.ScreenshotsHotkeyModel.Key,
                    SettingService.Instance.ScreenshotsHotkeyModel.Modifiers, true));
            }

            // The box is refreshed from the changed model, replacing any partial text, and the new
            // setting string is then saved.
            textBox.Text = HotKeyModel.ToString();
            SaveConfig();
        }

        private void cbFormatList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-选择格式");
            SettingService.Instance.CurrentVideoFormatItem = cbFormatList.SelectedItem;
            SaveConfig();
        }

        /// <summary>
        /// Does the same folder selection as tbChange_MouseLeftButtonDown, but sends no analytics
        /// event.
        /// </summary>
        private void tbChange_Click(object sender, RoutedEventArgs e)
        {
            using System.Windows.Forms.FolderBrowserDialog f = new System.Windows.Forms.FolderBrowserDialog();
            f.ShowDialog();

            if (string.IsNullOrWhiteSpace(f.SelectedPath)) return;

            tbFolder.Text = f.SelectedPath;
            SettingService.Instance.DefaultPath = tbFolder.Text;
            SaveConfig();
        }

        /// <summary>
        /// Clearing unregisters the start/stop hotkey and sets its key to none, so Escape shows
        /// "None" too, and stores an empty string, which the language handler shows as "None".
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The box shows the localized "None", matching the check in the language handler.
            tbHotKey.Text = LanguageHelper.GetValue("None");
            imgClose.Visibility = Visibility.Collapsed;
            SettingService.Instance.HotkeyModel?.Change(System.Windows.Forms.Keys.None, Modifiers.None);
            SettingService.Instance.Hotkey = "";
            SaveConfig();
        }

        /// <summary>
        /// 快捷键2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="E"></param>
        private void HotKeyDown1(object sender, KeyEventArgs E)
        {
            // Same capture logic as HotKeyDown, applied to tbHotKey1, imgClose1 and
            // PauseResumeRecord.
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-快捷键设置");
            if (E.IsRepeat)
            {
                E.Handled = true;
                return;
            }

            E.Handled = true;

            switch (E.Key)
            {
                case Key.Escape:
                    CancelEditing(tbHotKey1, SettingService.Instance.PauseResumeRecord);
                    break;
                case Key.System:
                    if (E.SystemKey == Key.LeftAlt || E.SystemKey == Key.RightAlt)
                        tbHotKey1.Text = "Alt + ...";
                    else
                        HotkeyEdited(SettingService.Instance.PauseResumeRecord, tbHotKey1, E.SystemKey, (Modifiers)E.KeyboardDevice.Modifiers);
                    break;

                default:

                    if (IsValid(E))
                    {
                        HotkeyEdited(SettingService.Instance.PauseResumeRecord, tbHotKey1, E.Key,
                            (Modifiers)E.KeyboardDevice.Modifiers);
                    }
                    else
                    {
                        ModifierKeys modifiers = E.KeyboardDevice.Modifiers;
                        tbHotKey1.Text = "";
                        if (modifiers.HasFlag(ModifierKeys.Control)) tbHotKey1.Text += "Ctrl + ";
                        if (modifiers.HasFlag(ModifierKeys.Alt)) tbHotKey1.Text += "Alt + ";
                        if (modifiers.HasFlag(ModifierKeys.Shift)) tbHotKey1.Text += "Shift + ";
                        tbHotKey1.Text += "...";
                    }

                    break;
            }

            imgClose1.Visibility = tbHotKey1.Text == LanguageHelper.GetValue("None") ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Clears the pause/resume shortcut. If PauseResumeRecord is null, the null-conditional
        /// call skips the model change, but the setting string is still emptied and saved.
        /// </summary>
        private void Key1Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            tbHotKey1.Text = LanguageHelper.GetValue("None");
            imgClose1.Visibility = Visibility.Collapsed;
            SettingService.Instance.PauseResumeRecord?.Change(System.Windows.Forms.Keys.None, Modifiers.None);
            SettingService.Instance.PauseResumeRecordHotkey = "";
            SaveConfig();
        }

        /// <summary>
        /// Clears the screenshot shortcut in the same way as Key1Image_MouseLeftButtonDown, using
        /// ScreenshotsHotkeyModel and ScreenshotHotkey.
        /// </summary>
        private void Key2Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            tbHotKey2.Text = LanguageHelper.GetValue("None");
            imgClose2.Visibility = Visibility.Collapsed;
            SettingService.Instance.ScreenshotsHotkeyModel?.Change(System.Windows.Forms.Keys.None, Modifiers.None);
            SettingService.Instance.ScreenshotHotkey = "";
            SaveConfig();
        }

        private void cbCursorClickAndScroll_Checked(object sender, RoutedEventArgs e)
        {
            // The check box handlers persist through SettingService directly, which is the same
            // call the page's SaveConfig makes.
            SettingService.Instance.RecordCursorClickAndScroll = true;
            SettingService.Instance.SaveConfig();
        }

        private void cbCursorClickAndScroll_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.RecordCursorClickAndScroll = false;
            SettingService.Instance.SaveConfig();
        }

        private void cbCountDown_Checked(object sender, RoutedEventArgs e)
        {
            // Only turning the countdown on sends an analytics event; the Unchecked handler does
            // not.
            AnalysisServices.SendNewDataBuriedPoint("录屏-设置页面-倒计时设置");
            SettingService.Instance.RecordCountDown = true;
            SettingService.Instance.SaveConfig();
        }

        private void cbCountDown_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.RecordCountDown = false;
            SettingService.Instance.SaveConfig();
        }

        private void cbFloatingWindow_Checked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.ShowFloatingWindow = true;
            // The floating window is shown or closed on the main window right away, before the
            // setting is saved.
            SettingService.Instance.Main.ShowF();
            SettingService.Instance.SaveConfig();
        }

        private void cbFloatingWindow_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingService.Instance.ShowFloatingWindow = false;
            SettingService.Instance.Main.CloseF();
            SettingService.Instance.SaveConfig();
        }
    }
}
