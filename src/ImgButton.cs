/*
 * Button subclass that holds image paths for its normal, mouse-over, pressed and disabled states
 * as dependency properties, which a style or template can bind to.
 */
using System.Windows.Controls;
using System.Windows;

namespace GALMENIX
{
    public class ImgButton : Button
    {
        #region Constructors

        /// <summary>
        /// Overriding the default style key makes WPF look for a theme style keyed by ImgButton
        /// instead of reusing the Button style.
        /// </summary>
        static ImgButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImgButton), new FrameworkPropertyMetadata(typeof(ImgButton)));
        }

        #endregion
        //20150119 add for btnChangeMode
        public static DependencyProperty NormalPathProperty = DependencyProperty.Register(
                                    "NormalPath", typeof(string), typeof(ImgButton),
                                    new PropertyMetadata(null));

        /// <summary>
        /// Each CLR property here wraps a dependency property registered under a different name,
        /// such as NormalPath. The wrapper only calls GetValue and SetValue, because bindings and
        /// styles set the value without going through it.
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
                                    "MouseOverPath", typeof(string), typeof(ImgButton),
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

        public static DependencyProperty PressPathProperty = DependencyProperty.Register(
                                    "PressPath", typeof(string), typeof(ImgButton),
                                    new PropertyMetadata(null));

        public virtual string PressImg
        {
            get
            {
                return (string)GetValue(PressPathProperty);
            }
            set
            {
                SetValue(PressPathProperty, value);
            }
        }

        public static DependencyProperty DisablePathProperty = DependencyProperty.Register(
                                    "DisablePath", typeof(string), typeof(ImgButton),
                                    new PropertyMetadata(null));

        /// <summary>
        /// Like the other three paths, this defaults to null until markup or a style supplies one.
        /// </summary>
        public virtual string DisableImg
        {
            get
            {
                return (string)GetValue(DisablePathProperty);
            }
            set
            {
                SetValue(DisablePathProperty, value);
            }
        }
    }
}
