/*
 * User control that reports taps as strings through _BindChange: any item in imgList reports Bind,
 * and only the first item in countList reports love.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.module;
using DorreTor.lang;
using System.Runtime.Serialization.Json;
using DorreTor.api;
using System.Collections.Generic;

namespace DorreTor.oauth.oauthXaml
{
    public partial class UserCenter : UserControl
    {
        public event BindChange _BindChange;
        List<string> img = new List<string>();
        private bool first = true;
        public UserCenter()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UserCenter_Loaded);
        }

        void UserCenter_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BindChange(object sender, SelectionChangedEventArgs e)
        {
            int i = imgList.SelectedIndex;
            if (i != -1)
            {
                _BindChange("Bind");
            }
            // Clearing the selection lets the same item be tapped again; the SelectionChanged this
            // raises has index -1 and reports nothing.
            imgList.SelectedIndex = -1;
        }

        private void lbChange(object sender, SelectionChangedEventArgs e)
        {
            int i = countList.SelectedIndex;
            if (i == 0)
            {
                _BindChange("love");
            }
            countList.SelectedIndex = -1;
        }
    }
}
