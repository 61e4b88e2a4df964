/*
 * Extends Api with four reply properties: a numeric state plus text for info, count and error.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using DorreTor.api;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;

namespace DorreTor.oauth
{
    public class ApiResult : Api
    {
        public int state { get; set; }
        public string info { get; set; }
        public string count { get; set; }
        public string error { get; set; }

    }
}
