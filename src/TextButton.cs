/*
 * Declares an empty class with no members and no base type besides object.
 */
using System.Windows.Controls;
using System.Windows;

namespace GALMENIX
{
    public class TextButton
    {
    }
}
