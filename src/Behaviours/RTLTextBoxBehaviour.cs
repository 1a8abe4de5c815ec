/*
 * Keeps a TextBox's flow direction in step with its text. While the attached RTLTextBox property
 * is true, every text change re-evaluates the direction. Non-empty text is right-to-left when
 * ExcelUtils.startsWithRTL reports that it starts with right-to-left text, and empty text follows
 * the current keyboard input language. Setting the property to false stops the updates and keeps
 * the last direction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.Utils;

namespace Spreadsheet.Behaviours
{
    internal class RTLTextBoxBehaviour
    {
        public static readonly DependencyProperty RTLTextBoxProperty =
                DependencyProperty.RegisterAttached("RTLTextBox", typeof(bool), typeof(ArrowNavigationBehaviour),
                                                   new PropertyMetadata(false, OnRTLTextBoxChanged));
        public static void SetRTLTextBox(DependencyObject depObject, bool value)
        {
            depObject.SetValue(RTLTextBoxProperty, value);
        }

        public static bool GetIsScrollExcelView(DependencyObject depObject)
        {
            return (bool)depObject.GetValue(RTLTextBoxProperty);
        }

        private static void OnRTLTextBoxChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBox element)
            {
                // The direction is set at once on enabling, so existing text is laid out correctly
                // before the first edit.
                if ((bool)e.NewValue)
                {
                    element.TextChanged += Element_TextChanged;
                    SwitchOrientationIfNecessary(element);
                }
                else
                {
                    element.TextChanged -= Element_TextChanged;
                }
            }
        }

        private static void SwitchOrientationIfNecessary(TextBox tb)
        {
            if (tb is not null)
            {
                bool isRTLContent;
                string currentContent = tb.Text;

                if (!string.IsNullOrEmpty(currentContent))
                {
                    isRTLContent = ExcelUtils.startsWithRTL(currentContent);
                }
                else
                {
                    // With no text to inspect, the active input language decides, so an empty box
                    // already matches the script about to be typed.
                    isRTLContent = System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.TextInfo.IsRightToLeft;
                }

                tb.FlowDirection = isRTLContent ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }

        }

        private static void Element_TextChanged(object sender, TextChangedEventArgs e)
        {
            SwitchOrientationIfNecessary(sender as TextBox);
        }
    }
}
