/*
 * Feeds clsHK.WndProc a key-down message and then a hot key message with the same id, 1003, and
 * checks that only the hot key sets handled and reaches sendmsghook.
 */
using System;
using System.Collections.Generic;
using ClassHotKey;
using Xunit;

namespace GALMENIX.Tests
{
    public class HotKeyTests
    {
        // The window's hook hands each WM_HOTKEY's id to sendmsghook, which MainWindow.getmsghook switches on.
        [Fact]
        public void Only_a_hot_key_message_is_handed_on_with_its_id()
        {
            clsHK hk = new clsHK();
            List<string> ids = new List<string>();
            hk.sendmsghook += id => ids.Add(id.ToString());
            bool handled = false;

            // handled must stay false here, and nothing may be added to ids.
            hk.WndProc(IntPtr.Zero, 0x0100, (IntPtr)1003, IntPtr.Zero, ref handled); // WM_KEYDOWN
            Assert.False(handled);
            hk.WndProc(IntPtr.Zero, 0x0312, (IntPtr)1003, IntPtr.Zero, ref handled); // WM_HOTKEY
            Assert.True(handled);

            Assert.Equal(new[] { "1003" }, ids);
        }
    }
}
