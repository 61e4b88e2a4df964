/*
 * Base class for share targets: subclasses supply the icon, key, length limit and Share. The base
 * holds the UserOAuth, counts it available only when both access token and openid are non-blank,
 * and forwards each result with App's current "item" to _ResultBack subscribers.
 */
using System;
using System.IO.IsolatedStorage;
using DorreTor.api;
using DorreTor.lang;
using Microsoft.Phone.Tasks;
using System.Windows;

namespace DorreTor.oauth
{
    public abstract class ISend
    {
        public abstract int sumMaxWordWithUrl(string url);

        public UserOAuth mAuth;
        protected int mIcon;
        public void setOAuth(UserOAuth auth)
        {
            mAuth = auth;
        }

        protected HttpPost post;

        public abstract string getIcon();
        public abstract string getKey();
        public abstract void Share(HttpPost post, string image, string url, string content);
        public bool available()
        {
            return mAuth != null && !String.IsNullOrWhiteSpace(mAuth.access_token) && !String.IsNullOrWhiteSpace(mAuth.openid);
        }

        public event ResultBack _ResultBack;
        public void GetBack(IResult result)
        {
            if (_ResultBack != null)
                _ResultBack(result,App.Current.Get<ApiItem>("item"));
        }
    }
}
