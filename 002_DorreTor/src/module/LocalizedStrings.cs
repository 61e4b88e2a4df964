/*
 * Exposes one shared AppResource instance and a flag that is true only under a Chinese UI culture.
 */
using System;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.lang;

namespace DorreTor.module
{
    public class LocalizedStrings
    {
        private static AppResource localizedresources = new AppResource();

        public AppResource Localizedresources
        {
            get
            {
                return localizedresources;
            }
        }

        public bool ShowSubTitle
        {
            get
            {
                // Lowercasing lets "zh-CN" match. Other cultures, including "zh-SG", return false.
                string code = CultureInfo.CurrentUICulture.Name.ToLower();
                switch (code)
                {
                    case "zh-cn":
                    case "zh-tw":
                    case "zh-hk":
                        return true;
                }
                return false;
            }
        }
    }
}
