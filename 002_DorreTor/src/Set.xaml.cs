/*
 * Settings page that binds a new SetData as its data context, localizes its application bar, and
 * returns to the home page when the application bar button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.lang;
using DorreTor.module;

namespace DorreTor
{
    public partial class Set : PhoneApplicationPage
    {
        public SetData data;
        public Set()
        {
            InitializeComponent();
            this.data = new SetData();
            this.DataContext = data;
            Common.LoaclizedApplicationBar(this.ApplicationBar);
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
           Common.GoHome(NavigationService);
        }
    }
}
