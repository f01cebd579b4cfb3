/*
 * Sets a bit in Mono's keyboard state table through reflection and clears that entry again on
 * Dispose, so a using block bounds how long the key counts as held.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ComponentOwl.Tests
{
    // Holds a modifier key down as far as Control.ModifierKeys is concerned (Mono keeps the
    // key state in its X11 keyboard driver)
    internal sealed class HeldKey : IDisposable
    {
        private readonly byte[] table;
        private readonly int index;

        public HeldKey(Keys key)
        {
            Assembly forms = typeof(Control).Assembly;
            object driver = forms.GetType("System.Windows.Forms.XplatUI").GetField("driver", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            FieldInfo keyboardField = driver.GetType().GetField("Keyboard", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic);
            // Keyboard may be a static or an instance field, so the driver is passed only when it
            // is an instance field.
            object keyboard = keyboardField.GetValue(keyboardField.IsStatic ? null : driver);
            this.table = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            // Shift takes entry 0x10; every other key, Control included, takes 0x11.
            this.index = key == Keys.Shift ? 0x10 : 0x11;
            this.table[this.index] |= 0x80;
        }

        public void Dispose()
        {
            this.table[this.index] = 0;
        }
    }
}
