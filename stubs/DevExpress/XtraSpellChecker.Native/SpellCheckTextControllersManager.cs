// Stand-in for DevExpress.XtraSpellChecker.Native.SpellCheckTextControllersManager: the register of which
// text controller lets the spell checker read and change the text of which kind of control.
using System;
using System.Collections.Generic;

namespace DevExpress.XtraSpellChecker.Native
{
    /// <summary>What the spell checker needs from a control: its text, and selecting and replacing in it.</summary>
    public interface ISpellCheckTextController
    {
        string Text { get; }
        void Select(int start, int length);
        void Replace(int start, int length, string text);
    }

    public class SpellCheckTextControllersManager
    {
        readonly Dictionary<Type, Type> controllers = new Dictionary<Type, Type>();

        public static SpellCheckTextControllersManager Default { get; } = new SpellCheckTextControllersManager();

        /// <summary>controllerType has a constructor taking the control.</summary>
        public void RegisterClass(Type controlType, Type controllerType) { controllers[controlType] = controllerType; }

        /// <summary>The controller for the control, or null when none is registered for its type.</summary>
        internal ISpellCheckTextController CreateController(object control)
        {
            for (Type t = control.GetType(); t != null; t = t.BaseType)
                if (controllers.TryGetValue(t, out Type c)) return (ISpellCheckTextController)Activator.CreateInstance(c, control);
            return null;
        }
    }
}
