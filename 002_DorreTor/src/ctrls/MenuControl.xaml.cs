/*
 * Raises _MenuBack with the clicked button's Tag turned into a string, so each button identifies
 * itself by its Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class MenuControl : UserControl
    {

        MenuBack lr;
        public event MenuBack _MenuBack
        {
            add
            {
                lr += value;
            }
            remove
            {
                lr -= value;
            }
        }

        public MenuControl()
        {
            InitializeComponent();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Expects a subscriber and a non-null Tag on every button wired to this handler.
            lr(button.Tag.ToString());
        }
    }
}
