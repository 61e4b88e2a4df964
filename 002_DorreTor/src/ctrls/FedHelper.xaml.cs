/*
 * Fills the control's text runs from the SchFeedHelper resource string. When its hyperlink is
 * clicked, it raises _Select with "0".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class FedHelper : UserControl
    {
        public event Select _Select;
        public FedHelper()
        {
            InitializeComponent();
            BindRun();
        }

        private void BindRun()
        {

            // The string must split on '/' into exactly five segments; otherwise every run keeps
            // its XAML text. Segments 1, 2, 4 and 5 are split again on '|', and a segment with too
            // few pieces throws IndexOutOfRangeException from the constructor.
            string[] datas = lang.AppResource.SchFeedHelper.Split('/');
            if (datas.Length == 5)
            {
                string[] data1 = datas[0].Split('|');
                r1.Text = data1[0];
                r1_link.Text = data1[1];

                string[] data2 = datas[1].Split('|');
                r2.Text = data2[0];
                r2_link.Text = data2[1];
                r2_end.Text = data2[2];

                r3.Text = datas[2];

                string[] data4 = datas[3].Split('|');
                r4.Text = data4[0];
                r4_link.Text = data4[1];

                string[] data5 = datas[4].Split('|');
                r5.Text = data5[0];
                r5_link.Text = data5[1];
                r5_end.Text = data5[2];
            }

        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no handler is subscribed.
            if (_Select != null)
            {
                _Select("0");
            }
        }
    }
}
