/*
 * RadioButton subclass that holds image paths for its normal, mouse-over and selected states as
 * dependency properties, which a template can choose between by state.
 */
using System.Windows.Controls;
using System.Windows;

namespace GALMENIX
{
    public class SelectionButton : RadioButton
    {
        #region Constructors

        static SelectionButton()
        {
            // Makes WPF look for a theme style keyed by SelectionButton instead of the RadioButton
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionButton), new FrameworkPropertyMetadata(typeof(SelectionButton)));
        }

        #endregion
        //20150119 add for btnChangeMode
        public static DependencyProperty NormalPathProperty = DependencyProperty.Register(
                                    "NormalPath", typeof(string), typeof(SelectionButton),
                                    new PropertyMetadata(null));

        /// <summary>
        /// Wraps the property registered as NormalPath; as with each wrapper here, only GetValue
        /// and SetValue belong in it, because bindings bypass the CLR accessor.
        /// </summary>
        public virtual string NormalImg
        {
            get
            {
                return (string)GetValue(NormalPathProperty);
            }
            set
            {
                SetValue(NormalPathProperty, value);
            }
        }

        public static DependencyProperty MouseOverPathProperty = DependencyProperty.Register(
                                    "MouseOverPath", typeof(string), typeof(SelectionButton),
                                    new PropertyMetadata(null));

        public virtual string MouseOverImg
        {
            get
            {
                return (string)GetValue(MouseOverPathProperty);
            }
            set
            {
                SetValue(MouseOverPathProperty, value);
            }
        }

        public static DependencyProperty SelectedPathProperty = DependencyProperty.Register(
                                    "SelectedPath", typeof(string), typeof(SelectionButton),
                                    new PropertyMetadata(null));

        /// <summary>
        /// Selected-state image path, registered as SelectedPath and null by default like the other
        /// two.
        /// </summary>
        public virtual string SelectedImg
        {
            get
            {
                return (string)GetValue(SelectedPathProperty);
            }
            set
            {
                SetValue(SelectedPathProperty, value);
            }
        }
    }
}
