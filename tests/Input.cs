using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ComponentOwl.Tests
{
    // Sends mouse, key and drag events to a control the way WinForms would deliver them, through
    // the control's own protected handlers
    internal static class Input
    {
        public static void Press(this Control control, Point point)
        {
            Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        public static void MoveTo(this Control control, Point point, MouseButtons buttons = MouseButtons.Left)
        {
            Call(control, "OnMouseMove", new MouseEventArgs(buttons, 0, point.X, point.Y, 0));
        }

        public static void Release(this Control control, Point point)
        {
            Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));
        }

        public static void ClickAt(this Control control, Point point)
        {
            control.Press(point);
            control.Release(point);
        }

        public static void RightClickAt(this Control control, Point point)
        {
            Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
            Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0));
        }

        // A click, then the second press as WinForms delivers it: down, double click, up
        public static void DoubleClickAt(this Control control, Point point)
        {
            control.ClickAt(point);
            MouseEventArgs second = new MouseEventArgs(MouseButtons.Left, 2, point.X, point.Y, 0);
            Call(control, "OnMouseDown", second);
            Call(control, "OnDoubleClick", second);
            Call(control, "OnMouseUp", second);
        }

        public static void HoverAt(this Control control, Point point)
        {
            control.MoveTo(point, MouseButtons.None);
            Call(control, "OnMouseHover", EventArgs.Empty);
        }

        // Presses the left button at the start and moves the pointer, with the cursor, to the end
        public static void Drag(this Control control, Point start, Point end)
        {
            control.Press(start);
            Cursor.Position = control.PointToScreen(end);
            control.MoveTo(end);
        }

        public static void Wheel(this Control control, int delta)
        {
            Call(control, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, delta));
        }

        // The application's loop offers a key-down to ProcessCmdKey first and raises KeyDown only
        // when it is not taken; the key-up always follows
        public static void Key(this Control control, Keys keyData)
        {
            Message message = Message.Create(control.Handle, 0x0100, (IntPtr)(int)(keyData & Keys.KeyCode), IntPtr.Zero);
            if (!(bool)Call(control, "ProcessCmdKey", message, keyData))
            {
                Call(control, "OnKeyDown", new KeyEventArgs(keyData));
            }
            Call(control, "OnKeyUp", new KeyEventArgs(keyData));
        }

        public static void Type(this Control control, string text)
        {
            foreach (char chr in text)
            {
                Call(control, "OnKeyPress", new KeyPressEventArgs(chr));
            }
        }

        // Drags the data in at the client point and over it, and gives the effect the control chose
        public static DragDropEffects DragOverAt(this Control control, IDataObject data, Point point, DragDropEffects allowed = DragDropEffects.Copy | DragDropEffects.Move)
        {
            Point screen = control.PointToScreen(point);
            Call(control, "OnDragEnter", new DragEventArgs(data, 1, screen.X, screen.Y, allowed, DragDropEffects.None));
            DragEventArgs over = new DragEventArgs(data, 1, screen.X, screen.Y, allowed, DragDropEffects.None);
            Call(control, "OnDragOver", over);
            return over.Effect;
        }

        // Drags the data in at the client point, over it and drops it there
        public static void DragAndDrop(this Control control, IDataObject data, Point point)
        {
            Point screen = control.PointToScreen(point);
            DragDropEffects effect = control.DragOverAt(data, point, DragDropEffects.Move | DragDropEffects.Scroll);
            Call(control, "OnDragDrop", new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move | DragDropEffects.Scroll, effect));
        }

        // Calls the handler the control overrides, and lets its exceptions through as they are
        private static object Call(Control control, string name, params object[] arguments)
        {
            try
            {
                return typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, arguments);
            }
            catch (TargetInvocationException exception)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }
    }
}
