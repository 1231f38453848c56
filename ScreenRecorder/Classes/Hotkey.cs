/*
 * Global hotkeys. HotkeyModel is the form the settings store as JSON; Hotkey registers one
 * combination with Windows for the current thread, so WM_HOTKEY arrives in the thread's message
 * queue even before any window exists; HotkeyListener picks those messages up there.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;

namespace ScreenRecorder.Classes
{
    public class HotkeyModel
    {
        public HotkeyModel(Keys key, Modifiers modifiers, bool enabled)
        {
            Key = key;
            Modifiers = modifiers;
            Enabled = enabled;
        }

        public Keys Key { get; set; }

        public Modifiers Modifiers { get; set; }

        /// <summary>
        /// False for a hotkey that was never set.
        /// </summary>
        public bool Enabled { get; set; }
    }

    public class Hotkey
    {
        public Hotkey(HotkeyModel model)
        {
            Key = model.Key;
            Modifiers = model.Modifiers;
            // A global atom gives each hotkey an id no other hotkey of the system uses.
            Id = Kernel32.GlobalAddAtom(Guid.NewGuid().ToString());
        }

        public int Id { get; private set; }

        public Keys Key { get; private set; }

        public Modifiers Modifiers { get; private set; }

        public void Register()
        {
            if (Key != Keys.None)
            {
                User32.RegisterHotKey(IntPtr.Zero, Id, (int)Modifiers, (uint)Key);
            }
        }

        public void Unregister()
        {
            User32.UnregisterHotKey(IntPtr.Zero, Id);
        }

        /// <summary>
        /// The old combination is released and the new one registered at once.
        /// </summary>
        public void Change(Keys key, Modifiers modifiers)
        {
            Unregister();
            Key = key;
            Modifiers = modifiers;
            Register();
        }

        /// <summary>
        /// E.g. "Ctrl + Shift + F9", or the localized "None" text when no key is set.
        /// </summary>
        public override string ToString()
        {
            if (Key == Keys.None)
                return LanguageHelper.GetValue("None");
            string text = "";
            if (Modifiers.HasFlag(Modifiers.Ctrl)) text += "Ctrl + ";
            if (Modifiers.HasFlag(Modifiers.Alt)) text += "Alt + ";
            if (Modifiers.HasFlag(Modifiers.Shift)) text += "Shift + ";
            return text + Key;
        }
    }

    public class HotkeyListener
    {
        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// Raised with the id of the hotkey that was pressed.
        /// </summary>
        public event Action<int> HotkeyReceived;

        public HotkeyListener()
        {
            ComponentDispatcher.ThreadPreprocessMessage += (ref MSG msg, ref bool handled) =>
            {
                if (msg.message == WM_HOTKEY)
                {
                    HotkeyReceived?.Invoke((int)msg.wParam);
                }
            };
        }
    }
}
