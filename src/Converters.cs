/*
 * WPF value converters for XAML bindings. Two map bool to Visibility in opposite senses, one
 * negates a bool, and two map file extensions and language names to relative image paths under
 * Assets. Each Convert casts its value straight to the expected type, so a value of another type
 * throws instead of falling back. The string converters send null and unknown strings to a
 * default. Several ConvertBack methods fold many inputs into one output, so a round trip does not
 * restore every value.
 */
using System;
using System.Windows.Data;
using NaturalReaderModel;
using System.Windows;

namespace GALMENIX
{
    /// <summary>
    /// Shows an element for true, and for false collapses it, which also removes it from layout.
    /// </summary>
    public class BoolToVisibleOrCollapsed : IValueConverter
    {
        public virtual object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to bool means a null or non-bool value throws instead of returning a
            // visibility.
            if ((bool)value == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public virtual object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible maps back to true; Hidden and Collapsed both give false.
            Visibility visi = (Visibility)value;
            if (visi == Visibility.Visible)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Inverse of BoolToVisibleOrCollapsed: true collapses the element and false shows it.
    /// </summary>
    public class BoolToVisibleOrCollapsedConverse : IValueConverter
    {
        public virtual object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value == true)
                return Visibility.Collapsed;
            else
                return Visibility.Visible;
        }

        public virtual object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visi = (Visibility)value;
            // Visible gives false; Hidden and Collapsed both give true.
            if (visi == Visibility.Visible)
                return false;
            else
                return true;
        }
    }

    /// <summary>
    /// Negates in both directions, so Convert and ConvertBack give the same output for the same
    /// input.
    /// </summary>
    public class BoolConverse : IValueConverter
    {
        public virtual object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value == true)
                return false;
            else
                return true;
        }

        public virtual object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value == true)
                return false;
            else
                return true;
        }
    }

    public class FormatToImgPath : IValueConverter
    {
        public virtual object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            string format = (string)value;// "txt";
            // Matching is exact and case-sensitive on an extension with its leading dot: .pdf
            // picks the PDF icon, but .PDF, pdf, null or any unlisted extension gets the text
            // icon.
            switch (format)
            {
                case ".pdf":
                    return "../../Assets/Images/pdf.png";
                case ".txt":
                    return "../../Assets/Images/text.png";
                case ".rtf":
                    return "../../Assets/Images/rtf.png";
                case ".doc":
                    return "../../Assets/Images/word.png";
                // Both Word extensions share one icon.
                case ".docx":
                    return "../../Assets/Images/word.png";
                case ".epub":
                    return "../../Assets/Images/ebook.png";
                case ".html":
                    return "../../Assets/Images/web.png";
                default:
                    return "../../Assets/Images/text.png";
            }
        }

        public virtual object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            string format = (string)value;
            // The Word icon maps back to .doc, so a .docx value becomes .doc after a round trip;
            // the web icon and any unknown path give .txt.
            switch (format)
            {
                case "../../Assets/Images/pdf.png":
                    return ".pdf";
                case "../../Assets/Images/text.png":
                    return ".txt";
                case "../../Assets/Images/rtf.png":
                    return ".rtf";
                case "../../Assets/Images/word.png":
                    return ".doc";
                case "../../Assets/Images/ebook.png":
                    return ".epub";
                default:
                    return ".txt";
            }
        }
    }

    public class LangToImgPath : IValueConverter
    {
        public virtual object Convert(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            string language = (string)value;// "txt";
            // Both orderings of the Canadian French name pick the same flag file; an unknown name
            // or null gives an empty string instead of a path.
            switch (language)
            {
                case "US English":
                    return "../../Assets/Icons/flag/US English.png";
                case "UK English":
                    return "../../Assets/Icons/flag/UK English.png";
                case "French":
                    return "../../Assets/Icons/flag/French.png";
                case "German":
                    return "../../Assets/Icons/flag/German.png";
                case "Spanish":
                    return "../../Assets/Icons/flag/Spanish.png";
                case "Italian":
                    return "../../Assets/Icons/flag/Italian.png";
                case "Arabic":
                    return "../../Assets/Icons/flag/arabic.png";
                case "French Canadian":
                    return "../../Assets/Icons/flag/Canadian French.png";
                case "Canadian French":
                    return "../../Assets/Icons/flag/Canadian French.png";
                case "Chinese":
                    return "../../Assets/Icons/flag/Chinese.png";
                case "Japanese":
                    return "../../Assets/Icons/flag/Japanese.png";
                case "Portuguese":
                    return "../../Assets/Icons/flag/Portuguese.png";
                default:
                    return "";
            }
        }
        public virtual object ConvertBack(object value, Type targetType,
                object parameter, System.Globalization.CultureInfo culture)
        {
            string language = (string)value;
            switch (language)
            {
                case "../../Assets/Icons/flag/US English.png":
                    return "US English";
                case "../../Assets/Icons/flag/UK English.png":
                    return "UK English";
                case "../../Assets/Icons/flag/French.png":
                    return "French";
                case "../../Assets/Icons/flag/German.png":
                    return "German";
                case "../../Assets/Icons/flag/Spanish.png":
                    return "Spanish";
                case "../../Assets/Icons/flag/Italian.png":
                    return "Italian";
                case "../../Assets/Icons/flag/arabic.png":
                    return "Arabic";
                case "../../Assets/Icons/flag/Canadian French.png":
                    // The shared Canadian French flag maps back to French Canadian, whichever name
                    // produced it.
                    return "French Canadian";
                case "../../Assets/Icons/flag/Chinese.png":
                    return "Chinese";
                case "../../Assets/Icons/flag/Japanese.png":
                    return "Japanese";
                case "../../Assets/Icons/flag/Portuguese.png":
                    return "Portuguese";
                default:
                    return "";
            }
        }
    }
}
