/*
 * Phone page code-behind whose constructor builds the XAML-defined layout through
 * InitializeComponent, and which has a click handler for an application bar icon button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Xna.Framework.Media;

namespace DorreTor

{
    public partial class ImageDIYPage : PhoneApplicationPage
    {
        public ImageDIYPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
        }
    }
}
