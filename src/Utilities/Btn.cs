/*
 * Declares a RadioButton subclass whose default style is looked up by its own Btn type.
 */
using System.Windows;
using System.Windows.Controls;
namespace BRANOBEX.Utilities
{
    public class Btn : RadioButton
    {
        static Btn()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Btn),
                new FrameworkPropertyMetadata(typeof(Btn)));
        }
    }
}
